/*
 * Shows a topmost confirmation window for a secure-delete request and records the user's choice in
 * a per-user registry state value. The constructor first parses the command line and checks the
 * registry and the helper window in BeforeInitializeComponent. It then builds the XAML, lets
 * AfterInitializeComponent pick the warning or confirmation panel from m_Warning, and applies
 * translated text and a culture resource dictionary. Confirming while the state value is 0 writes
 * the mode chosen by the flags and exits with 0. Cancelling or closing deletes the list file and
 * exits with 1, and failures exit with -1.
 */
using DTSuite;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using System.IO;
using System.Threading;
using System.Reflection;

namespace SecureDeleteWindow
{   /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region USING_DLL_IMPORT

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, UIntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern uint RegisterWindowMessage(string lpMsgString);

        /// <summary>
        /// Matches by window title alone, since the class name is null; a zero handle in
        /// BeforeInitializeComponent leads to launching SecureDeleteBackground.exe.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        #endregion

        #region UDP_MSG_RESPONSE_DEFINITIONS
        private const uint DEFAULT_ID_NUMBER = 0xFF010001;

        private const uint GADGET_PC_CLEANUP = 0x0301;
        private const uint HWND_BROADCAST = 0xFFFF;

        //Response message
        private const uint RESULT_FINISH = 0x01000000;
        private const uint RESULT_ERROR_INSUFFICENT_COMMAND_LINE = 0x01000001;
        private const uint RESULT_ERROR_INCORRECT_DLL_VER = 0x01000002;
        private const uint RESULT_ERROR_NOT_ADMINISTRATOR = 0x01000003;
        private const uint RESULT_ERROR_DLL_NOT_EXIST = 0x01000004;
        private const uint RESULT_ERROR_PATH_NOT_EXIST = 0x01000005;
        private const uint RESULT_ERROR_DRIVE_NOT_EXIST = 0x01000006;
        private const uint RESULT_ERROR_OTHERAPP_IS_USING = 0x01000007;
        private const uint RESULT_ERROR_FILE_CANNOT_DELETE = 0x01000008;
        private const uint RESULT_CANCEL_DELETION = 0x0100FFFF;


        #endregion

        #region DEFINITIONS
        private const string SECURE_DELETE_APP_NAME     = "AsSecureAppcation.exe";
        private const string SECURE_DELETE_32BIT_FOLDER = "\\SecureDelete\\32\\";
        private const string SECURE_DELETE_64BIT_FOLDER = "\\SecureDelete\\64\\";

        /// <summary>
        /// Exit codes passed to Application.Shutdown: -1 for failures, 0 after a confirmed request,
        /// and 1 for cancel, close, warning acknowledgement or a nonzero state value.
        /// </summary>
        private const int EXIT_CODE_ERROR = -1;
        private const int EXIT_CODE_OK = 0;
        private const int EXIT_CODE_CANCEL = 1;

        /// <summary>
        /// Common Define
        /// </summary>
        private const string GADGET_PC_CLEANUP_NAME = "PC Cleanup";

        /// <summary>
        /// Per-user run-state value: a new request goes through only at 0. DoSecureDeletion writes
        /// 2 for -r or 1 for -f2, and BeforeInitializeComponent stops the app when it reads 3 or
        /// finds no value.
        /// </summary>
        private const string SECURE_DELETE_STATE_VALUE_NAME = "SecureDeleteState";
        private const string SECURE_DELETE_ID_VALUE_NAME    = "SecureDeleteID";
        private const string SETTING_RELATIVE_FOLDER        = "\\BRIVERIA\\BRIVERIA Business Manager\\PC Cleanup\\";

        private const string SECURE_DELETE_LIST_FILE_NAME = "SecureDeleteList.ini";
        #endregion


        /// <summary>
        /// Command line parameters.
        /// </summary>
        private bool m_isRecycleBin = false;
        /// <summary>
        /// Like m_isRecycleBin, set only by CommandLineHandler, here from -f2/-F2 and there from
        /// -r/-R.
        /// </summary>
        private bool m_useListFile  = false;
        /// <summary>
        /// Set when the state value is nonzero and the helper window already exists; it selects the
        /// warning panel.
        /// </summary>
        private bool m_Warning      = false;
        /// <summary>
        /// Full path of the list file, built in the constructor and deleted by the cancel and close
        /// handlers.
        /// </summary>
        private string m_DeleteIniPath  = "";


        /// <summary>
        /// Constructors
        /// </summary> 
        public MainWindow()
        {

            try
            {                
                Topmost = true;
                this.SourceInitialized += new EventHandler(MainWindow_SourceInitialized);
                m_DeleteIniPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

                ///C:\\ProgramData\\BRIVERIA\\BRIVERIA Business Manager\\PC Cleanup\\SecureDeleteList.ini

                m_DeleteIniPath += (SETTING_RELATIVE_FOLDER + SECURE_DELETE_LIST_FILE_NAME);
                
                // BeforeInitializeComponent must run first: it parses the arguments and sets
                // m_Warning, which AfterInitializeComponent reads to choose a panel.
                if (BeforeInitializeComponent() == false)
                    System.Windows.Application.Current.Shutdown(EXIT_CODE_ERROR);
                
                InitializeComponent();
                if (AfterInitializeComponent() == false)
                    System.Windows.Application.Current.Shutdown(EXIT_CODE_ERROR);

                UIInitial();
                
                SetLanguageDictionary();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// For any UI culture other than en-US, merges the XAML dictionary named after that culture
        /// (fr-FR loads ..\MultiLangResources\fr-FR.xaml) and then removes the en-US dictionary. If
        /// loading throws, the catch also skips the removal, so the en-US resources stay in effect.
        /// </summary>
        private void SetLanguageDictionary()
        {
            string str_CultureUIName = Multi_Language.GetCurrentUICultureName();
            if (str_CultureUIName != "en-US")
            {
                try
                {
                    ResourceDictionary dict = new ResourceDictionary();
                    dict.Source = new Uri("..\\MultiLangResources\\" + str_CultureUIName + ".xaml", UriKind.Relative);
                    this.Resources.MergedDictionaries.Add(dict);
                    RemoveDefaultResourceDictionary();
                }
                catch (Exception)
                {
                }
            }
        }
        /// <summary>
        /// Removes only the first merged dictionary whose Source contains en-US; the break also
        /// stops the loop from reading indexes that RemoveAt has shifted.
        /// </summary>
        private void RemoveDefaultResourceDictionary()
        {
            for (int i = 0; i < this.Resources.MergedDictionaries.Count; i++)
            {
                if (this.Resources.MergedDictionaries[i].Source != null)
                {
                    string strSource = this.Resources.MergedDictionaries[i].Source.ToString();
                    if ((this.Resources.MergedDictionaries[i].Source != null) && (strSource.Contains("en-US")))
                    {
                        this.Resources.MergedDictionaries.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        private void UIInitial()
        {
            Multi_Language langClass = new Multi_Language();
            // IniInitial sets the static language file and g_szCountryName, which the Translate
            // calls and country checks below read, so it has to come first.
            langClass.IniInitial("");

            if (Multi_Language.g_szCountryName == "TChinese")
            {
                this.Language = System.Windows.Markup.XmlLanguage.GetLanguage("zh-Hant");
            }
            else if (Multi_Language.g_szCountryName == "SChinese")
            {
                this.Language = System.Windows.Markup.XmlLanguage.GetLanguage("zh-Han");
            }

            TxtConfirm.Text = Multi_Language.Translate("Caution! The files deleted via File Shredder are not recoverable. Are you sure want to delete the files?");
            TxtConfirmWarning.Text = Multi_Language.Translate("Please wait until the deletion process is completed.");
            BtnDelete.Content = Multi_Language.Translate("Delete");
            BtnCancel.Content = Multi_Language.Translate("Cancel");
            WarningOK.Content = Multi_Language.Translate("OK");

            if (Multi_Language.g_szCountryName == "Arabic")
            {
                this.FlowDirection = FlowDirection.RightToLeft;
            }
        }

        /// <summary>
        /// Returns false to end the app when argument parsing fails, when the state value is 3 or
        /// absent, or when registry access throws, for example when a non-integer state value fails
        /// the cast. A missing key is created with state 0. If no helper window is found,
        /// SecureDeleteBackground.exe is started from this assembly's folder and given a second to
        /// come up; a nonzero state is first reset to 0. A nonzero state with the helper window
        /// present sets m_Warning instead, and state 0 with the window present needs nothing.
        /// </summary>
        protected bool BeforeInitializeComponent()
        {
            RegistryKey regKey = null;
            try
            {
                if (this.CommandLineHandler(Environment.GetCommandLineArgs()) == false)
                    return false;

                IntPtr hwnd = FindWindow(null, "BRIVERIA Manager - PC Cleanup - SecureDeleteBackground");

                regKey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\BRIVERIA\\BRIVERIA Manager\\PC Cleanup", true);
                if (regKey == null)
                {
                    // CreateSubKey opens the new key for writing.
                    regKey = Registry.CurrentUser.CreateSubKey("SOFTWARE\\BRIVERIA\\BRIVERIA Manager\\PC Cleanup");
                    if (regKey != null)
                    {
                        regKey.SetValue(SECURE_DELETE_STATE_VALUE_NAME, 0);
                    }

                }
                uint uiState = (uint)(int)regKey.GetValue(SECURE_DELETE_STATE_VALUE_NAME, 3);
                if (uiState == 3)
                    return false;

                if (uiState == 0 && IntPtr.Zero == hwnd)
                {
                    Process pro = new Process();
                    
                    //set staring path
                    string path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\"
                                  + "SecureDeleteBackground.exe";
                    pro.StartInfo.FileName = path;
                    pro.Start();
                    System.Threading.Thread.Sleep(1000);
                }
                else if (uiState != 0 && IntPtr.Zero == hwnd)
                {
                    regKey.SetValue(SECURE_DELETE_STATE_VALUE_NAME, 0);
                    System.Threading.Thread.Sleep(1000);
                    Process pro = new Process();

                    //set staring path
                    string path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\"
                                  + "SecureDeleteBackground.exe";

                    pro.StartInfo.FileName = path;
                    pro.Start();
                    System.Threading.Thread.Sleep(1000);

                }
                else if (uiState != 0 && IntPtr.Zero != hwnd)
                {
                    m_Warning = true;
                }
                return true;

            }
            catch (Exception ex)
            {

            }
            finally
            {
                if (regKey != null)
                    regKey.Close();
            }
            return false;
        }
        /// <summary>
        /// Shows WarningPanel when BeforeInitializeComponent set m_Warning, and DeleteConfirmPanel
        /// otherwise.
        /// </summary>
        protected bool AfterInitializeComponent()
        {
            try
            {
                if (m_Warning)
                {
                    WarningPanel.Visibility = Visibility.Visible;

                }
                else
                {
                    DeleteConfirmPanel.Visibility = Visibility.Visible;

                }
                return true;
            }
            catch (Exception ex)
            {
            }
            return false;

        }
        protected void MainWindow_SourceInitialized(object sender, EventArgs e)
        {
            try
            {
                // Centers the window on the primary screen: on a 1920-wide screen a 600-wide
                // window gets Left = (1920 - 600) / 2 = 660.
                Left = (SystemParameters.PrimaryScreenWidth - this.Width) / 2;
                Top = (SystemParameters.PrimaryScreenHeight - this.Height) / 2;
            }
            catch (Exception ex)
            {
            }
        }
        protected void MainWindow_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            try
            {
                this.DragMove();
            }
            catch (Exception ex)
            {
            }
        }
        protected void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Visibility = Visibility.Hidden;

                if (this.DoSecureDeletion() == false)
                    System.Windows.Application.Current.Shutdown(EXIT_CODE_ERROR);
                else
                    System.Windows.Application.Current.Shutdown(EXIT_CODE_OK);
            }
            catch (Exception ex)
            {

                System.Windows.Application.Current.Shutdown(EXIT_CODE_ERROR);
            }


        }
        protected void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // File.Delete does not throw when the file is missing, so cancelling without a
                // list file still exits with 1; a failure such as a locked file exits with -1.
                System.IO.File.Delete(m_DeleteIniPath);
                System.Windows.Application.Current.Shutdown(EXIT_CODE_CANCEL);

            }
            catch (Exception ex)
            {
                System.Windows.Application.Current.Shutdown(EXIT_CODE_ERROR);
            }
        }
        protected void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.IO.File.Delete(m_DeleteIniPath);

                System.Windows.Application.Current.Shutdown(EXIT_CODE_CANCEL);
            }
            catch (Exception ex)
            {
                System.Windows.Application.Current.Shutdown(EXIT_CODE_ERROR);
            }
        }
        /// <summary>
        /// Creates the per-user key with state 0 only when it does not exist; an existing key and
        /// its state value are left as they are.
        /// </summary>
        private void checkRegKey()
        {

            RegistryKey regKey = null;
            regKey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\BRIVERIA\\BRIVERIA Manager\\PC Cleanup", true);
            if (regKey == null)
            {
                Registry.CurrentUser.CreateSubKey("SOFTWARE\\BRIVERIA\\BRIVERIA Manager\\PC Cleanup");
                regKey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\BRIVERIA\\BRIVERIA Manager\\PC Cleanup", true);
                if (regKey != null)
                {
                    regKey.SetValue(SECURE_DELETE_STATE_VALUE_NAME, 0);
                    regKey.Close();
                }
            }
        }
        /// <summary>
        /// Accepts the request only when the state value reads 0. It then writes 2 for -r or 1 for
        /// -f2, with -r winning when both are given. With neither flag nothing is written, yet it
        /// still returns true. A missing key ends the app with -1.
        /// </summary>
        protected bool DoSecureDeletion()
        {
            try
            {
                RegistryKey regKey = null;

                try
                {
                    regKey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\BRIVERIA\\BRIVERIA Manager\\PC Cleanup", true);
                    if (regKey == null)
                    {
                        System.Windows.Application.Current.Shutdown(EXIT_CODE_ERROR);
                        return false;
                    }

                    // A run is under way: the first Shutdown's exit code (1) is kept and nothing is written.
                    uint uiState = (uint)(int)regKey.GetValue(SECURE_DELETE_STATE_VALUE_NAME, 1);
                    if (uiState != 0)
                    {
                        System.Windows.Application.Current.Shutdown(EXIT_CODE_CANCEL);
                        return false;
                    }

                    if (m_isRecycleBin == true)
                        regKey.SetValue(SECURE_DELETE_STATE_VALUE_NAME, 2);
                    else if (m_useListFile == true)
                        regKey.SetValue(SECURE_DELETE_STATE_VALUE_NAME, 1);

                    regKey.Close();

                    //Return
                    return true;
                }
                catch (Exception ex)
                {
                }
                finally
                {
                    if (regKey != null)
                        regKey.Close();
                }
                return false;


            }
            catch (Exception ex)
            {

            }
            return false;
        }
        /// <summary>
        /// args[0] from GetCommandLineArgs is the program path, so parsing starts at index 1. Only
        /// -r/-R and -f2/-F2 change state. -s, -f, -id, -ID and any unrecognised argument,
        /// including a value following -id, are skipped. Matching is exact apart from the listed
        /// case pairs, so -Id or -f2x is ignored.
        /// </summary>
        protected bool CommandLineHandler(string[] args)
        {
            // With only the program path both flags stay false, so a later confirmation writes no
            // state value.
            if (args.Length <= 1)
                return (true); /// No command

            try
            {
                for (int i = 1; i < args.Length; ++i)
                {
                    if (args[i].CompareTo("-s") == 0 || args[i].CompareTo("-S") == 0)
                    {
                        continue;
                    }
                    else if (args[i].CompareTo("-r") == 0 || args[i].CompareTo("-R") == 0)
                        m_isRecycleBin = true;
                    else if (args[i].CompareTo("-f") == 0 || args[i].CompareTo("-F") == 0)
                    {
                        continue;
                    }
                    else if (args[i].CompareTo("-f2") == 0 || args[i].CompareTo("-F2") == 0)
                        m_useListFile = true;
                    else if (args[i].CompareTo("-id") == 0)
                    {
                        continue;
                    }
                    else if (args[i].CompareTo("-ID") == 0)
                    {
                        continue;
                    }

                }
            }
            catch (Exception ex)
            {
                return false;
            }
            return (true);

        }

        /// <summary>
        /// Acknowledging the warning exits with 1 without touching the list file or the registry.
        /// </summary>
        private void WarningOK_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Application.Current.Shutdown(EXIT_CODE_CANCEL);
            }
            catch (Exception ex)
            {
                System.Windows.Application.Current.Shutdown(EXIT_CODE_ERROR);
            }
        }



    }



}
