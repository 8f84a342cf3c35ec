// Stand-in for the background service: Security Guard (contract SecurityGuard), used by the
// Security Guard gadget and SecGrd. It keeps the admin password and the settings document in
// memory; import and export read and write the file path they are given.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace WELTEZAService
{
    /// <summary>
    /// Requests are &lt;Command V="..."&gt; with Password, StorePath or HideUI children. The
    /// settings document (what ExportConfig writes and ImportConfig reads) is
    /// &lt;SecurityGuardConfig&gt; holding SystemRestriction (SetSetting's form), DeviceLock,
    /// WebFilter and D3dAllowList.
    /// </summary>
    internal class SecurityGuardContract : ServiceContract
    {
        // ImportSecureConfig's result codes, numbered in the order SecGrd's SecurityGuardResultCode
        // lists them.
        private const int XmlTranformFail = 5;
        private const int InputDataFormatFail = 6;
        private const int ImportSecureSuccess = 7;
        private const int NoConfigureExist = 9;
        private const int ImportSRestrictionFail = 10;
        private const int ImportDevlockFail = 11;
        private const int ImportSecureFail = 12;

        private readonly CoreContract _core;
        private readonly SystemRestrictionContract _systemRestriction;
        private string _password = null;
        private bool _resetVerified = false;
        private readonly XElement _modules = new XElement("SecurityGuardConfig", new XElement("DeviceLock"), new XElement("WebFilter"), new XElement("D3dAllowList"));
        private XElement _imported = null;

        public SecurityGuardContract(CoreContract core, SystemRestrictionContract systemRestriction)
        {
            _core = core;
            _systemRestriction = systemRestriction;
        }

        public override string Name
        {
            get { return "SecurityGuard"; }
        }

        public override XElement Handle(XElement request)
        {
            string password = (string)request.Element("Password");
            string storePath = (string)request.Element("StorePath");
            bool passwordMatches = (_password != null && password == _password);
            switch ((string)request.Attribute("V"))
            {
                case "HasPwd":
                    // The hint can't be set from any caller, so it stays empty.
                    return Reply(new XElement("HasPwd", (_password != null).ToString()), new XElement("Hint", ""));
                case "SetPassword":
                    return Reply(SetPassword(password, _password == null).ToString());
                case "Verify":
                    return Reply(passwordMatches.ToString());
                case "ResetVerify":
                    // A right password here lets the next ResetPassword set a new one.
                    _resetVerified = passwordMatches;
                    return Reply(passwordMatches.ToString());
                case "ResetPassword":
                    bool reset = SetPassword(password, _resetVerified);
                    _resetVerified = false;
                    return Reply(reset.ToString());
                case "SetUIVisibility":
                    if (passwordMatches)
                    {
                        _core.HideSecurityGuard = bool.Parse(request.Element("HideUI").Value) ? "1" : "0";
                    }
                    return Reply(new XElement("Password", passwordMatches.ToString()));
                case "ImportConfig":
                    XElement document = Load(storePath);
                    if (passwordMatches && document != null)
                    {
                        _imported = document;
                    }
                    return Reply(new XElement("Password", passwordMatches.ToString()), new XElement("StorePath", (document != null).ToString()));
                case "ExportConfig":
                    bool canWrite = CanWrite(storePath);
                    if (passwordMatches && canWrite)
                    {
                        Document().Save(storePath);
                    }
                    return Reply(new XElement("Password", passwordMatches.ToString()), new XElement("StorePath", canWrite.ToString()));
                case "SetSystemGuardConfig":
                    return ApplyImported();
                case "GetSystemGuardConfig":
                    return Reply(Document());
                case "SetD3dAllowListConfig":
                    return Reply(new XElement("SystemRestrictionResult", ApplyModule("D3dAllowList") ? "0" : "1"));
                case "GetD3dAllowListConfig":
                    return Reply(new XElement(_modules.Element("D3dAllowList")));
                case "ImportSecureConfig":
                    return Reply(ImportSecure(storePath));
                default:
                    return null;
            }
        }

        private bool SetPassword(string password, bool allowed)
        {
            if (!allowed || string.IsNullOrEmpty(password))
            {
                return false;
            }

            _password = password;
            return true;
        }

        private XElement Document()
        {
            return new XElement("SecurityGuardConfig", _systemRestriction.Export(), _modules.Elements());
        }

        private static XElement Load(string path)
        {
            try
            {
                XElement document = XElement.Load(path);
                return (document.Name == "SecurityGuardConfig") ? document : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static bool CanWrite(string path)
        {
            try
            {
                return Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(path)));
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Takes a module's part of the imported document; false when there is none.
        /// </summary>
        private bool ApplyModule(string module)
        {
            XElement part = (_imported != null) ? _imported.Element(module) : null;
            if (part != null)
            {
                _modules.Element(module).ReplaceWith(new XElement(part));
            }
            return part != null;
        }

        /// <summary>
        /// Puts the imported document's SystemRestriction, DeviceLock and WebFilter parts in force.
        /// A result of 0 is success; the restart results tell whether a lock screen or system time
        /// change waits for the next start.
        /// </summary>
        private XElement ApplyImported()
        {
            XElement systemRestriction = (_imported != null) ? _imported.Element(_systemRestriction.Name) : null;
            bool lockScreen = _systemRestriction.LockScreen;
            bool systemTime = _systemRestriction.SystemTime;
            string[] failed = (systemRestriction != null)
                ? _systemRestriction.Apply(systemRestriction).Elements().Where(e => e.Value != Outcome(true)).Select(e => e.Name.LocalName).ToArray()
                : new[] { "no SystemRestriction settings" };
            bool deviceLock = ApplyModule("DeviceLock");
            bool webFilter = ApplyModule("WebFilter");
            return Reply(
                new XElement("SystemRestrictionResult", (failed.Length == 0) ? "0" : "1"),
                new XElement("DeviceLockResult", deviceLock ? "0" : "1"),
                new XElement("WebFilterResult", webFilter ? "0" : "1"),
                new XElement("SystemRestrictionErrorContent", string.Join(", ", failed)),
                new XElement("DeviceLockErrorContent", deviceLock ? "" : "no DeviceLock settings"),
                new XElement("WebFilterErrorContent", webFilter ? "" : "no WebFilter settings"),
                new XElement("SystemRestrictionRestartLockScreenResult", (lockScreen != _systemRestriction.LockScreen).ToString()),
                new XElement("SystemRestrictionRestartSystemRestrictionResult", (systemTime != _systemRestriction.SystemTime).ToString()));
        }

        /// <summary>
        /// The file is a settings document encrypted as EncryptedConf does it (AES-256-CBC, key
        /// MD5‖MD5 and IV MD5 of the password), with the admin password.
        /// </summary>
        private int ImportSecure(string path)
        {
            if (!File.Exists(path))
            {
                return NoConfigureExist;
            }
            if (_password == null)
            {
                return InputDataFormatFail;
            }

            string text;
            try
            {
                byte[] data = File.ReadAllBytes(path);
                using (Aes aes = Aes.Create())
                using (MD5 md5 = MD5.Create())
                {
                    byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(_password));
                    aes.Key = hash.Concat(hash).ToArray();
                    aes.IV = hash;
                    text = Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
                }
            }
            catch (CryptographicException)
            {
                return InputDataFormatFail;
            }

            try
            {
                _imported = XElement.Parse(text);
            }
            catch (Exception)
            {
                return XmlTranformFail;
            }

            XElement results = ApplyImported();
            bool systemRestriction = results.Element("SystemRestrictionResult").Value == "0";
            bool deviceLock = results.Element("DeviceLockResult").Value == "0";
            if (systemRestriction && deviceLock)
            {
                return ImportSecureSuccess;
            }
            return systemRestriction ? ImportDevlockFail : (deviceLock ? ImportSRestrictionFail : ImportSecureFail);
        }
    }
}
