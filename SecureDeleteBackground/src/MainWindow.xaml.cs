/*
 * A hidden window waits for a per-user registry state value, then erases either a listed set of
 * files and folders or the recycle bin by running an external tool, and shows progress. When the
 * window handle is created it makes sure the key exists, prepares two Process objects for the
 * tool, starts a WMI watcher on the value and creates a progress timer. A nonzero value starts a
 * run on the UI thread: file mode starts one tool process per list entry and chains each next one
 * from the previous Exited event, while recycle-bin mode runs the tool once. Paths that still
 * exist afterwards are listed as failures.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Management;
using System.Security.Principal;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Threading;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Markup;
using SecureDeleteWindow;

namespace SecureDeleteBackground
{
    public partial class MainWindow : Window
    {
        public ModuleType gModuleType;

        public enum ModuleType
        {
            DEFAULT = 0,
            BUSINESS = 1,
            GAMMING = 2
        }

        /// <summary>
        /// Unicode import used to read one key of one list entry into a caller's buffer; a longer
        /// value is cut to the buffer size less one character.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern uint GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, StringBuilder lpReturnedString, uint nSize, string lpFileName);

        /// <summary>
        /// Raises the window when a run starts, because it is otherwise hidden and kept out of the
        /// taskbar.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool BringWindowToTop(IntPtr hWnd);

        /// <summary>
        /// Base key under HKEY_CURRENT_USER; its PC Cleanup subkey holds the state value that the
        /// watcher listens to.
        /// </summary>
        const string BASE_SUB_KEY = "SOFTWARE\\BRIVERIA\\BRIVERIA Manager";

        const string PC_TYPE_KEY_NAME = "PC Type";

        /// <summary>
        /// State value: 0 is idle, 1 starts a file-list run, and any other nonzero value starts a
        /// recycle-bin run (see Watcher_EventArrived).
        /// </summary>
        const string SECURE_DELETE_STATE_VALUE_NAME = "SecureDeleteState";
        const string SECURE_DELETE_ID_VALUE_NAME = "SecureDeleteID";

        const int SECURE_DELETE_DEFAULT_ID = unchecked((int)0xFF010001);

        /// <summary>
        /// This is appended directly to the common application data folder, so the leading
        /// backslash is what separates the two parts.
        /// </summary>
        const string SETTING_RELATIVE_FOLDER = @"\BRIVERIA\BRIVERIA Business Manager\PC Cleanup\";
        const string SECURE_DELETE_LIST_FILE_NAME = "SecureDeleteList.ini";

        /// <summary>
        /// Tool folders under the executable's directory; the 64-bit one is used on a 64-bit
        /// operating system.
        /// </summary>
        const string SECURE_DELETE_32BIT_FOLDER = @"\SecureDelete\32\";
        const string SECURE_DELETE_64BIT_FOLDER = @"\SecureDelete\64\";

        const string SECURE_DELETE_APP_NAME = "AsSecureAppcation.exe";

        /// <summary>
        /// Run modes, passed as doubles to StartDelete and UIFinish and compared with ==; both are
        /// small whole numbers, so the comparison is exact.
        /// </summary>
        const double DELETE_FILE = 1;
        const double DELETE_RECYCLE_BIN = 2;


        /// <summary>
        /// Index, in gDeleteFilePathList, of the entry whose erase process is running;
        /// DeletingUpdateUI advances it.
        /// </summary>
        int gDeleteFileCount = 0;
        /// <summary>
        /// Section names of the list file; each section's Exe value is the path at the same index
        /// in gDeleteFilePathList.
        /// </summary>
        String[] gDeleteFileArray;
        List<string> gDeleteFilePathList;
        /// <summary>
        /// Passed to the tool as id:"0x…"; the X4 format only sets a minimum of four hex digits, so
        /// every digit of the value is written.
        /// </summary>
        uint id = 0xff010001;
        ManagementEventWatcher m_watcher = null;

        /// <summary>
        /// Both objects run the same tool. The first erases the recycle bin and reports to
        /// DeleteFinish; the second is restarted for each list entry and reports to
        /// DeletingUpdateUI.
        /// </summary>
        Process m_secureDeleteProcess = null;
        Process m_secureDeleteFileProcess = null;
        /// <summary>
        /// Registry path with each backslash doubled, as the string literal in the WQL query
        /// requires; the same string is also passed to OpenSubKey.
        /// </summary>
        string m_strBaseKey = null;
        string m_strFilePath = null;

        Storyboard SmallBoxRolling;
        Storyboard SmallBoxGrowing;
        Storyboard BigBoxMoveing;
        Storyboard CutLineMoveing;
        Storyboard CutLineOpacity;
        Storyboard CutMoveing;

        Image GrowBoxImg;

        bool IsDeletFinish = false;
        /// <summary>
        /// Set when a listed path survives or a run fails to start; UIFinish uses it to choose
        /// between showing the failure list and hiding.
        /// </summary>
        bool bHasFail = false;

        string m_DeleteIniPath;

        /// <summary>
        /// Each tick adds m_ProcessNumber to m_ProcessCount; both the interval and the step are set
        /// anew for every run.
        /// </summary>
        DispatcherTimer m_ProcessTimer;
        int m_ProcessCount;
        int m_ProcessNumber;

        private void Window_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        public MainWindow()
        {
            //mainwindow初始顯示不在工作列上
            this.ShowInTaskbar = false;
            this.Topmost = true;

            InitializeComponent();

            UIInitial();

            SetLanguageDictionary();

            // SourceInitialized fires once the window handle exists, so the watcher starts only
            // after the window is first shown.
            this.SourceInitialized += new EventHandler(MainWindow_SourceInitialized);

            // The list file lives under the common application data folder, so the path does not
            // depend on the user.
            m_DeleteIniPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            m_DeleteIniPath += SETTING_RELATIVE_FOLDER + SECURE_DELETE_LIST_FILE_NAME;

            this.Topmost = false;
        }

        ~MainWindow()
        {
            // The watcher is stopped only when this window object is finalized.
            if (m_watcher != null)
            {
                m_watcher.Stop();
            }
        }

        #region set the language

        private void SetLanguageDictionary()
        {
            //Default
            string strLang = Multi_Language.GetCurrentUICultureName();
            // For en-US, the dictionaries that are already merged are left as they are.
            if (strLang == "en-US") { return; }
            try
            {
                ResourceDictionary dict = new ResourceDictionary();
                // A relative URI into the MultiLangResources folder; if loading fails, the
                // exception is thrown here before anything is added, so the existing dictionaries
                // stay.
                dict.Source = new Uri(@"..\MultiLangResources\" + strLang + ".xaml", UriKind.Relative);
                this.Resources.MergedDictionaries.Add(dict);
                // Removal runs only after the new dictionary has been added, so a failed load
                // never leaves the window without strings.
                RemoveDefaultResourceDictionary();
            }
            catch (Exception) { }
        }

        private void RemoveDefaultResourceDictionary()
        {
            // Removes only the first merged dictionary whose source contains en-US; any later
            // match stays.
            for (int i = 0; i < this.Resources.MergedDictionaries.Count; i++)
            {
                Uri srcUri = this.Resources.MergedDictionaries[i].Source;
                if (srcUri != null)
                {
                    string strDir = this.Resources.MergedDictionaries[i].Source.ToString();
                    if ((this.Resources.MergedDictionaries[i].Source != null) && (strDir.Contains("en-US")))
                    {
                        // The break is needed because RemoveAt shifts every later index down by
                        // one.
                        this.Resources.MergedDictionaries.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Loads the language settings, then sets the text language, right-to-left flow for Arabic,
        /// and the two fixed strings.
        /// </summary>
        private void UIInitial()
        {
            Multi_Language ML = new Multi_Language();
            ML.IniInitial("");

            if (Multi_Language.g_szCountryName == "TChinese")
            {
                this.Language = XmlLanguage.GetLanguage("zh-Hant");
            }
            else if (Multi_Language.g_szCountryName == "SChinese")
            {
                this.Language = XmlLanguage.GetLanguage("zh-Han");
            }
            if (Multi_Language.g_szCountryName == "Arabic")
            {
                this.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }

            BtnOK.Content = Multi_Language.Translate("Ok");
            DeletelFailDescription.Text = Multi_Language.Translate("The files in the list below cannot be deleted. Please try again later.");
        }
        #endregion

        protected void MainWindow_SourceInitialized(object sender, EventArgs e)
        {
            try
            {
                //初始MainWindow顯示狀態
                Visibility = Visibility.Hidden;

                // The PC Cleanup subkey path, which is then rewritten with doubled backslashes for
                // the query below.
                m_strBaseKey = BASE_SUB_KEY + @"\PC Cleanup";
                // Construct the final key to create/access
                m_strBaseKey = m_strBaseKey.Replace(@"\", @"\\");

                m_strFilePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + SETTING_RELATIVE_FOLDER + SECURE_DELETE_LIST_FILE_NAME;

                // Create the key if not found and set the default value
                RegistryKey baseKey = Registry.CurrentUser.OpenSubKey(m_strBaseKey, true);
                // A missing key is created with state 0 (idle) before the watcher starts, so this
                // write cannot start a run.
                if (baseKey == null)
                {
                    // CreateSubKey opens the new key for writing.
                    baseKey = Registry.CurrentUser.CreateSubKey(m_strBaseKey);
                    if (baseKey != null)
                    {
                        baseKey.SetValue(SECURE_DELETE_STATE_VALUE_NAME, 0);
                    }
                }
                if (baseKey != null)
                    baseKey.Close();

                m_secureDeleteProcess = new Process();
                m_secureDeleteProcess.StartInfo.FileName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) +
                    (Environment.Is64BitOperatingSystem ? SECURE_DELETE_64BIT_FOLDER : SECURE_DELETE_32BIT_FOLDER) + SECURE_DELETE_APP_NAME;
                // EnableRaisingEvents is required for Exited to fire. Exited arrives on a worker
                // thread, so its handlers reach the UI through the Dispatcher.
                m_secureDeleteProcess.EnableRaisingEvents = true;
                m_secureDeleteProcess.Exited += new EventHandler(DeleteFinish);


                // Reused for every list entry: DeleteFile changes its arguments and starts it
                // again.
                m_secureDeleteFileProcess = new Process();
                m_secureDeleteFileProcess.StartInfo.FileName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) +
                    (Environment.Is64BitOperatingSystem ? SECURE_DELETE_64BIT_FOLDER : SECURE_DELETE_32BIT_FOLDER) + SECURE_DELETE_APP_NAME;
                m_secureDeleteFileProcess.EnableRaisingEvents = true;
                m_secureDeleteFileProcess.Exited += new EventHandler(DeletingUpdateUI);


                // Get the current user SID
                WindowsIdentity currentIdentity = WindowsIdentity.GetCurrent();

                // Watch the current user's secure delete state value
                WqlEventQuery query =
                    new WqlEventQuery("SELECT * FROM RegistryValueChangeEvent " +
                        "WHERE Hive = 'HKEY_USERS'" +
                        @"AND KeyPath = '" + currentIdentity.User.Value + "\\\\"
                        + m_strBaseKey + @"' " + "AND ValueName='" + SECURE_DELETE_STATE_VALUE_NAME + "'");
                // The event is watched in HKEY_USERS under the user's SID because WMI registry
                // events do not cover HKEY_CURRENT_USER. The query matches only the state value.
                m_watcher = new ManagementEventWatcher(query);

                // Events arrive on a WMI thread, not on the UI thread.
                m_watcher.EventArrived += new EventArrivedEventHandler(Watcher_EventArrived);

                // Start waiting for the next event
                m_watcher.Start();

                // Created without an interval; StartDelete sets it to one second before each run.
                // If any earlier step throws, this timer is never created.
                m_ProcessTimer = new DispatcherTimer();
                m_ProcessTimer.Tick += ProcessDelete;
            }
            catch (Exception) { }
        }

        private void ProcessDelete(object sender, EventArgs e)
        {
            try
            {
                m_ProcessCount += m_ProcessNumber;
                // The display stops at 90, so only UIFinish shows 100. With a step of 25, the
                // ticks show 25, 50 and 75, and the fourth tick (100) is not shown.
                if (m_ProcessCount <= 90)
                {
                    PercentNumber.Text = m_ProcessCount.ToString();
                    UpdateProgress.Value = m_ProcessCount;
                }
            }
            catch (Exception) { }
        }

        protected void Watcher_EventArrived(object sender, EventArrivedEventArgs e)
        {
            RegistryKey baseKey = null;

            try
            {
                baseKey = Registry.CurrentUser.OpenSubKey(m_strBaseKey, true);

                if (baseKey == null) { return; }

                // A DWORD comes back boxed as an int, so it is unboxed as an int before the uint
                // cast; a value of any other type throws, and the exception is swallowed.
                uint u32_SECURE_DELETE_STATE = (uint)(int)baseKey.GetValue(SECURE_DELETE_STATE_VALUE_NAME, 0);

                if (u32_SECURE_DELETE_STATE == 0)
                {
                    return;
                }

                if (u32_SECURE_DELETE_STATE == 1)
                {
                    // Invoke blocks this WMI thread until StartDelete has returned on the UI
                    // thread.
                    this.Dispatcher.Invoke(new Action<double>(StartDelete), DELETE_FILE);
                }
                else
                {
                    // Every nonzero value other than 1 selects the recycle-bin run.
                    this.Dispatcher.Invoke(new Action<double>(StartDelete), DELETE_RECYCLE_BIN);
                }
            }
            catch (Exception) {}
            finally
            {
                // The key is closed on every path, including the early returns.
                if (baseKey != null)
                    baseKey.Close();
            }
        }

        private void StartDelete(double iDeleteType)
        {
            try
            {
                // Reset on every run because SetDeleteFileNumberAndFileSize may have lengthened
                // the interval during an earlier run.
                m_ProcessTimer.Interval = new TimeSpan(0, 0, 1);

                // Centres the window on the primary screen before showing it.
                this.Left = (SystemParameters.PrimaryScreenWidth - this.Width) / 2;
                this.Top = (SystemParameters.PrimaryScreenHeight - this.Height) / 2;

                SmallGrid.Visibility = Visibility.Visible;
                ExtendGrid.Visibility = Visibility.Collapsed;

                this.Visibility = Visibility.Visible;

                BringWindowToTop(new WindowInteropHelper(this).Handle);

                BtnOK.IsEnabled = false;
                this.bHasFail = false;

                UpdateProgress.Value = 0;
                this.m_ProcessCount = 0;
                // Default step of 1 per tick; in file mode SetDeleteFileNumberAndFileSize may
                // replace it.
                this.m_ProcessNumber = 1;

                UpdateProgress.Maximum = 100; 

                if (iDeleteType == DELETE_FILE)
                {
                    this.IsDeletFinish = false;
                    gDeleteFileCount = 0;

                    // Reads the list file independently, only to set the pace and the description
                    // text, before the list is read again for erasing.
                    SetDeleteFileNumberAndFileSize();

                    IniFileName ifName = new IniFileName(m_DeleteIniPath);
                    gDeleteFileArray = ifName.GetSectionNames();

                    // A list with no sections reads as one empty name.
                    if (gDeleteFileArray.Count() > 0 && gDeleteFileArray[0] != "")
                    {
                        // One buffer is reused for every read; ToString takes a copy before the
                        // next read overwrites it.
                        StringBuilder szContent = new StringBuilder(512);
                        gDeleteFilePathList = new List<string>();

                        foreach (string szSection in gDeleteFileArray)
                        {
                            // A section with no Exe key gives an empty path.
                            GetPrivateProfileString(szSection, "Exe", "", szContent, 512, m_DeleteIniPath);
                            gDeleteFilePathList.Add(szContent.ToString());
                        }

                        // Only the first entry starts here; each following one starts from
                        // DeletingUpdateUI after the previous tool process exits.
                        DeleteFile(gDeleteFilePathList[gDeleteFileCount]);

                        m_ProcessTimer.Start();
                    }
                    else
                    {
                        // Nothing is listed, so no erase process will end the run.
                        UIFinish(DELETE_FILE);
                    }
                }
                else if (iDeleteType == DELETE_RECYCLE_BIN)
                {
                    DeletelDescription.Text = Multi_Language.Translate("Deleting") + " ...";
                    this.m_ProcessNumber = 1;

                    this.IsDeletFinish = false;

                    // Recycle-bin mode passes -r instead of a path; the run ends when this process
                    // exits and DeleteFinish runs.
                    m_secureDeleteProcess.StartInfo.Arguments = "id:\"0x" + id.ToString("X4") + "\" -r";
                    m_secureDeleteProcess.Start();
                    m_ProcessTimer.Start();
                }
            }
            catch (Exception)
            {
                // No erase process is left to end this run, so it ends here as a failed one.
                this.bHasFail = true;
                UIFinish(iDeleteType);
            }
        }
        private void SetDeleteFileNumberAndFileSize()
        {
            Int64 iFileSize = 0;
            int iFileCount = 0;
            StringBuilder szContent = new StringBuilder(512);
            IniFileName ifName = new IniFileName(m_DeleteIniPath);
            foreach (string szSection in ifName.GetSectionNames())
            {
                GetPrivateProfileString(szSection, "Exe", "", szContent, 512, m_DeleteIniPath);
                string szFileName = szContent.ToString();
                //檢查szFileName是不是檔案
                if (File.Exists(szFileName))
                {
                    // A file counts as one item and adds its length.
                    iFileCount++;
                    FileInfo fi = new FileInfo(szFileName);
                    iFileSize += fi.Length;
                }
                //檢查szFileName是不是資料夾
                else if (Directory.Exists(szFileName))
                {
                    iFileCount++;
                    DirectoryInfo di = new DirectoryInfo(szFileName);
                    // A folder counts once for itself, plus once for every file anywhere beneath
                    // it; its size is the sum of those files, which are enumerated a second time
                    // for it.
                    iFileCount += di.EnumerateFiles("*", SearchOption.AllDirectories).Count();
                    iFileSize += di.EnumerateFiles("*", SearchOption.AllDirectories).Sum(fi => fi.Length);
                }

            }
            // Whole megabytes rounded down; for example, 3,500,000,000 bytes gives 3337.
            Int64 iMB = iFileSize / 1024 / 1024;
            // Above 1000 MB the step stays at 1 and the interval grows instead: 3337 MB gives 3 +
            // 2 = 5 seconds per tick.
            if (iMB > 1000)
            {
                int Interval = Convert.ToInt32(iMB / 1000);
                m_ProcessTimer.Interval = new TimeSpan(0, 0, (Interval + 2));
            }
            else if (iMB > 100)
            {
                // Between 101 and 1000 MB, 2 seconds per tick with a step of 1.
                m_ProcessTimer.Interval = new TimeSpan(0, 0, 2);
            }
            else if ((iFileCount < 100) && (iFileCount > 1))
            {
                // Runs of 2 to 99 items use a larger step: 4 items give 25 per tick.
                m_ProcessNumber = 100 / iFileCount;
            }
            else
            {
                // For 0, 1, or 100 or more items under 100 MB the step is 50: 50 shows after the
                // first tick, and the display then waits for UIFinish.
                m_ProcessNumber = 50;
            }
            // Shows the item count and size, for example "Deleting 4 items (12MB)".
            DeletelDescription.Text = Multi_Language.Translate("Deleting") + " " + iFileCount.ToString() + " " + Multi_Language.Translate("items");
            DeletelDescription.Text += " (" + iMB.ToString() + "MB)";
        }

        private void DeleteFile(string szFilePath)
        {
            // A Windows path never contains a double quote, so the path always stays one quoted argument
            m_secureDeleteFileProcess.StartInfo.Arguments = "id:\"0x" + id.ToString("X4") + "\" -f:\"" + szFilePath.Replace("\"", "") + "\"";

            // Starts the same Process object again with the new arguments; its Exited handler,
            // DeletingUpdateUI, runs after each exit.
            m_secureDeleteFileProcess.Start();
        }


        public void DeletingUpdateUI(Object sender, EventArgs e)
        {
            try
            {
                // Runs on a worker thread after a per-file process exits; the entry at
                // gDeleteFileCount is the one that process just handled.
                string DelFileName = gDeleteFilePathList[gDeleteFileCount];

                // A path that still exists as a file or a folder counts as a failure.
                if (File.Exists(DelFileName))
                {
                    this.Dispatcher.Invoke(new Action<string>(AddDeleteFailItme), DelFileName);

                }
                else if (Directory.Exists(DelFileName))
                {
                    this.Dispatcher.Invoke(new Action<string>(AddDeleteFailItme), DelFileName);
                }

                gDeleteFileCount++;

                // gDeleteFileArray and gDeleteFilePathList have the same count, so this check
                // keeps the index in range for both.
                if (gDeleteFileCount < gDeleteFileArray.Count())
                {
                    // The next process is started from this worker thread.
                    DeleteFile(gDeleteFilePathList[gDeleteFileCount]);
                }
                else
                {
                    this.Dispatcher.Invoke(new Action<double>(UIFinish), DELETE_FILE);
                }
            }
            catch (Exception)
            {
                // The next erase process did not start, so the run ends here as a failed one.
                this.bHasFail = true;
                this.Dispatcher.Invoke(new Action<double>(UIFinish), DELETE_FILE);
            }
        }

        private void AddDeleteFailItme(string szFile)
        {
            try
            {
                if (this.bHasFail == false)
                {
                    // Marks the run as failed, so UIFinish shows the list instead of hiding the
                    // window.
                    this.bHasFail = true;
                }

                // The name is the text after the last backslash: C:\Data\a.txt gives a.txt, and a
                // path ending in a backslash gives an empty name.
                string[] DelFile = szFile.Split('\\');

                DeletedFailItem itme = new DeletedFailItem()
                {
                    Name = DelFile[DelFile.Count() - 1],
                    Path = szFile
                };

                DeleteFailList.Items.Add(itme);
            }
            catch (Exception) { }
        }

        public void DeleteFinish(Object sender, EventArgs e)
        {
            // Exited runs on a worker thread, so UIFinish is invoked on the UI thread.
            this.Dispatcher.Invoke(new Action<double>(UIFinish), DELETE_RECYCLE_BIN);
        }

        private void UIUpdate()
        {
        }

        private void UIFinish(double dDeleteFrom)
        {
            // Shows 100 whatever the timer's count has reached.
            UpdateProgress.Value = UpdateProgress.Maximum;
            PercentNumber.Text = "100";
            // Every caller reaches this on the UI thread, so the UI is blocked for two seconds
            // before the timer stops.
            Thread.Sleep(2000);
            m_ProcessTimer.Stop();
            IsDeletFinish = true;

            if (bHasFail)
            {
                // Pads the list with empty rows up to six, so the extended view shows at least six
                // rows.
                while (DeleteFailList.Items.Count < 6)
                {
                    DeletedFailItem itme = new DeletedFailItem()
                    {
                        Name = "",
                        Path = ""
                    };

                    DeleteFailList.Items.Add(itme);
                }

                SmallGrid.Visibility = Visibility.Collapsed;
                ExtendGrid.Visibility = Visibility.Visible;

                // A failed run ends only through the OK or close button, which calls
                // FinallDeleteAndReset.
                BtnOK.IsEnabled = true;
            }
            else
            {
                // With no failures the window hides at once and the state is reset.
                UIHidden();
            }            
        }

        private void UIHidden()
        {
            // Resets first, so the state value and the list file are cleared before the window
            // hides.
            FinallDeleteAndReset();

            PercentNumber.Text = "0";
            ExtendGrid.Visibility = Visibility.Hidden;
            SmallGrid.Visibility = Visibility.Hidden;
            Visibility = Visibility.Hidden;
        }

        private void BtnOK_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                // The return still runs the finally block, which clears the list and hides the
                // window whether or not the reset succeeded.
                FinallDeleteAndReset();

                return;
            }
            catch (Exception) { }
            finally
            {
                DeleteFailList.Items.Clear();

                PercentNumber.Text = "0";
                ExtendGrid.Visibility = Visibility.Hidden;
                Visibility = Visibility.Hidden;
                ShowInTaskbar = false;
            }
        }

        /// <summary>
        /// Writing 0 fires the watcher again, but Watcher_EventArrived returns on 0, so no new run
        /// starts. Removing the list file means the next file-mode run reads only a newly written
        /// list.
        /// </summary>
        private void FinallDeleteAndReset()
        {
            try
            {
                RegistryKey baseKey = Registry.CurrentUser.OpenSubKey(m_strBaseKey, true);
                if (baseKey != null)
                {
                    baseKey.SetValue(SECURE_DELETE_STATE_VALUE_NAME, 0);
                    baseKey.Close();
                }

                if (File.Exists(m_DeleteIniPath))
                {
                    File.Delete(m_DeleteIniPath);
                }
            }
            catch (Exception) { }
        }

        private void BtnSmall_Click_1(object sender, RoutedEventArgs e)
        {
            // Only minimizes; the run and the watcher carry on.
            WindowState = System.Windows.WindowState.Minimized;
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {            
            try
            {
                // Does the same as OK: the window is hidden but not closed, so the watcher stays
                // active for the next run.
                FinallDeleteAndReset();

                return;
            }
            catch (Exception) { }
            finally
            {
                DeleteFailList.Items.Clear();

                PercentNumber.Text = "0";
                ExtendGrid.Visibility = Visibility.Hidden;
                Visibility = Visibility.Hidden;
                ShowInTaskbar = false;
            }
        }

        private void UpdateProgress_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
        }
    }

    public class WidthConverter : System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members
        /*
        This converter returns the actual width of the listview
        minus the widths of all its grid columns except the last one.
        */
        public object Convert(object o, Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            // Expects a ListView whose View is a GridView. An ActualWidth of 500 with columns of
            // 150 and 100 before the last one gives 250 for the last column.
            var listView = o as ListView;
            var grid = listView.View as GridView;
            double margin = 0;

            for (int i = 0; i < grid.Columns.Count - 1; i++)
            {
                margin = margin + grid.Columns[i].Width;
            }

            var totalWidth = listView.ActualWidth - margin;

            return totalWidth;
        }

        public object ConvertBack(object o, Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only; converting back always throws.
            throw new NotSupportedException();
        }
        #endregion
    }
}
