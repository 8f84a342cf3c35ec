// Stand-in for the background service: Security Flash (contract SecurityFlash). A real service
// formats a USB key, makes a protected drive on it and copies the unlock program there; here the
// keys and what was done to them are only kept in memory.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace WELTEZAService
{
    /// <summary>
    /// Requests are &lt;Request&gt;&lt;Command&gt;...&lt;/Command&gt; with DriveLetter or
    /// NewPassword; replies hold &lt;Message&gt; (Success or Fail, True or False), GetDriveLetter
    /// one &lt;DriveLetter&gt; per USB key. A key is formatted, then made secure with the password
    /// SetPassword gave, then gets the unlock program.
    /// </summary>
    internal class SecurityFlashContract : ServiceContract
    {
        /// <summary>
        /// The USB keys plugged into the stand-in's machine.
        /// </summary>
        private static readonly string[] UsbKeys = { "USB Drive (E:)" };

        private readonly HashSet<string> _formatted = new HashSet<string>();
        private readonly Dictionary<string, string> _securedPasswords = new Dictionary<string, string>();
        private readonly HashSet<string> _withUnlockProgram = new HashSet<string>();
        private string _newPassword = null;

        public override string Name
        {
            get { return "SecurityFlash"; }
        }

        public override XElement Handle(XElement request)
        {
            string key = UsbKeys.FirstOrDefault(k => k.EndsWith("(" + (string)request.Element("DriveLetter") + ":)"));
            bool success = false;
            switch ((string)request.Element("Command"))
            {
                case "IsUsbLocked":
                    // The stand-in's machine does not block writing to USB keys.
                    return Message(false.ToString());
                case "IsSupportTPM":
                    return Message(false.ToString());
                case "GetDriveLetter":
                    return Reply(UsbKeys.Select(k => new XElement("DriveLetter", k)));
                case "FormatUsb":
                    if (key != null)
                    {
                        _formatted.Add(key);
                        _securedPasswords.Remove(key);
                        _withUnlockProgram.Remove(key);
                        success = true;
                    }
                    break;
                case "SetPassword":
                    _newPassword = (string)request.Element("NewPassword");
                    success = !string.IsNullOrEmpty(_newPassword);
                    break;
                case "Create":
                    if (key != null && _formatted.Contains(key) && !_securedPasswords.ContainsKey(key) && !string.IsNullOrEmpty(_newPassword))
                    {
                        _securedPasswords[key] = _newPassword;
                        _newPassword = null;
                        success = true;
                    }
                    break;
                case "CopyFiles":
                    success = (key != null && _securedPasswords.ContainsKey(key));
                    if (success)
                    {
                        _withUnlockProgram.Add(key);
                    }
                    break;
                default:
                    return null;
            }
            return Message(Outcome(success));
        }
    }
}
