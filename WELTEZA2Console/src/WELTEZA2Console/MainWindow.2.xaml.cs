/*
 * Runs the main window as a three-screen flow: a licence-agreement screen, a three-page welcome
 * tour and the main console, only one of which is visible at a time. When the native window is
 * created, two flags stored under the current user's registry key decide which screen opens first,
 * and accepting the agreement or leaving the welcome tour writes its flag and moves to the next
 * screen. Each screen has a fixed size at 100% DPI, which AdjustScreenDisplay scales by the
 * monitor's DPI and centres on the primary screen. The view model receives the window handle only
 * once the console is shown, and its events bring the window forward or show messages. Minimize
 * and restore are animated with storyboards that are built lazily and then reused.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Resources;
using Microsoft.Win32;
using WpfApplication1;

namespace WELTEZA2Console
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
        /// <summary>
        /// Serves as the DataContext; its two events are wired in the constructor, but Init is only
        /// called when the console screen is shown.
        /// </summary>
        private MainWindowViewModel _vm = new MainWindowViewModel();
        /// <summary>
        /// Built on the first minimize click and reused afterwards, so its margin stays based on
        /// the window width at that first click.
        /// </summary>
        private Storyboard _minimizeAnimation;
        private Storyboard _restoreAnimation;
        /// <summary>
        /// Registry path under the current user that holds both the agreement flag and the welcome
        /// flag, each stored as a DWORD 0 or 1.
        /// </summary>
        private const string BASE_REG_KEY = @"SOFTWARE\BRIVERIA\BRIVERIA Business Manager";
        private const string IsUserAgreeEULA = @"IsUserAgreeEULA";
        private const string WelcomeShown = "WelcomeShown";
        /// <summary>
        /// Screen sizes in pixels at 100% DPI; AdjustScreenDisplay divides whichever pair is copied
        /// into CurrentWidth and CurrentHeight by the DPI scale.
        /// </summary>
        private int ConsoleWidth = 1300;
        private int ConsoleHeight = 718;
        private int WelcomeWidth = 1200;
        private int WelcomeHeight = 718;
        private int EULAWidth = 816;
        private int EULAHeight = 640;
        private int CurrentWidth = 1300;
        private int CurrentHeight = 718;
        /// <summary>
        /// Welcome page index; pages 1 to 3 are drawn, and hiding the arrow buttons at either end
        /// keeps the value in that range.
        /// </summary>
        private int CurrentWelcomePageNumber = 1;

        public MainWindow()
        {
            DataContext = _vm;
            _vm.RequestShowMainWindow += OnRequestShowMainWindow;
            _vm.PopupMessageBoxRequest += OnRequestPopupMessageBox;
            // InitializeComponent must run before SetLanguageDictionary below, because that method
            // sets backgrounds on named grids that exist only after the markup is loaded.
            InitializeComponent();
            // use SourceInitialized instead of OnLoad event, the window size is more fit.
            this.SourceInitialized += new EventHandler(MainWindow_SourceInitialized);
            this.StateChanged += OnWindowStateChanged;
            // Listening for display changed
	        Microsoft.Win32.SystemEvents.DisplaySettingsChanged += new EventHandler(SystemEvents_DisplaySettingsChanged);
            SetLanguageDictionary();
        }

        private void OnRequestShowMainWindow(object sender, EventArgs e)
        {
            ShowMainWindowToForeground();
        }

        private void OnRequestPopupMessageBox(object sender, PopupMessageBoxType type)
        {
            if (App.AppVersion < new Version(2,1,0,0))
            {
                type = PopupMessageBoxType.InternalFailure;
            }

            switch (type)
            {
                case PopupMessageBoxType.InternalFailure:
                    {
                        string message = "Internal failure. Please restart the application, or reboot system to try again.";
                        try
                        {
                            // A localized string from resources replaces the built-in English text
                            // when the key is found.
                            object resource = Application.Current.MainWindow.TryFindResource("ServiceFailure");
                            if (resource != null)
                            {
                                message = resource as string;
                            }
                            // Any exception here is swallowed, so a failure to show the message
                            // box passes silently.
                            MessageBox.Show(message);
                        }
                        catch (Exception)
                        {
                        }      
                    }
                    break;
                case PopupMessageBoxType.WeltezaUpdateRequired:
                case PopupMessageBoxType.ServiceUpdateRequired:
                    // Both update cases share one modal dialog owned by this window, so the call
                    // blocks until the dialog closes.
                    UpdateServiceWindow updateServiceWindow = new UpdateServiceWindow();
                    updateServiceWindow.Owner = this;
                    updateServiceWindow.ShowDialog();
                    break;
            }
        }

        private void OnWindowStateChanged(object sender, EventArgs e)
        {
            // Runs on every change to Normal, including from Maximized; animating back to opacity
            // 1 and zero margin then changes nothing visible.
            if (this.WindowState == WindowState.Normal)
            {
                // Window restored from minimized state, begin restore animation
                if (_restoreAnimation == null)
                {
                    // Restores in 100 ms, faster than the 150 ms minimize animation, and reverses
                    // both of its properties.
                    int duration = 100;
                    DoubleAnimation opacityAnimation = new DoubleAnimation(1.0, new Duration(new TimeSpan(0, 0, 0, 0, duration)));
                    Storyboard.SetTarget(opacityAnimation, this.Main_Viewbox);
                    Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath(Viewbox.OpacityProperty));
                    ThicknessAnimation positionAnimation = new ThicknessAnimation(new Thickness(0, 0, 0, 0), new Duration(new TimeSpan(0, 0, 0, 0, duration)));
                    Storyboard.SetTarget(positionAnimation, this.Main_Viewbox);
                    Storyboard.SetTargetProperty(positionAnimation, new PropertyPath(Viewbox.MarginProperty));
                    _restoreAnimation = new Storyboard();
                    _restoreAnimation.Children.Add(opacityAnimation);
                    _restoreAnimation.Children.Add(positionAnimation);
                }
                _restoreAnimation.Begin();
            }
        }

        /// <summary>
        /// Fades the content to 0.2 opacity and pulls it inward before minimizing; the real
        /// minimize happens only when the storyboard completes.
        /// </summary>
        private void MinimizeButtonClick(object sender, RoutedEventArgs e)
        {
            if (_minimizeAnimation == null)
            {
                int duration = 150;
                DoubleAnimation opacityAnimation = new DoubleAnimation(0.2, new Duration(new TimeSpan(0, 0, 0, 0, duration)));
                Storyboard.SetTarget(opacityAnimation, this.Main_Viewbox);
                Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath(Viewbox.OpacityProperty));

                // Example: at 150% DPI the window width is 1300 / 1.5 ≈ 866.7, so the margin is
                // about 86.7 on the sides and 173.3 on top, which shrinks the content downward.
                double margin = 0.1 * this.Width;
                ThicknessAnimation positionAnimation = new ThicknessAnimation(new Thickness(margin, 2 * margin, margin, 0), new Duration(new TimeSpan(0, 0, 0, 0, duration)));
                Storyboard.SetTarget(positionAnimation, this.Main_Viewbox);
                Storyboard.SetTargetProperty(positionAnimation, new PropertyPath(Viewbox.MarginProperty));
                _minimizeAnimation = new Storyboard();
                // Attached once, when the storyboard is first built, so reusing the storyboard
                // never adds a second handler.
                _minimizeAnimation.Completed += (object s, EventArgs arg) =>
                {
                    this.WindowState = WindowState.Minimized;
                };
                _minimizeAnimation.Children.Add(opacityAnimation);
                _minimizeAnimation.Children.Add(positionAnimation);
            }
            _minimizeAnimation.Begin();
        }

        public void ShowGadget(GadgetButton showGadgetButton)
        {
            // The as cast yields null when the button's DataContext is not a GadgetItem, and that
            // null is passed on unchanged.
            GadgetItem gadget = showGadgetButton.DataContext as GadgetItem;
            _vm.ShowGadget(gadget);
        }

        void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            AdjustScreenDisplay();
        }

        // Always adjust window size and position when start login window , then adjust if resolution is changed.
        void MainWindow_SourceInitialized(object sender, EventArgs e)
        {
            // Both flags are negated, so each local is true when the user has not yet agreed or
            // not yet seen the welcome pages; an unagreed licence wins over the welcome tour.
            bool isUserAgreeEULA = !CheckIsUserAgreeEULA();
            bool isShownWelcomeBefore = !CheckIsShownWelcomeBefore();
            if (isUserAgreeEULA)
            {
                ShowEULAUI();
            }
            else if (isShownWelcomeBefore)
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
                // The culture name is lowercased before matching; en-us and any culture not listed
                // keep the backgrounds set in markup.
                switch (ZENRATOR.MultiLanguage.GetCurrentUICultureName().ToLower())
                {
                    case "en-us":
                        break;
                    case "zh-tw":
                        this.ConsoleMainGrid.Background = (ImageBrush)this.FindResource("MainWndBG_TC");
                        this.WelcomeGrid.Background = (ImageBrush)this.FindResource("WelcomePageBG_TC");
                        break;
                    case "zh-cn":
                        this.ConsoleMainGrid.Background = (ImageBrush)this.FindResource("MainWndBG_SC");
                        this.WelcomeGrid.Background = (ImageBrush)this.FindResource("WelcomePageBG_SC");
                        break;
                }
        }

        private void RemoveDefaultResourceDictionary()
        {
            // Removes at most one dictionary, the first whose source URI contains en-US; the break
            // ends the loop, so the index shift caused by RemoveAt never matters.
            for (int i = 0; i < this.Resources.MergedDictionaries.Count; i++)
            {
                if (this.Resources.MergedDictionaries[i].Source != null)
                {
                    string uriString = this.Resources.MergedDictionaries[i].Source.ToString();
                    if (this.Resources.MergedDictionaries[i].Source != null && uriString.Contains("en-US"))
                    {
                        this.Resources.MergedDictionaries.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        private void ShowMainConsoleUI()
        {
            CurrentWidth = ConsoleWidth;
            CurrentHeight = ConsoleHeight;
            EULAGrid.Visibility = Visibility.Collapsed;
            WelcomeGrid.Visibility = Visibility.Collapsed;
            ConsoleMainGrid.Visibility = Visibility.Visible;
            // Sizing happens before Init so the console is laid out at its final size when the
            // view model starts.
            AdjustScreenDisplay();
            IntPtr _winHandle = new WindowInteropHelper(this).Handle;
            // The native handle is nonzero here because this runs from SourceInitialized or later,
            // after the window's HWND exists.
            _vm.Init(_winHandle);
        }

        private void ShowEULAUI()
        {
            CurrentWidth = EULAWidth;
            CurrentHeight = EULAHeight;
            WelcomeGrid.Visibility = Visibility.Collapsed;
            ConsoleMainGrid.Visibility = Visibility.Collapsed;
            EULAGrid.Visibility = Visibility.Visible;
            AdjustScreenDisplay();
        }

        private void ShowWelcomeUI()
        {
            CurrentWidth = WelcomeWidth;
            CurrentHeight = WelcomeHeight;
            EULAGrid.Visibility = Visibility.Collapsed;
            ConsoleMainGrid.Visibility = Visibility.Collapsed;
            WelcomeGrid.Visibility = Visibility.Visible;
            // Draws the page held in CurrentWelcomePageNumber, which starts at 1, before the
            // window is sized and centred.
            ChangeCurrentWelcomePage();
            AdjustScreenDisplay();
        }

        private void AdjustScreenDisplay()
        {
            // For all high-DPI displays. All the icons and UI size rendered as 100% DPI 
            // but adjusted as 150% DPI. Let is shrunk back as 150% DPI. 
            var dpiRatio = PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice.M11;
            // Example: at 150% scaling M11 is 1.5, so 1300 × 718 becomes about 866.7 × 478.7
            // device-independent units; at 100% the size is unchanged.
            var dpiHeight = CurrentHeight * (1 / dpiRatio);
            var dpiWidth = CurrentWidth * (1 / dpiRatio);
            Main_Viewbox.Width = dpiWidth;
            Main_Viewbox.Height = dpiHeight;
            this.Width = dpiWidth;
            this.Height = dpiHeight;

            // The window will move to center of screen when console started or display resoltion is changed
            double ScreenHeight = SystemParameters.PrimaryScreenHeight;
            double ScreenWidth = SystemParameters.PrimaryScreenWidth;
            // Both screen values are in device-independent units; for a 1920 × 1080 screen at 100%
            // and the 1300 × 718 console, Left is 310 and Top is 181.
            Left = (ScreenWidth / 2) - (this.Width / 2);
            Top = (ScreenHeight / 2) - (this.Height / 2);
        }

        private void MainCloseBtn_Click(object sender, RoutedEventArgs e)
        {
             System.Windows.Application.Current.Shutdown();
        }

        /// <summary>
        /// Minimizes at once without the fade; restoring later still plays the restore animation,
        /// which settles on the same values.
        /// </summary>
        private void MainSmallBtn_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void Window_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            // DragMove works only while the left button is down, which holds inside this
            // MouseLeftButtonDown handler.
            DragMove();
        }

        protected void Grid_IsVisibleChanged(Object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // FindResource throws when the key is missing; the empty catch below makes that,
                // and any other error, a no-op.
                Storyboard loadingAnimationStoryBoard = (Storyboard)this.FindResource("LoadingAnimationSb");
                // Checks MaskGrid's own visibility, not the sender's, so the loading animation
                // follows the mask whichever grid raised the event.
                if (MaskGrid.Visibility == System.Windows.Visibility.Visible)
                {
                    loadingAnimationStoryBoard.Begin();
                }
                else
                {
                    loadingAnimationStoryBoard.Stop();
                }
            }
            catch (Exception)
            {

            }
        }

        #region EULA UI Event
        private void EULACloseBtn_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Application.Current.Shutdown();
        }

        private void EULARadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so comparing with true treats null as not checked.
            if (EULAAgreeRadioBtn.IsChecked == true)
            {
                EULAStartBtn.IsEnabled = true;
            }
            else
            {
                EULAStartBtn.IsEnabled = false;
            }
        }

        private void EULAStartBtn_Click(object sender, RoutedEventArgs e)
        {
            if (EULAAgreeRadioBtn.IsChecked == true)
            {
                SetUserAgreeEULA();
                // The window is hidden while the screen switches so the resize and recentring are
                // not seen, then shown again.
                this.Visibility = Visibility.Hidden;
                ShowWelcomeUI();
                this.Visibility = Visibility.Visible;
            }
            else
            {
                System.Windows.Application.Current.Shutdown();
            }
        }

        private void EULAExitBtn_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Application.Current.Shutdown();
        }
        #endregion

        #region Welcome UI Event
        private void WelcomeCloseBtn_Click(object sender, RoutedEventArgs e)
        {
            // Closing the welcome tour marks it as seen just as the start button does, so it is
            // not shown at the next launch.
            SetWelcomeShown();
            this.Visibility = Visibility.Hidden;
            ShowMainConsoleUI();
            this.Visibility = Visibility.Visible;
        }

        private void WelcomeLeftBtn_Click(object sender, RoutedEventArgs e)
        {
            // The left button is collapsed on page 1, so the value cannot drop below 1 from here.
            CurrentWelcomePageNumber--;
            ChangeCurrentWelcomePage();
        }

        private void WelcomeRightBtn_Click(object sender, RoutedEventArgs e)
        {
            CurrentWelcomePageNumber++;
            ChangeCurrentWelcomePage();
        }

        private void WelcomeStartBtn_Click(object sender, RoutedEventArgs e)
        {
            SetWelcomeShown();
            this.Visibility = Visibility.Hidden;
            ShowMainConsoleUI();
            this.Visibility = Visibility.Visible;
        }

        private void ChangeCurrentWelcomePage()
        {
            // Values outside 1 to 3 match no branch and leave the current page on screen.
            if (CurrentWelcomePageNumber == 1)
            {
                WelcomeDescriptGrid.Background = (ImageBrush)this.FindResource("WelcomeDescriptBG1");
                WelcomePage1Text.Visibility = Visibility.Visible;
                WelcomePage2Text.Visibility = Visibility.Collapsed;
                WelcomePage3Text.Visibility = Visibility.Collapsed;
                WelcomeLeftBtn.Visibility = Visibility.Collapsed;
                WelcomeRightBtn.Visibility = Visibility.Visible;
            }
            else if (CurrentWelcomePageNumber == 2)
            {
                WelcomeDescriptGrid.Background = (ImageBrush)this.FindResource("WelcomeDescriptBG2");
                WelcomePage1Text.Visibility = Visibility.Collapsed;
                WelcomePage2Text.Visibility = Visibility.Visible;
                WelcomePage3Text.Visibility = Visibility.Collapsed;
                WelcomeLeftBtn.Visibility = Visibility.Visible;
                WelcomeRightBtn.Visibility = Visibility.Visible;
            }
            else if (CurrentWelcomePageNumber == 3)
            {
                WelcomeDescriptGrid.Background = (ImageBrush)this.FindResource("WelcomeDescriptBG3");
                WelcomePage1Text.Visibility = Visibility.Collapsed;
                WelcomePage2Text.Visibility = Visibility.Collapsed;
                WelcomePage3Text.Visibility = Visibility.Visible;
                WelcomeLeftBtn.Visibility = Visibility.Visible;
                WelcomeRightBtn.Visibility = Visibility.Collapsed;
            }
        }
        #endregion

        /// <summary>
        /// Returns true only when the stored DWORD is 1; a missing key is created with 0, and a
        /// missing or unexpected value is rewritten as 0, all returning false.
        /// </summary>
        private bool CheckIsUserAgreeEULA()
        {
            RegistryKey regKey = null;
            regKey = Registry.CurrentUser.OpenSubKey(BASE_REG_KEY, true);
            if (regKey == null)
            {
                Registry.CurrentUser.CreateSubKey(BASE_REG_KEY);
                regKey = Registry.CurrentUser.OpenSubKey(BASE_REG_KEY, true);
                if (regKey != null)
                {
                    regKey.SetValue(IsUserAgreeEULA, (int)0); // Write value not agreed
                    regKey.Close();
                    return false;
                }
            }
            // The default 2 marks a missing value; the (int) cast needs a DWORD value, and a
            // negative int becomes a large unsigned number that falls through to the reset below.
            UInt32 feedbackEnable = (UInt32)((int)regKey.GetValue(IsUserAgreeEULA, 2));
            if (feedbackEnable == 0)
            {
                return false;
            }
            else if (feedbackEnable == 1)
            {
                return true;
            }
            regKey.SetValue(IsUserAgreeEULA, (int)0);
            return false;
        }

        /// <summary>
        /// Writes 1 so later launches skip the agreement screen; expects the key created by
        /// CheckIsUserAgreeEULA at startup.
        /// </summary>
        private void SetUserAgreeEULA()
        {
            RegistryKey regKey = null;
            regKey = Registry.CurrentUser.OpenSubKey(BASE_REG_KEY, true);
            if (regKey != null)
            {
                regKey.SetValue(IsUserAgreeEULA, (int)1);
            }
            regKey.Close();
        }

        /// <summary>
        /// Same rules as the agreement check, for the welcome flag: true only for a stored 1, and a
        /// missing key or value ends as 0 with false.
        /// </summary>
        private bool CheckIsShownWelcomeBefore()
        {
            RegistryKey regKey = null;
            regKey = Registry.CurrentUser.OpenSubKey(BASE_REG_KEY, true);
            if (regKey == null)
            {
                Registry.CurrentUser.CreateSubKey(BASE_REG_KEY);
                regKey = Registry.CurrentUser.OpenSubKey(BASE_REG_KEY, true);
                if (regKey != null)
                {
                    regKey.SetValue(WelcomeShown, (int)0); // Write value not Welcome shown
                    regKey.Close();
                    return false;
                }
            }
            // The default 2 again marks a missing value, which is reset to 0 below.
            UInt32 feedbackEnable = (UInt32)((int)regKey.GetValue(WelcomeShown, 2));
            if (feedbackEnable == 0)
            {
                regKey.Close();
                return false;
            }
            else if (feedbackEnable == 1)
            {
                regKey.Close();
                return true;
            }
            regKey.SetValue(WelcomeShown, (int)0);
            regKey.Close();
            return false;
        }

        /// <summary>
        /// Writes 1 so later launches open straight into the console.
        /// </summary>
        private void SetWelcomeShown()
        {
            RegistryKey regKey = null;
            regKey = Registry.CurrentUser.OpenSubKey(BASE_REG_KEY, true);
            if (regKey != null)
            {
                regKey.SetValue(WelcomeShown, (int)1);
            }
            regKey.Close();
        }

        private void ShowMainWindowToForeground()
        {
            // If this WELTEZA is hidden to tray icon, show WELTEZA back
            if (this.IsVisible == false)
            {
                this.Show();
            }

            // If WELTEZA is minimized, show WELTEZA back
            if (this.WindowState == WindowState.Minimized)
            {
                this.WindowState = WindowState.Normal;
            }

            Activate();
            // Setting Topmost on and straight off raises the window above other applications
            // without leaving it topmost.
            this.Topmost = true;
            this.Topmost = false;
            this.Focus();
        }
    }
}
