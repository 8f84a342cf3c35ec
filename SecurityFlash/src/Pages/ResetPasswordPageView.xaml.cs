/*
 * Code-behind for the reset-password page, which has two password boxes. OK is enabled only while
 * both hold at least 4 characters, and the first box's strength indicator is refreshed through
 * PasswordRule.ConfirmStrength. The view model's message requests are shown as modal dialogs owned
 * by the main window. Only a dialog closed with OK navigates back to the attach page.
 */
using System.Windows;
using System.Windows.Controls;
using System.Security;
using ZENRATOR;
using System.Windows.Media;

namespace SecurityFlash.Pages
{
    public partial class ResetPasswordPageView : UserControl, IHavePassword
    {
        private ResetPasswordPageViewModel _vm;
        private Window _rootwnd;
        /// <summary>
        /// oldPassword comes from the caller and is handed to the view model, which sends it with
        /// the new one when the password is set.
        /// </summary>
        public ResetPasswordPageView(MainWindowViewModel mainvm, Window rootwnd, SecureString oldPassword)
        {
            InitializeComponent();
            _vm = new ResetPasswordPageViewModel(this, mainvm, oldPassword);
            _vm.MessageBoxCalled += ViewModel_MessageBoxCalled;
            _rootwnd = rootwnd;
        }
        private void ViewModel_MessageBoxCalled(object sender, System.EventArgs e)
        {
            Dispatcher.InvokeAsync(() =>
            {
                MessageBoxWindow msgwnd = new MessageBoxWindow(_vm.MsgBoxArgument.MessageBoxText, _vm.MsgBoxArgument.MessageBoxType);
                msgwnd.Owner = _rootwnd;
                // ShowDialog returns true only when OK was pressed. Both the success and the
                // failure texts arrive through this handler, so OK on either one leads to
                // CloseClick and the Attach page, while closing the dialog leaves the page open.
                bool? result = msgwnd.ShowDialog();
                if (result == true) _vm.CloseClick();
            });
        }
        public SecureString Password1
        {
            get { return UserPassword1.SecurePassword; }
        }
        public SecureString Password2
        {
            get { return UserPassword2.SecurePassword; }
        }
        /// <summary>
        /// Strength is recomputed on every keystroke of the first box; each state swaps the text
        /// and bar image from resources so they follow the current language. OK is gated as in
        /// the second box's handler.
        /// </summary>
        private void UserPassword1_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Uses the same 4-character rule as the second box's handler, but unlike it does not
            // clear the error status.
            okBtn.IsEnabled = Password1.Length >= 4 && Password2.Length >= 4;
            PasswordStrength strength = PasswordRule.ConfirmStrength(UserPassword1.SecurePassword);
            switch (strength)
            {
                // A strength outside these four cases leaves the text and bar image as they were.
                case PasswordStrength.None:
                    {
                        strengthText.SetResourceReference(TextBlock.TextProperty, "Strength");
                        strengthText.Foreground = new SolidColorBrush(Color.FromArgb(255, 157, 165, 190));
                        strengthImage.SetResourceReference(Image.SourceProperty, "PasswordStrengthbar_None");
                        break;
                    }
                case PasswordStrength.Weak:
                    {
                        strengthText.SetResourceReference(TextBlock.TextProperty, "Weak");
                        strengthText.Foreground = new SolidColorBrush(Color.FromArgb(255, 246, 81, 119));
                        strengthImage.SetResourceReference(Image.SourceProperty, "PasswordStrengthbar_Weak");
                        break;
                    }
                case PasswordStrength.Medium:
                    {
                        strengthText.SetResourceReference(TextBlock.TextProperty, "Medium");
                        strengthText.Foreground = new SolidColorBrush(Color.FromArgb(255, 80, 147, 255));
                        strengthImage.SetResourceReference(Image.SourceProperty, "PasswordStrengthbar_Medium");
                        break;
                    }
                case PasswordStrength.Strong:
                    {
                        strengthText.SetResourceReference(TextBlock.TextProperty, "Strong");
                        strengthText.Foreground = new SolidColorBrush(Color.FromArgb(255, 80, 193, 78));
                        strengthImage.SetResourceReference(Image.SourceProperty, "PasswordStrengthbar_Strong");
                        break;
                    }
            }
        }
        /// <summary>
        /// OK is enabled only once both boxes hold at least 4 characters; edits in either box
        /// update it.
        /// </summary>
        private void UserPassword2_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (Password1.Length < 4 || Password2.Length < 4)
            {
                okBtn.IsEnabled = false;
            }
            else
            {
                okBtn.IsEnabled = true;
            }
            // _vm is assigned only after InitializeComponent returns, so this check guards a call
            // that arrives before the constructor finishes.
            if (_vm != null)
            {
                // Clears a mismatch error from an earlier OK as soon as the confirmation is
                // edited.
                _vm.ResetPasswordBoxStatus();
            }
        }
    }
}
