// Stand-in for the background service: listens on loopback and answers each connection's request
// with the network library's own framing and envelope. Its state lives in memory only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using ZENRATOR.Network;

namespace WELTEZAService
{
    public class ServiceServer
    {
        private readonly object _stateLock = new object();
        private readonly int _requestedPort;
        private readonly string _settingsFile;
        private Dictionary<string, ServiceContract> _contracts;
        private TcpListener _listener = null;

        /// <summary>
        /// The port it listens on; the one it was given, or a free one when given 0.
        /// </summary>
        public int Port { get; private set; }

        /// <summary>
        /// With the settings file beside the program.
        /// </summary>
        public ServiceServer(int port)
            : this(port, Path.Combine(Path.GetDirectoryName(typeof(ServiceServer).Assembly.Location), "WELTEZAService.Settings.xml"))
        {
        }

        public ServiceServer(int port, string settingsFile)
        {
            _requestedPort = port;
            _settingsFile = settingsFile;
            Reset();
        }

        /// <summary>
        /// Forgets all that was done, as a fresh start does: no password, no drives, no restore
        /// points, the settings file read again.
        /// </summary>
        public void Reset()
        {
            lock (_stateLock)
            {
                CoreContract core = new CoreContract(XElement.Load(_settingsFile));
                SystemRestrictionContract systemRestriction = new SystemRestrictionContract();
                systemRestriction.Changed += settings => PushUpdate(new WELTEZAXml(WELTEZAXml.ActionType.UPDATE) { ContractName = systemRestriction.Name, ActionContent = settings });
                ServiceContract[] contracts =
                {
                    new NetworkCoreContract(), core, new SecurityGuardContract(core, systemRestriction), systemRestriction,
                    new SecurityDriveContract(), new SecurityFlashContract(), new SystemInformationContract(), new SystemBacktrackContract()
                };
                _contracts = contracts.ToDictionary(c => c.Name);
            }
        }

        public void Start()
        {
            _listener = new TcpListener(IPAddress.Loopback, _requestedPort);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;

            Thread acceptThread = new Thread(AcceptRequests);
            acceptThread.IsBackground = true;
            acceptThread.Start();
        }

        public void Stop()
        {
            _listener.Stop();
        }

        /// <summary>
        /// One connection at a time, in the order they arrive, so a request sent without waiting
        /// is done before the next one.
        /// </summary>
        private void AcceptRequests()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = _listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }

                try
                {
                    using (WELTEZAClientSocket socket = new WELTEZAClientSocket(client))
                    {
                        ClientSocketReceiveResult received = socket.Receive();
                        WELTEZAXml request = WELTEZAXml.Deserialize(Encoding.UTF8.GetString(received.XmlBuffer ?? new byte[0]));
                        WELTEZAXml reply = Answer(request);
                        if (!received.NoReply)
                        {
                            socket.Send(Encoding.UTF8.GetBytes(WELTEZAXml.Serialize(reply)), null, null, false);
                        }
                    }
                }
                catch (Exception)
                {
                    // A client that broke off or sent no WELTEZA message gets no answer.
                }
            }
        }

        private WELTEZAXml Answer(WELTEZAXml request)
        {
            NetworkError error = NetworkError.PLUGIN_NO_SUPPORT;
            ServiceContract contract;
            lock (_stateLock)
            {
                if (request.Action == WELTEZAXml.ActionType.REQUEST && _contracts.TryGetValue(request.ContractName, out contract))
                {
                    try
                    {
                        XElement content = contract.Handle(request.ActionContent);
                        if (content != null)
                        {
                            return new WELTEZAXml(WELTEZAXml.ActionType.REPLY) { ContractName = request.ContractName, ActionContent = content };
                        }
                        error = contract.IsCore ? NetworkError.INVALID_CORE_COMMAND : NetworkError.PLUGIN_NO_SUPPORT;
                    }
                    catch (Exception)
                    {
                        error = NetworkError.PLUGIN_REPLY_FAILED;
                    }
                }
            }
            return new WELTEZAXml(WELTEZAXml.ActionType.ERR) { ContractName = request.ContractName, ActionContent = new XElement("Error", (int)error) };
        }

        /// <summary>
        /// Sends an update to the console's update listener, if one is listening, on a new
        /// connection and without holding up the reply.
        /// </summary>
        internal void PushUpdate(WELTEZAXml update)
        {
            byte[] xml = Encoding.UTF8.GetBytes(WELTEZAXml.Serialize(update));
            ThreadPool.QueueUserWorkItem(state =>
            {
                using (WELTEZAClientSocket socket = new WELTEZAClientSocket(IPAddress.Loopback, ClientUpdateListener.ListenPort))
                {
                    try
                    {
                        if (socket.Connect())
                        {
                            socket.Send(xml, null, null, true);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            });
        }
    }
}
