/*
 * Drives the security guard's page flow. It picks the current page view model, sends XML Command
 * elements to a backend through the gadget entry's SendAndWait, and loads plugin modules for the
 * features page. Init must run first, because it hooks GadgetIsShowing. Each showing asks "HasPwd"
 * and then opens either the verify page, passing the hint on through "UpdateHint", or the
 * introduction page. Pages broadcast messages such as "SetPwd" or "Verify" with the entered text.
 * MessageNotification routes each message to a method that sends a command and then either
 * switches pages on a true reply or broadcasts "ShowMessage" and "ErrorStyle".
 */
using ZENRATOR;
using SecurityGuard.Pages;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

namespace SecurityGuard
{
    internal class SecurityGuardViewModel : ViewModelBase
    {
        private SecurityGuardGadget _gadgetEntry;
        private IMatrix _matrix;

        private BindableBase _currentView;

        /// <summary>
        /// Notifies only when a different object is assigned.
        /// </summary>
        public BindableBase CurrentView
        {
            get
            {
                return this._currentView;
            }
            set
            {
                if (this._currentView != value)
                {
                    this._currentView = value;
                    base.NotifyPropertyChanged("CurrentView");
                }
            }
        }

        private Dictionary<SecurityGuardPage, BindableBase> _securityGuardPages = new Dictionary<SecurityGuardPage, BindableBase>();

        /// <summary>
        /// Each name registered here has a matching case in MessageNotification.
        /// </summary>
        public SecurityGuardViewModel()
        {
            Mediator.Register(this, new List<string>()
            {
                "IntroductionDone",
                "SetPwd",
                "Verify",
                "ResetPwd",
                "Reset",
                "CancelReset",
                "CancelSet"
            });
        }

        /// <summary>
        /// Stores the entry used by every SendAndWait call and the matrix later passed to each
        /// module's Init, then subscribes to GadgetIsShowing. It returns false in every case.
        /// </summary>
        public bool Init(SecurityGuardGadget gadgetEntry, IMatrix matrix)
        {
            _gadgetEntry = gadgetEntry;
            _matrix = matrix;

            _gadgetEntry.GadgetIsShowing += OnGadgetIsShowing;

            return false;
        }

        private void OnGadgetIsShowing(object sender, EventArgs e)
        {
            this.Show();
        }

        public void Show()
        {
            // Clearing first makes the later assignment a change even when the same page object
            // comes back. It also leaves no page shown if the HasPwd request fails.
            CurrentView = null;

            XElement command = new XElement("Command");
            command.SetAttributeValue("V", "HasPwd");
            // Blocks until the reply arrives. If Result is false, nothing is shown.
            WELTEZARequestResult rltHasPwd = _gadgetEntry.SendAndWait(command);
            if (rltHasPwd.Result)
            {
                try
                {
                    // The reply must hold HasPwd and Hint child elements. A missing element, or a
                    // HasPwd value other than true/false, throws here and is swallowed, leaving
                    // CurrentView null.
                    if (Boolean.Parse(rltHasPwd.ReplyXml.Element("HasPwd").Value))
                    {
                       this.SwitchPage(SecurityGuardPage.PAGE_VERIFY_PASSWORD);
                       ////发送Hint给verifypassword窗口
                       this.Mediator.NotifyColleagues("UpdateHint", rltHasPwd.ReplyXml.Element("Hint").Value);
                    }
                    else
                    {
                        this.SwitchPage(SecurityGuardPage.PAGE_INTRODUCTION);
                    }
                }
                catch (Exception)
                {

                }
            }
            
        }

        /// <summary>
        /// A page stored in _securityGuardPages is reused. Otherwise a fresh view model is built,
        /// so reaching a page again starts it from new state. A page with no case here, such as
        /// PAGE_VERIFY_RESET_PASSWORD, leaves CurrentView unchanged.
        /// </summary>
        private void SwitchPage(SecurityGuardPage targetPage)
        {
            if (_securityGuardPages.ContainsKey(targetPage))
            {
                CurrentView = _securityGuardPages[targetPage];
            }
            else
            {
                switch (targetPage)
                {
                    case SecurityGuardPage.PAGE_INTRODUCTION:
                        CurrentView = new IntroductionPageViewModel();
                        break;
                    case SecurityGuardPage.PAGE_SET_PASSWORD:
                        CurrentView = new SetPasswordPageViewModel();
                        break;
                    case SecurityGuardPage.PAGE_VERIFY_PASSWORD:
                        CurrentView = new VerifyPasswordPageViewModel();
                        break;
                    case SecurityGuardPage.PAGE_RESET_PASSWORD:
                        CurrentView = new ResetPasswordPageViewModel();
                        break;
                    case SecurityGuardPage.PAGE_FEATURES:
                        FeaturesPageViewModel featuresVm = new FeaturesPageViewModel();

                        // Modules are loaded from disk only while the shared static list is empty,
                        // so each later features page reuses the same module instances. If a load
                        // finds no modules, the next features page tries again.
                        if (SecurityGuardGadget._sgadgetList.Count == 0)
                        {
                            SecurityGuardGadget._sgadgetList.AddRange(LoadSecurityGadgets());
                        }

                        featuresVm.AddSecurityGadgets(SecurityGuardGadget._sgadgetList);

                        CurrentView = featuresVm;
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// args is cast with as string, so a non-string argument arrives as null. SetPassword and
        /// ResetPassword then do nothing, while Verify and Reset send an empty Password element.
        /// </summary>
        public override void MessageNotification(string msg, object args)
        {
            switch (msg)
            {
                case "IntroductionDone":
                    {
                        this.SwitchPage(SecurityGuardPage.PAGE_SET_PASSWORD);
                        break;
                    }
                case "SetPwd":
                    {

                        SetPassword(args as string);
                        break;
                    }
                case "Verify":
                    {
                        VerifyPassword(args as string);
                        break;
                    }
                case "ResetPwd":
                    {

                        ResetPassword(args as string);
                        break;
                    }
                case "Reset":
                    {
                        this.Reset(args as string);
                        break;
                    }
                case "CancelReset":
                    {

                        this.SwitchPage(SecurityGuardPage.PAGE_VERIFY_PASSWORD);
                        break;
                    }
                case "CancelSet":
                    {
                        this.SwitchPage(SecurityGuardPage.PAGE_INTRODUCTION);
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Sends SetPassword with the text in a Password child. Only a successful request whose
        /// reply value parses as true opens the features page; any other outcome leaves the current
        /// page. A reply value other than true/false makes bool.Parse throw out of this method.
        /// </summary>
        private void SetPassword(string data)
        {
            if (data != null)
            {
                XElement command = new XElement("Command");

                command.SetAttributeValue("V", "SetPassword");

                XElement pwd = new XElement("Password", data);
                command.Add(pwd);

                WELTEZARequestResult rltSetPwd = _gadgetEntry.SendAndWait(command);
                if (rltSetPwd.Result && rltSetPwd.ReplyXml != null && bool.Parse(rltSetPwd.ReplyXml.Value))
                {
                    this.SwitchPage(SecurityGuardPage.PAGE_FEATURES);
                }
            }
        }
        /// <summary>
        /// Checks the entered password with a ResetVerify command before a reset is allowed. A true
        /// reply opens the reset-password page, a false reply broadcasts error styling and a
        /// visible message, and a failed request does nothing.
        /// </summary>
        private void Reset(string pwd)
        {
            XElement command = new XElement("Command");
            command.SetAttributeValue("V", "ResetVerify");

            XElement pwdEle = new XElement("Password", pwd);
            command.Add(pwdEle);

            WELTEZARequestResult rltReset = _gadgetEntry.SendAndWait(command);
            string errorStyle = "error";
            string visible = "Visible";

            if (rltReset.Result == true)
            {
                if (rltReset.ReplyXml != null && bool.Parse(rltReset.ReplyXml.Value))
                {
                    this.SwitchPage(SecurityGuardPage.PAGE_RESET_PASSWORD);
                    return;
                }
                else
                {
                    Mediator.NotifyColleagues("ErrorStyle", errorStyle);
                    Mediator.NotifyColleagues("ShowMessage", visible);
                 }
            }
        }

        /// <summary>
        /// A true reply returns to the verify page, where the new password is then entered. A false
        /// reply broadcasts only ShowMessage, with no ErrorStyle, unlike Verify and Reset.
        /// </summary>
        private void ResetPassword(string data)
        {
            if (data != null)
            {
                XElement command = new XElement("Command");

                command.SetAttributeValue("V", "ResetPassword");

                XElement pwd = new XElement("Password", data);
                command.Add(pwd);

                string visible = "Visible";

                WELTEZARequestResult rltResetPwd = _gadgetEntry.SendAndWait(command);

                if (rltResetPwd.Result)
                {
                    if (rltResetPwd.ReplyXml != null && bool.Parse(rltResetPwd.ReplyXml.Value))
                    {
                        this.SwitchPage(SecurityGuardPage.PAGE_VERIFY_PASSWORD);
                        return;
                    }
                    else
                    {
                        this.Mediator.NotifyColleagues("ShowMessage", visible);
                    }

                }

            }
        }

        /// <summary>
        /// A true reply opens the features page. A false reply makes the page show its message and
        /// error style; a failed request changes nothing.
        /// </summary>
        private void VerifyPassword(string pwd)
        {
            XElement command = new XElement("Command");

            command.SetAttributeValue("V", "Verify");

            XElement pwEle = new XElement("Password", pwd);
            command.Add(pwEle);

            string visible = "Visible";
            string errorStyle = "error";

            WELTEZARequestResult rltverify = _gadgetEntry.SendAndWait(command);

            if (rltverify.Result == true)
            {
                if (rltverify.ReplyXml != null && bool.Parse(rltverify.ReplyXml.Value))
                {
                    this.SwitchPage(SecurityGuardPage.PAGE_FEATURES);
                    return;
                }
                else
                {
                    this.Mediator.NotifyColleagues("ShowMessage", visible);
                    this.Mediator.NotifyColleagues("ErrorStyle", errorStyle);
                }
            }
        }

        /// <summary>
        /// Sends ResetPasswordVerify. A true reply opens the reset-password page, and a false reply
        /// broadcasts ResetVerify with Visible.
        /// </summary>
        private void ResetVerifyPassword(string pwd)
        {
            XElement command = new XElement("Command");
            command.SetAttributeValue("V", "ResetPasswordVerify");

            XElement pwdEle = new XElement("Password", pwd);
            command.Add(pwdEle);

            string visible = "Visible";
            WELTEZARequestResult rltResetVerify = _gadgetEntry.SendAndWait(command);

            if (rltResetVerify.Result == true)
            {
                if (rltResetVerify.ReplyXml != null && bool.Parse(rltResetVerify.ReplyXml.Value))
                {
                    this.SwitchPage(SecurityGuardPage.PAGE_RESET_PASSWORD);
                    return;
                }
                else
                {
                    this.Mediator.NotifyColleagues("ResetVerify", visible);
                }
            }
        }

        /// <summary>
        /// Each loaded module receives this as its mask callback. The SetLoadingMask broadcast
        /// reaches FeaturesPageViewModel, which sets its SetLoadingMask property from it.
        /// </summary>
        private void Mask(bool isLoadingMask)
        {
            this.Mediator.NotifyColleagues("SetLoadingMask", isLoadingMask);
        }

        /// <summary>
        /// Loads each validated DLL with Assembly.LoadFile and creates, through its parameterless
        /// constructor, every type assignable to ISecurityGuardGadget other than IGadget and
        /// GadgetBase themselves. A module is kept only if Authenticate returns true and it also
        /// implements IGadget; it then gets the mask callback and is initialised with the matrix.
        /// Abstract types, or types without a parameterless constructor, throw and are skipped. A
        /// failure in one type or one assembly skips just that one.
        /// </summary>
        private List<IGadget> LoadSecurityGadgets()
        {
            List<IGadget> securityGadgets = new List<IGadget>();

            List<string> assemblyPaths = GetValidGadgetAssemblies();
            foreach (string assemblyPath in assemblyPaths)
            {
                try
                {
                    Assembly loaded = Assembly.LoadFile(assemblyPath);

                    Type[] types = loaded.GetTypes();
                    foreach (Type type in types)
                    {
                        if (type != typeof(IGadget) && type != typeof(GadgetBase) && typeof(ISecurityGuardGadget).IsAssignableFrom(type))
                        {
                            try
                            {
                                //Create an instance of the iext control
                                ISecurityGuardGadget securityGadget = Activator.CreateInstance(type) as ISecurityGuardGadget;
                                if ((securityGadget != null) && securityGadget.Authenticate())
                                {
                                    securityGadget.SetMaskActionCallback(this.Mask);
                                    IGadget gadget = securityGadget as IGadget;
                                    if (gadget != null)
                                    {
                                        gadget.Init(this._matrix);
                                        securityGadgets.Add(gadget);
                                    }

                                }
                            }
                            catch (Exception)
                            {
                            }

                        }
                    }

                }
                catch (Exception)
                {
                }
            }

            return securityGadgets;
        }

        /// <summary>
        /// Collects every DLL under the entry assembly's folder, subfolders included, that the
        /// SecurityGuardValidator validator accepts, judged against the name of the loaded
        /// WELTEZACommon assembly. An exception while enumerating ends the scan but keeps the paths
        /// found so far.
        /// </summary>
        private List<string> GetValidGadgetAssemblies()
        {
            List<string> securityGadgetAssemblies = new List<string>();
            //创建工厂
            SecurityGadgetValidatorFactory factory = new SecurityGadgetValidatorFactory();
            //获取SDKValidator
            SecurityGadgetValidator sdkValidator = factory.CreateSecurityGadgetValidator("SecurityGuardValidator");

            AssemblyName weltezaCommonAssemblyName = null;
            try
            {
                // First throws when WELTEZACommon is not loaded. The name then stays null and is
                // passed to the validator as null.
                weltezaCommonAssemblyName = AppDomain.CurrentDomain.GetAssemblies().First(asm => asm.GetName().Name == "WELTEZACommon").GetName();
            }
            catch (Exception)
            {
            }
            sdkValidator.SetTargetSDKInfo(weltezaCommonAssemblyName);

            try
            {
                string assemblyDirectory = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);

                foreach (string path in Directory.EnumerateFiles(assemblyDirectory, "*.dll", SearchOption.AllDirectories))
                {
                    // The lower-cased path is tested, so WELTEZACommon.dll is skipped in any
                    // letter case, as is any path that merely contains that name.
                    if (!path.ToLower().Contains("weltezacommon.dll"))
                    {
                        try
                        {
                            if (sdkValidator.Validate(path) == true)
                            {
                                securityGadgetAssemblies.Add(path);
                            }
                        }
                        catch (BadImageFormatException exp)
                        {
                            // One specific HResult is passed over silently; any other bad-image
                            // error is logged, and in both cases the file is skipped.
                            if (exp.HResult != -2146234344)
                            {
                                Logger.log_error(exp.Message, 1, "GadgetManager", "GetValidGadgetAssemblies");
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs after the last Validate call whether or not the scan failed, so the
                // validator must not be used past this point.
                factory.Unload();
                System.GC.Collect();
            }

            return securityGadgetAssemblies;
        }

    }
}
