/*
 * Shows the introduction page. Its Next command posts 'Create' on SDChangePage through Mediator.
 */
using ZENRATOR;
using SecurityDrive;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SecurityDrive.Pages
{
    /// <summary>
    /// Interaction logic for IntroductionPageView.xaml
    /// </summary>
    public partial class IntroductionPageView : UserControl
    {
        IntroductionPageViewModel _vm;

        public IntroductionPageView(SecurityDriveGadget sdGadget)
        {
            // The view model is built before InitializeComponent, so the DataContext is already
            // set when the XAML loads. ChangeLanguage then receives the resources the XAML has
            // filled.
            _vm = new IntroductionPageViewModel(this);
            InitializeComponent();

            sdGadget.ChangeLanguage(this.Resources);
        }
    }

    class IntroductionPageViewModel : ZENRATOR.ViewModelBase
    {
        #region Owner
        public Control Owner
        {
            get;
            protected set;
        }

        public IntroductionPageViewModel(Control owner)
        {
            Owner = owner;
            Owner.DataContext = this;
        }
        #endregion Owner    

        #region Command-Next button
        /// <summary>
        /// A new RelayCommand is built on each read, and CanNextExecute always allows it.
        /// </summary>
        public ICommand NextCommand
        {
            get
            {
                return new RelayCommand<object>(NextExecute, CanNextExecute);
            }
        }

        public bool CanNextExecute(object parameter)
        {
            return true;
        }

        private void NextExecute(object parameter)
        {
            Mediator.NotifyColleagues("SDChangePage", "Create");
        }
        #endregion
    }    
}
