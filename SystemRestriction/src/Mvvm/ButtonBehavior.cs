/*
 * Attached properties that bind a Button's Click to an ICommand and an optional parameter. Setting
 * Click hooks one shared static handler. On a click, that handler passes the button and both
 * getters to ControlBehavior.TryExecute, so the command runs on that class's worker dispatcher.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace Mvvm
{
    public class ButtonBehavior : ControlBehavior
    {
        /// <summary>
        /// ClickChanged runs on every change of the value, including when it is set from a binding.
        /// </summary>
        public static readonly DependencyProperty ClickProperty =
            DependencyProperty.RegisterAttached("Click", typeof(ICommand), typeof(ButtonBehavior),
            new UIPropertyMetadata(
            new PropertyChangedCallback(ClickChanged)));

        /// <summary>
        /// This property has no change callback. It is read only when a click happens, so a later
        /// change takes effect on the next click.
        /// </summary>
        public static readonly DependencyProperty ClickParameterProperty =
            DependencyProperty.RegisterAttached("ClickParameter", typeof(object), typeof(ButtonBehavior),
            new FrameworkPropertyMetadata(null));

        public static ICommand GetClick(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(ClickProperty);
        }

        public static void SetClick(DependencyObject obj, ICommand value)
        {
            obj.SetValue(ClickProperty, value);
        }

        public static object GetClickParameter(DependencyObject obj)
        {
            return obj.GetValue(ClickParameterProperty);
        }

        public static void SetClickParameter(DependencyObject obj, object value)
        {
            obj.SetValue(ClickParameterProperty, value);
        }

        /// <summary>
        /// Only Button targets are wired. A null command detaches the handler, and any non-null
        /// value attaches it once, also when it replaces another command.
        /// </summary>
        private static void ClickChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is Button button)
            {
                button.Click -= Button_Click;
                if (e.NewValue != null)
                {
                    button.Click += Button_Click;
                }
            }
        }

        private static void Button_Click(object sender, RoutedEventArgs e)
        {
            // The getters are passed rather than values, so the command and parameter current at
            // click time are used.
            TryExecute<Button>(sender, GetClick, GetClickParameter);
        }
    }
}
