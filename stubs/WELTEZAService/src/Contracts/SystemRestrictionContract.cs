// Stand-in for the background service: the System Restriction settings (contract
// SystemRestriction). A real service locks the screen, hooks Direct3D, blocks the registry editor
// and the system time; here the four settings are only kept.
using System;
using System.Linq;
using System.Xml.Linq;

namespace WELTEZAService
{
    /// <summary>
    /// &lt;Command Name="GetSetting"/&gt; → LockScreen (with its Timeout in minutes), Hook,
    /// RegistryEditor, SystemTime, each True or False.
    /// &lt;Command Name="SetSetting"&gt; with any of Lockscreen Timeout="N", D3dhook, RegistryEditor,
    /// SystemTime → LockScreen, Directx, RegistryEditor, SystemTime: Success or Fail for each one sent.
    /// </summary>
    internal class SystemRestrictionContract : ServiceContract
    {
        private static readonly int[] LockScreenTimeouts = { 1, 2, 3, 5, 10, 15, 20, 25, 30 };

        private bool _lockScreen = false;
        private int _lockScreenTimeout = 5;
        private bool _d3dHook = false;
        private bool _registryEditor = false;
        private bool _systemTime = false;

        /// <summary>
        /// Raised with GetSetting's reply whenever a setting changes.
        /// </summary>
        public event Action<XElement> Changed;

        public override string Name
        {
            get { return "SystemRestriction"; }
        }

        public bool LockScreen
        {
            get { return _lockScreen; }
        }

        public bool SystemTime
        {
            get { return _systemTime; }
        }

        public override XElement Handle(XElement request)
        {
            switch ((string)request.Attribute("Name"))
            {
                case "GetSetting":
                    return Settings();
                case "SetSetting":
                    return Apply(request);
                default:
                    return null;
            }
        }

        /// <summary>
        /// The settings in SetSetting's form, as Security Guard's settings document holds them.
        /// </summary>
        public XElement Export()
        {
            return new XElement(Name,
                new XElement("Lockscreen", new XAttribute("Timeout", _lockScreenTimeout), _lockScreen.ToString()),
                new XElement("D3dhook", _d3dHook.ToString()),
                new XElement("RegistryEditor", _registryEditor.ToString()),
                new XElement("SystemTime", _systemTime.ToString()));
        }

        /// <summary>
        /// A value that is not a boolean, or a timeout that is not one of the lock-screen choices,
        /// fails and leaves that setting as it was.
        /// </summary>
        public XElement Apply(XElement settings)
        {
            XElement before = Settings();
            XElement reply = Reply();
            foreach (XElement setting in settings.Elements())
            {
                bool value;
                bool valid = bool.TryParse(setting.Value, out value);
                switch (setting.Name.LocalName)
                {
                    case "Lockscreen":
                        int timeout;
                        valid &= int.TryParse((string)setting.Attribute("Timeout"), out timeout) && LockScreenTimeouts.Contains(timeout);
                        if (valid)
                        {
                            _lockScreen = value;
                            _lockScreenTimeout = timeout;
                        }
                        reply.Add(new XElement("LockScreen", Outcome(valid)));
                        break;
                    case "D3dhook":
                        _d3dHook = valid ? value : _d3dHook;
                        reply.Add(new XElement("Directx", Outcome(valid)));
                        break;
                    case "RegistryEditor":
                        _registryEditor = valid ? value : _registryEditor;
                        reply.Add(new XElement("RegistryEditor", Outcome(valid)));
                        break;
                    case "SystemTime":
                        _systemTime = valid ? value : _systemTime;
                        reply.Add(new XElement("SystemTime", Outcome(valid)));
                        break;
                }
            }

            XElement after = Settings();
            if (!XNode.DeepEquals(before, after) && Changed != null)
            {
                Changed(after);
            }
            return reply;
        }

        private XElement Settings()
        {
            return Reply(
                new XElement("LockScreen", new XAttribute("Timeout", _lockScreenTimeout), _lockScreen.ToString()),
                new XElement("Hook", _d3dHook.ToString()),
                new XElement("RegistryEditor", _registryEditor.ToString()),
                new XElement("SystemTime", _systemTime.ToString()));
        }
    }
}
