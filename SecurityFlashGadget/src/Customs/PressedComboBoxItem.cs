/*
 * Combo box item whose IsPressed dependency property follows the left mouse button over it, so
 * templates and styles can react to a press. A left-button press sets it to true. Release or
 * leaving the item sets it to false. On entering, it copies the button's current state, so
 * dragging in with the button held reads as pressed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SecurityFlash.Customs
{
    class PressedComboBoxItem : ComboBoxItem
    {
        /// <summary>
        /// Registered without metadata, so the value starts as false, and only this class writes it
        /// through the private setter.
        /// </summary>
        public static readonly DependencyProperty IsPressedProperty =
            DependencyProperty.Register("IsPressed", typeof(bool), typeof(PressedComboBoxItem));

        public bool IsPressed
        {
            get
            {
                return (bool)GetValue(IsPressedProperty);
            }
            private set
            {
                SetValue(IsPressedProperty, value);
            }
        }

        public PressedComboBoxItem(string text)
        {
            Content = text;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            IsPressed = true;
            base.OnMouseLeftButtonDown(e);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            IsPressed = false;
            base.OnMouseLeftButtonUp(e);
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            IsPressed = e.LeftButton == MouseButtonState.Pressed;
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            IsPressed = false;
            base.OnMouseLeave(e);
        }

    }
}
