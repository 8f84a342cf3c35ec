/*
 * Backs the message dialog. The constructor sets the window's DataContext, the message, and which
 * buttons show for the given message box type. The OK and close commands both end in Close, which
 * sets the window's DialogResult to true or false on the window's dispatcher and then closes it,
 * so the caller's ShowDialog returns that value. CreatePageView starts drive creation only when it
 * gets true.
 */
using SecurityDrive.Customs;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SecurityDrive
{
    internal class WrangingWindowViewModel : ZENRATOR.ViewModelBase
    {
        public Control Owner { get; protected set; }

        /// <summary>
        /// Each command is created on first access and reused after that.
        /// </summary>
        public ICommand CloseClickCommand
        {
            get { return _closeClickCommand ?? (_closeClickCommand = new ZENRATOR.RelayCommand(CloseClick)); }
        }

        public ICommand OkClickCommand
        {
            get { return _okClickCommand ?? (_okClickCommand = new ZENRATOR.RelayCommand(OkClick)); }
        }

        /// <summary>
        /// The setters are private and raise change notifications only when the value differs.
        /// </summary>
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

        private ZENRATOR.RelayCommand _closeClickCommand;

        private ZENRATOR.RelayCommand _okClickCommand;

        private string _Msg = "";

        /// <summary>
        /// All three buttons start collapsed, so the constructor's Collapsed assignments raise no
        /// notification.
        /// </summary>
        private Visibility _OkBtn1Visibility = Visibility.Collapsed;

        private Visibility _OkBtn2Visibility = Visibility.Collapsed;

        private Visibility _CancelBtnVisibility = Visibility.Collapsed;

        public WrangingWindowViewModel(Control owner, string msg, MessageBoxType type)
        {
            Owner = owner;
            Owner.DataContext = this;
            Msg = msg;
            // MB_OK shows one OK button and no Cancel. Every other type shows the second OK plus
            // Cancel. Both OK buttons run OkClickCommand.
            if (type == MessageBoxType.MB_OK)
            {
                OkBtn1Visibility = Visibility.Visible;
                CancelBtnVisibility = Visibility.Collapsed;
                OkBtn2Visibility = Visibility.Collapsed;
            }
            else
            {
                OkBtn1Visibility = Visibility.Collapsed;
                CancelBtnVisibility = Visibility.Visible;
                OkBtn2Visibility = Visibility.Visible;
            }
        }
   
        /// <summary>
        /// The close path gives false, so a caller testing ShowDialog() == true treats it as
        /// declined.
        /// </summary>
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
            // Owner has to be the WrangingWindow passed to the constructor. Invoke runs the close
            // synchronously on that window's UI thread, wherever the command was invoked.
            WrangingWindow wnd = Owner as WrangingWindow;
            wnd.Dispatcher.Invoke
                             (
                                 new System.Action(() => { wnd.DialogResult = result; wnd.Close(); })
                             );
        }
    }
}
