using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Xml.Linq;
using Xunit;
using ZENRATOR;
using ZENRATOR.Network;

namespace WELTEZA.Tests
{
    [Collection("Service")]
    public class NetworkTests
    {
        public NetworkTests(ServiceFixture service)
        {
            service.Server.Reset();
        }

        static WELTEZAXml Request(string contract, XElement content)
        {
            // Builds a REQUEST envelope carrying the contract name and the command element.
            return new WELTEZAXml(WELTEZAXml.ActionType.REQUEST) { ContractName = contract, ActionContent = content };
        }

        static NetworkRequestResult SendAndWait(string contract, XElement content)
        {
            // Sends to loopback, where the shared service listens on the port configured by the
            // fixture, and blocks until the reply arrives.
            return WELTEZANetwork.Instance.SendRequestAndWait(IPAddress.Loopback, Request(contract, content), null, null, null);
        }

        [Fact]
        public void RequestGetsTheServicesReply()
        {
            NetworkRequestResult result = SendAndWait("Core", new XElement("Commands", new XElement("Cmd", "GetUISettings")));

            Assert.True(result.Result);
            Assert.Equal(WELTEZAXml.ActionType.REPLY, result.ReplyXml.Action);
            Assert.Equal("Core", result.ReplyXml.ContractName);
            // The converted result exposes the reply content itself, so navigation starts at
            // Security rather than going through ActionContent as on the raw reply.
            WELTEZARequestResult gadgetResult = result.ToWELTEZARequestResult();
            Assert.NotNull(gadgetResult.ReplyXml.Element("Security").Element("SecurityGuard").Element("SystemRestriction"));
            // The shared service's reset state reports "0", unlike the settings file the console
            // tests feed their private server.
            Assert.Equal("0", gadgetResult.ReplyXml.Element("HideSecurityGuard").Value);
        }

        [Fact]
        public void RequestSentWithoutWaitingIsDoneBeforeTheNext()
        {
            XElement write = new XElement("Request", new XElement("Command", "WriteConfig"), new XElement("key", "SDPage"), new XElement("data", "2"));
            // A request sent without waiting succeeds with no reply. The blocking read right after
            // still sees "2", which shows the write was handled before the next request.
            NetworkRequestResult sent = WELTEZANetwork.Instance.SendRequest(IPAddress.Loopback, Request("SecurityDrive", write), null, null);
            NetworkRequestResult read = SendAndWait("SecurityDrive", new XElement("Request", new XElement("Command", "ReadConfig"), new XElement("key", "SDPage")));

            Assert.True(sent.Result);
            Assert.Null(sent.ReplyXml);
            Assert.Equal("2", read.ReplyXml.ActionContent.Element("Message").Value);
        }

        [Fact]
        public void ErrReplyBecomesItsNetworkError()
        {
            // The service answers an unknown contract with an error reply. That reply becomes
            // PLUGIN_NO_SUPPORT, and the conversion keeps the failure.
            NetworkRequestResult result = SendAndWait("NoSuchContract", new XElement("Command"));

            Assert.False(result.Result);
            Assert.Equal(NetworkError.PLUGIN_NO_SUPPORT, result.Error);
            Assert.False(result.ToWELTEZARequestResult().Result);
        }

        [Fact]
        public void CheckSoftwareCompatibilityTellsAClientTooOld()
        {
            Version version = new Version(2, 0, 7, 0);
            VersionCheckResult current = WELTEZANetwork.Instance.CheckSoftwareCompatibility(version, version, version);
            VersionCheckResult old = WELTEZANetwork.Instance.CheckSoftwareCompatibility(new Version(1, 0, 0, 0), version, version);

            Assert.Equal(VersionCheckStatus.COMPATIBLE, current.ClientStatus);
            Assert.Equal(VersionCheckStatus.COMPATIBLE, current.ServerStatus);
            Assert.Equal(version, current.ServerVersion);
            Assert.Equal(VersionCheckStatus.INCOMPATIBLE, old.ClientStatus);
            Assert.Equal(VersionCheckStatus.COMPATIBLE, old.ServerStatus);
        }

        [Fact]
        public void PushedUpdateReachesUpdateEventAfterAListenerRestart()
        {
            // A second Init restarts the update listener on the same port.
            WELTEZANetwork.Instance.Init(WELTEZANetwork.Instance.Config);
            // UpdateEvent fires on the listener's thread, so updates are handed over through a
            // blocking collection that the test waits on for up to 10 seconds.
            BlockingCollection<WELTEZAPacketEventArgs> updates = new BlockingCollection<WELTEZAPacketEventArgs>();
            EventHandler<WELTEZAPacketEventArgs> handler = (sender, e) =>
            {
                // Only SystemRestriction updates count, so pushes for other contracts cannot
                // satisfy the wait.
                if (e.XmlContent.ContractName == "SystemRestriction")
                {
                    updates.Add(e);
                }
            };
            WELTEZANetwork.Instance.UpdateEvent += handler;
            try
            {
                // Changing a SystemRestriction setting makes the service push an UPDATE with the
                // new value. XElement writes the bool true as "True".
                SendAndWait("SystemRestriction", new XElement("Command", new XAttribute("Name", "SetSetting"), new XElement("RegistryEditor", true)));

                WELTEZAPacketEventArgs update;
                Assert.True(updates.TryTake(out update, 10000));
                Assert.Equal(WELTEZAXml.ActionType.UPDATE, update.XmlContent.Action);
                Assert.Equal("True", update.XmlContent.ActionContent.Element("RegistryEditor").Value);
            }
            finally
            {
                // The singleton outlives the test, so the handler is removed even when an
                // assertion fails.
                WELTEZANetwork.Instance.UpdateEvent -= handler;
            }
        }

        [Fact]
        public void NoServiceListeningGivesTheConnectError()
        {
            // With the service port pointed at a closed port, the request fails with
            // CONNECT_FAILED instead of throwing.
            NetworkRequestResult result = ServiceFixture.WithServicePort(ServiceFixture.ClosedPort(),
                () => SendAndWait("Core", new XElement("Commands", new XElement("Cmd", "GetUISettings"))));

            Assert.False(result.Result);
            Assert.Equal(NetworkError.CONNECT_FAILED, result.Error);
        }

        /// <summary>
        /// Gives a test the receive a subclass of ClientSocket uses.
        /// </summary>
        class OffsetReceiver : ClientSocket
        {
            public OffsetReceiver(TcpClient client)
            {
                // Wraps an already accepted socket, so the test needs no connect logic of
                // ClientSocket.
                SetSocket(client);
            }

            public void Receive(byte[] buffer, int offset, int size)
            {
                // Exposes the protected ReceiveData so the test can call it.
                ReceiveData(buffer, offset, size);
            }
        }

        [Fact]
        public void ReceiveDataFillsTheBufferFromTheGivenOffset()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                using (TcpClient sender = new TcpClient())
                {
                    sender.Connect((IPEndPoint)listener.LocalEndpoint);
                    using (OffsetReceiver receiver = new OffsetReceiver(listener.AcceptTcpClient()))
                    {
                        sender.GetStream().Write(new byte[] { 1, 2, 3 }, 0, 3);
                        byte[] buffer = { 9, 9, 0, 0, 0 };
                        // Three bytes are received at offset 2, so the two leading 9s stay
                        // untouched and the buffer becomes {9,9,1,2,3}.
                        receiver.Receive(buffer, 2, 3);
                        Assert.Equal(new byte[] { 9, 9, 1, 2, 3 }, buffer);
                    }
                }
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void TryConnectsAtTheSameTimeEachGetTheirOwnResult()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            IPEndPoint open = (IPEndPoint)listener.LocalEndpoint;
            IPEndPoint closed = new IPEndPoint(IPAddress.Loopback, ServiceFixture.ClosedPort());
            try
            {
                // Each of the 50 rounds runs a connect to the open port and one to the closed port
                // in parallel, each with a 5000 ms timeout. The open one must get a connected
                // client and the closed one must get null, so neither result can leak into the
                // other.
                for (int i = 0; i < 50; i++)
                {
                    Task<TcpClient> toOpen = Task.Run(() => TimeoutTcpClient.TryConnect(open, 5000));
                    Task<TcpClient> toClosed = Task.Run(() => TimeoutTcpClient.TryConnect(closed, 5000));
                    using (TcpClient client = toOpen.Result)
                    {
                        Assert.True(client != null && client.Connected);
                    }
                    Assert.Null(toClosed.Result);
                }
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void WELTEZAXmlRejectsMalformedMessages()
        {
            // Cases in order: an unterminated document and a wrong root element give a format
            // error. Protocol version 0.9 gives a protocol error that carries the version. A
            // message with no content element gives NullAction. Serializing without a contract
            // name gives NullContractName.
            Assert.Throws<InvalidRMXmlFormatException>(() => WELTEZAXml.Deserialize("<WELTEZA P=\"1.0\" A=\"REQUEST\" C=\"Core\"><Commands>"));
            Assert.Throws<InvalidRMXmlFormatException>(() => WELTEZAXml.Deserialize("<Other P=\"1.0\" A=\"REQUEST\" C=\"Core\"><Commands/></Other>"));
            InvalidRMXmlProtocolException protocol = Assert.Throws<InvalidRMXmlProtocolException>(() => WELTEZAXml.Deserialize("<WELTEZA P=\"0.9\" A=\"REQUEST\" C=\"Core\"><Commands/></WELTEZA>"));
            Assert.Equal("0.9", protocol.SourceProtocolVersion);
            Assert.Throws<NullActionXmlException>(() => WELTEZAXml.Deserialize("<WELTEZA P=\"1.0\" A=\"REQUEST\" C=\"Core\"/>"));
            Assert.Throws<NullContractNameException>(() => WELTEZAXml.Serialize(new WELTEZAXml(WELTEZAXml.ActionType.REQUEST) { ActionContent = new XElement("Commands") }));
        }
    }
}
