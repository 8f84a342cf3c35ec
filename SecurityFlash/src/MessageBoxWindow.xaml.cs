using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace SecurityFlash
{
    public partial class MessageBoxWindow : PerMonitorDpiWindow
    {
        private MessageBoxWindowViewModel _vm;
        public MessageBoxWindow(string msg, MessageBoxType type)
        {
            InitializeComponent();
            _vm = new MessageBoxWindowViewModel(this, msg);
        }
        /// <summary>
        /// Lets the user drag the window by pressing the left button anywhere in it.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }
    }
}
