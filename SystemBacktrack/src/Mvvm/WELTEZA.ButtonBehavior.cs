/*
 * Lets a XAML Button run an ICommand through the attached Click property instead of a code-behind
 * handler. Setting Click subscribes the button's Click event, and clearing it to null
 * unsubscribes. Each click reads Click and ClickParameter from that button and hands them to the
 * inherited TryExecute, which queues the command on a background dispatcher. Setting Click on
 * anything that is not a Button does nothing.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace Mvvm
{
    public class ButtonBehavior : ControlBehavior
    {
        #region Click Attached Property

        /// <summary>
        /// ClickChanged runs on every change of this value, and it keeps the button's Click
        /// subscription in step with whether a command is set.
        /// </summary>
        public static readonly DependencyProperty ClickProperty =
            DependencyProperty.RegisterAttached("Click", typeof(ICommand), typeof(ButtonBehavior),
                                                new UIPropertyMetadata(ClickChanged));

        public static ICommand GetClick(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(ClickProperty);
        }

        public static void SetClick(DependencyObject obj, ICommand value)
        {
            obj.SetValue(ClickProperty, value);
        }

        #endregion

        #region ClickParameter Attached Property

        /// <summary>
        /// This property has no change callback because it is read only when a click happens, so a
        /// new value applies from the next click on.
        /// </summary>
        public static readonly DependencyProperty ClickParameterProperty =
            DependencyProperty.RegisterAttached("ClickParameter", typeof(object), typeof(ButtonBehavior),
                                                new FrameworkPropertyMetadata((PropertyChangedCallback)null));

        public static object GetClickParameter(DependencyObject obj)
        {
            return obj.GetValue(ClickParameterProperty);
        }

        public static void SetClickParameter(DependencyObject obj, object value)
        {
            obj.SetValue(ClickParameterProperty, value);
        }

        #endregion

        #region Event Handlers

        private static void ClickChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Button b = d as Button;
            if (b != null)
            {
                // The handler is added only when the first command is set, so replacing one
                // command with another keeps a single handler.
                if (e.NewValue != null && e.OldValue == null)
                    b.Click += Button_Click;
                else if (e.NewValue == null)
                    b.Click -= Button_Click;
            }
        }

        /// <summary>
        /// The sender is the clicked button, so its own Click and ClickParameter values are the
        /// ones used.
        /// </summary>
        private static void Button_Click(object sender, RoutedEventArgs e)
        {
            TryExecute<Button>(sender, GetClick, GetClickParameter);
        }
        #endregion
    }
}
