using System.Diagnostics;
using System.Windows;

namespace WELTEZA2Console
{
    /// <summary>
    /// Tells the user the service must be installed or updated, and opens its download page or
    /// its Store page.
    /// </summary>
    public partial class UpdateServiceWindow : Window
    {
        public UpdateServiceWindow()
        {
            InitializeComponent();
        }

        private void DownloadBtn_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(App.ServiceDownloadLink);
            Close();
        }

        private void StoreBtn_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(App.UwpStoreLink);
            Close();
        }
    }
}
