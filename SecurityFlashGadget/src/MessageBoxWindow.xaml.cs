/*
 * Message dialog for the Security Flash gadget. The window loads the gadget's language resources
 * and then builds a view model, which becomes its DataContext and picks the buttons from the box
 * type. Either button command closes the window on its dispatcher and leaves true or false in
 * DialogResult for whoever called ShowDialog. MsgBoxParameters carries the text and type a caller
 * fills in before creating the box.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Win32;
using ZENRATOR;

namespace SecurityFlash
{
    public class MsgBoxParameters
    {
        public String MessageBoxText;
        public MessageBoxType MessageBoxType;

        public MsgBoxParameters()
        {
            this.MessageBoxText = "";
            this.MessageBoxType = MessageBoxType.MB_OK;
        }
    }

    public partial class MessageBoxWindow : PerMonitorDpiWindow
    {
        MessageBoxWindowViewModel _vm;

        public MessageBoxWindow(String msg, MessageBoxType type, SecurityFlashGadget sfGadget)
        {
            this.InitializeComponent();

            sfGadget.ChangeLanguage(this.Resources);

            _vm = new MessageBoxWindowViewModel(this, msg, type);
        }

        /// <summary>
        /// The window has no title bar, so a left-button press anywhere drags the window.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }

    }

    internal class MessageBoxWindowViewModel : ViewModelBase
    {
        private RelayCommand _closeClickCommand;
        private RelayCommand _okClickCommand;

        public System.Windows.Controls.Control Owner { get; protected set; }
        public ICommand CloseClickCommand
        {
            // The command is created on first read and reused afterwards, so every binding gets
            // the same instance; the OK command below works the same way.
            get { return _closeClickCommand ?? (_closeClickCommand = new RelayCommand(CloseClick)); }
        }
        public ICommand OkClickCommand
        {
            get { return _okClickCommand ?? (_okClickCommand = new RelayCommand(OkClick)); }
        }

        private String _Msg = "";
        public String Msg
        {
            get { return _Msg; }
            // Change notification fires only when the text actually differs, as with the
            // visibility setters below.
            private set { if (_Msg != value) { _Msg = value; NotifyPropertyChanged("Msg"); } }
        }

        private Visibility _OkBtn1Visibility = Visibility.Collapsed;
        public Visibility OkBtn1Visibility
        {
            get { return _OkBtn1Visibility; }
            private set { if (_OkBtn1Visibility != value) { _OkBtn1Visibility = value; NotifyPropertyChanged("OkBtn1Visibility"); } }
        }

        private Visibility _OkBtn2Visibility = Visibility.Collapsed;
        public Visibility OkBtn2Visibility
        {
            get { return _OkBtn2Visibility; }
            private set { if (_OkBtn2Visibility != value) { _OkBtn2Visibility = value; NotifyPropertyChanged("OkBtn2Visibility"); } }
        }

        private Visibility _CancelBtnVisibility = Visibility.Collapsed;
        public Visibility CancelBtnVisibility
        {
            get { return _CancelBtnVisibility; }
            private set { if (_CancelBtnVisibility != value) { _CancelBtnVisibility = value; NotifyPropertyChanged("CancelBtnVisibility"); } }
        }


        /// <summary>
        /// MB_OK shows the single OK button, and any other type shows the second OK button with
        /// Cancel. All three start collapsed until they are set here.
        /// </summary>
        public MessageBoxWindowViewModel(System.Windows.Controls.Control owner, String msg, MessageBoxType type)
        {
            this.Owner = owner;
            // With the owner's DataContext set to this object, the window's bindings read Msg, the
            // visibilities and the commands from here.
            this.Owner.DataContext = this;

            Msg = msg;

            if (type == MessageBoxType.MB_OK)
            {
                OkBtn1Visibility = Visibility.Visible;
                CancelBtnVisibility = Visibility.Collapsed;
                OkBtn2Visibility = Visibility.Collapsed;

            }
            else // show cancel
            {
                OkBtn1Visibility = Visibility.Collapsed;
                CancelBtnVisibility = Visibility.Visible;
                OkBtn2Visibility = Visibility.Visible;
            }
        }

        private void CloseClick()
        {
            Close(false);
        }

        private void OkClick()
        {
            Close(true);
        }

        /// <summary>
        /// The owner has to be a MessageBoxWindow shown with ShowDialog, because WPF rejects
        /// DialogResult on a window that is not shown as a dialog. Invoke runs the close on the
        /// window's thread and waits for it. True means OK; false means the close command.
        /// </summary>
        private void Close(bool result)
        {
            var wnd = (this.Owner as MessageBoxWindow);
            wnd.Dispatcher.Invoke(new Action(() =>
            {
                wnd.DialogResult = result;
                wnd.Close();
            }));

        }


    }
}
