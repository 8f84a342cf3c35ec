/*
 * View model for a simple dialog. The constructor attaches itself to the owning control as
 * DataContext, stores the message and picks which buttons are visible from the MessageBoxType. The
 * button commands are created on first read, and both end in Close, which sets the owner window's
 * DialogResult (true for OK, false for close) and closes it on the window's dispatcher.
 * ChangeLanguage is called separately after construction with the window's resources, using the
 * culture name read in the constructor. Property setters raise change notifications only when the
 * value actually changes.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

using ZENRATOR;
using ICommand = System.Windows.Input.ICommand;


namespace SystemRestriction.Page
{
    /// <summary>
    /// Button layouts. Only MB_OK and MB_YESNO are matched by name in the view model; every other
    /// value gets the OK/Cancel layout.
    /// </summary>
    public enum MessageBoxType
    {
        MB_OK,
        MB_OKCANCEL,
        MB_YESNO
    }

    /// <summary>
    /// Plain holder pairing a message with a dialog type. It defaults to empty text and MB_OK.
    /// </summary>
    public class MsgBoxParameters
    {
        public string MessageBoxText = "";
        public MessageBoxType MessageBoxType = MessageBoxType.MB_OK;
    }

    public class MessageBoxWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Culture name used to pick the string dictionary; when it is en-US, ChangeLanguage merges
        /// nothing. The constructor overwrites this default.
        /// </summary>
        private string _currMUIUri = "en-US";

        private RelayCommand _closeClickCommand;
        private RelayCommand _okClickCommand;

        public System.Windows.Controls.Control Owner { get; protected set; }

        /// <summary>
        /// Lazy creation: every read after the first returns the same RelayCommand instance.
        /// </summary>
        public ICommand CloseClickCommand => _closeClickCommand ?? (_closeClickCommand = new RelayCommand(CloseClick));

        public ICommand OkClickCommand => _okClickCommand ?? (_okClickCommand = new RelayCommand(OkClick));

        private string _Msg = "";
        public string Msg
        {
            get => _Msg;
            private set
            {
                if (_Msg != value)
                {
                    _Msg = value;
                    NotifyPropertyChanged("Msg");
                }
            }
        }

        /// <summary>
        /// All five visibility fields start Collapsed, so in each constructor branch the Collapsed
        /// assignments change nothing and raise no notification; only the Visible ones notify.
        /// </summary>
        private System.Windows.Visibility _OkBtn1Visibility = System.Windows.Visibility.Collapsed;
        public System.Windows.Visibility OkBtn1Visibility
        {
            get => _OkBtn1Visibility;
            private set
            {
                if (_OkBtn1Visibility != value)
                {
                    _OkBtn1Visibility = value;
                    NotifyPropertyChanged("OkBtn1Visibility");
                }
            }
        }

        private System.Windows.Visibility _OkBtn2Visibility = System.Windows.Visibility.Collapsed;
        public System.Windows.Visibility OkBtn2Visibility
        {
            get => _OkBtn2Visibility;
            private set
            {
                if (_OkBtn2Visibility != value)
                {
                    _OkBtn2Visibility = value;
                    NotifyPropertyChanged("OkBtn2Visibility");
                }
            }
        }

        private System.Windows.Visibility _CancelBtnVisibility = System.Windows.Visibility.Collapsed;
        public System.Windows.Visibility CancelBtnVisibility
        {
            get => _CancelBtnVisibility;
            private set
            {
                if (_CancelBtnVisibility != value)
                {
                    _CancelBtnVisibility = value;
                    NotifyPropertyChanged("CancelBtnVisibility");
                }
            }
        }

        private System.Windows.Visibility _NoBtnVisibility = System.Windows.Visibility.Collapsed;
        public System.Windows.Visibility NoBtnVisibility
        {
            get => _NoBtnVisibility;
            private set
            {
                if (_NoBtnVisibility != value)
                {
                    _NoBtnVisibility = value;
                    NotifyPropertyChanged("NoBtnVisibility");
                }
            }
        }

        private System.Windows.Visibility _YesBtnVisibility = System.Windows.Visibility.Collapsed;
        public System.Windows.Visibility YesBtnVisibility
        {
            get => _YesBtnVisibility;
            private set
            {
                if (_YesBtnVisibility != value)
                {
                    _YesBtnVisibility = value;
                    NotifyPropertyChanged("YesBtnVisibility");
                }
            }
        }

        /// <summary>
        /// owner must not be null, since its DataContext is set first, and Close later relies on it
        /// being the MessageBoxWindow.
        /// </summary>
        public MessageBoxWindowViewModel(System.Windows.Controls.Control owner, string msg, MessageBoxType type)
        {
            _currMUIUri = MultiLanguage.GetCurrentUICultureName();

            Owner = owner;
            Owner.DataContext = this;

            Msg = msg;
            // Example: MB_OK shows only OkBtn1, and MB_YESNO shows Yes and No. MB_OKCANCEL falls
            // to the last branch, showing OkBtn2 and Cancel.
            if (type == MessageBoxType.MB_OK)
            {
                OkBtn1Visibility = System.Windows.Visibility.Visible;
                CancelBtnVisibility = System.Windows.Visibility.Collapsed;
                OkBtn2Visibility = System.Windows.Visibility.Collapsed;

                NoBtnVisibility = System.Windows.Visibility.Collapsed;
                YesBtnVisibility = System.Windows.Visibility.Collapsed;
            }
            else if (type == MessageBoxType.MB_YESNO)
            {
                OkBtn1Visibility = System.Windows.Visibility.Collapsed;
                CancelBtnVisibility = System.Windows.Visibility.Collapsed;
                OkBtn2Visibility = System.Windows.Visibility.Collapsed;

                NoBtnVisibility = System.Windows.Visibility.Visible;
                YesBtnVisibility = System.Windows.Visibility.Visible;
            }
            else
            {
                OkBtn1Visibility = System.Windows.Visibility.Collapsed;
                CancelBtnVisibility = System.Windows.Visibility.Visible;
                OkBtn2Visibility = System.Windows.Visibility.Visible;

                NoBtnVisibility = System.Windows.Visibility.Collapsed;
                YesBtnVisibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Bound to the close command, it yields DialogResult false, which ShowDialog then returns
        /// to the caller.
        /// </summary>
        private void CloseClick()
        {
            Close(false);
        }

        private void OkClick()
        {
            Close(true);
        }

        /// <summary>
        /// Merges the culture's string dictionary into pageResource, then removes the first merged
        /// dictionary whose Source contains en-US, so resource lookups find the new strings instead
        /// of the English ones.
        /// </summary>
        public void ChangeLanguage(ResourceDictionary pageResource)
        {
            if (_currMUIUri != "en-US")
            {
                try
                {
                    // Example: with culture ko-KR the URI ends in string/ko-KR.xaml. Setting
                    // Source loads the file at once, so a missing file throws before the Add, and
                    // the catch leaves the resources as they were.
                    Uri languageUri = new Uri(@"pack://application:,,,/SecurityGuardGadget;component/string/" + _currMUIUri + ".xaml");
                    System.Windows.ResourceDictionary languageDictionary = new System.Windows.ResourceDictionary();
                    languageDictionary.Source = languageUri;
                    pageResource.MergedDictionaries.Add(languageDictionary);

                    // The scan runs after the Add, so the new dictionary is in the list too. The
                    // break stops the loop right after RemoveAt, before the shifted indices
                    // matter.
                    for (int i = 0; i < pageResource.MergedDictionaries.Count; i++)
                    {
                        if (pageResource.MergedDictionaries[i].Source != null)
                        {
                            var source = pageResource.MergedDictionaries[i].Source.ToString();
                            if (pageResource.MergedDictionaries[i].Source != null && source.Contains("en-US"))
                            {
                                pageResource.MergedDictionaries.RemoveAt(i);
                                break;
                            }
                        }

                    }
                }
                catch (Exception)
                {

                }

            }
        }

        /// <summary>
        /// Dispatcher.Invoke runs the DialogResult change and Close on the window's own UI thread.
        /// Setting DialogResult is valid only for a window opened with ShowDialog.
        /// </summary>
        private void Close(bool result)
        {
            // Owner must be a MessageBoxWindow; any other Control makes window null here.
            MessageBoxWindow window = Owner as MessageBoxWindow;

            window.Dispatcher.Invoke(() =>
            {
                window.DialogResult = result;
                window.Close();
            });
        }
    }
}
