/*
 * Makes the console a single-instance WPF application and loads its UI language at startup. Before
 * any App member is used, the static constructor checks for a named system semaphore; a second
 * launch broadcasts a registered window message so the running copy can show itself, then exits.
 * OnStartup sets up logging, reads an optional "/lang:" argument and swaps the English resource
 * dictionary for the chosen culture's dictionary.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Reflection;
using ZENRATOR;
using System.Security;
using System.Runtime.InteropServices;

namespace WELTEZA2Console
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    internal partial class App : Application
    {
        internal static readonly Version AppVersion = new Version(2, 0, 7, 0);
        internal static readonly Version MatchServerVersion = new Version(2, 0, 7, 0);
        internal static readonly Version MinimumSupportedServerVersion = new Version(2, 0, 7, 0);
        internal static readonly string ServiceProductID = "{A3FAD7CF-BF32-4D7F-9919-55FCA38EE26D}";
        internal static readonly string UwpStoreID = "9plxwqz8gk80";
        internal static readonly string UwpStoreLink = "ms-windows-store://pdp/?productid=9plxwqz8gk80";
        internal static readonly string ServiceDownloadLink = "http://downloads.example/pub/nb/Apps_for_Win10/WELTEZA_Service/WELTEZAService_V2.1.0001.zip";

        /// <summary>
        /// Held in a static field so the named semaphore stays open for the life of the process,
        /// which lets later launches detect it.
        /// </summary>
        private static readonly System.Threading.Semaphore singleInstanceWatcher_;
        private static readonly bool createdNew_;
        public static readonly string BRIVERIA_MANUFACTURER = "ASUSTEK COMPUTER INC.";

        private const int HWND_BROADCAST = 0xffff;
        /// <summary>
        /// The message a second copy broadcasts and the running console listens for.
        /// </summary>
        internal const string ShowWindowMessageName = "BRIVERIA Business Manager - Show Window";
        [DllImport("user32.dll")]
        internal static extern int RegisterWindowMessage(string lpMsgString);
        [DllImport("user32.dll", EntryPoint = "SendNotifyMessage", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool SendNotifyMessage(int hWnd, int Msg, int wParam, int lParam);
        

        /// <summary>
        /// Runs once, before the first use of App, so a duplicate launch exits before any window or
        /// logger is created.
        /// </summary>
        static App()
		{
            // The name comes from the assembly name, so every copy of this executable opens the
            // same semaphore; createdNew_ is false when another process already holds it.
            singleInstanceWatcher_ = new System.Threading.Semaphore(0, 1, Assembly.GetExecutingAssembly().GetName().Name+"1", out createdNew_);
            if (!createdNew_)
            {
                // Registering the same string gives every process the same message ID, which is
                // how the running copy recognizes the broadcast; a result of 0 means registration
                // failed.
                int showWindowMessage = RegisterWindowMessage(ShowWindowMessageName);
                if (showWindowMessage != 0)
                {
                    // SendNotifyMessage does not wait for the receiving windows to handle the
                    // message, so this exit path is not blocked by them.
                    SendNotifyMessage(HWND_BROADCAST, showWindowMessage, 0, 0);
                }
                Environment.Exit(-1);
            }
        }


        protected override void OnStartup(StartupEventArgs e)
        {
            // init Logger
            Logger.init("WELTEZA", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)+"\\BRIVERIA\\BRIVERIA Business Manager\\Log");
            Logger.enable(-1);
            Logger.log_info("App is starting", this.GetType().Name, "OnStartup");

            foreach (string arg in e.Args)
            {
                // The prefix check ignores case, and Substring(6) keeps the text after "/lang:",
                // so "/LANG:de-DE" sets "de-DE"; the break means only the first such argument
                // counts.
                if (arg.ToLower().StartsWith("/lang:"))
                {
                    MultiLanguage.SetCurrentUICultureName(arg.Substring(6));
                    break;
                }
            }

            // Runs after the culture override so that the dictionary chosen matches the "/lang:"
            // argument.
            SetLanguageDictionary();
            base.OnStartup(e);
        }

        private void SetLanguageDictionary()
        {
            // The name is lowercased, so "de-DE" loads "..\MultiLangResources\de-de.xaml".
            string langName = MultiLanguage.GetCurrentUICultureName().ToLower();

            if (langName != "en-us")
            {
                // If the dictionary cannot be loaded, the exception is swallowed before Add and
                // removal run, so the English dictionary stays in use.
                try
                {
                    ResourceDictionary dict = new ResourceDictionary();
                    dict.Source = new Uri(@"..\MultiLangResources\" + langName + ".xaml", UriKind.Relative);
                    this.Resources.MergedDictionaries.Add(dict);
                    // The new dictionary is added before the English one is removed, so the merged
                    // resources are never left without a language dictionary.
                    RemoveDefaultResourceDictionary();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Removes only the first merged dictionary whose Source contains "en-US", matched
        /// case-sensitively; dictionaries without a Source are skipped.
        /// </summary>
        private void RemoveDefaultResourceDictionary()
        {
            for(int i = 0; i<this.Resources.MergedDictionaries.Count; i++)
            {
                if (this.Resources.MergedDictionaries[i].Source == null)
                    continue;
                string sourceName = this.Resources.MergedDictionaries[i].Source.ToString();
                if (this.Resources.MergedDictionaries[i].Source != null
                    && sourceName.Contains("en-US"))
                {
                    this.Resources.MergedDictionaries.RemoveAt(i);
                    // Stopping after one removal avoids reading an index that RemoveAt has just
                    // shifted.
                    break;
                }
                
            }
        }
    }
}
