using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using static System.Environment;
using Microsoft.Win32;
using SecurityFlash.Pages;
using ZENRATOR;
using Microsoft.Win32.SafeHandles;
using System.Windows.Controls;
using System.Security;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace SecurityFlash
{
    /// <summary>
    /// type of (Windows) MessageBox to show
    /// </summary>
    public enum MessageBoxType
    {
        /// <summary>Show the MessageBox with an OK only.</summary>
        MB_OK = 0,

        /// <summary>Show the MessageBox with an OK and Cancel button.</summary>
        MB_OKCANCEL = 1,

        /// <summary>Show the MessageBox with an Yes and No button.</summary>
        MB_YESNO = 2
    }

    /// <summary>
    /// the available pages in the dialog
    /// </summary>
    internal enum SecurityFlashPage
    {
        /// <summary>
        /// Placed first so a default or unset value reads as no known page.
        /// </summary>
        PAGE_UNKNOWN,
        PAGE_INTRODUCTION,
        PAGE_CREATE,
        PAGE_REMOVE,
    }

    /// <summary>
    /// Entry point loaded by the console, which builds it by reflection and calls Init before
    /// OnShow or MainPage are used, because the view is only built there.
    /// </summary>
    public class SecurityFlashGadget : GadgetBase
    {
        public override string AppName { get { return "Security Flash"; } }

        public override Version AppVersion { get { return new Version(0, 0, 0, 1); } }

        /// <summary>
        /// The service routes this gadget's requests by this name.
        /// </summary>
        public override string AppContractName { get { return "SecurityFlash"; } }

        public override int AppID { get { return 21; } }

        public override GadgetGroupID GroupID { get { return GadgetGroupID.SecurityManagement; } }

        public override int Order { get { return 6; } }

        private SecurityFlashView _mainPage;
        public override object MainPage
        {
            get { return _mainPage; }
        }

        /// <summary>
        /// Culture name that picks string/&lt;culture&gt;.xaml in ChangeLanguage.
        /// </summary>
        private string _currMUIUri = MultiLanguage.GetCurrentUICultureName();

        private bool _initialized = false;

        public override bool Init(IMatrix matrixService)
        {
            if (_initialized) return true;
            MatrixService = matrixService;

            _mainPage = new SecurityFlashView(this);

            _initialized = true;

            return true;
        }

        /// <summary>
        /// Always true, so the console switches straight to the introduction page.
        /// </summary>
        public override bool OnShow()
        {
            return _mainPage.OnShow();
        }

        public WELTEZARequestResult SendCommand(XElement request)
        {
            return SendRequestAndWait(request);
        }

        /// <summary>
        /// A null argument gives false. Lengths are compared first, so passwords of different
        /// lengths are never copied out of the SecureString.
        /// </summary>
        public bool ComparePassword(SecureString securePassword1, SecureString securePassword2)
        {
            if (securePassword1 == null || securePassword2 == null) return false;
            if (securePassword1.Length != securePassword2.Length) return false;

            IntPtr bstr1 = IntPtr.Zero;
            IntPtr bstr2 = IntPtr.Zero;
            try
            {
                bstr1 = Marshal.SecureStringToBSTR(securePassword1);
                bstr2 = Marshal.SecureStringToBSTR(securePassword2);
                return Marshal.PtrToStringBSTR(bstr1).Equals(Marshal.PtrToStringBSTR(bstr2));
            }
            finally
            {
                if (bstr1 != IntPtr.Zero) Marshal.ZeroFreeBSTR(bstr1);
                if (bstr2 != IntPtr.Zero) Marshal.ZeroFreeBSTR(bstr2);
            }
        }

        public string ConvertToUnsecureString(SecureString securePassword)
        {
            if (securePassword == null)
                return String.Empty;

            IntPtr unmanagedString = IntPtr.Zero;
            try
            {
                unmanagedString = Marshal.SecureStringToGlobalAllocUnicode(securePassword);
                return Marshal.PtrToStringUni(unmanagedString);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(unmanagedString);
            }
        }

        /// <summary>
        /// For a culture other than en-US, merges string/&lt;culture&gt;.xaml of this assembly into
        /// the page's resources and drops its en-US dictionary; a missing file leaves English.
        /// </summary>
        public void ChangeLanguage(ResourceDictionary pageResource)
        {
            if (_currMUIUri != "en-US")
            {
                try
                {
                    ResourceDictionary rd = new ResourceDictionary();
                    rd.Source = new Uri(@"pack://application:,,,/SecurityFlashGadget;component/string/" + _currMUIUri + ".xaml");
                    pageResource.MergedDictionaries.Add(rd);
                    for (int i = 0; i < pageResource.MergedDictionaries.Count; i++)
                    {
                        Uri source = pageResource.MergedDictionaries[i].Source;
                        if (source != null && source.ToString().Contains("en-US"))
                        {
                            pageResource.MergedDictionaries.RemoveAt(i);
                            break;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
