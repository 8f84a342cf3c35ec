/*
 * MsgBoxParameters carries a message's text and type from a page view model to the view that opens
 * MessageBoxWindow. The dialog's view model sets itself as the window's DataContext and exposes
 * Msg plus two commands. OK and close both end in Close, which sets the dialog result and closes
 * the window.
 */
using System;
using System.Windows.Input;
using System.Windows.Controls;
using ZENRATOR;
using System.Windows;
using System.Timers;

namespace SecurityFlash
{
    public class MsgBoxParameters
    {
        public MessageBoxType MessageBoxType;
        public string MessageBoxText;
        public MsgBoxParameters()
        {
            MessageBoxText = "";
            MessageBoxType = MessageBoxType.MB_OK;
        }
    }
    internal class MessageBoxWindowViewModel : ViewModelBase
    {
        #region attributes

        private string _Msg = "";
        #endregion
        #region OnBoard Command And Function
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
        #endregion
        #region public variable and function
        public Control Owner { get; protected set; }
        public string Msg
        {
            get { return _Msg; }
            private set
            {
                if (_Msg != value)
                {
                    _Msg = value;
                    NotifyPropertyChanged("Msg");
                }
            }
        }

        #endregion
        #region public method
        public MessageBoxWindowViewModel(Control owner, string msg)
        {
            Owner = owner;
            // Set before Msg is assigned, so the binding receives the text through the
            // property-changed notification.
            Owner.DataContext = this;
            Msg = msg;
        }

        #endregion
        #region private method
        private void CloseClick()
        {
            Close(false);
        }
        private void OkClick()
        {
            Close(true);
        }
        private void Close(bool result)
        {
            MessageBoxWindow wnd = Owner as MessageBoxWindow;
            wnd.Dispatcher.Invoke(new Action(() =>
            {
                // The result becomes the return value of ShowDialog: true for OK and false for
                // close. ResetPasswordPageView acts only on true.
                wnd.DialogResult = result;
                wnd.Close();
            }));
        }
        #endregion
    }
}
