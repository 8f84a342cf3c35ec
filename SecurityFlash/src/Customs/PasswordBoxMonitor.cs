/*
 * Attached properties let XAML watch how long a PasswordBox's content is, since
 * PasswordBox.Password is not a dependency property. Setting IsMonitoring to true on a PasswordBox
 * subscribes to its PasswordChanged event, and each change writes the new length into
 * PasswordLength, which bindings and triggers can read. WatermarkText only stores a string for
 * templates to use. On any element other than a PasswordBox, monitoring has no effect.
 */
using System.Windows;
using System.Windows.Controls;

namespace SecurityFlash.Customs
{
    public class PasswordBoxMonitor : DependencyObject
    {
        public static readonly DependencyProperty IsMonitoringProperty = DependencyProperty.RegisterAttached("IsMonitoring", typeof(bool), typeof(PasswordBoxMonitor), new UIPropertyMetadata(false, OnIsMonitoringChanged));

        public static bool GetIsMonitoring(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsMonitoringProperty);
        }

        public static void SetIsMonitoring(DependencyObject obj, bool value)
        {
            obj.SetValue(IsMonitoringProperty, value);
        }

        /// <summary>
        /// Defaults to 0, so a box reads as empty until its first PasswordChanged.
        /// </summary>
        public static readonly DependencyProperty PasswordLengthProperty = DependencyProperty.RegisterAttached("PasswordLength", typeof(int), typeof(PasswordBoxMonitor), new UIPropertyMetadata(0));

        public static int GetPasswordLength(DependencyObject obj)
        {
            return (int)obj.GetValue(PasswordLengthProperty);
        }

        public static void SetPasswordLength(DependencyObject obj, int value)
        {
            obj.SetValue(PasswordLengthProperty, value);
        }

        private static void OnIsMonitoringChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PasswordBox box = d as PasswordBox;
            if (box == null)
                return;

            bool wasBeingMonitored = (bool)e.OldValue;
            bool needToMonitor = (bool)e.NewValue;

            // Subscribes only on a false-to-true change; every other change unsubscribes, and
            // removing a handler that was never added does nothing.
            if (!wasBeingMonitored && needToMonitor)
                box.PasswordChanged += PasswordChanged;
            else
                box.PasswordChanged -= PasswordChanged;
        }

        private static void PasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox pb = sender as PasswordBox;

            if (pb == null)
                return;

            // Only the character count is stored, never the password text.
            SetPasswordLength(pb, pb.Password.Length);
        }

        // WatermarkText attached property
        public static readonly DependencyProperty WatermarkTextProperty =
            DependencyProperty.RegisterAttached("WatermarkText", typeof(string),
            typeof(PasswordBoxMonitor), new UIPropertyMetadata(null));

        /// <summary>
        /// Gets the watermark text.
        /// </summary>
        public static string GetWatermarkText(DependencyObject obj)
        {
            return (string)obj.GetValue(WatermarkTextProperty);
        }

        /// <summary>
        /// Sets the watermark text.
        /// </summary>
        public static void SetWatermarkText(DependencyObject obj, string value)
        {
            obj.SetValue(WatermarkTextProperty, value);
        }
    }
}
