using ZENRATOR.Services;

namespace ZENRATOR.Network
{
    /// <summary>
    /// How WELTEZANetwork reaches the service. The defaults are the service's: it listens on
    /// loopback port 16842 and its process is named WELTEZAService.
    /// </summary>
    internal class NetworkConfig
    {
        public string ServerProcessName { get; set; } = "WELTEZAService";
        public int ServerListenPort { get; set; } = 16842;
        public bool EnableUpdateChannel { get; set; } = false;
        public IdentifyRole Role { get; set; } = IdentifyRole.LocalMachine;
        public bool EnableSecurity { get; set; } = false;

        /// <summary>
        /// Milliseconds.
        /// </summary>
        public int ConnectTimeout { get; set; } = 5 * 1000;
        public IKeyManagerProvider KeyManagerProvider { get; set; } = null;
    }
}
