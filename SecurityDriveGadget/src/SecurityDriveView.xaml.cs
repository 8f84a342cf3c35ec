/*
 * Hosts the gadget's pages. Its view model decides the current page and raises SwitchPageCalled,
 * and SwitchPage then replaces MainPage's content with a newly built page for that value.
 */
using System;
using System.Dynamic;
using System.Windows;
using System.Windows.Controls;

namespace SecurityDrive
{
    /// <summary>
    /// SecurityDriveView.xaml 的互動邏輯
    /// </summary>
    public partial class SecurityDriveView : UserControl
    {
        public SecurityDriveView(SecurityDriveGadget sdGadget)
        {
            // The view model is created before InitializeComponent and sets this control's
            // DataContext itself.
            _vm = new SecurityDriveViewModel(this, sdGadget);
            _vm.SwitchPageCalled += SwitchPage;

            InitializeComponent();
            _SDGadget = sdGadget;
        }

        private SecurityDriveViewModel _vm = null;
        private SecurityDriveGadget _SDGadget = null;

        internal bool OnShow()
        {
            return _vm.OnShow();
        }

        public void SwitchPage(object sender, EventArgs e)
        {
            // Queued on the dispatcher so the view model can raise the event from any thread. Each
            // switch builds a new page, and an unlisted page value leaves the content as it is.
            this.Dispatcher.InvokeAsync(new Action(() =>
            {
                switch(_vm.CurrentView)
                {
                    case SecurityDrivePage.PAGE_INTRODUCTION:
                        MainPage.Content = new Pages.IntroductionPageView(_SDGadget);
                        break;
                    case SecurityDrivePage.PAGE_CREATE:
                        MainPage.Content = new Pages.CreatePageView(_SDGadget, Application.Current.MainWindow);
                        break;
                    case SecurityDrivePage.PAGE_REMOVE:
                        MainPage.Content = new Pages.RemovePageView(_SDGadget, Application.Current.MainWindow);
                        break;
                }
            }));
        }
    }
}
