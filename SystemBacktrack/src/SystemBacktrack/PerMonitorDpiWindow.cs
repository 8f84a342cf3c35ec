/*
 * Before a derived window is first shown, reads the system's horizontal DPI through GDI and scales
 * the window by 96 divided by that value. It also scales the content through a layout transform.
 * It then places the window within its Owner, in the area that starts 360 by 56 units in from the
 * owner's corner.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SystemBacktrack
{
    public class PerMonitorDpiWindow : Window
    {
        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(
            IntPtr hdc, int nIndex);

        private const int _LOGPIXELSX = 88;

        public PerMonitorDpiWindow()
        {
            this.Loaded += new RoutedEventHandler(PerMonitorDpiWindow_Loaded);
        }

        private void PerMonitorDpiWindow_Loaded(object sender, RoutedEventArgs e)
        {
            System.Drawing.Graphics graphics = System.Drawing.Graphics
            .FromHwnd(IntPtr.Zero);
            IntPtr hdc = graphics.GetHdc();

            // For example, at 144 DPI the factor is 96 / 144, which is about 0.667, and at 96 DPI
            // the factor is 1.
            double factor = 96d / GetDeviceCaps(hdc, _LOGPIXELSX);
            graphics.ReleaseHdc(hdc);
            graphics.Dispose();
            // Owner must be set, otherwise this throws. For example, with an owner width of 1200,
            // a width of 480 and a factor of 1, paddingw is (1200 − 840) / 2 = 180, so Left
            // becomes Owner.Left + 540.
            double paddingw = (this.Owner.Width - (this.Width + 360) * factor) / 2;
            double paddingh = (this.Owner.Height - (this.Height + 56) * factor) / 2;
            this.Width *= factor;
            this.Height *= factor;
            this.Left = this.Owner.Left + 360 * factor + paddingw;
            this.Top = this.Owner.Top + 56 * factor + paddingh;

            this.UpdateLayoutTransform(factor);
        }

        protected void UpdateLayoutTransform(double factor)
        {
            try
            {
                // The window's first visual child is its content root. Any failure here, such as a
                // window with no child, is caught and leaves the layout unscaled.
                System.Windows.Media.Visual child = this.GetVisualChild(0);

                if (factor != 1d)
                {
                    ScaleTransform t = new ScaleTransform(factor, factor);

                    child.SetValue(Control.LayoutTransformProperty, t);
                }
                else
                {
                    child.SetValue(Control.LayoutTransformProperty, null);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
