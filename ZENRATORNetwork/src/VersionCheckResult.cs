using System;

namespace ZENRATOR.Network
{
    /// <summary>
    /// Sent as a byte: the service's CVC (is this client compatible with it) and SVC (is it
    /// compatible with this client).
    /// </summary>
    internal enum VersionCheckStatus : byte
    {
        COMPATIBLE      = 0,
        INCOMPATIBLE    = 1,
    }

    /// <summary>
    /// The versions stay null when the service did not report them (a service that does not know
    /// the version check).
    /// </summary>
    internal class VersionCheckResult
    {
        public VersionCheckStatus ClientStatus { get; private set; }
        public VersionCheckStatus ServerStatus { get; private set; }
        public Version ServerVersion { get; private set; }
        public Version ServerMatchClientVersion { get; private set; }
        public Version ServerMinimumSupportedClientVersion { get; private set; }

        public VersionCheckResult(VersionCheckStatus clientStatus, VersionCheckStatus serverStatus)
        {
            ClientStatus = clientStatus;
            ServerStatus = serverStatus;
        }

        public VersionCheckResult(VersionCheckStatus clientStatus, VersionCheckStatus serverStatus, Version serverVersion, Version serverMatchClientVersion, Version serverMinimumSupportedClientVersion)
            : this(clientStatus, serverStatus)
        {
            ServerVersion = serverVersion;
            ServerMatchClientVersion = serverMatchClientVersion;
            ServerMinimumSupportedClientVersion = serverMinimumSupportedClientVersion;
        }
    }
}
