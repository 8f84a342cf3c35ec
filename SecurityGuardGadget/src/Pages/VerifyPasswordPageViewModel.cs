/*
 * Holds the password text and the hint, error and visibility strings that a password page binds
 * to, and links them to other parts of the program through Mediator. The Apply and Reset commands
 * send the typed password under the "Verify" or "Reset" message once it has at least four
 * characters. The constructor registers for three incoming messages, and MessageNotification turns
 * each one into a property change. ChangeLanguage merges the dictionary for the current UI culture
 * into a page's resources and takes out one en-US dictionary.
 */
using ZENRATOR;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace SecurityGuard.Pages
{
    internal class VerifyPasswordPageViewModel : ViewModelBase
    {
        #region Public properties

        /// <summary>
        /// Filled from the payload of the "UpdateHint" message.
        /// </summary>
        string _hint;
        public string Hint
        {
            get
            {
                return _hint;
            }
            set
            {
                if(_hint != value)
                {
                    _hint = value;
                    NotifyPropertyChanged("Hint");
                }
            }
        }

        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                if(_password != value)
                {
                    _password = value;
                    NotifyPropertyChanged("Password");
                }
            }
        }

        /// <summary>
        /// A string state rather than a bool: it starts as "correct" and becomes "error" when the
        /// "ErrorStyle" message arrives.
        /// </summary>
        public string IsError
        {
            get
            { return _iserror; }
            set
            {
                if(_iserror != value)
                {
                    _iserror = value;
                    NotifyPropertyChanged("IsError");
                }
            }
        }

        /// <summary>
        /// Visibility as text: it starts as "Hidden" and takes the payload of a "ShowMessage"
        /// message.
        /// </summary>
        public string Show
        {
            get
            {
                return _show;
            }
            set
            {
                if (_show != value)
                {
                    _show = value;
                    NotifyPropertyChanged("Show");
                }
            }
        }
        #endregion

        #region Commands
        public ICommand ApplyCommand
        {
            get
            {
                // A new RelayCommand is built on every read.
                return new RelayCommand(ApplyExecute, CanApplyExecute);
            }
        }
        /// <summary>
        /// The length check alone settles the result: "abc" gives false and "abcd" gives true, so
        /// an empty string is also rejected.
        /// </summary>
        public bool CanApplyExecute()
        {
            if (_password == "")
                return false;
            if (_password.Length < 4)
                return false;

            return true;
        }

        public void ApplyExecute()
        {
            // The rule is checked again because the Enter-key path calls this method directly and
            // skips the command's CanExecute.
            if (!CanApplyExecute())
                return;

            // Other registered colleagues receive the raw password under "Verify".
            Mediator.NotifyColleagues("Verify", _password);          
        }

        public ICommand ResetCommand
        {
            get
            {
                return new RelayCommand(ResetExecute,CanResetExecute);
            }
        }

        /// <summary>
        /// Uses the same four-character rule as CanApplyExecute.
        /// </summary>
        public bool CanResetExecute()
        {
            if (_password == "")
                return false;
            if (_password.Length < 4)
                return false;

            return true;
        }

        public void ResetExecute()
        {
            if (!CanResetExecute())
                return;

            // Sends the password under "Reset" instead of "Verify".
            Mediator.NotifyColleagues("Reset", _password);
        }
        #endregion

        #region Member variables
        string _password = string.Empty;
        string _iserror = "correct";
        string _show = "Hidden";
        /// <summary>
        /// Only a default value, because the constructor replaces it with the current UI culture
        /// name.
        /// </summary>
        string _currMUIUri = "en-US";

        const string MSG_UPDATE_HINT = "UpdateHint";
        const string MSG_PASSWORD_ERROR = "ErrorStyle";
        const string MSG_PASSWORD_ERROR_HINT = "ShowMessage";
        #endregion


        public VerifyPasswordPageViewModel()
        {
            // The culture is read once, so a culture change after construction has no effect here.
            _currMUIUri = MultiLanguage.GetCurrentUICultureName();
            Mediator.Register(this, MSG_UPDATE_HINT);

            List<string> messages = new List<string>()
            {
                MSG_PASSWORD_ERROR_HINT,
                MSG_PASSWORD_ERROR
            };
            // The remaining two messages are registered together through the list overload.
            Mediator.Register(this, messages);
        }

        public void ChangeLanguage(ResourceDictionary pageResource)
        {
            // For en-US the page resources are left as they are.
            if (_currMUIUri != "en-US")
            {
                // Any failure, such as a missing culture file, is swallowed and the page keeps the
                // strings it already had.
                try
                {
                    // For example, culture "zh-CN" gives ".../component/string/zh-CN.xaml".
                    string languageUriText = "pack://application:,,,/SecurityGuardGadget;component/string/" + _currMUIUri + ".xaml";
                    Uri langUri = new Uri(languageUriText);

                    ResourceDictionary languageResource = new ResourceDictionary();
                    languageResource.Source = langUri;
                    // Appended last, so its keys take precedence over earlier merged dictionaries
                    // during lookup.
                    pageResource.MergedDictionaries.Add(languageResource);

                    // Only the first dictionary whose Source contains "en-US" is removed; the
                    // break ends the loop right after RemoveAt, before any shifted index is read.
                    for (int index = 0; index < pageResource.MergedDictionaries.Count; index++)
                    {
                        if (pageResource.MergedDictionaries[index].Source != null)
                        {
                            string source = pageResource.MergedDictionaries[index].Source.ToString();
                            if (pageResource.MergedDictionaries[index].Source != null && source.Contains("en-US"))
                            {
                                pageResource.MergedDictionaries.RemoveAt(index);
                                break;
                            }
                        }
                    }
                }
                catch(Exception)
                {
                }
            }
        }
        /// <summary>
        /// Chooses the action by message name and ignores any other name.
        /// </summary>
        public override void MessageNotification(string message,object args)
        {
            if(message == MSG_UPDATE_HINT)
            {
                Hint = args as string;
            }
            else if(message == MSG_PASSWORD_ERROR_HINT)
            {
                Show = "Visible";
                // The payload replaces the "Visible" set just before it; a payload that is not a
                // string gives null.
                Show = args as string;
            }
            else if(message == MSG_PASSWORD_ERROR)
            {
                // The payload is ignored and only the error state is switched.
                IsError = "error";
            }
        }
    }
}
