using ZENRATOR;
using System;
using System.CodeDom.Compiler;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Security;
using SecurityFlash.Customs;

namespace SecurityFlash.Pages
{
    /// <summary>
    /// CreatePageView.xaml 的互動邏輯
    /// </summary>
    public partial class CreatePageView : IHavePassword
    {
        #region Fields

        private CreatePageViewModel _vm;
        private Window _rootwnd;
        private SecurityFlashGadget _SFGadget;
        public ProgressWindowView progressWnd;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// The view model takes this control as owner and data context, so the XAML bindings
        /// resolve to it. Every event below must stay subscribed, because the view model raises
        /// several of them without a null check.
        /// </summary>
        public CreatePageView(SecurityFlashGadget sfGadget, Window rootwnd)
        {
            InitializeComponent();
            sfGadget.ChangeLanguage(Resources);

            _vm = new CreatePageViewModel(this, sfGadget);
            _vm.MessageBoxCalled += ViewModel_MessageBoxCalled;
            _vm.ProgressWindowCalled += ViewModel_ProgressWindowCalled;
            _vm.ProgressWindowStop += ViewModel_ProgressWindowStop;
            _vm.FinishMessageBoxCalled += ViewModel_FinishMessageBoxCalled;
            _vm.FormatUsbMessageCalled += ViewModel_FormatUsbMessageCalled;
            _vm.SetDriveLetterCalled += ViewModel_SetDriveLetter;
            _rootwnd = rootwnd;
            _SFGadget = sfGadget;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the <see cref="PasswordBox"/> control where the first <see cref="SecureString"/> password belongs to.
        /// </summary>
        public SecureString Password1
        {
            get
            {
                return UserPassword1.SecurePassword;
            }
        }

        /// <summary>
        /// Gets the <see cref="PasswordBox"/> control where the second <see cref="SecureString"/> password belongs to.
        /// </summary>
        public SecureString Password2
        {
            get
            {
                return UserPassword2.SecurePassword;
            }
        }

        #endregion Properties
        #region Events

        /// <summary>
        /// Raised once the create request passes validation. The work is queued on the dispatcher,
        /// so the event may come from any thread. MsgBoxArgument is read when the queued action
        /// runs, not when the event fires. Choosing OK moves on to the format warning on a worker
        /// thread.
        /// </summary>
        private void ViewModel_MessageBoxCalled(object sender, EventArgs e)
        {
            this.Dispatcher.InvokeAsync(new Action(() =>
            {
                MessageBoxWindow createMessageBox = new MessageBoxWindow(_vm.MsgBoxArgument.MessageBoxText, _vm.MsgBoxArgument.MessageBoxType, _SFGadget);
                createMessageBox.Owner = _rootwnd;
                // The overlay covers the page while the modal dialog is open. It is hidden again
                // once the dialog closes.
                disableImage.Visibility = Visibility.Visible;
                bool? Result = createMessageBox.ShowDialog();
                if (Result == true)
                {
                    Task.Run(() => _vm.ShowFormatUsbMessage());
                }
                disableImage.Visibility = Visibility.Hidden;
            }));
        }

        /// <summary>
        /// This is the second confirmation, and only a true result from the format warning starts
        /// the work. Formatting must succeed before the password is set and the drive created.
        /// FormatUsb shows its own failure message and then returns false.
        /// </summary>
        private void ViewModel_FormatUsbMessageCalled(object sender, EventArgs e)
        {
            this.Dispatcher.InvokeAsync(new Action(() =>
            {
                MessageBoxWindow formatMessageBox = new MessageBoxWindow(_vm.MsgBoxArgument.MessageBoxText, _vm.MsgBoxArgument.MessageBoxType, _SFGadget);
                formatMessageBox.Owner = _rootwnd;
                disableImage.Visibility = Visibility.Visible;
                bool? Result = formatMessageBox.ShowDialog();
                if (Result == true)
                {
                    // This runs off the UI thread so that thread stays free to show the progress
                    // window that FormatUsb queues while the drive commands block. The password
                    // box is read here, on the UI thread.
                    SecureString password = Password1;
                    Task.Run(() =>
                    {
                        if (_vm.FormatUsb())
                        {
                            _vm.CreateDrive(password);
                        }
                    });
                }
                disableImage.Visibility = Visibility.Hidden;
            }));
        }

        private void ViewModel_FinishMessageBoxCalled(object sender, EventArgs e)
        {
            this.Dispatcher.InvokeAsync(new Action(() =>
            {
                MessageBoxWindow finishMessageBox = new MessageBoxWindow(_vm.MsgBoxArgument.MessageBoxText, _vm.MsgBoxArgument.MessageBoxType, _SFGadget);
                finishMessageBox.Owner = _rootwnd;
                disableImage.Visibility = Visibility.Visible;
                finishMessageBox.ShowDialog();
                disableImage.Visibility = Visibility.Hidden;
            }));
        }

        /// <summary>
        /// progressWnd keeps the latest window so ProgressWindowStop can reach it. The window is
        /// built before this returns, so a reply that comes at once still stops this window; only
        /// ShowDialog is queued, and it holds that queued action until the window closes.
        /// </summary>
        private void ViewModel_ProgressWindowCalled(object sender, EventArgs e)
        {
            ProgressWindowView wnd = null;
            this.Dispatcher.Invoke(new Action(() =>
            {
                wnd = new ProgressWindowView(_vm.ProgressWindowText, _SFGadget);
                wnd.Owner = _rootwnd;
                progressWnd = wnd;
            }));
            this.Dispatcher.InvokeAsync(new Action(() =>
            {
                disableImage.Visibility = Visibility.Visible;
                wnd.ShowDialog();
                disableImage.Visibility = Visibility.Hidden;
            }));
        }

        // Stop ProgressWindow.
        private void ViewModel_ProgressWindowStop(object sender, EventArgs e)
        {
            // progressWnd is null until the first progress window has been created, so stopping
            // before then does nothing.
            if(progressWnd != null) progressWnd.Stop();
        }

        #endregion Events

        #region Controls

        /// <summary>
        /// Update createBtn status by reading password length of two PasswordBoxes.
        /// </summary>
        private void UserPassword1_PasswordChanged(object sender, RoutedEventArgs e)
        {
            //Update createBtn status
            if (Password1.Length < 4 || Password2.Length < 4 || DriveLetterComboBox.Items.Count == 0)
            {
                // The same gate appears in SetDriveLetter and UserPassword2_PasswordChanged, and
                // its minimum of 4 matches CreateExecute, so change them together. An empty drive
                // list keeps the button off whatever the passwords are.
                createBtn.IsEnabled = false;
            }
            else
            {
                createBtn.IsEnabled = true;
            }

            //Update the strength bar
            switch (PasswordRule.ConfirmStrength(UserPassword1.SecurePassword))
            {
                // Only the first password box is rated.
                case PasswordStrength.Strong:
                    strengthText.SetResourceReference(TextBlock.TextProperty, "Strong");
                    strengthText.Foreground = new SolidColorBrush(Color.FromArgb(255, 80, 193, 78));
                    strengthImage.SetResourceReference(Image.SourceProperty, "PasswordStrengthbar_Strong");
                    break;
                case PasswordStrength.Medium:
                    strengthText.SetResourceReference(TextBlock.TextProperty, "Medium");
                    strengthText.Foreground = new SolidColorBrush(Color.FromArgb(255, 80, 147, 255));
                    strengthImage.SetResourceReference(Image.SourceProperty, "PasswordStrengthbar_Medium");
                    break;
                case PasswordStrength.Weak:
                    strengthText.SetResourceReference(TextBlock.TextProperty, "Weak");
                    strengthText.Foreground = new SolidColorBrush(Color.FromArgb(255, 246, 81, 119));
                    strengthImage.SetResourceReference(Image.SourceProperty, "PasswordStrengthbar_Weak");
                    break;
                // None and any unrecognised strength fall through to the neutral bar and the
                // "Strength" label.
                default:
                    strengthText.SetResourceReference(TextBlock.TextProperty, "Strength");
                    strengthText.Foreground = new SolidColorBrush(Color.FromArgb(255, 157, 165, 190));
                    strengthImage.SetResourceReference(Image.SourceProperty, "PasswordStrengthbar_None");
                    break;
            }
        }

        /// <summary>
        /// Filling the combo box waits for Loaded. OnShow raises SetDriveLetterCalled, which copies
        /// the list the view model fetched when it was constructed.
        /// </summary>
        private void DriveLetterComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            _vm.OnShow();
        }

        private void ViewModel_SetDriveLetter(object sender, EventArgs e)
        {
            SetDriveLetter();
        }

        /// <summary>
        /// This is queued on the dispatcher so the worker thread in DriveLetterComboBox_MouseEnter
        /// can call it. The items are rebuilt from scratch; the drive chosen before stays selected
        /// while it is still listed, else the first drive is. The selection is bound to
        /// SelectedDrive. The button gate is checked again because the drive count may have changed.
        /// </summary>
        private void SetDriveLetter()
        {
            this.Dispatcher.InvokeAsync(new Action(() =>
            {
                ComboBoxItem selected = DriveLetterComboBox.SelectedItem as ComboBoxItem;
                DriveLetterComboBox.Items.Clear();
                for (int i = 0; i < _vm.DriveLetter.Count; i++)
                {
                    DriveLetterComboBox.Items.Add(new PressedComboBoxItem(_vm.DriveLetter[i]));
                }
                int index = selected == null ? -1 : _vm.DriveLetter.IndexOf(selected.Content as string);
                DriveLetterComboBox.SelectedIndex = index < 0 ? 0 : index;
                // With no drives the combo box is disabled and the create button stays off.
                if (DriveLetterComboBox.Items.Count == 0)
                {
                    DriveLetterComboBox.IsEnabled = false;
                }
                else
                {
                    DriveLetterComboBox.IsEnabled = true;
                }
                if (Password1.Length < 4 || Password2.Length < 4 || DriveLetterComboBox.Items.Count == 0)
                {
                    createBtn.IsEnabled = false;
                }
                else
                {
                    createBtn.IsEnabled = true;
                }
            }));
        }

        /// <summary>
        /// Each mouse entry asks the service for the drive list again on a worker thread.
        /// UpdateDriveLetter marshals its additions to the UI thread, and SetDriveLetter queues the
        /// rebuild after them.
        /// </summary>
        private void DriveLetterComboBox_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Task.Run(() =>
            {
                _vm.UpdateDriveLetter();
                SetDriveLetter();
            });
        }

        /// <summary>
        /// Update createBtn status by reading password length of two PasswordBoxes.
        /// </summary>
        private void UserPassword2_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if(Password1.Length < 4 || Password2.Length < 4 || DriveLetterComboBox.Items.Count == 0)
            {
                createBtn.IsEnabled = false;
            }
            else
            {
                createBtn.IsEnabled = true;
            }
			
            //Update the ViewModel status about password box
            if (_vm != null)
            {
                // This clears the mismatch message from a failed create as soon as the
                // confirmation is edited. The null check covers a PasswordChanged raised before
                // the constructor has assigned _vm.
                _vm.ResetPasswordBoxStatus();
            }
        }

        #endregion Controls
    }
}
