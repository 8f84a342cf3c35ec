/*
 * Drives a first-run flow and the main console window: when the window's native handle is created,
 * two flags under BASE_REG_KEY in the current user's registry decide whether the license screen,
 * the welcome pages or the main console is shown. Each screen has a fixed design size in pixels,
 * which AdjustScreenDisplay scales by the DPI factor and centres on the primary screen, again
 * whenever display settings change. Accepting the license leads to the welcome pages, and leaving
 * them leads to the console, where the view model is initialised with the window handle. The view
 * model raises events to bring the window forward or to show failure and update dialogs. Minimise
 * and restore are animated on Main_Viewbox.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Microsoft.Win32;
using System.Windows.Media.Animation;

namespace WELTEZA2Console
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Built on the first minimise click and reused, so its margin is fixed from the window
        /// width at that moment.
        /// </summary>
        Storyboard _minimizeAnimation;
        /// <summary>
        /// Built on the first return to Normal and reused; it undoes the opacity and margin left by
        /// the minimise storyboard.
        /// </summary>
        Storyboard _restoreAnimation;

        #region WindowSize
        /// <summary>
        /// Design sizes are device pixels; AdjustScreenDisplay divides them by the DPI scale, so at
        /// 150% the console's 1300x718 becomes about 866.7x478.7 units.
        /// </summary>
        private int ConsoleWidth = 1300;
        private int ConsoleHeight = 718;
        private int WelcomeWidth = 1200;
        private int WelcomeHeight = 718;
        private int EULAWidth = 816;
        private int EULAHeight = 640;
        /// <summary>
        /// Holds the size of whichever screen is showing; each Show*UI method sets it before
        /// AdjustScreenDisplay, which also reruns it on display changes.
        /// </summary>
        private int CurrentWidth = 1300;    // default width before EULA/Welcome page are shown
        private int CurrentHeight = 718;
        #endregion

        #region Registry key
        /// <summary>
        /// Both value names below hold 0 or 1 under this HKCU key; 1 means the license was accepted
        /// or the welcome pages were seen.
        /// </summary>
        private const string BASE_REG_KEY = @"SOFTWARE\BRIVERIA\BRIVERIA Business Manager";
        private const string IsUserAgreeEULA = @"IsUserAgreeEULA";
        private const string WelcomeShown = @"WelcomeShown";
        #endregion

        /// <summary>
        /// Only pages 1 to 3 have a layout, and the arrow buttons are hidden at the ends to keep
        /// the number in that range; it is not reset when the welcome screen is shown again.
        /// </summary>
        private int CurrentWelcomePageNumber = 1;

        MainWindowViewModel _vm = new MainWindowViewModel();

        public MainWindow()
        {
            this.DataContext = _vm;
            _vm.RequestShowMainWindow += OnRequestShowMainWindow;
            _vm.PopupMessageBoxRequest += OnRequestPopupMessageBox;

            // SetLanguageDictionary has to run after InitializeComponent because it assigns
            // backgrounds to named grids that InitializeComponent creates.
            InitializeComponent();

            // The screen choice waits for SourceInitialized because the native handle then exists,
            // which ShowMainConsoleUI passes to the view model and AdjustScreenDisplay needs for
            // its PresentationSource.
            this.SourceInitialized += MainWindow_SourceInitialized;
            this.StateChanged += OnWindowStateChanged;
            // Rescales and recentres the current screen after a resolution or DPI change.
            Microsoft.Win32.SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;

            // Build version 1.6.16 supports Traditional/Simplified Chinese now
            SetLanguageDictionary();
        }

        void OnRequestShowMainWindow(object sender, System.EventArgs e)
        {
            ShowMainWindowToForeground();
        }

        private void OnRequestPopupMessageBox(object sender, PopupMessageBoxType type)
        {
            if (App.AppVersion < new Version(2, 1, 0, 0))
            {
                type = PopupMessageBoxType.InternalFailure;
            }
            switch (type)
            {
                case PopupMessageBoxType.InternalFailure:
                    {
                        // English fallback text, replaced by the "ServiceFailure" resource when
                        // the application's main window can find one.
                        string failureStr = "Internal failure. Please restart the application, or reboot system to try again.";
                        // Any exception from the lookup or the message box is swallowed, so
                        // reporting a failure never throws back into the view model that raised
                        // it.
                        try
                        {
                            Object findResource = App.Current.MainWindow.TryFindResource("ServiceFailure");
                            if (findResource != null)
                            {
                                failureStr = findResource as string;
                            }
                            MessageBox.Show(failureStr);
                        }
                        catch (Exception)
                        {
                            // skip
                        }

                        break;
                    }
                // Both cases open the same modal update window owned by this one; ShowDialog
                // blocks this handler until it closes.
                case PopupMessageBoxType.NeedCriticalUpdateService:
                case PopupMessageBoxType.ServiceDoesntInstalled:
                    {
                        var w = new UpdateServiceWindow();
                        w.Owner = this;
                        w.ShowDialog();
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Reacts only to a return to Normal, fading Main_Viewbox back to full opacity and zero
        /// margin over 100 ms; it also runs after an unanimated minimise, where there is nothing to
        /// undo.
        /// </summary>
        void OnWindowStateChanged(object sender, EventArgs e)
        {
            if (this.WindowState == WindowState.Normal)
            {
                if (_restoreAnimation == null)
                {
                    int duraMs = 100;
                    DoubleAnimation fadeInAnimation = new DoubleAnimation(1, new Duration(new TimeSpan(0, 0, 0, 0, duraMs)));
                    Storyboard.SetTarget(fadeInAnimation, this.Main_Viewbox);
                    Storyboard.SetTargetProperty(fadeInAnimation, new PropertyPath(Viewbox.OpacityProperty));

                    ThicknessAnimation marginRestoreAnimation = new ThicknessAnimation(new Thickness(0, 0, 0, 0), new Duration(new TimeSpan(0, 0, 0, 0, duraMs)));
                    Storyboard.SetTarget(marginRestoreAnimation, this.Main_Viewbox);
                    Storyboard.SetTargetProperty(marginRestoreAnimation, new PropertyPath(Viewbox.MarginProperty));

                    _restoreAnimation = new Storyboard();
                    _restoreAnimation.Children.Add(fadeInAnimation);
                    _restoreAnimation.Children.Add(marginRestoreAnimation);
                }
                _restoreAnimation.Begin();
            }
        }

        /// <summary>
        /// Fades and shrinks the content over 150 ms, then minimises from the Completed handler, so
        /// the window stays visible during the fade.
        /// </summary>
        private void MinimizeButtonClick(object sender, RoutedEventArgs e)
        {
            if (_minimizeAnimation == null)
            {
                int duraMs = 150;
                DoubleAnimation fadeOutAnimation = new DoubleAnimation(0.2, new Duration(new TimeSpan(0, 0, 0, 0, duraMs)));
                Storyboard.SetTarget(fadeOutAnimation, this.Main_Viewbox);
                Storyboard.SetTargetProperty(fadeOutAnimation, new PropertyPath(Viewbox.OpacityProperty));

                // The margin is a tenth of the width with a doubled top, so for a width of 866.7
                // it is 86.7 on the sides, 173.3 on top and 0 below.
                double margin = 0.1 * this.Width;
                ThicknessAnimation marginAnimation = new ThicknessAnimation(new Thickness(margin, 2 * margin, margin, 0), new Duration(new TimeSpan(0, 0, 0, 0, duraMs)));
                Storyboard.SetTarget(marginAnimation, this.Main_Viewbox);
                Storyboard.SetTargetProperty(marginAnimation, new PropertyPath(Viewbox.MarginProperty));

                _minimizeAnimation = new Storyboard();
                // The real minimise happens only after the fade finishes. The Viewbox then stays
                // at opacity 0.2 with a margin until the restore storyboard in
                // OnWindowStateChanged resets them.
                _minimizeAnimation.Completed += (s, arg) =>
                {
                    this.WindowState = WindowState.Minimized;
                };
                _minimizeAnimation.Children.Add(fadeOutAnimation);
                _minimizeAnimation.Children.Add(marginAnimation);
            }

            // Calling Begin again while the storyboard is still running restarts it from the
            // beginning.
            _minimizeAnimation.Begin();
        }

        /// <summary>
        /// Request to Show gadget ui
        /// </summary>
        /// <param name="showGadgetButton">the button would like to show gadget ui. Can not null.</param>
        public void ShowGadget(GadgetButton showGadgetButton)
        {
            // The button's DataContext is expected to be a GadgetItem; any other value becomes
            // null through the as-cast and is passed on to the view model.
            GadgetItem gadgetItem = showGadgetButton.DataContext as GadgetItem;
            _vm.ShowGadget(gadgetItem);
        }

        #region Private Methods

        void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            AdjustScreenDisplay();
        }

        void MainWindow_SourceInitialized(object sender, EventArgs e)
        {
            // Both flags hold true when the step is still pending. The license takes priority over
            // the welcome pages, and both checks run and create the registry key if it is missing.
            bool isCheckUserAgreeEULA = !CheckIsUserAgreeEULA();
            bool isCheckShownWelcome = !CheckIsShownWelcomeBefore();
            if (isCheckUserAgreeEULA == true)
            {
                ShowEULAUI();
            }
            else if (isCheckShownWelcome == true)
            {
                ShowWelcomeUI();
            }
            else
            {
                ShowMainConsoleUI();
            }
        }


        private void SetLanguageDictionary()
        {
            // The name is lowercased so the comparison ignores case; only zh-tw and zh-cn swap in
            // culture-specific background brushes, and every other culture keeps the XAML
            // defaults.
            string cultureName = ZENRATOR.MultiLanguage.GetCurrentUICultureName();
            cultureName = cultureName.ToLower();

            if (cultureName == "en-us")
            {
                // N/A
            }
            else if (cultureName == "zh-tw")
            {
                this.ConsoleMainGrid.Background = (ImageBrush)this.FindResource("MainWndBG_TC");
                this.WelcomeGrid.Background = (ImageBrush)this.FindResource("WelcomePageBG_TC");
            }
            else if (cultureName == "zh-cn")
            {
                this.ConsoleMainGrid.Background = (ImageBrush)this.FindResource("MainWndBG_SC");
                this.WelcomeGrid.Background = (ImageBrush)this.FindResource("WelcomePageBG_SC");
            }
            else
            {
                // use English
                // N/A
            }
        }

        /// <summary>
        /// Removes only the first merged dictionary whose Source contains "en-US" and then stops;
        /// dictionaries without a Source are skipped.
        /// </summary>
        void RemoveDefaultResourceDictionary()
        {
            for (var index = 0; index < this.Resources.MergedDictionaries.Count; index++)
            {
                if (this.Resources.MergedDictionaries[index].Source != null)
                {
                    string sourceName = this.Resources.MergedDictionaries[index].Source.ToString();
                    if (this.Resources.MergedDictionaries[index].Source != null &&
                        sourceName.Contains("en-US"))
                    {
                        this.Resources.MergedDictionaries.RemoveAt(index);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Besides sizing, this hands the native window handle to the view model's Init, so it must
        /// run after the handle exists; it does so on every switch to the console.
        /// </summary>
        void ShowMainConsoleUI()
        {
            CurrentWidth = ConsoleWidth;
            CurrentHeight = ConsoleHeight;

            EULAGrid.Visibility = Visibility.Collapsed;
            WelcomeGrid.Visibility = Visibility.Collapsed;

            ConsoleMainGrid.Visibility = Visibility.Visible;
            AdjustScreenDisplay();
            IntPtr wpfWindowHandle = (new WindowInteropHelper(this)).Handle;
            _vm.Init(wpfWindowHandle);
        }

        /// <summary>
        /// Collapses the other two grids so that only the license grid takes part in the layout
        /// sized here.
        /// </summary>
        void ShowEULAUI()
        {
            CurrentWidth = EULAWidth;
            CurrentHeight = EULAHeight;

            WelcomeGrid.Visibility = Visibility.Collapsed;
            ConsoleMainGrid.Visibility = Visibility.Collapsed;

            EULAGrid.Visibility = Visibility.Visible;
            AdjustScreenDisplay();
        }

        /// <summary>
        /// The current welcome page is applied before sizing, so the screen appears on the page
        /// CurrentWelcomePageNumber holds.
        /// </summary>
        void ShowWelcomeUI()
        {
            CurrentWidth = WelcomeWidth;
            CurrentHeight = WelcomeHeight;

            EULAGrid.Visibility = Visibility.Collapsed;
            ConsoleMainGrid.Visibility = Visibility.Collapsed;

            WelcomeGrid.Visibility = Visibility.Visible;
            ChangeCurrentWelcomePage();

            AdjustScreenDisplay();
        }

        /// <summary>
        /// M11 is the horizontal device scale (1.25 at 125%). Dividing the design size by it keeps
        /// the window at the same physical pixel size; for example, 1300 / 1.25 = 1040 units, and
        /// on a 1536-unit-wide screen Left = 768 - 520 = 248.
        /// </summary>
        void AdjustScreenDisplay()
        {
            double screenHeight = SystemParameters.PrimaryScreenHeight;
            double screenWidth = SystemParameters.PrimaryScreenWidth;
            var presentationSource = PresentationSource.FromVisual(this);
            // we get ratio of sys zoom rate %
            var dpi = presentationSource.CompositionTarget.TransformToDevice.M11;
            // Height is scaled by the same horizontal factor, assuming equal DPI on both axes.
            double dynamicHeight = CurrentHeight * (1 / dpi);
            double dynamicWidth = CurrentWidth * (1 / dpi);
            Main_Viewbox.Width = dynamicWidth;
            Main_Viewbox.Height = dynamicHeight;
            this.Width = dynamicWidth;
            this.Height = dynamicHeight;
            // Centres on the primary screen only, whichever monitor the window is actually on.
            Left = (screenWidth / 2 - this.Width / 2);
            Top = (screenHeight / 2 - this.Height / 2);
        }

        #endregion

        #region control event
        /// <summary>
        /// Shuts down the whole application, not just this window.
        /// </summary>
        private void MainCloseBtn_Click(object sender, RoutedEventArgs e)
        {
            App.Current.Shutdown();
        }

        /// <summary>
        /// Minimises at once without the fade; the restore storyboard still runs when the window
        /// comes back.
        /// </summary>
        private void MainSmallBtn_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// DragMove lets the user drag the window by its content; it must only be called while the
        /// left button is down, which this event ensures.
        /// </summary>
        private void Window_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// Starts or stops the loading storyboard to match MaskGrid's visibility whatever the
        /// sender is; a missing resource or a failed cast is swallowed.
        /// </summary>
        protected void Grid_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                Storyboard sb = (Storyboard)this.FindResource("LoadingAnimationSb");
                if (this.MaskGrid.Visibility == System.Windows.Visibility.Visible)
                {
                    sb.Begin();
                }
                else
                {
                    sb.Stop();
                }
            }
            catch (Exception)
            {
            }
        }

        private void EULACloseBtn_Click(object sender, RoutedEventArgs e)
        {
            App.Current.Shutdown();
        }

        /// <summary>
        /// The Start button is enabled only while the agree option is checked.
        /// </summary>
        private void EULARadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (this.EULAAgreeRadioBtn.IsChecked == true)
            {
                this.EULAStartBtn.IsEnabled = true;
            }
            else
            {
                    this.EULAStartBtn.IsEnabled = false;
            }
        }

        private void EULAStartBtn_Click(object sender, RoutedEventArgs e)
        {
            // Saves agreement before switching, so the next launch skips the license screen. The
            // window is hidden while it is resized and recentred, so the jump is not seen.
            if (this.EULAAgreeRadioBtn.IsChecked == true)
            {
                SetUserAgreeEULA();

                this.Visibility = System.Windows.Visibility.Hidden;
                ShowWelcomeUI();
                this.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                // Reached without agreement, Start exits the application.
                App.Current.Shutdown();
            }
        }
     
        private void EULAExitBtn_Click(object sender, RoutedEventArgs e)
        {
            App.Current.Shutdown();
        }

        private void WelcomeCloseBtn_Click(object sender, RoutedEventArgs e)
        {
            // Closing the welcome pages counts as seeing them, just like Start, so neither path
            // shows them again.
            SetWelcomeShown();

            this.Visibility = System.Windows.Visibility.Hidden;
            ShowMainConsoleUI();
            this.Visibility = System.Windows.Visibility.Visible;
        }

        private void WelcomeLeftBtn_Click(object sender, RoutedEventArgs e)
        {
            // No bounds check here; the Left button is hidden on page 1, which stops the number
            // going below 1.
            CurrentWelcomePageNumber--;
            ChangeCurrentWelcomePage();
        }

        private void WelcomeRightBtn_Click(object sender, RoutedEventArgs e)
        {
            // The Right button is hidden on page 3, which stops the number going past 3.
            CurrentWelcomePageNumber++;
            ChangeCurrentWelcomePage();
        }

        private void WelcomeStartBtn_Click(object sender, RoutedEventArgs e)
        {
            SetWelcomeShown();

            this.Visibility = System.Windows.Visibility.Hidden;
            ShowMainConsoleUI();
            this.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Sets the background, the visible text block and the arrow buttons for pages 1 to 3; any
        /// other number leaves the previous page's layout in place.
        /// </summary>
        void ChangeCurrentWelcomePage()
        {
            if (CurrentWelcomePageNumber == 1)
            {
                this.WelcomeDescriptGrid.Background = (ImageBrush)this.FindResource("WelcomeDescriptBG1");
                this.WelcomePage1Text.Visibility = Visibility.Visible;
                this.WelcomePage2Text.Visibility = Visibility.Collapsed;
                this.WelcomePage3Text.Visibility = Visibility.Collapsed;
                this.WelcomeLeftBtn.Visibility = Visibility.Collapsed;
                this.WelcomeRightBtn.Visibility = Visibility.Visible;

            }
            else if (CurrentWelcomePageNumber == 2)
            {
                this.WelcomeDescriptGrid.Background = (ImageBrush)this.FindResource("WelcomeDescriptBG2");
                this.WelcomePage1Text.Visibility = Visibility.Collapsed;
                this.WelcomePage2Text.Visibility = Visibility.Visible;
                this.WelcomePage3Text.Visibility = Visibility.Collapsed;
                this.WelcomeLeftBtn.Visibility = Visibility.Visible;
                this.WelcomeRightBtn.Visibility = Visibility.Visible;
            }
            else if (CurrentWelcomePageNumber == 3)
            {
                this.WelcomeDescriptGrid.Background = (ImageBrush)this.FindResource("WelcomeDescriptBG3");
                this.WelcomePage1Text.Visibility = Visibility.Collapsed;
                this.WelcomePage2Text.Visibility = Visibility.Collapsed;
                this.WelcomePage3Text.Visibility = Visibility.Visible;
                this.WelcomeLeftBtn.Visibility = Visibility.Visible;
                this.WelcomeRightBtn.Visibility = Visibility.Collapsed;
            }
        }

        #endregion

        #region registry operation
        // true: is user has agree EULA (return value don't be detected)
        // false: is user has not agree EULA yet
        bool CheckIsUserAgreeEULA()
        {
            // Opens the key writable. If the key is missing, it is created with the value 0 and
            // false is returned. An absent value reads as the default 2, falls into the unknown
            // branch and is rewritten as 0, so later reads see a valid flag.
            RegistryKey weltezaKey = null;
            weltezaKey = Registry.CurrentUser.OpenSubKey(BASE_REG_KEY, true);
            if (weltezaKey == null) // subpath HKCU/SOFTWARE/{PUBLISHER}/{PRODUCT_NAME} is not exist
            {
                Registry.CurrentUser.CreateSubKey(BASE_REG_KEY);
                weltezaKey = Registry.CurrentUser.OpenSubKey(BASE_REG_KEY, true);
                if (weltezaKey != null) // set default value as 0 
                {
                    weltezaKey.SetValue(IsUserAgreeEULA, 0);
                    weltezaKey.Close();
                    return false;
                }
            }

            // The double cast expects the value to be stored as a DWORD; for example, a missing
            // value gives 2, which is rewritten as 0 and returns false.
            uint type = (uint)(int)weltezaKey.GetValue(IsUserAgreeEULA, 2);
            if (type == 0) // user not agree yet
            {
                return false;
            }
            else if (type == 1) // user agreed EULA
            {
                return true;
            }
            else // unknown type
            {
                weltezaKey.SetValue(IsUserAgreeEULA, 0);
                return false;
            }
        }

        /// <summary>
        /// Writing 1 makes CheckIsUserAgreeEULA return true on later launches.
        /// </summary>
        void SetUserAgreeEULA()
        {
            RegistryKey weltezaKey = null;
            weltezaKey = Registry.CurrentUser.OpenSubKey(BASE_REG_KEY, true);
            if (weltezaKey != null)
            {
                weltezaKey.SetValue(IsUserAgreeEULA, 1);
            }
            weltezaKey.Close();
        }

        // true: shown before
        // false: never shown before
        bool CheckIsShownWelcomeBefore()
        {

            // Same rules as the license check, with the key closed on every path that opened it.
            RegistryKey weltezaKey = null;
            weltezaKey = Registry.CurrentUser.OpenSubKey(BASE_REG_KEY, true);

            if (weltezaKey == null) // subpath HKCU/SOFTWARE/{PUBLISHER}/{PRODUCT_NAME} is not exist
            {
                Registry.CurrentUser.CreateSubKey(BASE_REG_KEY);
                weltezaKey = Registry.CurrentUser.OpenSubKey(BASE_REG_KEY, true);
                if (weltezaKey != null) // set default value as 0 
                {
                    weltezaKey.SetValue(WelcomeShown, 0);
                    weltezaKey.Close();
                    return false;
                }
            }

            // A missing value reads as 2, which resets the flag to 0, so the welcome pages are
            // shown.
            uint type = (uint)(int)weltezaKey.GetValue(WelcomeShown, 2);
            if (type == 0) // not shown welcome before
            {
                weltezaKey.Close();
                return false;
            }
            else if (type == 1) // user has shown welcome before
            {
                weltezaKey.Close();
                return true;
            }
            else // unknown type
            {
                weltezaKey.SetValue(WelcomeShown, 0);
                weltezaKey.Close();
                return false;
            }
        }

        /// <summary>
        /// Writing 1 makes CheckIsShownWelcomeBefore return true, so later launches go straight to
        /// the console.
        /// </summary>
        void SetWelcomeShown()
        {
            RegistryKey weltezaKey = null;
            weltezaKey = Registry.CurrentUser.OpenSubKey(BASE_REG_KEY, true);
            if (weltezaKey != null)
            {
                weltezaKey.SetValue(WelcomeShown, 1);
            }
            weltezaKey.Close();
        }
        #endregion

        void ShowMainWindowToForeground()
        {
            // Shows the window if it is hidden. Restoring from minimised also triggers the restore
            // storyboard.
            if (!this.IsVisible)
            {
                this.Show();
            }

            if (this.WindowState == WindowState.Minimized)
            {
                this.WindowState = WindowState.Normal;
            }

            this.Activate();
            // Setting Topmost and clearing it again raises the window above others without leaving
            // it always on top.
            this.Topmost = true;
            this.Topmost = false;
            this.Focus();
        }
    }
}
