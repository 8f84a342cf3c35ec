/*
 * Shows one restore point: the constructor copies index, date, time and description into
 * properties that notify their bindings. The Restore and Delete commands raise RestoreEvnet and
 * DeleteEvnet, and they identify the entry by its index rather than by this object.
 */
using System;
using System.Windows;
using System.ComponentModel.Composition;
using ZENRATOR;

namespace SystemBacktrack
{
    public class RestorePointModulePageViewModel : ZENRATOR.ViewModelBase
    {
        #region Events
        /// <summary>
        /// Both events pass NumberIndex, boxed as an int, as the sender, so handlers must cast
        /// sender to int to learn which entry was clicked.
        /// </summary>
        public event EventHandler RestoreEvnet;
        public event EventHandler DeleteEvnet;
        #endregion

        #region Private Variables        
        /// <summary>
        /// This field is public, and writing it directly skips the NumberIndex notification, so
        /// bindings would keep the old value.
        /// </summary>
        public int _NumberIndex;
        private string _Description = "";
        private string _Date = "";
        private string _Time = "";

        #endregion

        #region Public properties
        public System.Windows.Controls.Control Owner { get; protected set; }
        public string RestorePointDescription
        {
            get { return _Description; }
            private set
            {
                if (_Description != value)
                {
                    _Description = value;
                    this.NotifyPropertyChanged("RestorePointDescription");
                }
            }
        }
        public string RestorePointDate
        {
            get { return _Date; }
            private set
            {
                if (_Date != value)
                {
                    _Date = value;
                    this.NotifyPropertyChanged("RestorePointDate");
                }
            }
        }
        public string RestorePointTime
        {
            get { return _Time; }
            private set
            {
                if (_Time != value)
                {
                    _Time = value;
                    this.NotifyPropertyChanged("RestorePointTime");
                }
            }
        }
        public int NumberIndex
        {
            get { return _NumberIndex; }
            private set
            {
                // Index 0 equals the field's default, so setting 0 raises no change event.
                if (_NumberIndex != value)
                {
                    _NumberIndex = value;
                    this.NotifyPropertyChanged("NumberIndex");
                }
            }
        }
        #endregion

        #region RelayCommands
        private RelayCommand _RestoreClickCommand;
        private RelayCommand _DeleteClickCommand;
        public System.Windows.Input.ICommand RestoreClickCommand
        {
            // Each command is created once on first access and reused afterwards.
            get { return _RestoreClickCommand ?? (_RestoreClickCommand = new RelayCommand(() => RestoreClick())); }
        }
        public System.Windows.Input.ICommand DeleteClickCommand
        {
            get { return _DeleteClickCommand ?? (_DeleteClickCommand = new RelayCommand(() => DeleteClick())); }
        }
        #endregion

        #region Constructor
        public RestorePointModulePageViewModel(System.Windows.Controls.Control owner,int Index,string Date,string Time,string Description)
        {
            Owner = owner;
            // DataContext is set before the properties are filled, so each non-empty value
            // notifies the already-bound view.
            Owner.DataContext = this;
            NumberIndex = Index;
            RestorePointDate = Date;
            RestorePointTime = Time;
            RestorePointDescription = Description;
        }

        #endregion

        #region Command Methods
        /// <summary>
        /// The command does nothing when no handler is attached to RestoreEvnet.
        /// </summary>
        private void RestoreClick()
        {
            if (RestoreEvnet != null)
            {
                // 結果をコールバックさせる
                RestoreEvnet(NumberIndex, EventArgs.Empty);
            }
        }
        private void DeleteClick()
        {
            if (DeleteEvnet != null)
            {
                // 結果をコールバックさせる
                DeleteEvnet(NumberIndex, EventArgs.Empty);
            }
        }
        #endregion
    }
}
