using System;
using System.Windows;
using System.Windows.Controls;

namespace SecurityFlash
{
    /// <summary>
    /// The gadget's container: shows the page the view model picks.
    /// </summary>
    public partial class SecurityFlashView : UserControl
    {
        private SecurityFlashViewModel _vm = null;
        private SecurityFlashGadget _SFGadget = null;

        public SecurityFlashView(SecurityFlashGadget sfGadget)
        {
            _vm = new SecurityFlashViewModel(this);
            _vm.SwitchPageCalled += SwitchPage;

            InitializeComponent();
            _SFGadget = sfGadget;
        }

        internal bool OnShow()
        {
            return _vm.OnShow();
        }

        /// <summary>
        /// A new page is built on every switch. Create and Remove get the console's main window
        /// as their dialogs' owner.
        /// </summary>
        public void SwitchPage(object sender, EventArgs e)
        {
            this.Dispatcher.InvokeAsync(new Action(() =>
            {
                switch (_vm.CurrentView)
                {
                    case SecurityFlashPage.PAGE_INTRODUCTION:
                        MainPage.Content = new Pages.IntroductionPageView(_SFGadget);
                        break;
                    case SecurityFlashPage.PAGE_CREATE:
                        MainPage.Content = new Pages.CreatePageView(_SFGadget, Application.Current.MainWindow);
                        break;
                    case SecurityFlashPage.PAGE_REMOVE:
                        MainPage.Content = new Pages.RemovePageView(_SFGadget, Application.Current.MainWindow);
                        break;
                }
            }));
        }
    }
}
