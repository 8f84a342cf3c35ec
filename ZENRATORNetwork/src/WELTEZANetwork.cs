/*
 * Sends request XML, optionally with a binary buffer, over TCP to the local server or a remote
 * one, and returns an outcome object instead of throwing. Init must run first. It fixes the
 * configuration, may replace the listen port with the one the named server process is actually
 * listening on, and starts the update listener whose events UpdateEvent forwards. Each request
 * builds a fresh socket from the current configuration, checks that the target matches the role,
 * and disposes the socket afterwards. CheckSoftwareCompatibility is one specific loopback request
 * built on SendRequestAndWait.
 */
using System;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace ZENRATOR.Network
{
    class WELTEZANetwork : CoreServiceBase<WELTEZANetwork> {
        /// <summary>
        /// Subscribing goes straight to the update listener, which exists only after Init has run
        /// with EnableUpdateChannel set; before that the field is null.
        /// </summary>
        public event EventHandler<WELTEZAPacketEventArgs> UpdateEvent {
            add { _clientUpdateListener.ClientUpdateEvent += value; }
            remove { _clientUpdateListener.ClientUpdateEvent -= value; }
        }

        public NetworkConfig Config { get; private set; }
        private ClientUpdateListener _clientUpdateListener = null;
        /// <summary>
        /// The private constructor keeps other code from creating instances directly.
        /// </summary>
        private WELTEZANetwork() { }

        /// <summary>
        /// Init writes into the config object it is given, so a switched port is also visible to
        /// anyone else holding that object. It always returns true.
        /// </summary>
        public bool Init(NetworkConfig config) {
            Config = config;
            if(!string.IsNullOrEmpty(Config.ServerProcessName)) {
                // Only a positive port that differs from the configured one replaces it; e.g.
                // configured 5000 and found 5123 means later sockets use 5123, while a found 0
                // keeps 5000.
                int port = NetworkHelper.GetLoopbackServerListeningPort(Config.ServerProcessName);
                if(port > 0 && port != Config.ServerListenPort) {
                    Logger.log_info("Switch server port to " + port, "WELTEZANetwork", "Init");
                    Config.ServerListenPort = port;
                }
            }

            if(Config.EnableUpdateChannel) {
                // The listener is created once and reused on later Init calls, but Start runs on
                // every call; its role comes from the config of the first creating call.
                if(_clientUpdateListener == null)
                    _clientUpdateListener = new ClientUpdateListener(Config.Role);
                _clientUpdateListener.Start();
            }

            return true;
        }

        // check software version w/ tcp
        public VersionCheckResult CheckSoftwareCompatibility(Version clientVersion, Version matchServerVersion, Version minimumSupportedServerVersion) {
            // Stays null when the request fails with any error other than INVALID_CORE_COMMAND, or
            // when the reply lacks or garbles any of the CVC, SVC, SV1, SV2 or SV3 attributes.
            // Because the target is loopback, a role other than LocalMachine fails the role check
            // and also yields null.
            VersionCheckResult result = null;

            WELTEZAXml versionCheckXml = new WELTEZAXml(WELTEZAXml.ActionType.REQUEST);
            versionCheckXml.ContractName = "NetworkCore";

            XElement element = new XElement("Command");
            element.SetAttributeValue("V", "Compatible");
            element.SetAttributeValue("V1", clientVersion.ToString());
            element.SetAttributeValue("V2", matchServerVersion.ToString());
            element.SetAttributeValue("V3", minimumSupportedServerVersion.ToString());
            versionCheckXml.ActionContent = element;

            NetworkRequestResult versionCheckResult = SendRequestAndWait(IPAddress.Loopback, versionCheckXml, null, null, null);
            if(versionCheckResult.Result) {
                try {
                    XElement versionCheckResultXml = versionCheckResult.ReplyXml.ActionContent;
                    // The status attributes are parsed as bytes and cast to VersionCheckStatus;
                    // the SV attributes must be dotted version strings such as 1.2.0.0.
                    VersionCheckStatus clientStatus = (VersionCheckStatus)byte.Parse(versionCheckResultXml.Attribute("CVC").Value);
                    VersionCheckStatus serverStatus = (VersionCheckStatus)byte.Parse(versionCheckResultXml.Attribute("SVC").Value);
                    Version serverVersion = new Version(versionCheckResultXml.Attribute("SV1").Value);
                    Version serverMatchClientVersion = new Version(versionCheckResultXml.Attribute("SV2").Value);
                    Version serverMinimumSupportedClientVersion = new Version(versionCheckResultXml.Attribute("SV3").Value);

                    result = new VersionCheckResult(clientStatus, serverStatus, serverVersion, serverMatchClientVersion, serverMinimumSupportedClientVersion);
                }
                catch(Exception) { }
            }
            else if(versionCheckResult.Error == NetworkError.INVALID_CORE_COMMAND) {
                // A server that answers with INVALID_CORE_COMMAND yields client COMPATIBLE and
                // server INCOMPATIBLE rather than null.
                result = new VersionCheckResult(VersionCheckStatus.COMPATIBLE, VersionCheckStatus.INCOMPATIBLE);
            }
            return result;
        }

        // send request w/ tcp
        public NetworkRequestResult SendRequest(IPAddress target, WELTEZAXml request, byte[] buffer, IProgress<double> sendProgress) {
            // Sends without waiting for a reply; the last Send argument is true here and false in
            // SendRequestAndWait. Success means only that the send completed.
            NetworkRequestResult result = new NetworkRequestResult();
            // A LocalMachine role must target loopback, and every other role must target a
            // non-loopback address. The test is by reference, so only the IPAddress.Loopback
            // instance itself counts, not an equal address object built elsewhere.
            if((Config.Role == IdentifyRole.LocalMachine) != ReferenceEquals(target, IPAddress.Loopback)) {
                result.Error = NetworkError.INVALID_REQUEST_ROLE;
                return result;
            }

            // The socket is created before the try and disposed after it, so the connect, send and
            // exception paths all release it.
            WELTEZAClientSocket client = CreateWELTEZASocket(target);
            try {
                if(client.Connect()) {
                    if(client.Send(Encoding.UTF8.GetBytes(WELTEZAXml.Serialize(request)), buffer, sendProgress, true)) {
                        result.Result = true;
                    } else {
                        result.Error = NetworkError.SEND_REQUEST_FAILED;
                    }
                } else {
                    result.Error = NetworkError.CONNECT_FAILED;
                }
            } catch(Exception) {
                result.Error = NetworkError.UNKNOWN;
            }

            client.Dispose();
            client = null;

            return result;
        }

        /// <summary>
        /// Between the send and the reply, the server may send other messages; each one's
        /// DefaultProgressValue goes to serviceProgress, and the loop keeps receiving until a
        /// TYPE_REPLY arrives.
        /// </summary>
        public NetworkRequestResult SendRequestAndWait(IPAddress target, WELTEZAXml request, byte[] buffer, IProgress<double> sendProgress, IProgress<double> serviceProgress) {
            NetworkRequestResult result = new NetworkRequestResult();
            if((Config.Role == IdentifyRole.LocalMachine) != ReferenceEquals(target, IPAddress.Loopback)) {
                result.Error = NetworkError.INVALID_REQUEST_ROLE;
                return result;
            }

            WELTEZAClientSocket client = CreateWELTEZASocket(target);
            try {
                if(client.Connect()) {
                    if(client.Send(Encoding.UTF8.GetBytes(WELTEZAXml.Serialize(request)), buffer, sendProgress, false)) {
                        ClientSocketReceiveResult replyResult = client.Receive();
                        while(replyResult.ReceiveType != ReceiveContentType.TYPE_REPLY) {
                            if(serviceProgress != null)
                                serviceProgress.Report(replyResult.DefaultProgressValue);

                            replyResult = client.Receive();
                        }

                        // An ERR reply is received but turned into a failure whose code is read
                        // from the reply's content text, with unparsable text read as 0; a number
                        // with no matching NetworkError member becomes UNKNOWN.
                        if(replyResult.Result) {
                            result.ReplyXml = WELTEZAXml.Deserialize(Encoding.UTF8.GetString(replyResult.XmlBuffer));
                            result.ReplyBuffer = replyResult.BinaryBuffer;
                            result.Result = true;
                            if(result.ReplyXml.Action == WELTEZAXml.ActionType.ERR) {
                                result.Result = false;

                                int err = 0;
                                int.TryParse(result.ReplyXml.ActionContent.Value, out err);
                                result.Error = Enum.IsDefined(typeof(NetworkError), err) ? (NetworkError)err : NetworkError.UNKNOWN;
                            }
                        } else {
                            result.Error = NetworkError.RECEIVED_REPLY_FAILED;
                        }
                    } else {
                        result.Error = NetworkError.SEND_REQUEST_FAILED;
                    }
                } else {
                    result.Error = NetworkError.CONNECT_FAILED;
                }

            } catch(Exception) {
                result.Error = NetworkError.UNKNOWN;
            }

            client.Dispose();
            client = null;

            return result;
        }

        private WELTEZAClientSocket CreateWELTEZASocket(IPAddress target) {
            // Each socket copies the security, role, timeout, key provider and listen port from
            // Config when created, so a port switched by Init applies to every later request.
            return new WELTEZAClientSocket(target, Config.ServerListenPort) {
                EnableSecurity = Config.EnableSecurity,
                Role = Config.Role,
                ConnectTimeout = Config.ConnectTimeout,
                KeyManagerProvider = Config.KeyManagerProvider
            };
        }
    }

    /// <summary>
    /// Carries one packet's XML and binary parts to UpdateEvent handlers.
    /// </summary>
    class WELTEZAPacketEventArgs {
        public WELTEZAXml XmlContent { get; private set; }
        public byte[] BinaryContent { get; private set; }

        public WELTEZAPacketEventArgs(WELTEZAXml content, byte[] buffer) {
            XmlContent = content;
            BinaryContent = buffer;
        }
    }
}
