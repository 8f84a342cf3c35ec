/*
 * Implements the Security Drive gadget for its gadget host. The overridden properties give the
 * host its name, contract name, ID, group and order, and Init builds one SecurityDriveView and
 * keeps the matrix service. Later calls to OnShow go through that view, and the view model sends
 * its requests through SendCommand, which passes them to the base class's SendRequestAndWait. The
 * class also offers helpers that compare or unwrap SecureString passwords, and it merges the
 * current UI language's string dictionary into a page's resources.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;

using ZENRATOR;
using System.Security;
using System.Runtime.InteropServices;

namespace SecurityDrive
{
    public class SecurityDriveGadget : GadgetBase
    {
        /// <summary>
        /// 設定 Gadget 的名稱
        /// </summary>
        public override string AppName
        {
            get { return "Security Drive"; }
        }

        /// <summary>
        /// 設定 Gadget 的版本編號
        /// </summary>
        public override Version AppVersion { get { return new Version(0, 0, 0, 1); } }

        /// <summary>
        /// 識別 Gadget 之間溝通訊息的名稱，multicast 傳送訊息時使用這個名稱，可避免不同 Gadget 之間訊息干擾
        /// </summary>
        public override string AppContractName { get { return "SecurityDrive"; } }

        /// <summary>
        /// 設定 Gadget 的 ID
        /// </summary>
        public override int AppID
        {
            get
            {
                return 20;
            }
        }

        /// <summary>
        /// 設定所屬 Gadget Group
        /// </summary>
        public override GadgetGroupID GroupID { get { return GadgetGroupID.Internet; } }

        /// <summary>
        /// 在同一個 Group 中的順序, 數字最小的顯示最上面
        /// </summary>
        public override int Order
        {
            get
            {
                return 5;
            }
        }

        /// <summary>
        /// 絕對不可以獨力來做這件事情, 必須要寫在 Init 的時候才可以.
        /// </summary>
        private SecurityDriveView _mainPage;
        public override object MainPage
        {
            get { return _mainPage; }
        }

        /// <summary>
        /// 一定要預先宣告一個記錄當前多語言版本的 debug code, 並且這個 code 要跟 /string/ 目錄下面的檔名一致
        /// </summary>
        private string _currMUIUri = MultiLanguage.GetCurrentUICultureName();

        private bool _initialized = false;

        /// <summary>
        /// 初始化函數，在 Gadget 載入時，由 gadgetManager 統一執行，進行系統所有 Gadget 的初始化
        /// 基本原則上這是一個必須實作的函數，一定要有這個函數存在，主要的 Gadget 初始化工作都是在這裡進行
        /// </summary>
        /// <param name="matrixService">WELTEZA 系統所提供的服務及資訊的集合體</param>
        /// <returns>回傳給呼叫的 gadgetManager 知道本 Gadget 成功或不成功。</returns>
        public override bool Init(ZENRATOR.IMatrix matrixService)
        {
            // A second Init returns true at once, keeping the first matrix service and view. Init
            // must run before OnShow, because _mainPage is null until then.
            if (_initialized) return true;
            MatrixService = matrixService;

            _mainPage = new SecurityDriveView(this);

            _initialized = true;

            return true;
        }

        /// <summary>
        /// 函數主要是讓程式設計者做 Gadget 的開啟時前置工作的。
        /// 這個函數在使用者點選 Gadget 的圖示後，會自動執行。
        /// 開始時你要做的準備工作可以寫在這裡。
        /// 如果你必須在點選圖示後，馬上直接切換到你的內容頁面，請回傳 True, 若不需要自動切換,請回傳 False
        /// </summary>
        public override bool OnShow()
        {
            return _mainPage.OnShow();
        }

        /// <summary>
        /// Both overloads pass the request straight to SendRequestAndWait; this one also forwards
        /// the progress reporter.
        /// </summary>
        public WELTEZARequestResult SendCommand(XElement request, IProgress<double> prog)
        {
            return SendRequestAndWait(request, prog);
        }

        public WELTEZARequestResult SendCommand(XElement request)
        {
            return SendRequestAndWait(request);
        }

        public bool ComparePassword(SecureString securePassword1, SecureString securePassword2)
        {
            // Null on either side, or a length mismatch, returns false before any plain copy is
            // made. Example: lengths 5 and 6 give false at once.
            if (securePassword1 == null || securePassword2 == null) return false;
            if (securePassword1.Length != securePassword2.Length) return false;

            IntPtr bstr1 = IntPtr.Zero;
            IntPtr bstr2 = IntPtr.Zero;
            try
            {
                // Each BSTR is copied to a string and compared with string.Equals, which is
                // ordinal and case-sensitive. The finally block zeroes and frees whichever BSTRs
                // were allocated, even if the second conversion throws.
                bstr1 = Marshal.SecureStringToBSTR(securePassword1);
                bstr2 = Marshal.SecureStringToBSTR(securePassword2);
                string s1 = Marshal.PtrToStringBSTR(bstr1);
                string s2 = Marshal.PtrToStringBSTR(bstr2);
                return s1.Equals(s2);
            }
            finally
            {
                if (bstr1 != IntPtr.Zero)
                {
                    Marshal.ZeroFreeBSTR(bstr1);
                }
                if (bstr2 != IntPtr.Zero)
                {
                    Marshal.ZeroFreeBSTR(bstr2);
                }
            }
        }

        public string ConvertToUnsecureString(SecureString securePassword)
        {
            // A null input gives an empty string rather than throwing.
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
                // The unmanaged copy is zeroed and freed after PtrToStringUni has built the
                // managed string.
                Marshal.ZeroFreeGlobalAllocUnicode(unmanagedString);
            }
        }

        /// <summary>
        /// Gadget可用此Function將MUI語系提供的String值套到Gadget內的所有Xaml中運作
        /// 一定要用到System.Windows中的Setter機制才行得通，其他方法無法成功。請注意xaml中的debugcode.key的宣告方式。
        /// </summary>
        public void ChangeLanguage(ResourceDictionary pageResource)
        {
            // For en-US nothing is merged and the page's dictionaries stay as they are. Otherwise
            // the culture's dictionary is loaded from the string folder; for example, zh-TW loads
            // component/string/zh-TW.xaml.
            if (_currMUIUri != "en-US")
            {
                try
                {
                    System.Uri uri = new Uri(@"pack://application:,,,/SecurityDriveGadget;component/string/" + _currMUIUri + ".xaml");
                    ResourceDictionary rd = new ResourceDictionary();
                    // Setting Source loads the dictionary. If that throws, the dictionary is never
                    // added, and the catch leaves the page's dictionaries unchanged.
                    rd.Source = uri;
                    pageResource.MergedDictionaries.Add(rd);
                    // After the new dictionary is appended, the first merged dictionary whose
                    // source contains en-US is removed and the loop stops there, so at most one is
                    // removed.
                    for (int i = 0; i < pageResource.MergedDictionaries.Count; i++)
                    {
                        if (pageResource.MergedDictionaries[i].Source != null)
                        {
                            string curr = pageResource.MergedDictionaries[i].Source.ToString();
                            if (pageResource.MergedDictionaries[i].Source != null && curr.Contains("en-US"))
                            {
                                pageResource.MergedDictionaries.RemoveAt(i);
                                break;
                            }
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
