using System.Windows;
using System.Windows.Controls;

namespace SecurityGuardGadget
{
    /// <summary>
    /// Carries a PasswordBox's password into a view model string: bind PasswordHelper.Password
    /// two-way on the box. The binding's first value hooks the box, and each change of the box's
    /// password is then written back through the binding.
    /// </summary>
    public static class PasswordHelper
    {
        public static readonly DependencyProperty PasswordProperty =
            DependencyProperty.RegisterAttached("Password", typeof(string), typeof(PasswordHelper),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPasswordChanged));

        public static string GetPassword(DependencyObject obj)
        {
            return (string)obj.GetValue(PasswordProperty);
        }

        public static void SetPassword(DependencyObject obj, string value)
        {
            obj.SetValue(PasswordProperty, value);
        }

        private static void OnPasswordChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            PasswordBox box = sender as PasswordBox;
            if (box != null)
            {
                // Removing first keeps a single subscription however often the value changes.
                box.PasswordChanged -= PasswordBox_PasswordChanged;
                box.PasswordChanged += PasswordBox_PasswordChanged;
            }
        }

        private static void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox box = (PasswordBox)sender;
            SetPassword(box, box.Password);
        }
    }
}
