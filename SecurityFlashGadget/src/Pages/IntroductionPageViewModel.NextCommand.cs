using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZENRATOR;
using SecurityFlash.Pages;

namespace SecurityFlash.Pages
{
    /// <summary>
    /// The introduction page's Next command, which asks the dialog to switch to the creation
    /// page; the constructor and the Remove command are in IntroductionPageViewModel.cs.
    /// </summary>
    internal partial class IntroductionPageViewModel : ViewModelBase
    {
        #region private and protected fields

        #endregion

        #region commands

        public ICommand NextCommand => new RelayCommand<object>(NextExecute, CanNextExecute);
        public bool CanNextExecute(object parameter)
        {
            return true;
        }
        private void NextExecute(object parameter)
        {
            // The page is changed by message, so the receiver must accept the "Create" key exactly
            // as spelled.
            Mediator.NotifyColleagues("SFChangePage", "Create");
        }

        #endregion

    }
}
