using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Security;
using System.Threading.Tasks;
using System.Threading;
using System.Timers;
using ZENRATOR;

namespace SecurityFlash.Pages
{
    /// <summary>
    /// View model for the unlock page: checks the password, then attaches the drive.
    /// </summary>
    internal class AttachPageViewModel : ViewModelBase
    {
        public event EventHandler MessageBoxCalled;
        public event EventHandler CloseWindowMsgBoxCalled;
        public MsgBoxParameters MsgBoxArgument;
        private MainWindowViewModel _Mainvm;
        public Control Owner { get; protected set; }
        public bool IsBtnEnabled 
        {
            get { return _IsBtnEnabled; }
            private set 
            {
                if (_IsBtnEnabled != value)
                {
                    _IsBtnEnabled = value; 
                    NotifyPropertyChanged("IsBtnEnabled");
                }
            }
        }
        #region attributes
        private bool _IsBtnEnabled = true;
        #endregion
        #region OnBoard Command And Function
        RelayCommand _resetPasswordClickCommand;
        public ICommand ResetPasswordClickCommand
        {
            get { return _resetPasswordClickCommand ?? (_resetPasswordClickCommand = new RelayCommand(ShowResetPasswordPage)); }
        }
        RelayCommand _okClickCommand;
        public ICommand OkClickCommand
        {
            get { return _okClickCommand ?? (_okClickCommand = new RelayCommand(OkClick)); }
        }
        RelayCommand _closeClickCommand;
        public ICommand CloseClickCommand
        {
            get { return _closeClickCommand ?? (_closeClickCommand = new RelayCommand(CloseClick)); }
        }
        #endregion
        #region public method
        public AttachPageViewModel(Control owner, MainWindowViewModel mainvm)
        {
            Owner = owner;
            Owner.DataContext = this;
            _Mainvm = mainvm;
            MsgBoxArgument = new MsgBoxParameters();

        }
        #endregion
        #region private method

        private void OkClick()
        {
            // The check and attach run on a worker thread so the UI stays responsive; the buttons
            // are disabled meanwhile through the bound flag. The password box and the page's
            // resources belong to the UI thread, so the password is read here and the texts
            // through the dispatcher.
            IHavePassword havePasswordSender = Owner as IHavePassword;
            string password = _Mainvm.ConvertToUnsecureString(havePasswordSender.Password1);
            Task.Run(() =>
            {
                IsBtnEnabled = false;
                bool isSuccessflg = _Mainvm.MWCheckPassword(password);

                if (isSuccessflg)
                {
                    // A named mutex lets only one attach run at a time across processes; WaitOne
                    // blocks until any other holder releases it.
                    Mutex attachMutex = new Mutex(false, "BRIVERIAAttachDrive");
                    attachMutex.WaitOne();
                    try
                    {
                        GC.Collect();
                        // The password is checked first, then sent again with the attach request;
                        // true is the IsUSB flag, as in CheckExistVHDX(true) at start-up.
                        isSuccessflg = _Mainvm.MWAttachDrive(password, true);
                        if (!isSuccessflg)
                        {
                            ShowFailMessage();
                        }
                        else
                        {
                            MsgBoxArgument.MessageBoxText = Owner.Dispatcher.Invoke(() => Owner.FindResource("AttachSuccessText")) as String;
                            MsgBoxArgument.MessageBoxType = MessageBoxType.MB_OK;
                            CloseWindowMsgBoxCalled(this, EventArgs.Empty);
                        }
                    }
                    finally
                    {
                        // The mutex is released and closed on the success and the failure path,
                        // and when the attach throws.
                        attachMutex.ReleaseMutex();
                        attachMutex.Dispose();
                    }
                }
                else
                {
                    ShowPasswordErrorMessage();
                }
            }
            ).ContinueWith(t =>
            {
                // An exception above (the native helper missing, say) still ends as a failed
                // attach, and the buttons come back either way.
                if (t.Exception != null)
                {
                    ShowFailMessage();
                }
                IsBtnEnabled = true;
            });
            
        }
        /// <summary>
        /// The reset page opens only after the current password checks out, since it is passed on
        /// there as the old password.
        /// </summary>
        private void ShowResetPasswordPage()
        {
            IHavePassword havePasswordSender = Owner as IHavePassword;
            bool isSuccessflg = _Mainvm.MWCheckPassword(_Mainvm.ConvertToUnsecureString(havePasswordSender.Password1));
            if (isSuccessflg)
            {
                Mediator.NotifyColleagues("ChangePage", "ResetPassword");
            }
            else
            {
                ShowPasswordErrorMessage();
            }
        }
        public void ShowFailMessage()
        {
            MsgBoxArgument.MessageBoxText = Owner.Dispatcher.Invoke(() => Owner.FindResource("AttachFailText")) as String;
            MsgBoxArgument.MessageBoxType = MessageBoxType.MB_OK;
            MessageBoxCalled(this, EventArgs.Empty);
        }
        public void ShowPasswordErrorMessage()
        {
            MsgBoxArgument.MessageBoxText = Owner.Dispatcher.Invoke(() => Owner.FindResource("PasswordEerror")) as String;
            MsgBoxArgument.MessageBoxType = MessageBoxType.MB_OK;
            MessageBoxCalled(this, EventArgs.Empty);
        }
        /// <summary>
        /// The close runs on the main window's dispatcher because it may be called from the worker
        /// thread.
        /// </summary>
        public void CloseClick()
        {
            MainWindow wnd = _Mainvm.Owner as MainWindow;
            wnd.Dispatcher.Invoke(new Action(() =>
            {
                wnd.Close();
            }));
            
        }
        #endregion
    }
}
