/*
 * Drives the drive-creation page. The constructor localizes the page, builds its view model and
 * subscribes to five view-model events, which this class answers by showing dialogs or filling the
 * drive-letter list. Each dialog handler queues its UI work on the dispatcher, so the view model
 * may raise them from any thread. A confirmed message box starts CreateDrive on a pool thread with
 * the first password, and the disableImage overlay covers the page while a dialog is open. The two
 * password boxes enable the create button and update the strength indicator as the user types.
 */
using System;
using System.Threading.Tasks;
using System.Dynamic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Security;

namespace SecurityDrive.Pages
{
    /// <summary>
    /// CreatePageView.xaml 的互動邏輯
    /// </summary>
    public partial class CreatePageView : UserControl, IHavePassword
    {
        public CreatePageView(SecurityDriveGadget sdGadget, Window rootwnd)
        {
            InitializeComponent();

            // Merges the language dictionary into this page's resources, which the strength text
            // and image resource references below resolve against.
            sdGadget.ChangeLanguage(this.Resources);

            _vm = new CreatePageViewModel(this, sdGadget);
            _vm.MessageBoxCalled += new EventHandler(ViewModel_MessageBoxCalled);
            _vm.ProgressWindowCalled += new EventHandler(ViewModel_ProgressWindowCalled);
            _vm.ProgressWindowStop += new EventHandler(ViewModel_ProgressWindowStop);
            _vm.FinishMessageBoxCalled += new EventHandler(ViewModel_FinishMessageBoxCalled);
            _vm.SetDriveLetterCalled += new EventHandler(ViewModel_SetDriveLetter);

            _rootwnd = rootwnd;
            _SDGadget = sdGadget;
        }

        private CreatePageViewModel _vm = null;
        private Window _rootwnd = null;
        private SecurityDriveGadget _SDGadget = null;

        private void ViewModel_MessageBoxCalled(object sender, EventArgs e)
        {
            // The view model's MsgBoxArgument is read when the queued action runs, not when the
            // event is raised.
            this.Dispatcher.InvokeAsync(new Action(() =>
            {
                //It would like to open the dialog.
                var msgBox = new WrangingWindow(_vm.MsgBoxArgument.MessageBoxText, _vm.MsgBoxArgument.MessageBoxType, _SDGadget);
                msgBox.Owner = _rootwnd;
                // The overlay stays visible for as long as ShowDialog blocks and is hidden again
                // whatever the dialog returns.
                this.disableImage.Visibility = System.Windows.Visibility.Visible;

                // Only OK starts creation. It runs on a pool thread so the UI thread stays free to
                // show the progress window; the password box is read here, on the UI thread.
                if (msgBox.ShowDialog() == true)
                {
                    SecureString password = this.Password1;
                    Task.Run(() =>
                    {
                        _vm.CreateDrive(password);
                    });
                }

                this.disableImage.Visibility = System.Windows.Visibility.Collapsed;
            }));
        }

        private void ViewModel_FinishMessageBoxCalled(object sender, EventArgs e)
        {
            // Same dialog pattern as the confirmation box, but the result is ignored, so the box
            // only informs the user.
            this.Dispatcher.InvokeAsync(new Action(() =>
            {
                // It would like to open the dialog.
                var msgBox = new WrangingWindow(_vm.MsgBoxArgument.MessageBoxText, _vm.MsgBoxArgument.MessageBoxType, _SDGadget);
                msgBox.Owner = _rootwnd;
                this.disableImage.Visibility = System.Windows.Visibility.Visible;

                msgBox.ShowDialog();

                this.disableImage.Visibility = System.Windows.Visibility.Collapsed;
            }));
        }

        /// <summary>
        /// Holds the most recently built progress window; each ProgressWindowCalled replaces it,
        /// and nothing here clears it.
        /// </summary>
        public ProgressWindowView progressWnd;

        private void ViewModel_ProgressWindowCalled(object sender, EventArgs e)
        {
            // The window is built before this returns, so a reply that comes back at once still
            // finds it to stop; only ShowDialog is queued.
            ProgressWindowView wnd = null;
            this.Dispatcher.Invoke(new Action(() =>
            {
                // It would like to open the dialog.
                wnd = progressWnd = new ProgressWindowView(_vm.ProgressWindowText, _SDGadget);
                wnd.Owner = _rootwnd;
            }));
            this.Dispatcher.InvokeAsync(new Action(() =>
            {
                this.disableImage.Visibility = System.Windows.Visibility.Visible;
                
                wnd.ShowDialog();

                this.disableImage.Visibility = System.Windows.Visibility.Collapsed;
            }));
        }

        /// <summary>
        /// Skipped when no progress window has been built yet; otherwise the latest window built is
        /// told to stop.
        /// </summary>
        private void ViewModel_ProgressWindowStop(object sender, EventArgs e)
        {
            // ViewModel_ProgressWindowCalled has already built the window.
            if (progressWnd != null) { progressWnd.Stop(); }
        }

        private void ViewModel_SetDriveLetter(object sender, EventArgs e)
        {
            // Appends one PressedComboBoxItem per entry of the view model's DriveLetter list, in
            // list order, to whatever items the box already holds.
            for (int i = 0; i < _vm.DriveLetter.Count; i++)
            {
                DriveLetterComboBox.Items.Add(new SecurityDrive.Customs.PressedComboBoxItem(_vm.DriveLetter[i]));
            }
            // SelectedIndex is bound to the view model's SelectedDrive, so the first letter is the
            // default choice.
            DriveLetterComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Password1 and Password2 read the boxes' SecurePassword values, which the create-button
        /// rule and CreateDrive use.
        /// </summary>
        public SecureString Password1
        {
            get
            {
                return UserPassword1.SecurePassword;
            }
        }

        public SecureString Password2
        {
            get
            {
                return UserPassword2.SecurePassword;
            }
        }

        private void UserPassword1_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // The create button is enabled only when both boxes hold at least 4 characters.
            // Example: lengths 6 and 3 disable it, while 4 and 4 enable it. The second box's
            // handler repeats the same rule because either box can change last.
            if (Password1.Length < 4 || Password2.Length < 4)
            {
                createBtn.IsEnabled = false;
            }
            else
            {
                createBtn.IsEnabled = true;
            }

            // Strength is judged on the first password only. Each strength sets matching text,
            // colour and bar image, and any value outside the three named cases falls back to the
            // neutral Strength label.
            switch (ZENRATOR.PasswordRule.ConfirmStrength(UserPassword1.SecurePassword))
            {
                case ZENRATOR.PasswordStrength.Strong:
                    {
                        // Resource references, not fixed strings, so the label follows whichever
                        // language dictionary is merged into the page.
                        strengthText.SetResourceReference(TextBlock.TextProperty, "Strong");
                        strengthText.Foreground = new SolidColorBrush(Color.FromArgb(255, 80, 193, 78));
                        strengthImage.SetResourceReference(Image.SourceProperty, "PasswordStrengthbar_Strong");
                        break;
                    }
                case ZENRATOR.PasswordStrength.Medium:
                    {
                        strengthText.SetResourceReference(TextBlock.TextProperty, "Medium");
                        strengthText.Foreground = new SolidColorBrush(Color.FromArgb(255, 80, 147, 255));
                        strengthImage.SetResourceReference(Image.SourceProperty, "PasswordStrengthbar_Medium");
                        break;
                    }
                case ZENRATOR.PasswordStrength.Weak:
                    {
                        strengthText.SetResourceReference(TextBlock.TextProperty, "Weak");
                        strengthText.Foreground = new SolidColorBrush(Color.FromArgb(255, 246, 81, 119));
                        strengthImage.SetResourceReference(Image.SourceProperty, "PasswordStrengthbar_Weak");
                        break;
                    }
                default:
                    {
                        strengthText.SetResourceReference(TextBlock.TextProperty, "Strength");
                        strengthText.Foreground = new SolidColorBrush(Color.FromArgb(255, 157, 165, 190));
                        strengthImage.SetResourceReference(Image.SourceProperty, "PasswordStrengthbar_None");
                        break;
                    }
            }
        }
        private void DriveLetterComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            // The view model's start-up work is tied to the combo box being loaded, which happens
            // after the constructor has finished.
            _vm.OnShow();
        }

        private void UserPassword2_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (Password1.Length < 4 || Password2.Length < 4)
            {
                createBtn.IsEnabled = false;
            }
            else
            {
                createBtn.IsEnabled = true;
            }
            // _vm is assigned only after InitializeComponent, so this check covers a change raised
            // before the constructor finishes; otherwise the view model resets its password box
            // state.
            if (_vm != null)
            {
                _vm.ResetPasswordBoxStatus();
            }
        }
    }
}
