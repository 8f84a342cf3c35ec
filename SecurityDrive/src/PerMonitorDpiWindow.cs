/*
 * Provides a window base class that shrinks itself once it has loaded. It reads the desktop's
 * horizontal logical DPI from a screen device context and uses the factor 96 / DPI. The window's
 * width and height are multiplied by that factor, and it is moved by half the size change so its
 * centre stays put. Then the same factor is applied as a layout transform on the first visual
 * child, so the content scales down with the window.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Runtime.InteropServices;
using System.Drawing;

namespace SecurityDrive
{
    public class PerMonitorDpiWindow : Window
    {
        private const int _LOGPIXELSX = 88;

        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        public PerMonitorDpiWindow()
        {
            this.Loaded += new RoutedEventHandler(PerMonitorDpiWindow_Loaded);
        }

        void PerMonitorDpiWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var g = Graphics.FromHwnd(IntPtr.Zero);
            IntPtr desktop = g.GetHdc();
            double factor;
            double widthdelt,heightdelt;

            // The device context is released and the Graphics object disposed right after this
            // single read.
            int LogicalPixelsX = GetDeviceCaps(desktop, _LOGPIXELSX);
            g.ReleaseHdc(desktop);
            g.Dispose();
            // Example: at 144 DPI the factor is 96/144, about 0.667, so a window 600 wide becomes
            // 400 and moves right by (600 − 400) / 2 = 100. At 96 DPI the factor is 1 and nothing
            // changes.
            factor = 96/(double) LogicalPixelsX;

            widthdelt = (this.Width - this.Width * factor)/2;
            heightdelt = (this.Height - this.Height * factor) / 2;


            this.Width *= factor;
            this.Height *= factor;            
            this.Left+=widthdelt;
            this.Top+=heightdelt;

            UpdateLayoutTransform(factor);
        }
     
        protected void UpdateLayoutTransform(double factor)
        {
            try
            {               
                // Any exception here, such as having no visual child, is swallowed, which leaves
                // the content unscaled.
                Visual child = GetVisualChild(0);

                if (factor != 1)
                {
                    ScaleTransform transform = new ScaleTransform(factor, factor);
                    child.SetValue(LayoutTransformProperty, transform);
                }
                else
                {
                    // A factor of exactly 1 clears any transform set earlier instead of applying a
                    // 1:1 scale.
                    child.SetValue(LayoutTransformProperty, null);
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
