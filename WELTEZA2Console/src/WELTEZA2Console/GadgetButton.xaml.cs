/*
 * Acts as a button for one gadget: a click asks the application's main window, which must be a
 * MainWindow, to show that gadget, and passes this control as the reference.
 */
using System.Windows;
using System.Windows.Controls;
using ZENRATOR;
using Microsoft.Win32;

namespace WELTEZA2Console
{
    /// <summary>
    /// Interaction logic for GadgetButton.xaml
    /// </summary>
    public partial class GadgetButton : UserControl
    {
        public GadgetButton()
        {
            InitializeComponent();
        }

        private void GadgetBtn_Click(object sender, RoutedEventArgs e)
        {
            (Application.Current.MainWindow as MainWindow).ShowGadget(this);
        }
    }
}
