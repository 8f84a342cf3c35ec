/*
 * View model for the reset-password page, which validates the two entries and sends the password
 * change. OkClick clears the error state, checks that both entries have at least 4 characters and
 * that ComparePassword finds them equal, then calls MWSetPassword with the stored old password and
 * the new one as plain strings. A success or failure text is passed to the view through
 * MessageBoxCalled. Any failed check instead shows the PasswordNotMatch text inline. Close sends a
 * "ChangePage" message asking Mediator for the Attach page.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Security;
using ZENRATOR;

namespace SecurityFlash.Pages
{
    internal class ResetPasswordPageViewModel : ViewModelBase
    {
        public event EventHandler MessageBoxCalled;
        public MsgBoxParameters MsgBoxArgument;
        private MainWindowViewModel _Mainvm;
        public Control Owner { get; protected set; }
        RelayCommand _closeClickCommand;
        public ICommand CloseClickCommand
        {
            get { return _closeClickCommand ?? (_closeClickCommand = new RelayCommand(CloseClick)); }
        }
        RelayCommand _okClickCommand;
        public ICommand OkClickCommand
        {
            get { return _okClickCommand ?? (_okClickCommand = new RelayCommand(OkClick)); }
        }
        public string PasswordStatusText
        {
            get { return _PasswordStatusText; }
            private set
            {
                if (_PasswordStatusText != value)
                {
                    _PasswordStatusText = value;
                    NotifyPropertyChanged("PasswordStatusText");
                }
            }
        }
        public Visibility PasswordStatusVisibility
        {
            get { return _PasswordStatusVisibility; }
            private set
            {
                if (_PasswordStatusVisibility != value)
                {
                    _PasswordStatusVisibility = value;
                    NotifyPropertyChanged("PasswordStatusVisibility");
                }
            }
        }
        /// <summary>
        /// The only values set here are "Error" and "", and the view binds to them as a string.
        /// </summary>
        public string IsError
        {
            get { return _IsError; }
            private set
            {
                if (_IsError != value)
                {
                    _IsError = value;
                    NotifyPropertyChanged("IsError");
                }
            }
        }
        #region attributes
        private string _PasswordStatusText = "";
        private Visibility _PasswordStatusVisibility = Visibility.Collapsed;
        private string _IsError = "";
        /// <summary>
        /// Kept as a SecureString from construction and turned into a plain string only when OK is
        /// pressed.
        /// </summary>
        private SecureString _oldPassword;
        #endregion
        #region public method
        public ResetPasswordPageViewModel(Control owner, MainWindowViewModel mainvm, SecureString oldPassword)
        {
            Owner = owner;
            Owner.DataContext = this;
            _Mainvm = mainvm;
            MsgBoxArgument = new MsgBoxParameters();
            _oldPassword = oldPassword;
        }

        public void CloseClick()
        {
            Close();
        }
        #endregion
        #region private method

        private void OkClick()
        {

            // Clears any earlier error first, so a repeated failure is shown fresh and a success
            // leaves none.
            ResetPasswordBoxStatus();
            IHavePassword havePasswordSender = Owner as IHavePassword;
            // A missing IHavePassword, either entry shorter than 4, or entries that differ all
            // take the error branch. The length rule repeats the one the view uses to enable OK.
            if (havePasswordSender != null
                && havePasswordSender.Password1.Length >= 4 && havePasswordSender.Password2.Length >= 4
                && _Mainvm.ComparePassword(havePasswordSender.Password1, havePasswordSender.Password2))
            {
                // The last argument is the TPM flag, passed as false.
                bool isSuccessflg = _Mainvm.MWSetPassword(_Mainvm.ConvertToUnsecureString(_oldPassword)
                                                            ,_Mainvm.ConvertToUnsecureString(havePasswordSender.Password1)
                                                            ,false);
                if (isSuccessflg)
                {
                    MsgBoxArgument.MessageBoxText = Owner.FindResource("ResetPasswordFinishText") as String;
                    MsgBoxArgument.MessageBoxType = MessageBoxType.MB_OK;
                    // Raised synchronously, while FindResource runs on the thread that executed
                    // the command.
                    MessageBoxCalled(this, EventArgs.Empty);
                }
                else
                {
                    MsgBoxArgument.MessageBoxText = Owner.FindResource("ResetPasswordFailText") as String;
                    MsgBoxArgument.MessageBoxType = MessageBoxType.MB_OK;
                    MessageBoxCalled(this, EventArgs.Empty);
                }
            }
            else
            {
                IsError = "Error";
                PasswordStatusVisibility = Visibility.Visible;
                // The error text is looked up in the current language's resources each time OK
                // fails.
                PasswordStatusText = Owner.FindResource("PasswordNotMatch") as String;
            }
        }
        private void Close()
        {
            Mediator.NotifyColleagues("ChangePage", "Attach");
        }
        /// <summary>
        /// The view calls this on every edit of the second box, and OkClick calls it before
        /// validating.
        /// </summary>
        public void ResetPasswordBoxStatus()
        {
            IsError = "";
            PasswordStatusVisibility = Visibility.Collapsed;
        }
        #endregion
    }
}
