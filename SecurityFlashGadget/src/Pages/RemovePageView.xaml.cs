/*
 * Builds the remove page, localizes its resources through the gadget, then creates its view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ZENRATOR;

namespace SecurityFlash.Pages
{
    public partial class RemovePageView : UserControl
    {
        private RemovePageViewModel _vm;

        public RemovePageView(SecurityFlashGadget sfGadget, Window rootwnd)
        {
            InitializeComponent();
            sfGadget.ChangeLanguage(this.Resources);
            // The view model sets itself as this control's DataContext.
            _vm = new RemovePageViewModel(this, sfGadget);
        }
    }
}
