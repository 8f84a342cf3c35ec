/*
 * Holds the create page's state and talks to the gadget through XML requests: it checks TPM
 * support, lists drive letters, checks the two passwords, and then sends the format, set-password,
 * create and copy-files commands in that order. It never opens a window itself. It fills
 * MsgBoxArgument or ProgressWindowText and then raises an event that the owning view handles. The
 * confirm chain runs through the view. CreateExecute raises MessageBoxCalled, and an OK leads to
 * ShowFormatUsbMessage. A yes there runs FormatUsb and then CreateDrive on a worker thread. A
 * failing step stops the progress window and raises FinishMessageBoxCalled.
 */
using ZENRATOR;
using SecurityFlash.Customs;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;

namespace SecurityFlash.Pages
{
    internal class CreatePageViewModel : ViewModelBase
    {
        #region Fields

        SecurityFlashGadget _SFGadget;
        
        /// <summary>
        /// Shared with the view: each message-box handler reads the text and type from here, so
        /// they are overwritten just before MessageBoxCalled, FormatUsbMessageCalled or
        /// FinishMessageBoxCalled is raised.
        /// </summary>
        public MsgBoxParameters MsgBoxArgument;
        private bool _ChkIsEnabled;
        private bool _ChkIsChecked;
        /// <summary>
        /// Index into DriveLetter that FormatUsb and CreateDrive both use to pick the target drive;
        /// it starts at 0, the first listed drive.
        /// </summary>
        private int _SelectedDrive;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Sets itself as the owner's DataContext so the XAML bindings resolve against it. Both TPM
        /// support and the drive list are queried synchronously here, before the page is shown.
        /// </summary>
        public CreatePageViewModel(Control owner, SecurityFlashGadget sfGadget)
        {
            Owner = owner;
            Owner.DataContext = this;
            _SFGadget = sfGadget;
            MsgBoxArgument = new MsgBoxParameters();
            IsSupportTPM();
            UpdateDriveLetter();
        }

        #endregion Constructors
        #region Properties
        /// <summary>
        /// Gets or sets whether the current TPM checkbox is enabled.
        /// </summary>
        public bool ChkIsEnabled
        {
            get
            {
                return _ChkIsEnabled;
            }
            // Only IsSupportTPM changes this, so the checkbox cannot be enabled from the view.
            private set
            {
                if (_ChkIsEnabled != value)
                {
                    _ChkIsEnabled = value;
                    NotifyPropertyChanged("ChkIsEnabled");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the current TPM checkbox is checked.
        /// </summary>
        public bool ChkIsChecked
        {
            get
            {
                return _ChkIsChecked;
            }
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
        /// Gets or sets the current usb key's drives.
        /// </summary>
        public ObservableCollection<string> DriveLetter
        {
            get
            {
                return _DriveLetter;
            }
            // Raises no change notification. UpdateDriveLetter and ResetDriveLetter edit the
            // existing collection in place, and the view rebuilds its combo box items from it.
            private set
            {
                if (_DriveLetter != value)
                {
                    _DriveLetter = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the index of the selected drive.
        /// </summary>
        public int SelectedDrive
        {
            get
            {
                return _SelectedDrive;
            }
            set
            {
                if (_SelectedDrive != value)
                {
                    _SelectedDrive = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets current password's status text.
        /// </summary>
        public string PasswordStatusText
        {
            get
            {
                return _PasswordStatusText;
            }
            private set
            {
                if (_PasswordStatusText != value)
                {
                    _PasswordStatusText = value;
                    NotifyPropertyChanged("PasswordStatusText");
                }
            }
        }

        /// <summary>
        /// Gets or sets current password's status text visibility.
        /// </summary>
        public Visibility PasswordStatusVisibility
        {
            get
            {
                return _PasswordStatusVisibility;
            }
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
        /// Gets or sets current password's validity, and then password box's foreground will depend on it.
        /// </summary>
        public string IsError
        {
            get
            {
                return _IsError;
            }
            // This class sets only two values: "Error" when the password check fails, and the
            // empty string when the status is reset.
            private set
            {
                if (_IsError != value)
                {
                    _IsError = value;
                    NotifyPropertyChanged("IsError");
                }
            }
        }

        #endregion Properties

        public System.Windows.Controls.Control Owner { get; protected set; }
        public event System.EventHandler MessageBoxCalled;
        public event System.EventHandler ProgressWindowCalled;
        public event System.EventHandler ProgressWindowStop;
        public event System.EventHandler FinishMessageBoxCalled;
        public event System.EventHandler FormatUsbMessageCalled;
        public event System.EventHandler SetDriveLetterCalled;

        /// <summary>
        /// Read by the view while it builds the progress window, so FormatUsb sets it before
        /// raising ProgressWindowCalled.
        /// </summary>
        public string ProgressWindowText = "";

        private ObservableCollection<string> _DriveLetter = new ObservableCollection<string>();

        private string _PasswordStatusText = "";
        private Visibility _PasswordStatusVisibility = Visibility.Collapsed;
        private string _IsError = "";

        /// <summary>
        /// Disables the checkbox first, then enables it only when the request succeeds and the
        /// reply's Message is exactly "True". A failed request or any other reply leaves it
        /// disabled.
        /// </summary>
        private void IsSupportTPM()
        {
            ChkIsEnabled = false;

            XElement functionRequest = new XElement("Request");
            XElement command = new XElement("Command", "IsSupportTPM");
            functionRequest.Add(command);
            WELTEZARequestResult Result = _SFGadget.SendCommand(functionRequest);
            if (Result.Result)
            {
                if (Result.ReplyXml != null && Result.ReplyXml.Element("Message").Value == "True")
                {
                    ChkIsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Empties the list and refills it from the DriveLetter elements of the GetDriveLetter
        /// reply, one entry per element, in reply order. The view also calls this from a worker
        /// thread, so each add is marshalled to the application dispatcher. When the request fails
        /// or the reply is null, the list stays empty.
        /// </summary>
        public void UpdateDriveLetter()
        {
            ResetDriveLetter();
            XElement functionRequest = new XElement("Request");
            XElement command = new XElement("Command", "GetDriveLetter");
            functionRequest.Add(command);
            WELTEZARequestResult Result = _SFGadget.SendCommand(functionRequest);
            if (Result.Result)
            {
                if (Result.ReplyXml != null)
                {
                    try
                    {
                        //Get the inserted usb key's drive letters(e.q. "G:(116), H:(112), J:(108), K:(105)")
                        foreach (var elem in Result.ReplyXml.Elements("DriveLetter"))
                        {
                            System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
                            {
                                DriveLetter.Add(elem.Value);
                            }));
                        }
                        // Returning here skips the reset below. That reset runs only when reading
                        // the reply throws partway, so a partly filled list is emptied rather than
                        // kept.
                        return;
                    }
                    catch (System.Exception)
                    {
                        ResetDriveLetter();
                    }
                }
            }
        }

        /// <summary>
        /// Clears only when there are entries; an empty list is left as it is.
        /// </summary>
        public void ResetDriveLetter()
        {
            if(DriveLetter != null && DriveLetter.Count != 0)
            {
                DriveLetter.Clear();
            }
        }

        #region Commands
        /// <summary>
        /// A new RelayCommand is built on every read. CanCreateExecute always returns true, so the
        /// create button's enabled state comes from the view's own password and drive checks, not
        /// from this command.
        /// </summary>
        public ICommand CreateCommand
        {
            get
            {
                return new RelayCommand<object>(CreateExecute, CanCreateExecute);
            }
        }
        #endregion Commands

        #region CreateExecute
        public bool CanCreateExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// The parameter must be the IHavePassword view. Any other object, a password shorter than
        /// 4 characters or a failed ComparePassword sets the error status and the not-match text.
        /// On success it only raises the first confirmation; nothing is sent to the device here.
        /// </summary>
        private void CreateExecute(object parameter)
        {
            ResetPasswordBoxStatus();
            IHavePassword passwordContainer = parameter as IHavePassword;
            //Only when both user passwords are at least 4 characters long and identical, the drive would be created.
            if (passwordContainer != null && passwordContainer.Password1.Length >= 4 && passwordContainer.Password2.Length >= 4 && _SFGadget.ComparePassword(passwordContainer.Password1, passwordContainer.Password2))
            {
                // With no subscriber, nothing happens and the create flow stops here.
                if (MessageBoxCalled != null)
                {
                    MsgBoxArgument.MessageBoxText = Owner.FindResource("CreateMsgBoxText") as string;
                    MsgBoxArgument.MessageBoxType = MessageBoxType.MB_OK;
                    MessageBoxCalled(this, System.EventArgs.Empty);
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
        /// Sends SetPassword, Create and CopyFiles in strict order, each only after the previous
        /// reply's Message is "Success". The first failure goes to ShowFailMessage and the later
        /// commands are not sent. The password is turned into a plain string for the XML, and
        /// ChkIsChecked is sent as TPM 1 or 0. Create and CopyFiles target the drive at
        /// SelectedDrive, the same one FormatUsb formatted.
        /// </summary>
        public void CreateDrive(SecureString password)
        {
            //If SetPassword Success
            System.Xml.Linq.XElement functionRequest = new System.Xml.Linq.XElement("Request",
                new System.Xml.Linq.XElement("Command", "SetPassword"),
                new System.Xml.Linq.XElement("NewPassword", _SFGadget.ConvertToUnsecureString(password)),
                new System.Xml.Linq.XElement("TPM", ChkIsChecked ? 1 : 0)
            );
            WELTEZARequestResult Result = _SFGadget.SendCommand(functionRequest);
            if (Result.Result)
            {
                if (Result.ReplyXml != null && Result.ReplyXml.Element("Message").Value == "Success")
                {
                    // Only the single character before the last ":" is sent as the drive letter,
                    // so "G:(116)", "USB Drive (G:)" and "G:" all give 'G'.
                    string letter = this.DriveLetter.ElementAt(SelectedDrive);
                    //If SetPassword Create Success
                    functionRequest = new System.Xml.Linq.XElement("Request",
                        new System.Xml.Linq.XElement("Command", "Create"),
                        new System.Xml.Linq.XElement("DriveLetter", letter[letter.LastIndexOf(":") - 1])
                    );
                    Result = _SFGadget.SendCommand(functionRequest);
                    if (Result.Result)
                    {
                        if (Result.ReplyXml != null && Result.ReplyXml.Element("Message").Value == "Success")
                        {
                            //If Create CopyFiles Success
                            functionRequest = new System.Xml.Linq.XElement("Request",
                                new System.Xml.Linq.XElement("Command", "CopyFiles"),
                                new System.Xml.Linq.XElement("DriveLetter", letter[letter.LastIndexOf(":") - 1])
                            );
                            Result = _SFGadget.SendCommand(functionRequest);
                            if (Result.Result)
                            {
                                if (Result.ReplyXml != null && Result.ReplyXml.Element("Message").Value == "Success")
                                {
                                    //If Create Success
                                    ProgressWindowStop(this, System.EventArgs.Empty);
                                    // After the progress window is stopped, "Remove" is posted on
                                    // the "SFChangePage" Mediator channel;
                                    // IntroductionPageViewModel posts the same message.
                                    Mediator.NotifyColleagues("SFChangePage", "Remove");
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
        /// Runs on worker threads, so the resource lookup is marshalled to the owner's dispatcher.
        /// It stops the progress window first, then fills MsgBoxArgument and raises
        /// FinishMessageBoxCalled, whose box has only an OK choice.
        /// </summary>
        public void ShowFailMessage()
        {
            ProgressWindowStop(this, System.EventArgs.Empty);
            MsgBoxArgument.MessageBoxText = Owner.Dispatcher.Invoke(() => Owner.FindResource("CreateFailText")) as string;
            MsgBoxArgument.MessageBoxType = MessageBoxType.MB_OK;
            this.FinishMessageBoxCalled(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// The view calls this on a worker thread after the first OK. The YES/NO type lets the view
        /// run FormatUsb and CreateDrive only when the user answers yes.
        /// </summary>
        public void ShowFormatUsbMessage()
        {
            MsgBoxArgument.MessageBoxText = Owner.Dispatcher.Invoke(() => Owner.FindResource("FormatMessageText")) as string;
            MsgBoxArgument.MessageBoxType = MessageBoxType.MB_YESNO;
            FormatUsbMessageCalled(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Opens the progress window before formatting and leaves it open on success, for
        /// CreateDrive to close. Returns true only on a "Success" reply. On failure the fail message
        /// has already been shown, so callers only need to skip the next step.
        /// </summary>
        public bool FormatUsb()
        {
            bool DeviceSuccess = false;
            // Must be set before ProgressWindowCalled, because that handler reads it while
            // building the window.
            ProgressWindowText = Owner.Dispatcher.Invoke(() => Owner.FindResource("ProgressCreateText")) as string;
            ProgressWindowCalled(this, System.EventArgs.Empty);
            // Uses the same drive-letter extraction as CreateDrive. The two must stay in step so
            // the drive that is formatted is the one that gets secured. With no drive listed the
            // attempt fails here, which also stops the progress window.
            string letter = this.DriveLetter.ElementAtOrDefault(SelectedDrive);
            if (letter == null)
            {
                ShowFailMessage();
                return false;
            }
            XElement functionRequest = new XElement("Request",
                new XElement("Command", "FormatUsb"),
                new XElement("DriveLetter", letter[letter.LastIndexOf(":") - 1])
            );
            WELTEZARequestResult Result = _SFGadget.SendCommand(functionRequest);
            if (Result.Result)
            {
                if (Result.ReplyXml != null && Result.ReplyXml.Element("Message").Value == "Success")
                {
                    DeviceSuccess = true;
                }
                else
                {
                    ShowFailMessage();
                    DeviceSuccess = false;
                }
            }
            else
            {
                ShowFailMessage();
                DeviceSuccess = false;
            }
            return DeviceSuccess;
        }
        #endregion CreateExecute

        /// <summary>
        /// Called when the drive combo box loads; it asks the view to rebuild its items from
        /// DriveLetter and always returns true.
        /// </summary>
        public bool OnShow()
        {
            SetDriveLetterCalled(this, System.EventArgs.Empty);
            return true;
        }

        /// <summary>
        /// Clears the error flag and hides the status line. PasswordStatusText keeps its last
        /// value, hidden, until the next failed check replaces it.
        /// </summary>
        public void ResetPasswordBoxStatus()
        {
            IsError = "";
            PasswordStatusVisibility = Visibility.Collapsed;
        }
    }
}
