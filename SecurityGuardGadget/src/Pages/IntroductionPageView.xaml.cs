/*
 * Code-behind for the introduction page. When the DataContext is an IntroductionPageViewModel,
 * loading has it swap the page's strings to the current culture; with any other DataContext, or
 * none, nothing happens.
 */
using SecurityGuard.Pages;
using System.Windows;
using System.Windows.Controls;

namespace SecurityGuard.Pages
{
    /// <summary>
    /// IntroductionPageView.xaml 的交互逻辑
    /// </summary>
    public partial class IntroductionPageView : UserControl
    {
        public IntroductionPageView()
        {
            InitializeComponent();
            this.Loaded += IntroductionPageView_Loaded;
        }

        IntroductionPageViewModel _vm;

        private void IntroductionPageView_Loaded(object sender, RoutedEventArgs e)
        {
            _vm = this.DataContext as IntroductionPageViewModel;
            if (_vm != null)
            {
                _vm.ChangeLanguage(this.Resources);
            }
        }
    }
}
