/*
 * Runs a command-line tool that drives a SecurityGuard service through the local network layer.
 * Main makes sure the network singleton has a configuration and sends GetUISettings to the Core
 * contract. It then picks a handler from the argument count and the lower-cased first argument,
 * printing usage when nothing matches. Each handler sends Command elements whose V attribute names
 * the action, mostly starting with a HasPwd query and then reusing and extending the same element,
 * so later requests still carry children added earlier. Reply codes become console text through
 * ParseResultMessageInternal.
 */
using ZENRATOR.Network;
using System;
using System.IO;
using System.Timers;
using System.Xml.Linq;

namespace SecGrd
{
    class Program
    {
        static void Main(string[] args)
        {
            // Set by every branch that runs a handler; an unmatched count, unknown command or
            // missing -p marker leaves it false and falls through to the usage text.
            bool isDone = false;
            // A host that has already set the network up (the tests) keeps its configuration.
            if (WELTEZANetwork.Instance.Config == null)
            {
                WELTEZANetwork.Instance.Init(new NetworkConfig());
            }
            // Runs before any argument check, so even the usage path contacts the Core contract
            // first.
            DoInitService();
            // Two arguments mean a command plus one value; commands are lower-cased first, so
            // -Create and -CREATE both match "-create".
            if (args.Length == 2)
            {
                var cmd = args[0].ToLower();
                switch (cmd)
                {
                    case "-create":
                        DoCreatePassword(args[1]);
                        isDone = true;
                        break;

                    case "-import_secure":
                        DoImportSecure(args[1]);
                        isDone = true;
                        break;
                }
            }
            else if (args.Length == 3)
            {
                // Three arguments take the form command -p password, and the marker is lower-cased
                // too, so -P is accepted.
                var cmd = args[0].ToLower();
                var paramToken = args[1].ToLower();

                if (cmd == "-showui" && paramToken == "-p")
                {
                    // -ShowUI passes hideUI false and -HiddenUI passes true.
                    DoSwitchUI(false, args[2]);
                    isDone = true;
                }
                else if (cmd == "-hiddenui" && paramToken == "-p")
                {
                    DoSwitchUI(true, args[2]);
                    isDone = true;
                }
            }
            else if (args.Length == 4)
            {
                // Four arguments take the form command path -p password, so the marker is args[2]
                // while path and password are args[1] and args[3].
                var cmd = args[0].ToLower();
                var paramToken = args[2].ToLower();

                if (cmd == "-import" && paramToken == "-p")
                {
                    DoImportSettings(args[1], args[3]);
                    isDone = true;
                }
                else if (cmd == "-export" && paramToken == "-p")
                {
                    DoExportSettings(args[1], args[3]);
                    isDone = true;
                }
                else if (cmd == "-exportallowlist" && paramToken == "-p")
                {
                    DoExportallowlistSettings(args[1], args[3]);
                    isDone = true;

                }
                else if (cmd == "-importallowlist" && paramToken == "-p")
                {
                    DoImportallowlistSettings(args[1], args[3]);
                    isDone = true;
                }
            }

            if (!isDone)
            {
                Console.WriteLine("");
                Console.WriteLine("You can use the following command to manage SecurityGuard.");
                Console.WriteLine("--------------------------------------------------------------");
                Console.WriteLine("    SecGrd.exe -Create \"password\"");
                Console.WriteLine("    SecGrd.exe -Export file_path -p \"password\"");
                Console.WriteLine("    SecGrd.exe -Import file_path -p \"password\"");
                Console.WriteLine("    SecGrd.exe -Import_Secure file_path");
                Console.WriteLine("    SecGrd.exe -HiddenUI -p \"password\"");
                Console.WriteLine("    SecGrd.exe -ShowUI -p \"password\"");
                Console.WriteLine("--------------------------------------------------------------");
            }
        }

        /// <summary>
        /// Sends one GetUISettings command to the Core contract and waits; the returned result is
        /// not examined, so an unsuccessful reply does not stop Main from dispatching.
        /// </summary>
        static void DoInitService()
        {
            var svcProxy = new ZENRATOR.ServiceProxy("Core");
            var requestDoc = new XElement("Commands");
            requestDoc.Add(new XElement("Cmd", "GetUISettings"));

            svcProxy.SendRequestAndWait(requestDoc);
        }

        /// <summary>
        /// Sets the first password only: a HasPwd query comes first, and if the service reports a
        /// stored password the CreateFail text is printed without sending SetPassword.
        /// </summary>
        static void DoCreatePassword(string password)
        {
            var svcProxy = new ZENRATOR.ServiceProxy("SecurityGuard");
            var requestDoc = new XElement("Command");
            requestDoc.SetAttributeValue("V", "HasPwd");

            var result = svcProxy.SendRequestAndWait(requestDoc);
            // Result false means the request itself failed; the network error code is turned into
            // text and nothing further is sent.
            if (result.Result == false)
            {
                Console.WriteLine("Error :" + NetworkErrorHelper.GetNetworkErrorMessage(result.Error));
                return;
            }

            // The reply's action content must hold a HasPwd child; any value other than the exact
            // text "True" is treated as no password.
            if (result.ReplyXml.ActionContent.Element("HasPwd").Value == "True")
            {
                var message = ParseResultMessageInternal((int)SecurityGuardResultCode.CreateFail);
                System.Console.Write("{0}", message);
                return;
            }

            // The same element is reused: V switches to SetPassword and a Password child is added,
            // so the second request is a Command with V="SetPassword" holding one Password child.
            requestDoc.SetAttributeValue("V", "SetPassword");
            var passwordXml = new XElement("Password", password);
            requestDoc.Add(passwordXml);
            result = svcProxy.SendRequestAndWait(requestDoc);
            if (result.Result == false)
            {
                Console.WriteLine("Error :" + NetworkErrorHelper.GetNetworkErrorMessage(result.Error));
                return;
            }

            // Here the whole action content text, not a child element, must be exactly "True" to
            // count as success.
            if (result.ReplyXml.ActionContent.Value != "True")
            {
                var message = ParseResultMessageInternal((int)SecurityGuardResultCode.CreateFail);
                System.Console.Write("{0}", message);
                return;
            }

            var ret = ParseResultMessageInternal((int)SecurityGuardResultCode.CreateSucceeded);
            System.Console.Write("{0}", ret);
        }

        /// <summary>
        /// Sends the absolute path of a secure configuration file to ImportSecureConfig and prints
        /// the reply through ParseResultMessage. Any exception, for example from an invalid path or
        /// the network call, is printed by its message instead of propagating out of Main.
        /// </summary>
        static void DoImportSecure(string filePath)
        {
            try
            {
                var svcProxy = new ZENRATOR.ServiceProxy("SecurityGuard");
                var aes = new AES(filePath);

                var requestDoc = new XElement("Command");
                requestDoc.SetAttributeValue("V", "ImportSecureConfig");
                // Path.GetFullPath resolves a relative argument against this process's current
                // directory, so the service always receives an absolute path.
                var pathXml = new XElement("StorePath", Path.GetFullPath(filePath));
                requestDoc.Add(pathXml);

                var result = svcProxy.SendRequestAndWait(requestDoc);
                if (result.Result == false)
                {
                    Console.WriteLine("Error :" + NetworkErrorHelper.GetNetworkErrorMessage(result.Error));
                    return;
                }

                Console.WriteLine(ParseResultMessage(result.ReplyXml.ActionContent));
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception : " + e.Message);
            }

        }

        /// <summary>
        /// Imports an allow-list configuration in three steps on one reused element: HasPwd, then
        /// ImportConfig with StorePath and Password, then SetD3dAllowListConfig.
        /// </summary>
        static void DoImportallowlistSettings(string filePath, string password)
        {
            var svcProxy = new ZENRATOR.ServiceProxy("SecurityGuard");
            var requestDoc = new XElement("Command");
            requestDoc.SetAttributeValue("V", "HasPwd");

            var result = svcProxy.SendRequestAndWait(requestDoc);
            if (result.Result == false)
            {
                Console.WriteLine("Error :" + NetworkErrorHelper.GetNetworkErrorMessage(result.Error));
                return;
            }
            //check password
            if (result.ReplyXml.ActionContent.Element("HasPwd").Value == "True")
            {
                requestDoc.SetAttributeValue("V", "ImportConfig");
                var pathXml = new XElement("StorePath", Path.GetFullPath(filePath));
                requestDoc.Add(pathXml);

                var passwordXml = new XElement("Password", password);
                requestDoc.Add(passwordXml);

                result = svcProxy.SendRequestAndWait(requestDoc);
                if (result.Result == false)
                {
                    Console.WriteLine("Error :" + NetworkErrorHelper.GetNetworkErrorMessage(result.Error));
                    return;
                }
                // Both-false is tested first; testing Password or StorePath alone first would
                // report only one of the two failures. Each flag is compared with the text
                // "False", so any other value passes.
                if (result.ReplyXml.ActionContent.Element("Password").Value == "False" && result.ReplyXml.ActionContent.Element("StorePath").Value == "False")
                {
                    var message = ParseResultMessageInternal((int)SecurityGuardResultCode.BothMismatch);
                    System.Console.Write("{0}", message);
                    return;
                }

                if (result.ReplyXml.ActionContent.Element("Password").Value == "False")
                {
                    var message = ParseResultMessageInternal((int)SecurityGuardResultCode.PasswordMismatch);
                    System.Console.Write("{0}", message);
                    return;
                }

                if (result.ReplyXml.ActionContent.Element("StorePath").Value == "False")
                {
                    var message = ParseResultMessageInternal((int)SecurityGuardResultCode.FilePathNotExist);
                    System.Console.Write("{0}", message);
                    return;
                }
                var resultText = "";

                // Only V changes, so this request still carries the StorePath and Password
                // children added for ImportConfig.
                requestDoc.SetAttributeValue("V", "SetD3dAllowListConfig");
                result = svcProxy.SendRequestAndWait(requestDoc);
                if (result.Result == true)
                {
                    // A SystemRestrictionResult of "0" prints the reboot notice; any other code is
                    // printed as an error, e.g. "5" gives "SystemRestriction errorcode is 5".
                    var d3dresult = result.ReplyXml.ActionContent.Element("SystemRestrictionResult").Value;
                    if (d3dresult == "0")
                        Console.Write("{0}", "Directx 3d allow list take effect at next reboot.");
                    if (d3dresult != "0")
                    {
                        resultText = "SystemRestriction errorcode is " + d3dresult;
                        Console.Write("{0}", resultText);
                        return;
                    }
                }
                else
                {
                    Console.WriteLine("Error :" + NetworkErrorHelper.GetNetworkErrorMessage(result.Error));
                    return;
                }
            }
            else
            {
                // Reached when no password is stored at all, which is reported with the
                // wrong-password text.
                var message = ParseResultMessageInternal((int)SecurityGuardResultCode.PasswordMismatch);
                System.Console.Write("{0}", message);
            }
        }

        /// <summary>
        /// Follows the same HasPwd and ImportConfig-style checks as the allow-list import but sends
        /// ExportConfig and ends with GetD3dAllowListConfig; the resolved path is sent without any
        /// local check of the file or folder.
        /// </summary>
        static void DoExportallowlistSettings(string filePath, string password)
        {
            var svcProxy = new ZENRATOR.ServiceProxy("SecurityGuard");
            var requestDoc = new XElement("Command");
            requestDoc.SetAttributeValue("V", "HasPwd");

            var result = svcProxy.SendRequestAndWait(requestDoc);
            if (result.Result == false)
            {
                Console.WriteLine("Error :" + NetworkErrorHelper.GetNetworkErrorMessage(result.Error));
                return;
            }
            //check password
            if (result.ReplyXml.ActionContent.Element("HasPwd").Value == "True")
            {
                requestDoc.SetAttributeValue("V", "ExportConfig");
                var pathXml = new XElement("StorePath", Path.GetFullPath(filePath));
                requestDoc.Add(pathXml);

                var passwordXml = new XElement("Password", password);
                requestDoc.Add(passwordXml);
                result = svcProxy.SendRequestAndWait(requestDoc);
                if (result.Result == false)
                {
                    Console.WriteLine("Error :" + NetworkErrorHelper.GetNetworkErrorMessage(result.Error));
                    return;
                }
                if (result.ReplyXml.ActionContent.Element("Password").Value == "False" && result.ReplyXml.ActionContent.Element("StorePath").Value == "False")
                {
                    var message = ParseResultMessageInternal((int)SecurityGuardResultCode.BothMismatch);
                    System.Console.Write("{0}", message);

                    return;
                }

                if (result.ReplyXml.ActionContent.Element("Password").Value == "False")
                {
                    var message = ParseResultMessageInternal((int)SecurityGuardResultCode.PasswordMismatch);
                    System.Console.Write("{0}", message);
                    return;
                }

                if (result.ReplyXml.ActionContent.Element("StorePath").Value == "False")
                {
                    var message = ParseResultMessageInternal((int)SecurityGuardResultCode.FilePathNotExist);
                    System.Console.Write("{0}", message);
                    return;
                }

                // Success is printed whenever this call's transport result is true; the reply
                // content is not read.
                requestDoc.SetAttributeValue("V", "GetD3dAllowListConfig");
                result = svcProxy.SendRequestAndWait(requestDoc);
                if (result.Result == false)
                {
                    Console.WriteLine("Error :" + NetworkErrorHelper.GetNetworkErrorMessage(result.Error));
                    return;
                }
                System.Console.Write("{0}", "Success");
            }
            else
            {
                var message = ParseResultMessageInternal((int)SecurityGuardResultCode.PasswordMismatch);
                System.Console.Write("{0}", message);
            }
        }

        /// <summary>
        /// Imports a SecurityGuard configuration: the file must exist locally before any request is
        /// sent, then HasPwd, ImportConfig and SetSystemGuardConfig run on one reused element.
        /// </summary>
        static void DoImportSettings(string filePath, string password)
        {
            if (!File.Exists(filePath))
            {
                Console.WriteLine("Error, the filePath doesn't exist.");
                return;
            }

            var svcProxy = new ZENRATOR.ServiceProxy("SecurityGuard");
            var requestDoc = new XElement("Command");
            requestDoc.SetAttributeValue("V", "HasPwd");

            var result = svcProxy.SendRequestAndWait(requestDoc);
            if (result.Result == false)
            {
                Console.WriteLine("Error :" + NetworkErrorHelper.GetNetworkErrorMessage(result.Error));
                return;
            }
            //check password
            if (result.ReplyXml.ActionContent.Element("HasPwd").Value == "True")
            {
                requestDoc.SetAttributeValue("V", "ImportConfig");
                var pathXml = new XElement("StorePath", Path.GetFullPath(filePath));
                requestDoc.Add(pathXml);

                var passwordXml = new XElement("Password", password);
                requestDoc.Add(passwordXml);

                result = svcProxy.SendRequestAndWait(requestDoc);
                if (result.Result == false)
                {
                    // This handler alone also prints the raw error value in parentheses before the
                    // message.
                    Console.WriteLine("Error(" + result.Error + ") : " + NetworkErrorHelper.GetNetworkErrorMessage(result.Error));
                    return;
                }

                if (result.ReplyXml.ActionContent.Element("Password").Value == "False" && result.ReplyXml.ActionContent.Element("StorePath").Value == "False")
                {
                    var message = ParseResultMessageInternal((int)SecurityGuardResultCode.BothMismatch);
                    System.Console.Write("{0}", message);

                    return;
                }

                if (result.ReplyXml.ActionContent.Element("Password").Value == "False")
                {
                    var message = ParseResultMessageInternal((int)SecurityGuardResultCode.PasswordMismatch);
                    System.Console.Write("{0}", message);

                    return;
                }

                if (result.ReplyXml.ActionContent.Element("StorePath").Value == "False")
                {
                    var message = ParseResultMessageInternal((int)SecurityGuardResultCode.FilePathNotExist);
                    System.Console.Write("{0}", message);

                    return;
                }
                var resultText = "";
                var rebootNotice = "";

                // SetSystemGuardConfig still carries StorePath and Password from the ImportConfig
                // step.
                requestDoc.SetAttributeValue("V", "SetSystemGuardConfig");
                result = svcProxy.SendRequestAndWait(requestDoc);
                if (result.Result == true)
                {
                    // The reply must contain all eight children read here, because Element returns
                    // null for a missing child and reading .Value on it throws
                    // NullReferenceException.
                    var systemRestrictionResult = result.ReplyXml.ActionContent.Element("SystemRestrictionResult").Value;
                    var deviceLockResult = result.ReplyXml.ActionContent.Element("DeviceLockResult").Value;
                    var webFilterResult = result.ReplyXml.ActionContent.Element("WebFilterResult").Value;
                    var systemRestrictionErrorcode = result.ReplyXml.ActionContent.Element("SystemRestrictionErrorContent").Value;
                    var deviceLockErrorcode = result.ReplyXml.ActionContent.Element("DeviceLockErrorContent").Value;
                    var webFilterErrorcode = result.ReplyXml.ActionContent.Element("WebFilterErrorContent").Value;
                    var lockscreenResult = result.ReplyXml.ActionContent.Element("SystemRestrictionRestartLockScreenResult").Value;
                    var restartSystemRestrictionResult = result.ReplyXml.ActionContent.Element("SystemRestrictionRestartSystemRestrictionResult").Value;
                    // The notice depends on the two restart flags, each compared with "True": both
                    // set names lock screen and system time, one set names only that item, neither
                    // leaves the notice empty. For example, lock screen "True" with restart
                    // "False" selects the lock-screen-only notice.
                    if (lockscreenResult == "True" && restartSystemRestrictionResult == "True")
                    {
                        rebootNotice = "set lockscrren and systemtime will effect when next reboot";
                    }
                    else if (lockscreenResult == "True")
                    {
                        rebootNotice = "set lockscrren will effect when next reboot";
                    }
                    else if (restartSystemRestrictionResult == "True")
                    {
                        rebootNotice = "set systemtime will effect when next reboot";
                    }

                    // The four checks cover every pairing of the two result codes, with "0"
                    // meaning success, so exactly one message prints. The notice is appended only
                    // when SystemRestriction is "0"; e.g. SystemRestriction "0" with DeviceLock
                    // "3" prints the DeviceLock code and its error content followed by the notice.
                    if (systemRestrictionResult == "0" && deviceLockResult == "0")
                        Console.Write("{0}\r\n{1}", "SystemRestriction and DeviceLock import config successful.", rebootNotice);
                    if (systemRestrictionResult != "0" && deviceLockResult == "0")
                    {
                        resultText = "DeviceLock import config successful. SystemRestriction errorcode is " + systemRestrictionResult + ":" + systemRestrictionErrorcode;
                        Console.Write("{0}", resultText);
                    }
                    if (systemRestrictionResult == "0" && deviceLockResult != "0")
                    {
                        resultText = "SystemRestriction import config successful DeviceLock errorcode is " + deviceLockResult + ":" + deviceLockErrorcode;
                        Console.Write("{0}\r\n{1}", resultText, rebootNotice);
                    }
                    if (systemRestrictionResult != "0" && deviceLockResult != "0")
                    {
                        resultText = "SystemRestriction errorcode is " + systemRestrictionResult + ":" + systemRestrictionErrorcode + " DeviceLock Errorcode is " + deviceLockResult + ":" + deviceLockErrorcode;
                        Console.Write("{0}", resultText);
                        return;
                    }
                }
                else
                {
                    Console.WriteLine("Error :" + NetworkErrorHelper.GetNetworkErrorMessage(result.Error));
                    return;
                }
            }
            else
            {
                var message = ParseResultMessageInternal((int)SecurityGuardResultCode.PasswordMismatch);
                System.Console.Write("{0}", message);
            }
        }

        /// <summary>
        /// Exports the configuration into the fixed name SecurityGuard.Config.xml inside a folder
        /// derived from the argument. An empty file is created locally before contacting the
        /// service and is deleted again when HasPwd or ExportConfig fails or the password is
        /// missing or rejected.
        /// </summary>
        static void DoExportSettings(string filepath, string password)
        {
            string fileName = "SecurityGuard.Config.xml";

            // An argument without an extension is treated as a folder and must exist; with an
            // extension only its folder is used and its own file name is dropped, so "out\my.xml"
            // still exports to "out\SecurityGuard.Config.xml".
            if (String.IsNullOrEmpty(Path.GetExtension(filepath)))
            {
                if (!Directory.Exists(filepath))
                {
                    Console.WriteLine("The path doesn't exist.");
                    return;
                }

                fileName = Path.Combine(filepath, fileName);
            }
            else
            {
                var dirName = Path.GetDirectoryName(Path.GetFullPath(filepath));
                if (!Directory.Exists(dirName))
                {
                    Console.WriteLine("The path doesn't exist.");
                    return;
                }

                fileName = Path.Combine(dirName, fileName);
            }

            // Existing files are never overwritten: numbered names are tried from 1 upward until
            // one is free, so with SecurityGuard.Config.xml and SecurityGuard.Config(1).xml
            // present the export goes to SecurityGuard.Config(2).xml.
            if (File.Exists(fileName))
            {
                var i = 1;
                var exportKey = Path.GetFileNameWithoutExtension(fileName);
                var exportSuffix = Path.GetExtension(fileName);
                var exportDir = Path.GetDirectoryName(fileName);
                var renamed = fileName;
                while (File.Exists(renamed))
                {
                    var exportKeyNew =  string.Format("{0}({1})", exportKey, i++);
                    renamed = Path.Combine(exportDir, exportKeyNew + exportSuffix);
                }
                fileName = renamed;
            }

            // File.Create makes the empty file; its handle is held for 500 ms and closed by the
            // using block before the service is contacted.
            using (File.Create(fileName))
            {
                System.Threading.Thread.Sleep(500);
            }

            var svcProxy = new ZENRATOR.ServiceProxy("SecurityGuard");
            var requestDoc = new XElement("Command");
            requestDoc.SetAttributeValue("V", "HasPwd");

            var result = svcProxy.SendRequestAndWait(requestDoc);
            if (result.Result == false)
            {
                Console.WriteLine("Error :" + NetworkErrorHelper.GetNetworkErrorMessage(result.Error));
                // The empty file made above is removed when the HasPwd request fails.
                File.Delete(fileName);
                return;
            }
            //check password
            if (result.ReplyXml.ActionContent.Element("HasPwd").Value == "True")
            {
                requestDoc.SetAttributeValue("V", "ExportConfig");
                // The final, possibly renumbered, name is sent here rather than the original
                // argument.
                var pathXml = new XElement("StorePath", Path.GetFullPath(fileName));
                requestDoc.Add(pathXml);

                var passwordXml = new XElement("Password", password);
                requestDoc.Add(passwordXml);
                result = svcProxy.SendRequestAndWait(requestDoc);
                if (result.Result == false)
                {
                    Console.WriteLine("Error :" + NetworkErrorHelper.GetNetworkErrorMessage(result.Error));
                    File.Delete(fileName);
                    return;
                }

                if (result.ReplyXml.ActionContent.Element("Password").Value == "False" && result.ReplyXml.ActionContent.Element("StorePath").Value == "False")
                {
                    var message = ParseResultMessageInternal((int)SecurityGuardResultCode.BothMismatch);
                    System.Console.Write("{0}", message);
                    // Deletion errors are swallowed so the mismatch message stays the only output.
                    try
                    {
                        File.Delete(fileName);
                    }
                    catch (Exception)
                    {
                    }

                    return;
                }

                if (result.ReplyXml.ActionContent.Element("Password").Value == "False")
                {
                    var message = ParseResultMessageInternal((int)SecurityGuardResultCode.PasswordMismatch);
                    System.Console.Write("{0}", message);
                    try
                    {
                        File.Delete(fileName);
                    }
                    catch (Exception)
                    {

                    }
                    return;
                }

                if (result.ReplyXml.ActionContent.Element("StorePath").Value == "False")
                {
                    var message = ParseResultMessageInternal((int)SecurityGuardResultCode.FilePathNotExist);
                    System.Console.Write("{0}", message);
                    try
                    {
                        File.Delete(fileName);
                    }
                    catch (Exception)
                    {

                    }
                    return;
                }

                // This request still carries StorePath and Password; the printed path on success
                // is the local name chosen above.
                requestDoc.SetAttributeValue("V", "GetSystemGuardConfig");
                result = svcProxy.SendRequestAndWait(requestDoc);
                if (result.Result == false)
                {
                    Console.WriteLine("Error :" + NetworkErrorHelper.GetNetworkErrorMessage(result.Error));
                    return;
                }
                System.Console.Write("Success, export to " + fileName);
            }
            else
            {
                // Without a stored password the empty export file is removed after the
                // wrong-password text is printed.
                var message = ParseResultMessageInternal((int)SecurityGuardResultCode.PasswordMismatch);
                System.Console.Write("{0}", message);
                File.Delete(fileName);
            }
        }

        /// <summary>
        /// Sets UI visibility after a HasPwd check, sending hideUI as bool.ToString(), i.e. "True"
        /// or "False", with the password. Only the reply's Password flag is examined, and any value
        /// other than "False" counts as success.
        /// </summary>
        static void DoSwitchUI(bool hideUI, string password)
        {
            var svcProxy = new ZENRATOR.ServiceProxy("SecurityGuard");
            var requestDoc = new XElement("Command");
            requestDoc.SetAttributeValue("V", "HasPwd");

            var result = svcProxy.SendRequestAndWait(requestDoc);
            if (result.Result == false)
            {
                Console.WriteLine("Error :" + NetworkErrorHelper.GetNetworkErrorMessage(result.Error));
                return;
            }

            //check password
            if (result.ReplyXml.ActionContent.Element("HasPwd").Value == "True")
            {
                requestDoc.SetAttributeValue("V", "SetUIVisibility");
                var hideUIXml = new XElement("HideUI", hideUI.ToString());
                requestDoc.Add(hideUIXml);

                var passwordXml = new XElement("Password", password);
                requestDoc.Add(passwordXml);
                result = svcProxy.SendRequestAndWait(requestDoc);
                if (result.Result == false)
                {
                    Console.WriteLine("Error :" + NetworkErrorHelper.GetNetworkErrorMessage(result.Error));
                    return;
                }

                if (result.ReplyXml.ActionContent.Element("Password").Value == "False")
                {
                    var message = ParseResultMessageInternal((int)SecurityGuardResultCode.PasswordMismatch);
                    System.Console.Write("{0}", message);
                    return;
                }

                System.Console.Write("{0}", "Set successful");
            }
            else
            {
                var message = ParseResultMessageInternal((int)SecurityGuardResultCode.PasswordMismatch);
                System.Console.Write("{0}", message);
            }
        }

        /// <summary>
        /// Turns reply text holding an integer into its message. Non-numeric text, or a number with
        /// no case in ParseResultMessageInternal (empty result), falls back to "Unknown Error : "
        /// plus the serialised element. XElement.Value joins all descendant text, so nested
        /// children are concatenated before parsing.
        /// </summary>
        private static string ParseResultMessage(XElement replyXml)
        {
            int intRet = 0;

            string retString = string.Empty;
            if (int.TryParse(replyXml.Value, out intRet))
            {
                retString = ParseResultMessageInternal(intRet);
            }

            if (string.IsNullOrEmpty(retString))
                retString = "Unknown Error : " + replyXml.ToString();

            return retString;
        }

        /// <summary>
        /// Maps a SecurityGuardResultCode value to fixed console text; unlisted codes return an
        /// empty string, which ParseResultMessage treats as unknown, while the other callers pass
        /// only listed codes.
        /// </summary>
        private static string ParseResultMessageInternal(int resultCode)
        {
            string error = string.Empty;
            switch (resultCode)
            {
                case (int)SecurityGuardResultCode.CreateSucceeded:
                    error = "Create password is successful.";
                    break;
                case (int)SecurityGuardResultCode.CreateFail:
                    error = "Error, cannot set password.";
                    break;

                case (int) SecurityGuardResultCode.PasswordMismatch:
                    error = "Error, the password is wrong.";
                    break;

                case (int)SecurityGuardResultCode.FilePathNotExist:
                    error = "Error, the filepath does not exist.";
                    break;

                case (int)SecurityGuardResultCode.BothMismatch:
                    error = "Error, Password and Filepath error.";
                    break;

                case (int) SecurityGuardResultCode.XmlTranformFail:
                    error = "Error, Xml fotmat error.";
                    break;

                case (int) SecurityGuardResultCode.InputDataFormatFail:
                    error = "Error, Input data error.";
                    break;

                case (int)SecurityGuardResultCode.ImportSecureSuccess:
                    error = "Import_Secure Success.";
                    break;
                case (int)SecurityGuardResultCode.NoAbminstalled:
                    error = "Please confirm the target machine has BRIVERIA Business Manager 2.0";
                    break;
                case (int)SecurityGuardResultCode.NoConfigureExist:
                    error = "Can not find the configure file.";
                    break;
                case (int)SecurityGuardResultCode.ImportSRestrictionFail:
                    error = "Import System Restriction setting error.";
                    break;
                case (int)SecurityGuardResultCode.ImportDevlockFail:
                    error = "Import Device Lock setting error.";
                    break;
                case (int)SecurityGuardResultCode.ImportSecureFail:
                    error = "Import System Restriction and Device Lock setting error.";
                    break;
            }
            return error;
        }
    }
}
