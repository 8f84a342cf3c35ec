/*
 * Backs the introduction page with one command that posts "Remove" on the "SFChangePage" Mediator
 * channel, the same message CreateDrive sends after a successful create.
 */
using ZENRATOR;
using System.Security;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;

namespace SecurityFlash.Pages
{
    internal partial class IntroductionPageViewModel : ViewModelBase
    {
        #region Fields
        #endregion Fields

        #region Constructors

        public IntroductionPageViewModel(System.Windows.Controls.Control owner)
        {
            Owner = owner;
            Owner.DataContext = this;
        }
        #endregion Constructors

        #region Member Functions
        public System.Windows.Controls.Control Owner { get; protected set; }

        #region Command RemoveCommand

        /// <summary>
        /// A new RelayCommand is made on each read, and CanRemoveExecute always allows it to run.
        /// </summary>
        public ICommand RemoveCommand
        {
            get
            {
                return new RelayCommand<object>(RemoveExecute, CanRemoveExecute);
            }
        }

        public bool CanRemoveExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Close Security Flash Gadget
        /// </summary>
        private void RemoveExecute(object parameter)
        {
            Mediator.NotifyColleagues("SFChangePage", "Remove");
        }
        #endregion RemoveCommand
        #endregion Member Functions
    }
}
