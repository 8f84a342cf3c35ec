/*
 * Holds two view models, and each sets itself as its owner control's DataContext when it is built.
 * One labels a create button with localized text and raises CreateEvnet when the button's command
 * runs. The other shows a localized message with yes and no texts, and closes its WindowMessage
 * window with a true or false DialogResult.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Composition;
using ZENRATOR;
namespace SystemBacktrack
{
    public class CreateSystemRestoreBtnViewModel : ZENRATOR.ViewModelBase
    {
        #region Events
        /// <summary>
        /// Raised with the view model as sender, and nothing happens when no handler is attached.
        /// </summary>
        public event EventHandler CreateEvnet;
        #endregion

        #region Private Variables
        private string _CreatePointText = "";
        #endregion

        #region Public properties
        public Control Owner { get; protected set; }
        public string CreatePointText
        {
            get { return _CreatePointText; }
            private set
            {
                // Notifies bindings only when the text really changes, so setting the same value
                // twice raises one event.
                if (_CreatePointText != value)
                {
                    _CreatePointText = value;
                    this.NotifyPropertyChanged("CreatePointText");
                }
            }
        }

        #endregion

        #region RelayCommands
        private RelayCommand _CreatePointClickCommand;
        public System.Windows.Input.ICommand CreatePointClickCommand
        {
            // The command is created on first access and the same instance is returned afterwards,
            // so every binding shares it.
            get { return _CreatePointClickCommand ?? (_CreatePointClickCommand = new RelayCommand(() => CreatePointClick())); }
        }
        #endregion

        #region Constructor
        public CreateSystemRestoreBtnViewModel(Control owner)
        {
            Owner = owner;
            Owner.DataContext = this;
            // The key must exist in the returned dictionary, because the indexer gives null for a
            // missing key and ToString would then throw.
            ResourceDictionary resource = Language.ChangeXAML();
            CreatePointText = resource["LangCreatePointText"].ToString();
        }

        #endregion

        #region Command Methods

        private void CreatePointClick()
        {
            if (CreateEvnet != null)
            {
                // 結果をコールバックさせる
                CreateEvnet(this, EventArgs.Empty);
            }

        }
        #endregion
    }
    /// <summary>
    /// The owner given here must be a WindowMessage, since Close casts it to that type.
    /// </summary>
    public class WindowMessageViewModel : ZENRATOR.ViewModelBase
    {
        #region Private Variables
        private string _Msg = "";
        private string _StrYes = "";
        private string _StrNo = "";
        #endregion

        #region Public properties
        public Control Owner { get; protected set; }
        public string Msg
        {
            get { return _Msg; }
            private set
            {
                if (_Msg != value)
                {
                    _Msg = value;
                    this.NotifyPropertyChanged("Msg");
                }
            }
        }
        public string StrYes
        {
            get { return _StrYes; }
            private set
            {
                if (_StrYes != value)
                {
                    _StrYes = value;
                    this.NotifyPropertyChanged("StrYes");
                }
            }
        }
        public string StrNo
        {
            get { return _StrNo; }
            private set
            {
                if (_StrNo != value)
                {
                    _StrNo = value;
                    this.NotifyPropertyChanged("StrNo");
                }
            }
        }

        #endregion

        #region RelayCommands
        private RelayCommand _closeClickCommand;
        private RelayCommand _yesClickCommand;
        public System.Windows.Input.ICommand CloseClickCommand
        {
            get { return _closeClickCommand ?? (_closeClickCommand = new RelayCommand(() => CloseClick())); }
        }
        /// <summary>
        /// Despite its name, this command is stored in the yes field, and it closes the window with
        /// a true result.
        /// </summary>
        public System.Windows.Input.ICommand OkClickCommand
        {
            get { return _yesClickCommand ?? (_yesClickCommand = new RelayCommand(() => YesClick())); }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// msg is a resource key, not display text: Msg briefly holds the key and is then replaced
        /// with the text looked up for it.
        /// </summary>
        public WindowMessageViewModel(Control owner,string msg)
        {
            Owner = owner;
            Owner.DataContext = this;
            Msg = msg;
            ResourceDictionary resource = Language.ChangeXAML();
            Msg = resource[msg].ToString();
            StrYes = resource["LangYesText"].ToString();
            StrNo = resource["LangNoText"].ToString();
        }

        #endregion

        #region Command Methods
        private void CloseClick()
        {
            // 結果をコールバックさせる
            this.Close(false);
        }
        private void YesClick()
        {
            this.Close(true);
        }
        /// <summary>
        /// Both commands end here, true for yes and false for close or no.
        /// </summary>
        private void Close(bool result)
        {
            // ここで閉じる
            WindowMessage wnd = Owner as WindowMessage;
            // Invoke runs on the window's own thread and waits there, so setting DialogResult and
            // closing work even if the command runs on another thread.
            wnd.Dispatcher.Invoke((Action)(() =>
            {
                wnd.DialogResult = result;
                wnd.Close();
            }));
        }
        #endregion
    }
}
