// Stand-in for the background service: the version check (contract NetworkCore).
using System;
using System.Xml.Linq;
using ZENRATOR.Network;

namespace WELTEZAService
{
    /// <summary>
    /// &lt;Command V="Compatible" V1="client" V2="server the client matches" V3="oldest server the
    /// client supports"/&gt; is answered with CVC (this client against the oldest client served
    /// here), SVC (this service against V3) and this service's versions SV1, SV2, SV3.
    /// </summary>
    internal class NetworkCoreContract : ServiceContract
    {
        private static readonly Version ServerVersion = new Version(2, 0, 7, 0);
        private static readonly Version MatchClientVersion = new Version(2, 0, 7, 0);
        private static readonly Version MinimumSupportedClientVersion = new Version(2, 0, 0, 0);

        public override string Name
        {
            get { return "NetworkCore"; }
        }

        public override bool IsCore
        {
            get { return true; }
        }

        public override XElement Handle(XElement request)
        {
            if ((string)request.Attribute("V") != "Compatible")
            {
                return null;
            }

            Version clientVersion = new Version((string)request.Attribute("V1"));
            Version minimumServerVersion = new Version((string)request.Attribute("V3"));
            return Reply(
                new XAttribute("CVC", (byte)Status(clientVersion >= MinimumSupportedClientVersion)),
                new XAttribute("SVC", (byte)Status(ServerVersion >= minimumServerVersion)),
                new XAttribute("SV1", ServerVersion),
                new XAttribute("SV2", MatchClientVersion),
                new XAttribute("SV3", MinimumSupportedClientVersion));
        }

        private static VersionCheckStatus Status(bool compatible)
        {
            return compatible ? VersionCheckStatus.COMPATIBLE : VersionCheckStatus.INCOMPATIBLE;
        }
    }
}
