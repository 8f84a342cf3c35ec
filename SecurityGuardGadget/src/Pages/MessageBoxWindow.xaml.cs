using System.Windows;

namespace SecurityGuardGadget.Pages
{
    public enum MessageBoxType
    {
        MB_OK
    }

    /// <summary>
    /// Text and kind of the box a page view model asks its view to show.
    /// </summary>
    public class MsgBoxParameters
    {
        public string MessageBoxText = "";
        public MessageBoxType MessageBoxType = MessageBoxType.MB_OK;
    }

    /// <summary>
    /// Modal notice with one OK button. Width and Height are set in XAML, because the pages place
    /// it from them before it is shown.
    /// </summary>
    public partial class MessageBoxWindow : Window
    {
        public MessageBoxWindow(string msg, MessageBoxType type)
        {
            InitializeComponent();
            msgText.Text = msg;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
