using System;
using System.Net;
using System.Net.Sockets;
using WELTEZAService;
using Xunit;
using ZENRATOR.Network;

namespace WELTEZA.Tests
{
    /// <summary>
    /// Test classes that talk to the service join [Collection("Service")]: they share one
    /// stand-in service on a free loopback port and the process-wide WELTEZANetwork, initialised
    /// once towards it with the update channel (port 16843) open.
    /// </summary>
    [CollectionDefinition("Service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture>
    {
    }

    public class ServiceFixture : IDisposable
    {
        /// <summary>
        /// Its Reset() gives a test a freshly started service's state.
        /// </summary>
        public ServiceServer Server { get; private set; }

        public ServiceFixture()
        {
            Server = new ServiceServer(0);
            Server.Start();
            // No process name: the port is this server's, not that of a service running elsewhere.
            WELTEZANetwork.Instance.Init(new NetworkConfig { ServerProcessName = null, ServerListenPort = Server.Port, EnableUpdateChannel = true });
        }

        public void Dispose()
        {
            Server.Stop();
        }

        /// <summary>
        /// A loopback port nothing listens on.
        /// </summary>
        public static int ClosedPort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// Runs the action with WELTEZANetwork pointed at the port, then points it back.
        /// </summary>
        public static T WithServicePort<T>(int port, Func<T> action)
        {
            NetworkConfig config = WELTEZANetwork.Instance.Config;
            int servicePort = config.ServerListenPort;
            config.ServerListenPort = port;
            try
            {
                return action();
            }
            finally
            {
                config.ServerListenPort = servicePort;
            }
        }
    }
}
