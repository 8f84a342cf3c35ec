/*
 * Dialog window whose code-behind only builds the view model, which sets itself as DataContext,
 * then merges the current UI culture's string dictionary into the window's resources.
 */
using SystemRestriction.Page;
using System.Windows;
using System.Windows.Controls;

namespace SystemRestriction.Page
{
    /// <summary>
    /// MessageBoxWindow.xaml의 상호 작용 논리
    /// </summary>
    public partial class MessageBoxWindow : Common.PerMonitorDpiWindow
    {
        MessageBoxWindowViewModel _vm = null;
        public MessageBoxWindow(string msg, MessageBoxType type)
        {         
            InitializeComponent();            
            _vm = new MessageBoxWindowViewModel(this, msg, type);
            _vm.ChangeLanguage(Resources);
        }
    }
}
