/*
 * Text box that moves itself 10 pixels lower, from top margin 96 to 106, once its text runs past
 * two lines.
 */
using System.Windows;
using System.Windows.Controls;

namespace SecurityFlash
{
    internal class MarginChangTextBox : TextBox
    {
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            if (LineCount > 2)
                this.Margin = new Thickness(107, 106, 0, 0);
            else
                this.Margin = new Thickness(107, 96, 0, 0);

            base.OnTextChanged(e);
        }
    }
}
