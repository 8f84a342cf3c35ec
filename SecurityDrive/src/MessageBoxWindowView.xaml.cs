/*
 * Shows a message in a window whose content is bound to its view model. The constructor passes the
 * message and its MessageBoxType to MessageBoxWindowViewModel, which sets this window's
 * DataContext, and pressing the left mouse button drags the window.
 */
using System.Windows;
using ZENRATOR;
using System.Windows.Input;

namespace SecurityDrive
{
    /// <summary>
    /// MessageBoxWindowView.xaml interaction logic
    /// </summary>
    public partial class MessageBoxWindowView : PerMonitorDpiWindow
    {
        private MessageBoxWindowViewModel _vm;

        public MessageBoxWindowView(string msg, MessageBoxType type)
        {
            InitializeComponent();

            _vm = new MessageBoxWindowViewModel(this, msg, type);
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }
    }
}
