/*
 * Base window for the gadget's dialogs that, once loaded, scales itself by the ratio of 96 to the
 * screen's horizontal DPI and positions itself over its Owner. The load handler measures the DPI,
 * resizes and places the window, then applies the same factor as a layout transform on the
 * content.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace SecurityDrive
{
    public class PerMonitorDpiWindow : Window
    {
        const int _LOGPIXELSX = 88;

        [DllImport("gdi32.dll")]
        static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        public PerMonitorDpiWindow()
        {
            Loaded += new RoutedEventHandler(PerMonitorDpiWindow_Loaded);
        }

        private void PerMonitorDpiWindow_Loaded(object sender, RoutedEventArgs e)
        {
            double factor;
            using (var graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                var hdc = graphics.GetHdc();
                factor = 96.0 / GetDeviceCaps(hdc, _LOGPIXELSX);
                graphics.ReleaseHdc(hdc);
            }

            // Example at factor 1: Owner.Width 1000 and Width 400 give (1000 - 760) / 2 = 120, so
            // Left = Owner.Left + 480. The window plus a 360 by 56 offset is centered in the
            // Owner, which must be set before loading.
            Double _marginX = (Owner.Width - (this.Width + (360)) * factor) / 2;
            Double _marginY = (Owner.Height - (this.Height + (56)) * factor) / 2;
            this.Width = this.Width * factor;
            this.Height = this.Height * factor;

            this.Left = Owner.Left + (360 * factor) + _marginX;
            this.Top = Owner.Top +(56*factor)+ _marginY;

            // Handle layout transform on Dpi change
            UpdateLayoutTransform(factor);

        }
        protected void UpdateLayoutTransform(double factor)
        {
            try {
                // grab the first visual child of the window

                Visual visualChild = GetVisualChild(0);

                if (factor != 1.0)
                {
                    var transform = new ScaleTransform(factor, factor);

                    visualChild.SetValue(FrameworkElement.LayoutTransformProperty, transform);
                }
                else
                {
                    visualChild.SetValue(FrameworkElement.LayoutTransformProperty, null);
                }
            }
            catch (Exception) 
            { 
            }
        }
    }
}
