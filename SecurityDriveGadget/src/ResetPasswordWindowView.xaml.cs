/*
 * Collects a new password twice and rates the strength of the first entry. It closes with
 * DialogResult true only when both entries are at least 4 characters and the gadget reports them
 * equal. The view's password-change handlers enable the OK button, update the strength label and
 * image, and clear the error state held by the view model. The view model, set as DataContext,
 * re-checks both entries on OK; otherwise it shows the localized PasswordNotMatch message.
 */
using System;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using ZENRATOR;
using SecurityDrive.Pages;

namespace SecurityDrive
{
    public partial class ResetPasswordWindowView : PerMonitorDpiWindow, IHavePassword
    {
        ResetPasswordWindowViewModel _vm;

        public ResetPasswordWindowView(SecurityDriveGadget sdGadget)
        {
            this.InitializeComponent();

            sdGadget.ChangeLanguage(this.Resources);

            _vm = new ResetPasswordWindowViewModel(this, sdGadget);
        }

        /// <summary>
        /// Both secure strings are read from the password boxes on each access, so every check sees
        /// the current input.
        /// </summary>
        public SecureString Password1 { get { return UserPassword1.SecurePassword; } }
        public SecureString Password2 { get { return UserPassword2.SecurePassword; } }



        /// <summary>
        /// Handles changes to the first box: it gates OK on both lengths and refreshes the strength
        /// display, which is rated from the first password only.
        /// </summary>
        private void UserPassword1_PasswordChanged(object sender, RoutedEventArgs e)
        {

            // OK stays disabled until both entries have at least 4 characters; for example,
            // lengths 4 and 3 keep it disabled.
            if (Password1.Length < 4 || Password2.Length < 4)
                okBtn.IsEnabled = false;
            else
                okBtn.IsEnabled = true;

            // None and any unlisted value fall to the grey Strength label. Weak, Medium and Strong
            // each pick their own resource text, colour and bar image, set as resource references
            // so later resource changes show through.
            switch (PasswordRule.ConfirmStrength(UserPassword1.SecurePassword))
            {
                case PasswordStrength.None:
                default:
                    strengthText.SetResourceReference(TextBlock.TextProperty, "Strength");
                    strengthText.Foreground = new SolidColorBrush(Color.FromArgb(255, 157, 165, 190));
                    strengthImage.SetResourceReference(Image.SourceProperty, "PasswordStrengthbar_None");
                    break;
                case PasswordStrength.Weak:
                    strengthText.SetResourceReference(TextBlock.TextProperty, "Weak");
                    strengthText.Foreground = new SolidColorBrush(Color.FromArgb(255, 246, 81, 119));
                    strengthImage.SetResourceReference(Image.SourceProperty, "PasswordStrengthbar_Weak");
                    break;
                case PasswordStrength.Medium:
                    strengthText.SetResourceReference(TextBlock.TextProperty, "Medium");
                    strengthText.Foreground = new SolidColorBrush(Color.FromArgb(255, 80, 147, 255));
                    strengthImage.SetResourceReference(Image.SourceProperty, "PasswordStrengthbar_Medium");
                    break;
                case PasswordStrength.Strong:
                    strengthText.SetResourceReference(TextBlock.TextProperty, "Strong");
                    strengthText.Foreground = new SolidColorBrush(Color.FromArgb(255, 80, 193, 78));
                    strengthImage.SetResourceReference(Image.SourceProperty, "PasswordStrengthbar_Strong");
                    break;
            }
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }

        /// <summary>
        /// The second box does not affect the strength rating, but any edit to it clears a shown
        /// mismatch error.
        /// </summary>
        private void UserPassword2_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (Password1.Length < 4 || Password2.Length < 4)
                okBtn.IsEnabled = false;
            else
                okBtn.IsEnabled = true;

            // The null check keeps the handler from failing if it fires before the constructor
            // assigns _vm.
            if (this._vm != null)
                this._vm.ResetPasswordBoxStatus();
        }
    }

    internal class ResetPasswordWindowViewModel : ViewModelBase
    {
        private RelayCommand _closeClickCommand;
        private RelayCommand _okClickCommand;
        private SecurityDriveGadget _SDGadget;


        public System.Windows.Controls.Control Owner { get; protected set; }
        public ICommand CloseClickCommand
        {
            get { return _closeClickCommand ?? (_closeClickCommand = new RelayCommand(CloseClick)); }
        }
        public ICommand OkClickCommand
        {
            get { return _okClickCommand ?? (_okClickCommand = new RelayCommand(OkClick)); }
        }

        private String _PasswordStatusText = "";
        public String PasswordStatusText
        {
            get { return _PasswordStatusText; }
            private set { if (_PasswordStatusText != value) { _PasswordStatusText = value; NotifyPropertyChanged("PasswordStatusText"); } }
        }

        private Visibility _PasswordStatusVisibility = Visibility.Collapsed;
        public Visibility PasswordStatusVisibility
        {
            get { return _PasswordStatusVisibility; }
            private set { if (_PasswordStatusVisibility != value) { _PasswordStatusVisibility = value; NotifyPropertyChanged("PasswordStatusVisibility"); } }
        }

        private String _IsError = "";
        public String IsError
        {
            get { return _IsError; }
            private set { if (_IsError != value) { _IsError = value; NotifyPropertyChanged("IsError"); } }
        }


        public ResetPasswordWindowViewModel(System.Windows.Controls.Control owner, SecurityDriveGadget sdGadget)
        {
            this.Owner = owner;
            this.Owner.DataContext = this;
            this._SDGadget = sdGadget;
        }

        private void CloseClick()
        {
            Close(false);
        }

        private void OkClick()
        {
            // Prior error state is cleared first, so a new failure shows the message afresh.
            ResetPasswordBoxStatus();

            var passwordContainer = this.Owner as IHavePassword;

            // The length checks repeat the button gate. Any failure, including a short entry,
            // shows the same mismatch message; equality itself is decided by the gadget's
            // ComparePassword.
            if (passwordContainer != null && 
                passwordContainer.Password1.Length >= 4 && 
                passwordContainer.Password2.Length >= 4 && 
                _SDGadget.ComparePassword(passwordContainer.Password1, passwordContainer.Password2)) // 2 passwords match
            {
                Close(true);
            }
            else
            {
                IsError = "Error";
                PasswordStatusVisibility = Visibility.Visible;
                PasswordStatusText = this.Owner.FindResource("PasswordNotMatch") as String;
            }
        }

        /// <summary>
        /// Marshals to the window's dispatcher; owner must be a ResetPasswordWindowView opened with
        /// ShowDialog for DialogResult to be set.
        /// </summary>
        private void Close(bool result)
        {
            var wnd = (this.Owner as ResetPasswordWindowView);
            wnd.Dispatcher.Invoke(new Action(() =>
            {
                wnd.DialogResult = result;
                wnd.Close();
            }));

        }

        /// <summary>
        /// Called from the view whenever the second password changes, and before each OK check.
        /// </summary>
        public void ResetPasswordBoxStatus()
        {
            IsError = "";
            PasswordStatusVisibility = Visibility.Collapsed;

        }
    }
}
