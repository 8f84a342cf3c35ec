/*
 * Expands or collapses a group's gadget list on each toggle click and writes the new state to the
 * bound GroupItem's IsExpanded, so the visible panel and the data stay in step.
 */
using System.Windows;
using System.Windows.Controls;
using ZENRATOR;

namespace WELTEZA2Console
{
    /// <summary>
    /// Interaction logic for GroupButton.xaml
    /// </summary>
    public partial class GroupButton : UserControl
    {
        public GroupButton()
        {
            InitializeComponent();
        }

        private void SubGroupTgBtn_Click(object sender, RoutedEventArgs e)
        {
            // Any state other than Visible, including Hidden, is treated as collapsed, so the
            // click expands the list.
            if (GadgetStackPanel.Visibility == Visibility.Visible)
            {
                // Collapsed, unlike Hidden, frees the panel's layout space so the groups below it
                // move up.
                GadgetStackPanel.Visibility = Visibility.Collapsed;
                (this.DataContext as GroupItem).IsExpanded = false;
            }
            else
            {
                GadgetStackPanel.Visibility = Visibility.Visible;
                (this.DataContext as GroupItem).IsExpanded = true;
            }
        }
    }
}
