/*
 * Code-behind for a WPF password-entry control that hands its work to the view model found in its
 * DataContext. On Loaded it stores that view model in the vm field and asks it to merge language
 * resources into the control's own Resources. Pressing Enter sends a verify request.
 */
using SecurityGuard.Pages;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SecurityGuard.Pages
{
    /// <summary>
    /// VerifyPasswordPageView.xaml 的交互逻辑
    /// </summary>
    public partial class VerifyPasswordPageView : UserControl
    {
        VerifyPasswordPageViewModel vm;
        public VerifyPasswordPageView()
        {
            this.InitializeComponent();
            // Removing the handler before adding it keeps exactly one Loaded subscription.
            this.Loaded -= VerifyPasswordPageView_Loaded;
            this.Loaded += VerifyPasswordPageView_Loaded;
        }

        private void VerifyPasswordPageView_Loaded(object sender,RoutedEventArgs e)
        {
            // DataContext must already hold a VerifyPasswordPageViewModel by the time Loaded
            // fires.
            vm = this.DataContext as VerifyPasswordPageViewModel;
            vm.ChangeLanguage(this.Resources);
        }

        private void OnKeyDownHandler(object sender, KeyEventArgs e)
        {
            //发送验证通知
            if (e.Key == Key.Return)
            {
                // DataContext is read again here, so the key press uses whatever view model is
                // current.
                vm = this.DataContext as VerifyPasswordPageViewModel;
                vm.ApplyExecute();
            }
        }
    }
}
