/*
 * Code-behind for the main window, which only loads its XAML-defined layout.
 */
using System.Windows;

namespace AsDVDLock
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
