/*
 * Attached properties that let bindings follow how many characters a PasswordBox holds, plus a
 * place to keep watermark text. Setting IsMonitoring to true on a PasswordBox subscribes one
 * shared static handler to its PasswordChanged event, and setting it to false removes it. On each
 * change, the handler copies Password.Length into PasswordLength on that same box, so only the
 * count is ever stored. Targets that are not a PasswordBox are ignored.
 */
using System.Windows;
using System.Windows.Controls;


namespace SecurityDrive.Customs
{
    public class PasswordBoxMonitor : DependencyObject
    {
        #region IsMonitoring

        public static bool GetIsMonitoring(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsMonitoringProperty);
        }
        public static void SetIsMonitoring(DependencyObject obj, bool value)
        {
            obj.SetValue(IsMonitoringProperty, value);
        }
        /// <summary>
        /// The change callback runs only when the value really changes, so setting true twice does
        /// not subscribe the handler twice.
        /// </summary>
        public static readonly DependencyProperty IsMonitoringProperty =
            DependencyProperty.RegisterAttached(
                "IsMonitoring", typeof(bool), typeof(PasswordBoxMonitor),
                new UIPropertyMetadata(false, OnIsMonitoringChanged));

        #endregion

        #region PasswordLength

        public static int GetPasswordLength(DependencyObject obj)
        {
            return (int)obj.GetValue(PasswordLengthProperty);
        }
        public static void SetPasswordLength(DependencyObject obj, int value)
        {
            obj.SetValue(PasswordLengthProperty, value);
        }
        /// <summary>
        /// Defaults to 0 and is written only by PasswordChanged, so text already in the box when
        /// monitoring starts is not counted until the next edit.
        /// </summary>
        public static readonly DependencyProperty PasswordLengthProperty =
            DependencyProperty.RegisterAttached(
                "PasswordLength", typeof(int), typeof(PasswordBoxMonitor),
                    new UIPropertyMetadata(0));

        #endregion

        private static void OnIsMonitoringChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pwdBox = d as PasswordBox;

            // Attaching IsMonitoring to any other element type does nothing.
            if (pwdBox == null)
                return;

            if ((bool)e.NewValue)
                pwdBox.PasswordChanged += PasswordChanged;
            else
                pwdBox.PasswordChanged -= PasswordChanged;
        }

        private static void PasswordChanged(object sender, RoutedEventArgs e)
        {
            var pwdBox = sender as PasswordBox;

            if (pwdBox == null)
                return;
            // Example: typing "abc" leaves 3 here, and clearing the box sets it back to 0.
            SetPasswordLength(pwdBox, pwdBox.Password.Length);
        }


        #region WatermarkText

        public static string GetWatermarkText(DependencyObject obj)
        {
            return (string)obj.GetValue(WatermarkTextProperty);
        }
        public static void SetWatermarkText(DependencyObject obj, string value)
        {
            obj.SetValue(WatermarkTextProperty, value);
        }
        /// <summary>
        /// Defaults to null; nothing in this class reads it, so it only holds text for the view.
        /// </summary>
        public static readonly DependencyProperty WatermarkTextProperty =
            DependencyProperty.RegisterAttached(
            "WatermarkText", typeof(string), typeof(PasswordBoxMonitor), new UIPropertyMetadata(null));

        #endregion
    }
}
