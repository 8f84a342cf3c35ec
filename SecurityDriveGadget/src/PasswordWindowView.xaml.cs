/*
 * Asks for the drive password and closes with DialogResult true only when the gadget confirms it.
 * PasswordWindowView exposes its single password box through IHavePassword. On OK, its view model
 * reads that box and sends a CheckPassword request through the gadget. It then either closes the
 * window or shows a localized error through its bound status properties.
 */
using System;
using System.Security;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Linq;
using ZENRATOR;
using SecurityDrive.Pages;


namespace SecurityDrive
{
    public partial class PasswordWindowView : PerMonitorDpiWindow, IHavePassword
    {
        PasswordWindowViewModel _vm;

        public PasswordWindowView(SecurityDriveGadget sdGadget)
        {
            this.InitializeComponent();
            
            sdGadget.ChangeLanguage(this.Resources);

            _vm = new PasswordWindowViewModel(this, sdGadget);
        }

        public SecureString Password1 { get { return UserPassword.SecurePassword; } }
        /// <summary>
        /// Only one password is entered here, so the second one IHavePassword asks for is always
        /// null.
        /// </summary>
        public SecureString Password2 { get { return null; } }


        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }
    }

    internal class PasswordWindowViewModel : ViewModelBase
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


        public PasswordWindowViewModel(System.Windows.Controls.Control owner, SecurityDriveGadget sdGadget)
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
            // Earlier error state is cleared first, so a retry that succeeds closes without a
            // stale message and a failed one shows the message afresh.
            IsError = "";
            PasswordStatusVisibility = Visibility.Collapsed;

            var passwordContainer = this.Owner as IHavePassword;

            // The request is a Request element holding a Command element with the text
            // CheckPassword and a Password element with the entered password converted to a plain
            // string.
            var xml = new XElement("Request", new XElement("Command", "CheckPassword"), new XElement("Password",_SDGadget.ConvertToUnsecureString(passwordContainer.Password1)));
            WELTEZARequestResult Result = _SDGadget.SendCommand(xml);


            // Success needs all three: the send succeeded, a reply came back, and its Message
            // element reads exactly "True". Anything else, including a failed send, is treated as
            // a wrong password.
            if (Result.Result && Result.ReplyXml!=null && Result.ReplyXml.Element("Message").Value=="True")
            {
                Close(true);
            }
            else
            {
                IsError = "Error";
                PasswordStatusVisibility = Visibility.Visible;
                // IsError set to "Error" is exposed for bindings; the status text comes from the
                // localized resource PasswordNotCorrect.
                PasswordStatusText = this.Owner.FindResource("PasswordNotCorrect") as String;
            }
        }

        /// <summary>
        /// Marshals to the window's dispatcher; owner must be a PasswordWindowView opened with
        /// ShowDialog for DialogResult to be set.
        /// </summary>
        private void Close(bool result)
        {
            var wnd = (this.Owner as PasswordWindowView);
            wnd.Dispatcher.Invoke(new Action(() =>
            {
                wnd.DialogResult = result;
                wnd.Close();
            }));

        }


    }
}
