// Stand-in for the background service: the module list (contract Core).
using System.Linq;
using System.Xml.Linq;

namespace WELTEZAService
{
    /// <summary>
    /// &lt;Commands&gt;&lt;Cmd&gt;GetUISettings&lt;/Cmd&gt;&lt;/Commands&gt; is answered with the
    /// settings file's UISettings document, HideSecurityGuard as it stands now.
    /// </summary>
    internal class CoreContract : ServiceContract
    {
        private readonly XElement _uiSettings;

        public CoreContract(XElement uiSettings)
        {
            _uiSettings = uiSettings;
        }

        public override string Name
        {
            get { return "Core"; }
        }

        public override bool IsCore
        {
            get { return true; }
        }

        /// <summary>
        /// "1" hides the Security Guard gadget; SecurityGuard's SetUIVisibility sets it.
        /// </summary>
        public string HideSecurityGuard
        {
            get { return (string)_uiSettings.Element("HideSecurityGuard"); }
            set { _uiSettings.SetElementValue("HideSecurityGuard", value); }
        }

        public override XElement Handle(XElement request)
        {
            if (!request.Elements("Cmd").Any(cmd => cmd.Value == "GetUISettings"))
            {
                return null;
            }

            return new XElement(_uiSettings);
        }
    }
}
