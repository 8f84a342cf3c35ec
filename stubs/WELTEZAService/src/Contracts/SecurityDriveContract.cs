// Stand-in for the background service: Security Drive (contract SecurityDrive). A real service
// creates an encrypted virtual drive on a disk; here the drive, its disk and its password are only
// kept in memory.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace WELTEZAService
{
    /// <summary>
    /// Requests are &lt;Request&gt;&lt;Command&gt;...&lt;/Command&gt; with their values as
    /// further children; replies hold &lt;Message&gt; (Success or Fail, True or False, or a
    /// stored value), GetDriveLetter one &lt;DriveLetter&gt; per disk.
    /// </summary>
    internal class SecurityDriveContract : ServiceContract
    {
        /// <summary>
        /// The disks of the stand-in's machine a secure drive can be made on.
        /// </summary>
        private static readonly string[] Disks = { "Local Disk (C:)" };

        private readonly Dictionary<string, string> _config = new Dictionary<string, string>();
        private string _newPassword = null;
        private string _driveDisk = null;
        private string _password = null;

        public override string Name
        {
            get { return "SecurityDrive"; }
        }

        public override XElement Handle(XElement request)
        {
            string password = (string)request.Element("Password");
            bool passwordMatches = (_driveDisk != null && password == _password);
            switch ((string)request.Element("Command"))
            {
                case "ReadConfig":
                    string value;
                    _config.TryGetValue((string)request.Element("key"), out value);
                    return Message(value ?? "");
                case "WriteConfig":
                    _config[(string)request.Element("key")] = (string)request.Element("data");
                    return Message(Outcome(true));
                case "IsSupportTPM":
                    // The stand-in's machine has no TPM.
                    return Message(false.ToString());
                case "GetDriveLetter":
                    return Reply(Disks.Select(d => new XElement("DriveLetter", d)));
                case "SetPassword":
                    // The password of the drive the next Create makes.
                    string newPassword = (string)request.Element("NewPassword");
                    if (_driveDisk == null && !string.IsNullOrEmpty(newPassword))
                    {
                        _newPassword = newPassword;
                        return Message(Outcome(true));
                    }
                    return Message(Outcome(false));
                case "Create":
                    string disk = Disks.FirstOrDefault(d => d.EndsWith("(" + (string)request.Element("DriveLetter") + ":)"));
                    if (_driveDisk == null && _newPassword != null && disk != null)
                    {
                        _driveDisk = disk;
                        _password = _newPassword;
                        _newPassword = null;
                        return Message(Outcome(true));
                    }
                    return Message(Outcome(false));
                case "CheckPassword":
                    return Message(passwordMatches.ToString());
                case "Delete":
                    if (passwordMatches)
                    {
                        _driveDisk = null;
                        _password = null;
                    }
                    return Message(Outcome(passwordMatches));
                case "ResetPassword":
                    string resetPassword = (string)request.Element("NewPassword");
                    bool reset = (_driveDisk != null && (string)request.Element("OldPassword") == _password && !string.IsNullOrEmpty(resetPassword));
                    if (reset)
                    {
                        _password = resetPassword;
                    }
                    return Message(Outcome(reset));
                default:
                    return null;
            }
        }
    }
}
