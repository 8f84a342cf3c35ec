/*
 * Backs the page where an admin password is first set: it holds the two entries typed by the user,
 * validates them and reports the result. ConfirmCommand is enabled only once the first entry has
 * at least four characters. On a match, ConfirmExecute fills MsgBoxArgument with a localized text,
 * raises MessageBoxCalled so SetPasswordPageView opens a dialog, and sends "SetPwd" through the
 * Mediator. On a mismatch it broadcasts "ShowMessage" and "ErrorStyle", which this class registers
 * for and turns into Show and IsError values. ChangeLanguage is called by the view on load with
 * the page's resources.
 */
using ZENRATOR;
using SecurityGuard;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace SecurityGuard.Pages
{
    internal class SetPasswordPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Starts as "en-US" and is replaced by the current UI culture name in the constructor.
        /// ChangeLanguage and ConfirmExecute both branch on it.
        /// </summary>
        private string _currMUIUri = "en-US";
        #region Fields

        private string _hint;
        private string _adminPassword = string.Empty;
        private string _confirmPassword = string.Empty;

        /// <summary>
        /// Only "Hidden" and "Visible" are written by this class itself; the "ShowMessage" handler
        /// can store any string it is sent.
        /// </summary>
        private string _show = "Hidden";

        /// <summary>
        /// Goes from "correct" to "error" on the "ErrorStyle" message, and back to "correct" after
        /// a matching confirm.
        /// </summary>
        private string _iserror = "correct";

        /// <summary>
        /// SetPasswordPageView subscribes to this on load. Handlers get empty args and read
        /// MsgBoxArgument instead.
        /// </summary>
        public event EventHandler MessageBoxCalled;

        #endregion Fields

        /// <summary>
        /// These are the same names ResetPasswordPageViewModel uses, except the cancel message,
        /// which is "CancelSet" here.
        /// </summary>
        private const string MSG_RESET_PASSWORD_HINT = "ResetVerify";
        private const string MSG_PASSWORD_ERROR =       "ErrorStyle";
        private const string MSG_PASSWORD_ERROR_HINT =  "ShowMessage";
        private const string MSG_PASSWORD_SET_CANCEL =  "CancelSet";

        /// <summary>
        /// Replaced once in the constructor, then overwritten in place before every
        /// MessageBoxCalled. The view reads it later on its dispatcher.
        /// </summary>
        public global::SecurityGuardGadget.Pages.MsgBoxParameters MsgBoxArgument;

        #region Properties

        /// <summary>
        /// Read through its backing field by CanConfirmExecute and ConfirmExecute. On a match its
        /// value is the "SetPwd" payload.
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

        /// <summary>
        /// Set back to "Hidden" after a successful confirm, so a hint shown by an earlier mismatch
        /// disappears.
        /// </summary>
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

        /// <summary>
        /// The "ErrorStyle" handler sets this to "error" no matter what argument arrives.
        /// </summary>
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

        #endregion Properties

        #region Constructors

        /// <summary>
        /// The culture is captured once here. The four message names are registered in two calls,
        /// one name and then a list of three.
        /// </summary>
        public SetPasswordPageViewModel()
        {
            _currMUIUri = MultiLanguage.GetCurrentUICultureName();
            MsgBoxArgument = new global::SecurityGuardGadget.Pages.MsgBoxParameters();

            this.Mediator.Register(this, MSG_RESET_PASSWORD_HINT);
            this.Mediator.Register(this, new List<string>()
            {
                MSG_PASSWORD_ERROR_HINT, MSG_PASSWORD_ERROR, MSG_PASSWORD_SET_CANCEL
            });
        }

        #endregion Constructors

        /// <summary>
        /// "ResetVerify" and "CancelSet" are received but change no state. For "ShowMessage", the
        /// string carried by the message is what Show keeps.
        /// </summary>
        public override void MessageNotification(string message, object args)
        {
            switch (message)
            {
                case MSG_RESET_PASSWORD_HINT:

                    break;

                case MSG_PASSWORD_ERROR_HINT:                    
                    Show = "Visible";
                    Show = args as string;
                    break;

                case MSG_PASSWORD_ERROR:
                    IsError = "error";
                    break;

                case MSG_PASSWORD_SET_CANCEL:

                    break;
            }
        }

        public System.Windows.Controls.Control Owner

        {
            get; protected set;
        }

        /// <summary>
        /// Skipped entirely for "en-US". Example with culture "de-DE" and merged [theme.xaml,
        /// en-US.xaml]: the add gives [theme.xaml, en-US.xaml, de-DE.xaml], then index 1 matches
        /// "en-US" and is removed, leaving [theme.xaml, de-DE.xaml].
        /// </summary>
        public void ChangeLanguage(ResourceDictionary pageResource)
        {
            if (_currMUIUri != "en-US")
            {
                // An exception anywhere in the block is swallowed, so the page simply keeps the
                // dictionaries it had at that point.
                try
                {
                    Uri privateLanguageUri;
                    // The file is looked up as string/<culture>.xaml inside the
                    // SecurityGuardGadget assembly, such as string/ja-JP.xaml.
                    privateLanguageUri = new Uri(@"pack://application:,,,/SecurityGuardGadget;component/string/"+ _currMUIUri+".xaml");
                    ResourceDictionary langRd = new ResourceDictionary();
                    langRd.Source = privateLanguageUri;
                    pageResource.MergedDictionaries.Add(langRd);
                    for (int i = 0; i < pageResource.MergedDictionaries.Count; i++)
                    {
                        if (pageResource.MergedDictionaries[i].Source != null)
                        {
                            var source = pageResource.MergedDictionaries[i].Source.ToString();
                            if (pageResource.MergedDictionaries[i].Source != null && source.Contains("en-US"))
                            {
                                pageResource.MergedDictionaries.RemoveAt(i);
                                // Only the first dictionary whose source contains "en-US" is
                                // removed; the loop then ends.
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

        #region CancelCommand

        /// <summary>
        /// Each read of this property builds a fresh RelayCommand with no CanExecute check.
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
            // The "CancelSet" case in MessageNotification does nothing here, so the effect of
            // cancelling depends on other Mediator listeners.
            this.Mediator.NotifyColleagues(MSG_PASSWORD_SET_CANCEL);
        }

        #endregion CancelCommand

        #region ConfirmCommand

        /// <summary>
        /// The enabled state tracks CanConfirmExecute, so the button stays disabled until
        /// AdminPassword reaches four characters.
        /// </summary>
        public ICommand ConfirmCommand
        {
            get
            {
                return new RelayCommand(this.ConfirmExecute, this.CanConfirmExecute);
            }
        }

        /// <summary>
        /// ConfirmPassword is not consulted. Example: "12345" returns true even when
        /// ConfirmPassword is still empty, and the mismatch is caught later in ConfirmExecute.
        /// </summary>
        public bool CanConfirmExecute()
        {
            if (_adminPassword=="")
            {
                return false;
            }
            if (_adminPassword.Length < 4)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// CanConfirmExecute is checked again here because the method is public and can run without
        /// the command.
        /// </summary>
        public void ConfirmExecute()
        {
            string show = "Visible";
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
            // On a match, the localized confirmation is shown and "SetPwd" is sent with the
            // plain-text password. An unlisted culture gets the English text.
            if (_adminPassword == _confirmPassword)
            {
                // A mismatch hint from an earlier try no longer applies.
                Show = "Hidden";
                IsError = "correct";
                // Culture names are compared exactly and case-sensitively, so "ZH-TW" or "zh-HK"
                // gets the English text.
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

                // The type is set with the text so a handler reading MsgBoxArgument sees a
                // matching pair.
                MsgBoxArgument.MessageBoxType = global::SecurityGuardGadget.Pages.MessageBoxType.MB_OK;
                MessageBoxCalled(this, EventArgs.Empty);
                // This class does not register for "SetPwd"; handling of the new password happens
                // outside it.
                this.Mediator.NotifyColleagues("SetPwd", _adminPassword);
            }
            else
            {
                // A mismatch sends "Visible" with "ShowMessage" and the current _iserror with
                // "ErrorStyle".
                this.Mediator.NotifyColleagues(MSG_PASSWORD_ERROR_HINT, show);
                this.Mediator.NotifyColleagues(MSG_PASSWORD_ERROR, _iserror);
            }
        }
        #endregion ConfirmCommand
    }
}
