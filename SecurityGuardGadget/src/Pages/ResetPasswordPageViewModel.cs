/*
 * Backs a page where an admin password is typed twice and then confirmed. The two text properties
 * hold the entries. ConfirmCommand is enabled only once the first entry has at least four
 * characters. On a match, ConfirmExecute fills MsgBoxArgument with a localized confirmation,
 * raises MessageBoxCalled and sends "ResetPwd" with the password through the Mediator. On a
 * mismatch it broadcasts "ShowMessage" and "ErrorStyle", two names this class also registers for,
 * and its handlers turn them into the Show and IsError values a view can bind to. ChangeLanguage
 * must be given the page's resources to swap the English string dictionary for the current
 * culture's one.
 */
using ZENRATOR;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using System;
using System.Windows;

namespace SecurityGuard.Pages
{
    /// <summary>
    /// Each text property raises a change notification only when the new value differs from the old
    /// one, so assigning the same value twice notifies once.
    /// </summary>
    internal class ResetPasswordPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds a culture name such as "fr-FR". It starts as "en-US" and is replaced in the
        /// constructor. ChangeLanguage uses it to build a dictionary path, and ConfirmExecute uses
        /// it to pick the confirmation text.
        /// </summary>
        private string _currMUIUri = "en-US";
        private string _hint;
        private string _adminPassword = string.Empty;
        private string _confirmPassword = string.Empty;

        /// <summary>
        /// Visibility is kept as a string: "Hidden" at start and "Visible" after a mismatch
        /// broadcast.
        /// </summary>
        private string _show = "Hidden";

        /// <summary>
        /// Error state is kept as a string: "correct" at start, "error" after the "ErrorStyle"
        /// message, and "correct" again after a matching confirm.
        /// </summary>
        private string _iserror = "correct";

        /// <summary>
        /// Raised only after MsgBoxArgument has been filled, because the event args are empty and a
        /// handler must read the text and type from MsgBoxArgument.
        /// </summary>
        public event EventHandler MessageBoxCalled;

        /// <summary>
        /// SetPasswordPageViewModel uses the same three names for hint, error and verify; only the
        /// cancel name differs between the two classes.
        /// </summary>
        private const string MSG_RESET_PASSWORD_HINT = "ResetVerify";
        private const string MSG_PASSWORD_ERROR_HINT = "ShowMessage";
        private const string MSG_PASSWORD_ERROR = "ErrorStyle";
        private const string MSG_PASSWORD_RESET_CANCEL = "CancelReset";

        private SecurityGuardGadget _SecurityGuardGadget;

        /// <summary>
        /// Created once in the constructor and overwritten in place before each MessageBoxCalled.
        /// </summary>
        public global::SecurityGuardGadget.Pages.MsgBoxParameters MsgBoxArgument;

        /// <summary>
        /// Compared with ConfirmPassword in ConfirmExecute and, on a match, sent as the payload of
        /// "ResetPwd".
        /// </summary>
        public string AdminPassword
        {
            get
            {
                return _adminPassword;
            }
            set
            {
                if (_adminPassword != value)
                {
                    _adminPassword = value;
                    NotifyPropertyChanged("AdminPassword");
                }
            }
        }

        public string ConfirmPassword
        {
            get
            {
                return _confirmPassword;
            }
            set
            {
                if (_confirmPassword != value)
                {
                    _confirmPassword = value;
                    NotifyPropertyChanged("ConfirmPassword");
                }
            }
        }

        public string Show
        {
            get { return _show; }
            set
            {
                if (_show != value)
                {
                    _show = value;
                    NotifyPropertyChanged("Show");
                }
            }
        }

        public string Hint
        {
            get
            {
                return _hint;
            }
            set
            {
                if (_hint != value)
                {
                    _hint = value;
                    NotifyPropertyChanged("Hint");
                }
            }
        }

        public string IsError
        {
            get
            {
                return _iserror;
            }
            set
            {
                if (_iserror != value)
                {
                    _iserror = value;
                    NotifyPropertyChanged("IsError");
                }
            }
        }

        /// <summary>
        /// The culture is read once here, so a later change of UI culture does not affect this
        /// instance. "ResetVerify" is registered on its own and the other three names as one list.
        /// </summary>
        public ResetPasswordPageViewModel()
        {
            _currMUIUri = MultiLanguage.GetCurrentUICultureName();
            MsgBoxArgument = new global::SecurityGuardGadget.Pages.MsgBoxParameters();

            this.Mediator.Register(this, MSG_RESET_PASSWORD_HINT);
            this.Mediator.Register(this, new List<string>()
            {
                MSG_PASSWORD_ERROR_HINT, MSG_PASSWORD_ERROR, MSG_PASSWORD_RESET_CANCEL
            });
        }

        /// <summary>
        /// Receives Mediator messages by name. "ResetVerify" and "CancelReset" are accepted but
        /// change no state here.
        /// </summary>
        public override void MessageNotification(string message, object args)
        {
            switch (message)
            {
                case MSG_RESET_PASSWORD_HINT:

                    break;

                case MSG_PASSWORD_ERROR_HINT:
                    Show = "Visible";
                    // The value left in Show is the string carried by the message. ConfirmExecute
                    // sends "Visible" with it.
                    Show = args as string;
                    break;

                case MSG_PASSWORD_ERROR:
                    // The message argument is ignored, and IsError becomes "error" whatever was
                    // sent.
                    IsError = "error";
                    break;

                case MSG_PASSWORD_RESET_CANCEL:

                    break;
            }
        }

        public Control Owner

        {
            get; protected set;
        }

        /// <summary>
        /// Does nothing for "en-US". Otherwise it appends the culture's dictionary and then removes
        /// the first merged dictionary whose source contains "en-US". Example with culture "fr-FR"
        /// and merged [en-US.xaml, styles.xaml]: after the add the list is [en-US.xaml,
        /// styles.xaml, fr-FR.xaml], and the loop removes index 0, leaving [styles.xaml,
        /// fr-FR.xaml].
        /// </summary>
        public void ChangeLanguage(ResourceDictionary pageResource)
        {
            if (_currMUIUri != "en-US")
            {
                // Any exception is swallowed. If setting Source throws, for instance because the
                // culture has no dictionary, nothing is added and the page keeps its current
                // strings.
                try
                {
                    Uri privateLanguageUri;
                    privateLanguageUri = new Uri(@"pack://application:,,,/SecurityGuardGadget;component/string/" + _currMUIUri + ".xaml");
                    ResourceDictionary langRd = new ResourceDictionary();
                    langRd.Source = privateLanguageUri;
                    // Adding before removing keeps the culture's dictionary merged even when no
                    // English one is found.
                    pageResource.MergedDictionaries.Add(langRd);
                    for (int i = 0; i < pageResource.MergedDictionaries.Count; i++)
                    {
                        if (pageResource.MergedDictionaries[i].Source != null)
                        {
                            var source = pageResource.MergedDictionaries[i].Source.ToString();
                            if (pageResource.MergedDictionaries[i].Source != null && source.Contains("en-US"))
                            {
                                pageResource.MergedDictionaries.RemoveAt(i);
                                // Stopping after one removal means the indexes shifted by RemoveAt
                                // are never revisited.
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
        /// A new RelayCommand is built on each read of this property.
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                return new RelayCommand(this.CancelExecute);
            }
        }

        /// <summary>
        /// Cancel is always enabled, so the user can leave the page without typing a password.
        /// </summary>
        public void CancelExecute()
        {
            // The handler for "CancelReset" in this class takes no action, so any reaction to it
            // happens outside this class.
            this.Mediator.NotifyColleagues(MSG_PASSWORD_RESET_CANCEL);
        }

        /// <summary>
        /// ConfirmExecute can also be called directly, which is why it repeats the
        /// CanConfirmExecute check before doing anything.
        /// </summary>
        public ICommand ConfirmCommand
        {
            get
            {
                return new RelayCommand(this.ConfirmExecute, this.CanConfirmExecute);
            }
        }

        /// <summary>
        /// At least 4 characters. The confirmation field is not checked here.
        /// </summary>
        public bool CanConfirmExecute()
        {
            if (_adminPassword == "")
            {
                return false;
            }
            // Example: "abc" has length 3 and returns false; "abcd" returns true.
            if (_adminPassword.Length < 4)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The two locals are only sent as message arguments on a mismatch; they are not assigned
        /// to properties here.
        /// </summary>
        public void ConfirmExecute()
        {
            string show = "Visible";
            string isError = "error";
            if (!this.CanConfirmExecute())
            {
                return;
            }

            if (_adminPassword.Length < 4)
            {
                MsgBoxArgument.MessageBoxText = "Admin password at least 4 characters.";
                MsgBoxArgument.MessageBoxType = global::SecurityGuardGadget.Pages.MessageBoxType.MB_OK;
                MessageBoxCalled(this, EventArgs.Empty);
                return;
            }
            // String equality here is ordinal and case-sensitive, so "Abcd" against "abcd" takes
            // the mismatch branch.
            if (_adminPassword == _confirmPassword)
            {
                // A mismatch hint from an earlier try no longer applies.
                Show = "Hidden";
                IsError = "correct";

                // Cultures not listed here get the English text.
                if (_currMUIUri == "zh-TW")
                {
                    MsgBoxArgument.MessageBoxText = "管理者密碼設定完成";
                }
                else if (_currMUIUri == "zh-CN")
                {
                    MsgBoxArgument.MessageBoxText = "管理员密码设置完成";
                }
                else if (_currMUIUri == "fr-FR")
                {
                    MsgBoxArgument.MessageBoxText = "Le mot de passe de l'administrateur a été configuré.";
                }
                else if (_currMUIUri == "de-DE")
                {
                    MsgBoxArgument.MessageBoxText = "Das Administratorkennwort wurde eingerichtet.";
                }
                else if (_currMUIUri == "it-IT")
                {
                    MsgBoxArgument.MessageBoxText = "La password di amministratore è stata impostata.";
                }
                else if (_currMUIUri == "ja-JP")
                {
                    MsgBoxArgument.MessageBoxText = "管理者パスワードが設定されました。";
                }
                else if (_currMUIUri == "pt-PT")
                {
                    MsgBoxArgument.MessageBoxText = "A palavra-passe de administrador foi definida.";
                }
                else if (_currMUIUri == "ru-RU")
                {
                    MsgBoxArgument.MessageBoxText = "Пароль администратора создан.";
                }
                else if (_currMUIUri == "es-ES")
                {
                    MsgBoxArgument.MessageBoxText = "La contraseña del administrador se ha configurado.";
                }
                else if (_currMUIUri == "ar-SA")
                {
                    MsgBoxArgument.MessageBoxText = "تم إعداد كلمة مرور المسؤول.";
                }
                else if (_currMUIUri == "th-TH")
                {
                    MsgBoxArgument.MessageBoxText = "ตั้งค่ารหัสผ่านของผู้ดูแลระบบแล้ว";
                }
                else if (_currMUIUri == "tr-TR")
                {
                    MsgBoxArgument.MessageBoxText = "Yönetici şifresi ayarlandı.";
                }
                else if (_currMUIUri == "vi-VN")
                {
                    MsgBoxArgument.MessageBoxText = "Mật khẩu quản trị viên đã được thiết lập.";
                }
                else if (_currMUIUri == "id-ID")
                {
                    MsgBoxArgument.MessageBoxText = "Sandi administrator telah dibuat.";
                }
                else
                {
                    MsgBoxArgument.MessageBoxText = "Admin password has been set up.";
                }

                // Text and type are both set before the event is raised, because handlers read
                // them from MsgBoxArgument.
                MsgBoxArgument.MessageBoxType = global::SecurityGuardGadget.Pages.MessageBoxType.MB_OK;
                MessageBoxCalled(this, EventArgs.Empty);
                // This class does not register for "ResetPwd", so whatever stores the new password
                // receives it as a plain string from the Mediator.
                this.Mediator.NotifyColleagues("ResetPwd", _adminPassword);
            }
            else
            {
                // If the Mediator delivers these two broadcasts back to this instance, its
                // handlers set Show to "Visible" and IsError to "error".
                this.Mediator.NotifyColleagues(MSG_PASSWORD_ERROR_HINT, show);
                this.Mediator.NotifyColleagues(MSG_PASSWORD_ERROR, isError);
            }
        }
    }
}
