/*
 * Implements the page for removing the drive or changing its password. It is split into a view
 * that opens dialogs and a view model that sends requests. The view model fills MsgBoxArgument or
 * ProgressWindowText and then raises an event; the view's handlers queue dialogs on its dispatcher
 * and start threads or tasks for the blocking requests. Deleting runs through a confirm box, a
 * password dialog, a Delete request under a progress window, and then either a finish box, whose
 * OK posts 'Introduction' on SDChangePage, or a fail box. Resetting runs through an old-password
 * dialog, a new-password dialog, a ResetPassword request, and then a finish or fail box.
 */
using ZENRATOR;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Threading;
using System.Security;
using System.Xml.Linq;
using SecurityDrive;
using System.Windows.Threading;

namespace SecurityDrive.Pages
{
    /// <summary>
    /// Interaction logic for RemovePageView.xaml
    /// </summary>
    public partial class RemovePageView : UserControl
    {
        #region Private members
        RemovePageViewModel _vm;
        /// <summary>
        /// Owner of every dialog this page opens.
        /// </summary>
        Window _rootwnd;

        SecurityDriveGadget _SDGadget;
        /// <summary>
        /// The last progress window built. ViewModel_ProgressWindowStop reads it from a worker
        /// thread.
        /// </summary>
        public ProgressWindowView progressWnd;
        #endregion Private members

        public RemovePageView(SecurityDriveGadget sdGadget, Window rootwnd)
        {
            InitializeComponent();

            //Language related
            sdGadget.ChangeLanguage(this.Resources);

            _vm = new RemovePageViewModel(this, sdGadget);
            // The view model raises these events without null checks, so all eight handlers are
            // attached before any command can run.
            _vm.BeginMessageBoxCalled += new EventHandler(ViewModel_BeginMessageBoxCalled);
            _vm.ProgressWindowCalled += new EventHandler(ViewModel_ProgressWindowCalled);
            _vm.ProgressWindowStop += new EventHandler(ViewModel_ProgressWindowStop);
            _vm.DelChkPawdWindowCalled += new EventHandler(ViewModel_DelChkPawdWindowCalled);
            _vm.DelFinishMessageBoxCalled += new EventHandler(ViewModel_DelFinishMessageBoxCalled);
            _vm.ResetChkPwdWindowCalled += new EventHandler(ViewModel_ResetChkPwdWindowCalled);
            _vm.ResetFinishMessageBoxCalled += new EventHandler(ViewModel_ResetFinishMessageBoxCalled);
            _vm.FailMessageBoxCalled += new EventHandler(ViewModel_FailMessageBoxCalled);

            _rootwnd = rootwnd;
            _SDGadget = sdGadget;
        }

        /// <summary>
        /// Shows the OK/Cancel confirmation. InvokeAsync returns at once, and disableImage covers
        /// the page while the modal box is open. On OK, CheckPassword runs on a new thread. That
        /// method only raises DelChkPawdWindowCalled, whose handler queues the next dialog back on
        /// this dispatcher.
        /// </summary>
        void ViewModel_BeginMessageBoxCalled(object sender, EventArgs e)
        {
            Dispatcher.InvokeAsync(() =>
            {
                WrangingWindow wrangingWnd = new WrangingWindow(_vm.MsgBoxArgument.MessageBoxText, _vm.MsgBoxArgument.MessageBoxType, _SDGadget);
                wrangingWnd.Owner = _rootwnd;
                disableImage.Visibility = Visibility.Visible;
                if (wrangingWnd.ShowDialog() == true)
                {
                    Thread checkPasswordThread = new Thread(new ThreadStart(_vm.CheckPassword));
                    checkPasswordThread.Start();
                }
                disableImage.Visibility = Visibility.Hidden;
            });
        }

        /// <summary>
        /// Asks for the current password and hands it to DeleteDrive on a pool task. A dialog that
        /// does not return true ends the delete flow without a request.
        /// </summary>
        void ViewModel_DelChkPawdWindowCalled(object sender, EventArgs e)
        {

            Dispatcher.InvokeAsync(() =>
            {
                PasswordWindowView pwdWnd = new PasswordWindowView(_SDGadget);
                pwdWnd.Owner = _rootwnd;
                disableImage.Visibility = Visibility.Visible;
                if (pwdWnd.ShowDialog() == true)
                {
                    // The delete request runs off the UI thread so the progress dialog it opens
                    // can still show and close; the password box is read here, on the UI thread.
                    IHavePassword passwordContainer = pwdWnd as IHavePassword;
                    SecureString password = passwordContainer.Password1;
                    Task.Run(() =>
                        {
                            _vm.DeleteDrive(password);
                        });
                }
                disableImage.Visibility = Visibility.Hidden;
            });
        }

        /// <summary>
        /// Collects the old password and then the new one in two dialogs shown one after the other.
        /// If either does not return true, the reset ends without a request.
        /// </summary>
        void ViewModel_ResetChkPwdWindowCalled(object sender, EventArgs e)
        {
            Dispatcher.InvokeAsync(() =>
            {
                PasswordWindowView oldPwdWnd = new PasswordWindowView(_SDGadget);
                oldPwdWnd.Owner = _rootwnd;
                disableImage.Visibility = Visibility.Visible;
                if (oldPwdWnd.ShowDialog() == true)
                {
                    IHavePassword oldPasswordContainer = oldPwdWnd as IHavePassword;

                    ResetPasswordWindowView newPwdWnd = new ResetPasswordWindowView(_SDGadget);
                    newPwdWnd.Owner = _rootwnd;
                    if (newPwdWnd.ShowDialog() == true)
                    {
                        // Both password boxes are read here, on the UI thread, from the closed
                        // dialogs.
                        IHavePassword newPasswordContainer = newPwdWnd as IHavePassword;
                        SecureString oldPassword = oldPasswordContainer.Password1;
                        SecureString newPassword = newPasswordContainer.Password1;
                        Task.Run(() =>
                        {
                            _vm.ResetPassword(oldPassword, newPassword);
                        });
                    }

                }
                disableImage.Visibility = Visibility.Hidden;
            });
        }

        void ViewModel_ProgressWindowCalled(object sender, EventArgs e)
        {

            // The window is built before this returns, so a reply that comes back at once still
            // finds it to stop. ShowDialog blocks inside the queued call until Stop closes it.
            ProgressWindowView wnd = null;
            Dispatcher.Invoke(() =>
            {
                wnd = progressWnd = new ProgressWindowView(_vm.ProgressWindowText, _SDGadget);
                wnd.Owner = _rootwnd;
            });
            // InvokeAsync rather than Invoke, so the worker that raised the event is not held by
            // the modal dialog and can go on to send its request.
            Dispatcher.InvokeAsync(() =>
            {
                disableImage.Visibility = Visibility.Visible;
                wnd.ShowDialog();
                disableImage.Visibility = Visibility.Hidden;
            });

        }

        /// <summary>
        /// Called from a worker thread, after ProgressWindowCalled has built the window.
        /// </summary>
        void ViewModel_ProgressWindowStop(object sender, EventArgs e)
        {
            if (progressWnd != null)
            {
                progressWnd.Stop();
            }
        }

        /// <summary>
        /// Success box after a delete. Only an OK result switches pages, by running
        /// FinishDeleteDrive on a pool task.
        /// </summary>
        void ViewModel_DelFinishMessageBoxCalled(object sender, EventArgs e)
        {
            Dispatcher.InvokeAsync(() =>
            {
                MessageBoxWindow MsgWnd = new MessageBoxWindow(_vm.MsgBoxArgument.MessageBoxText, _vm.MsgBoxArgument.MessageBoxType, _SDGadget);
                MsgWnd.Owner = _rootwnd;
                disableImage.Visibility = Visibility.Visible;
                if (MsgWnd.ShowDialog() == true)
                {
                    Task.Run(() => { _vm.FinishDeleteDrive(); });
                }
                disableImage.Visibility = Visibility.Hidden;
            });
        }

        /// <summary>
        /// Success box after a password reset. Its result is ignored and the page stays as it is.
        /// </summary>
        void ViewModel_ResetFinishMessageBoxCalled(object sender, EventArgs e)
        {
            Dispatcher.InvokeAsync(() =>
            {
                MessageBoxWindow MsgWnd = new MessageBoxWindow(_vm.MsgBoxArgument.MessageBoxText, _vm.MsgBoxArgument.MessageBoxType, _SDGadget);
                MsgWnd.Owner = _rootwnd;
                disableImage.Visibility = Visibility.Visible;
                MsgWnd.ShowDialog();
                disableImage.Visibility = Visibility.Hidden;
            });
        }

        /// <summary>
        /// Fail box shared by delete and reset, shown as a WrangingWindow. Its result is ignored.
        /// </summary>
        void ViewModel_FailMessageBoxCalled(object sender, EventArgs e)
        {
            Dispatcher.InvokeAsync(() =>
            {
                WrangingWindow MsgWnd = new WrangingWindow(_vm.MsgBoxArgument.MessageBoxText, _vm.MsgBoxArgument.MessageBoxType, _SDGadget);
                MsgWnd.Owner = _rootwnd;
                disableImage.Visibility = Visibility.Visible;
                MsgWnd.ShowDialog();
                disableImage.Visibility = Visibility.Hidden;
            });
        }
    }

    /// <summary>
    /// Sends the Delete and ResetPassword requests and drives the view only through its events,
    /// filling MsgBoxArgument and ProgressWindowText before each event is raised.
    /// </summary>
    class RemovePageViewModel : ZENRATOR.ViewModelBase
    {
        #region Private members
        private SecurityDriveGadget _SDGadget;
        #endregion Private members

        #region Public members
        public Control Owner
        {
            get;
            protected set;
        }

        /// <summary>
        /// Read by the view's message handlers when they build each dialog.
        /// </summary>
        public MsgBoxParameters MsgBoxArgument;

        public event EventHandler BeginMessageBoxCalled;
        public event EventHandler ProgressWindowCalled;
        public event EventHandler ProgressWindowStop;
        public event EventHandler DelChkPawdWindowCalled;
        public event EventHandler DelFinishMessageBoxCalled;
        public event EventHandler ResetChkPwdWindowCalled;
        public event EventHandler ResetFinishMessageBoxCalled;
        public event EventHandler FailMessageBoxCalled;

        public string ProgressWindowText = "";
        #endregion Public members

        #region Constructor
        public RemovePageViewModel(Control owner, SecurityDriveGadget sdGadget)
        {
            Owner = owner;
            Owner.DataContext = this;
            _SDGadget = sdGadget;

            MsgBoxArgument = new MsgBoxParameters();

        }
        #endregion Constructor

        #region Command
        #region Command-Delete button

        public ICommand DeleteCommand
        {
            get
            {
                // Non-generic RelayCommand: both delegates take no parameter. A new one is built
                // on each read.
                return new RelayCommand(DeleteExecute, CanDeleteExecute);
            }
        }

        public bool CanDeleteExecute()
        {
            return true;
        }

        /// <summary>
        /// Runs on the UI thread as a command, so the resource is read directly. MB_OKCANCEL lets
        /// the user stop before any password is asked for, since the view continues only on a true
        /// result.
        /// </summary>
        private void DeleteExecute()
        {
            MsgBoxArgument.MessageBoxText = Owner.FindResource("DeleteMsgBoxText") as string;
            MsgBoxArgument.MessageBoxType = MessageBoxType.MB_OKCANCEL;
            BeginMessageBoxCalled(this, EventArgs.Empty);
        }
        #endregion Command-Delete button

        #region Command-ResetPwd button
        public ICommand ResetPwdCommand
        {
            get
            {
                return new RelayCommand(ResetPwdExecute, CanResetPwdExecute);
            }
        }

        public bool CanResetPwdExecute()
        {
            return true;
        }

        private void ResetPwdExecute()
        {
            ResetChkPwdWindowCalled(this, EventArgs.Empty);    
        }
        #endregion Command-ResetPwd button
        #endregion Command

        #region Methods
        /// <summary>
        /// Called on a thread the view starts. It only raises the event that opens the password
        /// dialog.
        /// </summary>
        public void CheckPassword()
        {
            DelChkPawdWindowCalled(this, EventArgs.Empty);
        }

        /// <summary>
        /// Runs on a pool task. The progress window is requested first, the Delete request is sent
        /// with the plain-text password, and the window is stopped whatever the outcome. Only a
        /// true Result, a reply and a Message of 'Success' count as done; anything else raises
        /// FailMessageBoxCalled with DeleteFailText.
        /// </summary>
        public void DeleteDrive(System.Security.SecureString password)
        {
            // Set before the event because the view's handler reads it. The lookup goes through
            // the dispatcher because this code is not on the UI thread.
            ProgressWindowText = Owner.Dispatcher.Invoke(() => Owner.FindResource("ProgressdeleteText")) as string;
            ProgressWindowCalled(this, EventArgs.Empty);

            XElement requestxml = new XElement("Request",
                                        new XElement("Command", "Delete"),
                                        new XElement("Password", _SDGadget.ConvertToUnsecureString(password)));

            WELTEZARequestResult result = _SDGadget.SendCommand(requestxml);
            ProgressWindowStop(this, EventArgs.Empty);
            if (result.Result && result.ReplyXml != null && result.ReplyXml.Element("Message").Value == "Success")
            {
                MsgBoxArgument.MessageBoxText = Owner.Dispatcher.Invoke(() => Owner.FindResource("DeleteFinishText")) as string;
                MsgBoxArgument.MessageBoxType = MessageBoxType.MB_OK;
                DelFinishMessageBoxCalled(this, EventArgs.Empty);
            }
            else
            {
                MsgBoxArgument.MessageBoxText = Owner.Dispatcher.Invoke(() => Owner.FindResource("DeleteFailText")) as string;
                MsgBoxArgument.MessageBoxType = MessageBoxType.MB_OK;
                FailMessageBoxCalled(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Posts 'Introduction' on SDChangePage after the user confirms the finish box.
        /// </summary>
        public void FinishDeleteDrive()
        {
            Mediator.NotifyColleagues("SDChangePage", "Introduction");
        }

        /// <summary>
        /// Sends the old and new passwords in one request, with no progress window. The outcome is
        /// reported through ResetFinishMessageBoxCalled or the shared FailMessageBoxCalled.
        /// </summary>
        public void ResetPassword(System.Security.SecureString oldPassword, System.Security.SecureString newPassword)
        {
            //Reset password
            XElement requestxml = new XElement("Request",
                                        new XElement("Command", "ResetPassword"),
                                        new XElement("OldPassword", _SDGadget.ConvertToUnsecureString(oldPassword)),
                                        new XElement("NewPassword", _SDGadget.ConvertToUnsecureString(newPassword)));

            WELTEZARequestResult result = _SDGadget.SendCommand(requestxml);
            if (result.Result && result.ReplyXml != null && result.ReplyXml.Element("Message").Value == "Success")
            {
                MsgBoxArgument.MessageBoxText = Owner.Dispatcher.Invoke(() => Owner.FindResource("ResetPasswordFinishText")) as string;
                MsgBoxArgument.MessageBoxType = MessageBoxType.MB_OK;
                ResetFinishMessageBoxCalled(this, EventArgs.Empty);
            }
            else
            {
                MsgBoxArgument.MessageBoxText = Owner.Dispatcher.Invoke(() => Owner.FindResource("ResetPasswordFailText")) as string;
                MsgBoxArgument.MessageBoxType = MessageBoxType.MB_OK;
                FailMessageBoxCalled(this, EventArgs.Empty);
            }
        }
        #endregion Methods
    }
}
