/*
 * Base window that, once loaded, reads the system DPI through GDI and shrinks the window and its
 * content by 96/DPI. Left and Top shift by half the lost size so the window keeps its center.
 * Subclasses such as MessageBoxWindow get this behaviour by deriving from it.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Interop;
using System.Drawing;
using System.Runtime.InteropServices;
namespace SecurityFlash
{
    public class PerMonitorDpiWindow : Window
    {
        #region Fields
        private const int _LOGPIXELSX = 88;
        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, int nIndex);
        #endregion

        public PerMonitorDpiWindow()
        {
            Loaded += PerMonitorDpiWindow_Loaded;
        }

        private void PerMonitorDpiWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var graphics = Graphics.FromHwnd(IntPtr.Zero);
            var hdc = graphics.GetHdc();
            // For example, at 144 DPI the factor is 96/144 ≈ 0.667: a 600×300 window becomes
            // 400×200, and Left and Top move by 100 and 50.
            var scaleFactor = 96.0 / GetDeviceCaps(hdc, _LOGPIXELSX);
            // The device context is released and the Graphics disposed before the result is used.
            graphics.ReleaseHdc(hdc);
            graphics.Dispose();
            var halfLostWidth = (Width - Width * scaleFactor) / 2;
            var halfLostHeight = (Height - Height * scaleFactor) / 2;
            Width *= scaleFactor;
            Height *= scaleFactor;
            Left += halfLostWidth;
            Top += halfLostHeight;
            UpdateLayoutTransform(scaleFactor);
        }

        protected void UpdateLayoutTransform(double factor)
        {
            try
            {
                // Scales the window's first visual child. If there is no child yet, the exception
                // is swallowed and no transform is applied.
                var child = VisualTreeHelper.GetChild(this, 0) as Visual;
                // At 96 DPI the factor is 1, and any earlier transform is cleared.
                if (factor != 1)
                {
                    var scaleTransform = new ScaleTransform(factor, factor);
                    child.SetValue(LayoutTransformProperty, scaleTransform);
                }
                else
                {
                    child.SetValue(LayoutTransformProperty, null);
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }
    }
}
