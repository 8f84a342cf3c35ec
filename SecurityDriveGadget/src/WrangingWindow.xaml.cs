/*
 * Builds a draggable message dialog. The constructor localizes the window's resources and creates
 * the view model, which binds the text and buttons and closes the window with a dialog result.
 */
using SecurityDrive.Customs;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SecurityDrive
{
    /// <summary>
    /// WrangingWindow.xaml 的互動邏輯
    /// </summary>
    public partial class WrangingWindow
     : PerMonitorDpiWindow
    {
        public WrangingWindow(string msg, MessageBoxType type, SecurityDriveGadget sdGadget)
        {
            InitializeComponent();
            sdGadget.ChangeLanguage(this.Resources);
            _vm = new WrangingWindowViewModel(this, msg, type);
        }

        private WrangingWindowViewModel _vm = null;

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Any left-button press on the window surface starts a drag.
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }
    }
}
