using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZENRATOR;
using SecurityFlash.Pages;

namespace SecurityFlash.Pages
{
    /// <summary>
    /// Model for the removal page; confirming it moves the dialog to the creation page rather than
    /// closing it.
    /// </summary>
    internal class RemovePageViewModel : ViewModelBase
    {
        #region private and protected fields
        // as this is not a WPF window we need a reference to the root class to be able to 'do stuff'
        private SecurityFlashGadget _SFGadget;
        #endregion

        #region properties

        public Control Owner { get; protected set; }

        #endregion

        #region construction and initialisation

        public RemovePageViewModel(Control owner, SecurityFlashGadget sfGadget)
        {
            Owner = owner;
            // Setting the data context here means the view needs no further wiring to reach these
            // commands.
            Owner.DataContext = this;
            _SFGadget = sfGadget;
        }

        #endregion

        #region commands

        /// <summary>
        /// A new command object is created on every read of this property.
        /// </summary>
        public ICommand OkCommand => new RelayCommand(OkExecute, CanOkExecute);
        public bool CanOkExecute()
        {
            return true;
        }
        private void OkExecute()
        {
            // Uses the same message and page key as the introduction page, so both lead to the
            // same creation page.
            Mediator.NotifyColleagues("SFChangePage", "Create");
        }

        #endregion

    }
}
