/*
 * Modal confirmation window whose view model receives the window and the message resource key.
 */
using System.Windows;
using System.Windows.Controls;
using ZENRATOR;

namespace SystemBacktrack
{
    public partial class WindowMessage : PerMonitorDpiWindow
    {
        private WindowMessageViewModel _vm;
        public WindowMessage(string msg)
        {
            InitializeComponent();
            _vm = new WindowMessageViewModel(this, msg);
        }
    }
}
