/*
 * Backs the message window. It holds the message text and the visibility of three buttons, all
 * chosen once in the constructor from MessageBoxType. MB_OK shows only OkBtn1, and any other type
 * shows OkBtn2 and Cancel. The OK command closes the window with DialogResult true and the close
 * command closes it with false; the caller's ShowDialog returns that value.
 */
using System;
using Control = System.Windows.Controls.Control;
using ZENRATOR;
using System.Windows;
using System.Windows.Input;

namespace SecurityDrive
{
    /// <summary>
    /// The view model for the MessageBoxWindowView
    /// </summary>
    class MessageBoxWindowViewModel : ViewModelBase
    {
        #region Properties & Fields

        private string _Msg = "";
        /// <summary>
        /// All three buttons start collapsed; the constructor makes exactly one layout visible.
        /// </summary>
        private Visibility _OkBtn1Visibility = Visibility.Collapsed;
        private Visibility _OkBtn2Visibility = Visibility.Collapsed;
        private Visibility _CancelBtnVisibility = Visibility.Collapsed;

        #endregion

        #region Accessors

        /// <summary>
        /// Gets the owner of the popup.
        /// </summary>
        public Control Owner { get; protected set; }       

        #endregion

        public ICommand CloseClickCommand
        {
            // Both commands are created on the first get and reused; CloseClick closes with false
            // and OkClick with true.
            get { return _closeClickCommand ?? (_closeClickCommand = new RelayCommand(this.CloseClick)); }
        }

        private ICommand _closeClickCommand;

        public ICommand OkClickCommand
        {
            get { return _okClickCommand ?? (_okClickCommand = new RelayCommand(this.OkClick)); }
        }

        private ICommand _okClickCommand;

        public string Msg
        {
            get { return _Msg; }
            private set
            {
                // Notifies only when the text changes.
                if (_Msg != value)
                {
                    _Msg = value;
                    NotifyPropertyChanged("Msg");
                }

            }
        }

        public Visibility OkBtn1Visibility
        {
            get { return _OkBtn1Visibility; }
            private set
            {
                if (_OkBtn1Visibility != value)
                {
                    _OkBtn1Visibility = value;
                    NotifyPropertyChanged("OkBtn1Visibility");
                }
            }
        }

        public Visibility OkBtn2Visibility
        {
            get { return _OkBtn2Visibility; }
            private set
            {
                if (_OkBtn2Visibility != value)
                {
                    _OkBtn2Visibility = value;
                    NotifyPropertyChanged("OkBtn2Visibility");
                }
            }
        }

        public Visibility CancelBtnVisibility
        {
            get { return _CancelBtnVisibility; }
            private set
            {
                if (_CancelBtnVisibility != value)
                {
                    _CancelBtnVisibility = value;
                    NotifyPropertyChanged("CancelBtnVisibility");
                }
            }
        }

        /// constructor
        public MessageBoxWindowViewModel(Control owner, string msg, MessageBoxType type)
        {
            this.Owner = owner;
            this.Owner.DataContext = this;

            this.Msg = msg;

            // Any type other than MB_OK takes the else branch. Example: MB_OK gives OkBtn1 Visible
            // with Cancel and OkBtn2 Collapsed, and MB_OKCANCEL gives the reverse.
            if (type == MessageBoxType.MB_OK)
            {
                this.OkBtn1Visibility = Visibility.Visible;
                this.CancelBtnVisibility = Visibility.Collapsed;
                this.OkBtn2Visibility = Visibility.Collapsed;
            }
            else
            {
                this.OkBtn1Visibility = Visibility.Collapsed;
                this.CancelBtnVisibility = Visibility.Visible;
                this.OkBtn2Visibility = Visibility.Visible;
            }
        }

        private void CloseClick()
        {
            this.Close(false);
        }

        private void OkClick()
        {
            this.Close(true);
        }

        private void Close(bool result)
        {
            // Owner must be a MessageBoxWindowView. Setting DialogResult requires a window opened
            // with ShowDialog, as MainWindow does.
            MessageBoxWindowView wnd = this.Owner as MessageBoxWindowView;

            wnd.Dispatcher.Invoke(new Action(() =>
            {
                wnd.DialogResult = result;
                wnd.Close();
            }));
        }
    }
}
