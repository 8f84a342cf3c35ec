/*
 * Rescales a WPF window by the ratio of 96 to the screen's horizontal DPI, read through GDI when
 * the window loads, and places it relative to its Owner. The Loaded handler computes the factor,
 * resizes the window and offsets it from the owner's top-left by 360 and 56 scaled units plus a
 * centring margin. It then applies the same factor as a layout scale on the root visual. Owner
 * must be set before Loaded fires, because the handler reads its size and position.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Mvvm;

namespace Common
{
    public class PerMonitorDpiWindow : Window
    {
        /// <summary>
        /// GDI index for horizontal logical pixels per inch, passed to GetDeviceCaps.
        /// </summary>
        private const int _LOGPIXELSX = 88;

        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        public PerMonitorDpiWindow() : base()
        {
            this.Loaded += PerMonitorDpiWindow_Loaded;
        }

        private void PerMonitorDpiWindow_Loaded(object sender, RoutedEventArgs e)
        {
            System.Drawing.Graphics graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero);
            IntPtr hdc = graphics.GetHdc();
            // At 144 DPI the factor is 96 / 144 ≈ 0.667, and at 96 DPI it is 1, which clears any
            // scale transform.
            double factor = 96.0 / GetDeviceCaps(hdc, _LOGPIXELSX);
            graphics.ReleaseHdc(hdc);
            graphics.Dispose();
            double offsetX = (Owner.Width - (this.Width + 360) * factor) / 2;
            double offsetY = (Owner.Height - (this.Height + 56) * factor) / 2;

            this.Width = this.Width * factor;
            this.Height = this.Height * factor;
            this.Left = Owner.Left + 360 * factor + offsetX;
            this.Top = Owner.Top + 56 * factor + offsetY;

            UpdateLayoutTransform(factor);
        }

        protected void UpdateLayoutTransform(double factor)
        {
            try {
                // Any exception, for example when there is no visual child, is ignored and the
                // transform is left unchanged.
                Visual rootVisual = this.GetVisualChild(0);
                if (factor != 1)
                {
                    ScaleTransform st = new ScaleTransform(factor, factor);
                    rootVisual.SetValue(FrameworkElement.LayoutTransformProperty, st);
                }
                else
                {
                    rootVisual.SetValue(FrameworkElement.LayoutTransformProperty, default(Transform));
                }
            } catch (Exception) { }
        }
    }
}
