/*
 * Backs the drive creation page. On construction it asks the backend, through
 * SecurityDriveGadget.SendCommand, whether TPM is supported and which drive letters it offers, and
 * fills ChkIsEnabled and the DriveLetter list from the replies. The Create command checks the two
 * entered passwords and, when they pass, raises MessageBoxCalled. CreateDrive then sends
 * SetPassword followed by Create, and posts 'Remove' on SDChangePage when both succeed. The view
 * model never opens windows itself: it fills MsgBoxArgument or ProgressWindowText and raises an
 * event for the view to act on. Resource strings come from Owner, through its dispatcher wherever
 * a worker thread may be the caller.
 */
using ZENRATOR;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;
using System.Windows.Threading;

namespace SecurityDrive.Pages
{
    class CreatePageViewModel : ZENRATOR.ViewModelBase
    {
        #region Private members
        private SecurityDriveGadget _SDGadget;
        #endregion Private members

        #region Public members
        /// <summary>
        /// The page control. Its DataContext is this object, and every message string this class
        /// shows is looked up in its resources.
        /// </summary>
        public Control Owner
        {
            get;
            protected set;
        }

        /// <summary>
        /// Shared with the view: the handlers of the message events read the text and button type
        /// from here.
        /// </summary>
        public MsgBoxParameters MsgBoxArgument;

        public event EventHandler MessageBoxCalled;
        public event EventHandler ProgressWindowCalled;
        public event EventHandler ProgressWindowStop;
        public event EventHandler FinishMessageBoxCalled;
        public event EventHandler SetDriveLetterCalled;
        /// <summary>
        /// Filled by CreateDrive before ProgressWindowCalled is raised, so the view's progress
        /// window can show it.
        /// </summary>
        public string ProgressWindowText = "";
        #endregion Public members

        #region Constructor
        public CreatePageViewModel(Control owner, SecurityDriveGadget sdGadget)
        {
            Owner = owner;
            Owner.DataContext = this;
            // Assigned before the two queries below, which both call SendCommand through it.
            _SDGadget = sdGadget;

            MsgBoxArgument = new MsgBoxParameters();

            // Check if it supports TPM.
            IsSupportTPM();

            // Get the possible drive letters.
            UpdateDriveLetter();
        }
        #endregion Constructor

        #region Virtual drive TPM
        private bool _ChkIsEnabled;
        /// <summary>
        /// Whether the TPM checkbox may be used. Only IsSupportTPM sets it.
        /// </summary>
        public bool ChkIsEnabled
        {
            get { return _ChkIsEnabled; }
            private set
            {
                if (_ChkIsEnabled != value)
                {
                    _ChkIsEnabled = value;
                    NotifyPropertyChanged("ChkIsEnabled");
                }
            }
        }

        private bool _ChkIsChecked;
        /// <summary>
        /// CreateDrive sends this in the request as TPM 1 when true and 0 when false.
        /// </summary>
        public bool ChkIsChecked
        {
            get { return _ChkIsChecked; }
            set
            {
                if (_ChkIsChecked != value)
                {
                    _ChkIsChecked = value;
                    NotifyPropertyChanged("ChkIsChecked");
                }
            }
        }

        /// <summary>
        /// Queries IsSupportTPM from the backend. The flag is cleared first, so a failed request, a
        /// missing reply or any Message other than exactly "True" leaves the checkbox disabled.
        /// </summary>
        private void IsSupportTPM()
        {
            ChkIsEnabled = false;

            XElement requestxml = new XElement("Request");
            XElement commandxml = new XElement("Command", "IsSupportTPM");
            requestxml.Add(commandxml);

            WELTEZARequestResult result = _SDGadget.SendCommand(requestxml);
            if (result.Result && result.ReplyXml != null && result.ReplyXml.Element("Message").Value == "True")
            {
                ChkIsEnabled = true;
            }
        }
        #endregion Virtual drive TPM

        #region Password Status
        private string _PasswordStatusText = "";
        /// <summary>
        /// Shown under the password boxes after a failed check. ResetPasswordBoxStatus hides it but
        /// leaves the text in place.
        /// </summary>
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

        private Visibility _PasswordStatusVisibility = Visibility.Collapsed;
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

        private string _IsError = "";
        /// <summary>
        /// Holds "Error" while the password status is shown and "" after ResetPasswordBoxStatus.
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
        #endregion Password Status

        #region Drive Letter

        private ObservableCollection<string> _DriveLetter = new ObservableCollection<string>();
        /// <summary>
        /// Drive entries from the backend, changed only on the application dispatcher. The setter
        /// raises no change notice, so bindings follow the collection's own Add and Clear events.
        /// </summary>
        public ObservableCollection<string> DriveLetter
        {
            get { return _DriveLetter; }
            private set
            {
                if (_DriveLetter != value)
                {
                    _DriveLetter = value;
                }
            }
        }

        private int _SelectedDrive;
        /// <summary>
        /// Index into DriveLetter, with no change notice. CreateDrive gets null from
        /// ElementAtOrDefault for any index outside the list and treats that as a failure.
        /// </summary>
        public int SelectedDrive
        {
            get { return _SelectedDrive; }
            set
            {
                if (_SelectedDrive != value)
                {
                    _SelectedDrive = value;
                }
            }
        }

        /// <summary>
        /// Rebuilds the list from each DriveLetter element of the reply, in reply order. Each Add
        /// is marshalled to the application dispatcher because the collection feeds the UI. If
        /// anything throws, the list is cleared again so it is not left half filled. A failed
        /// request leaves the list empty.
        /// </summary>
        private void UpdateDriveLetter()
        {
            ResetDriveLetter();

            XElement requestxml = new XElement("Request");
            XElement commandxml = new XElement("Command", "GetDriveLetter");
            requestxml.Add(commandxml);

            WELTEZARequestResult result = _SDGadget.SendCommand(requestxml);
            if (result.Result && result.ReplyXml != null)
            {
                try
                {

                    foreach (XElement x in result.ReplyXml.Elements("DriveLetter"))
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            DriveLetter.Add(x.Value);
                        });
                    }

                }
                catch (Exception)
                {
                    ResetDriveLetter();
                }

            }
        }

        /// <summary>
        /// Empties the list on the application dispatcher and blocks until that is done. An already
        /// empty list is left alone.
        /// </summary>
        public void ResetDriveLetter()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (DriveLetter != null && DriveLetter.Count != 0)
                {
                    DriveLetter.Clear();
                }
            });
        }
        #endregion Drive Letter

        #region Command-Create button
        /// <summary>
        /// A new RelayCommand is built on every read, and CanCreateExecute always allows it.
        /// </summary>
        public ICommand CreateCommand
        {
            get
            {
                return new RelayCommand<object>(CreateExecute, CanCreateExecute);
            }
        }

        public bool CanCreateExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Validates the two passwords from the view. Both must have at least 4 characters and
        /// ComparePassword must accept them. For example, 'abc'/'abc' fails on length, while
        /// 'abcd'/'abcd' passes if they compare equal. A parameter that is not IHavePassword, a
        /// short password and a mismatch all show the same PasswordNotMatch status.
        /// </summary>
        private void CreateExecute(object parameter)
        {
            // Hide last error information.
            ResetPasswordBoxStatus();

            IHavePassword passwordContainer = parameter as IHavePassword;
            if (passwordContainer != null &&
                passwordContainer.Password1.Length >= 4 && passwordContainer.Password2.Length >= 4 && _SDGadget.ComparePassword(passwordContainer.Password1, passwordContainer.Password2))
            {
                // The create request is not sent here; the view handles the confirmation event and
                // is expected to call CreateDrive with the password.
                if (MessageBoxCalled != null)
                {
                    // Filled before the event is raised. Without a subscriber nothing happens and
                    // this method starts no creation.
                    MsgBoxArgument.MessageBoxText = Owner.FindResource("CreateMsgBoxText") as string;
                    MsgBoxArgument.MessageBoxType = MessageBoxType.MB_OK;
                    MessageBoxCalled(this, EventArgs.Empty);
                }
            }
            else
            {
                IsError = "Error";
                PasswordStatusVisibility = Visibility.Visible;
                PasswordStatusText = Owner.FindResource("PasswordNotMatch") as string;
            }

        }

        /// <summary>
        /// Runs the two-step creation: SetPassword with the plain-text password and the TPM flag,
        /// then Create with the chosen letter. Resources are read through Owner.Dispatcher, so this
        /// can run off the UI thread while the progress window is open. Only a Success Message for
        /// both requests posts 'Remove' on SDChangePage; any other outcome ends in ShowFailMessage.
        /// </summary>
        public void CreateDrive(System.Security.SecureString password)
        {
            // Set before the event is raised, because the event's handler reads it.
            ProgressWindowText = Owner.Dispatcher.Invoke(() => Owner.FindResource("ProgressCreateText")) as string;
            ProgressWindowCalled(this, EventArgs.Empty);

            //Set password
            XElement requestxml = new XElement("Request",
                                        new XElement("Command", "SetPassword"),
                                        new XElement("NewPassword", _SDGadget.ConvertToUnsecureString(password)),
                                        new XElement("TPM", ChkIsChecked ? 1 : 0));

            WELTEZARequestResult result = _SDGadget.SendCommand(requestxml);
            if (result.Result && result.ReplyXml != null && result.ReplyXml.Element("Message").Value == "Success")
            {
                // Takes the character right after the last '(' in the entry, e.g. "Local Disk
                // (E:)" gives 'E'; with no '(' LastIndexOf returns -1, giving the first character.
                // With no drive listed the attempt fails, which also stops the progress window.
                string selectedDriveLetter = DriveLetter.ElementAtOrDefault(SelectedDrive);
                if (selectedDriveLetter == null)
                {
                    ShowFailMessage();
                    return;
                }
                XElement createRequest = new XElement("Request",
                                            new XElement("Command", "Create"),
                                            new XElement("DriveLetter", selectedDriveLetter[selectedDriveLetter.LastIndexOf('(') + 1]));
                result = _SDGadget.SendCommand(createRequest);
                // Stopped before the reply is checked, so the window closes on both outcomes.
                ProgressWindowStop(this, EventArgs.Empty);
                if (result.Result && result.ReplyXml != null && result.ReplyXml.Element("Message").Value == "Success")
                {
                    Mediator.NotifyColleagues("SDChangePage", "Remove");
                }
                else
                {
                    ShowFailMessage();
                }
            }
            else
            {
                ShowFailMessage();
            }
        }

        /// <summary>
        /// Stops the progress window, then fills CreateFailText with an OK button and raises
        /// FinishMessageBoxCalled. Because the lookup goes through the dispatcher, worker threads
        /// can call this.
        /// </summary>
        public void ShowFailMessage()
        {
            ProgressWindowStop(this, EventArgs.Empty);
            MsgBoxArgument.MessageBoxText = Owner.Dispatcher.Invoke(() => Owner.FindResource("CreateFailText")) as string;
            MsgBoxArgument.MessageBoxType = MessageBoxType.MB_OK;
            FinishMessageBoxCalled(this, EventArgs.Empty);
        }
        #endregion Command-Create button

        #region Methods

        /// <summary>
        /// Raises SetDriveLetterCalled for the view and always returns true.
        /// </summary>
        public bool OnShow()
        {
            SetDriveLetterCalled(this, EventArgs.Empty);
            return true;
        }

        /// <summary>
        /// Clears the error flag and hides the status. PasswordStatusText keeps its last value.
        /// </summary>
        public void ResetPasswordBoxStatus()
        {
            IsError = "";
            PasswordStatusVisibility = Visibility.Collapsed;
        }

        #endregion Methods
    }
}
