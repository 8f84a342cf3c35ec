/*
 * Supplies attached properties for a PasswordBox. Turning IsMonitoring on subscribes to the box's
 * PasswordChanged event, and each change then copies the current password length into the
 * PasswordLength attached property, which XAML can bind to. WatermarkText only stores a string on
 * the element for templates to read, and nothing here sets it.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace SecurityDrive.Customs
{
    class SDPasswordBoxMonitor : DependencyObject
    {
        public static readonly DependencyProperty IsMonitoringProperty =
             DependencyProperty.RegisterAttached("IsMonitoring", typeof(bool), typeof(SDPasswordBoxMonitor), new UIPropertyMetadata(false, OnIsMonitoringChanged));

        public static bool GetIsMonitoring(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsMonitoringProperty);
        }

        public static void SetIsMonitoring(DependencyObject obj, bool value)
        {
            obj.SetValue(IsMonitoringProperty, value);
        }

        public static readonly DependencyProperty PasswordLengthProperty =
          DependencyProperty.RegisterAttached("PasswordLength", typeof(int), typeof(SDPasswordBoxMonitor), new UIPropertyMetadata(0));

        public static int GetPasswordLength(DependencyObject obj)
        {
            return (int)obj.GetValue(PasswordLengthProperty);
        }

        public static void SetPasswordLength(DependencyObject obj, int value)
        {
            obj.SetValue(PasswordLengthProperty, value);
        }

        /// <summary>
        /// Runs only when IsMonitoring actually changes value, so setting it to true twice does not
        /// subscribe twice; any target other than a PasswordBox is ignored.
        /// </summary>
        private static void OnIsMonitoringChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PasswordBox pb = d as PasswordBox;
            if (pb == null)
            {
                return;
            }
            if ((bool)e.NewValue)
            {
                pb.PasswordChanged += PasswordChanged;
            }
            else
            {
                pb.PasswordChanged -= PasswordChanged;
            }
        }

        /// <summary>
        /// PasswordLength starts at 0 and only this handler updates it, so a box that already holds
        /// text when monitoring starts shows 0 until its next change. Example: typing a fifth
        /// character sets it to 5.
        /// </summary>
        private static void PasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox pb = sender as PasswordBox;
            if (pb == null)
            {
                return;
            }
            SetPasswordLength(pb, pb.Password.Length);
        }

        public static readonly DependencyProperty WatermarkTextProperty =
          DependencyProperty.RegisterAttached("WatermarkText", typeof(String), typeof(SDPasswordBoxMonitor), new UIPropertyMetadata(null));

        public static string GetWatermarkText(DependencyObject obj)
        {
            return (string)obj.GetValue(WatermarkTextProperty);
        }

        public static void SetWatermarkText(DependencyObject obj, string value)
        {
            obj.SetValue(WatermarkTextProperty, value);
        }
    }

}
