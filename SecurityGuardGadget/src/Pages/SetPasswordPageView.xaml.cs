/*
 * Code-behind for a password-setting page that shows a strength indicator and opens message
 * dialogs for its view model. On load it takes a SetPasswordPageViewModel from DataContext, asks
 * it to merge the current culture's strings into the page resources, and subscribes to
 * MessageBoxCalled. That event opens a modal MessageBoxWindow centered in part of the owner
 * window. Each change in the first password box rates its SecurePassword, publishes it through
 * TargetPassword and updates the strength text, color and image. Any change of IsClear empties
 * both boxes.
 */
using ZENRATOR;
using System.Windows.Controls;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Security;


namespace SecurityGuard.Pages
{
    public partial class SetPasswordPageView : UserControl
    {
        /// <summary>
        /// Registered without metadata. The instance property below only reads it, and the page
        /// writes it from PasswordBox_PasswordChanged.
        /// </summary>
        public static readonly DependencyProperty TargetPasswordProperty = DependencyProperty.Register("TargetPassword", typeof(SecureString),typeof(SetPasswordPageView));
        public static object GetIsClear(DependencyObject obj)
        {
            return obj.GetValue(IsClearProperty);
        }

        public static void SetIsClear(DependencyObject obj, object value)
        {
            obj.SetValue(IsClearProperty, value);
        }

        public static readonly DependencyProperty IsClearProperty =
            DependencyProperty.Register("IsClear", typeof(bool), typeof(SetPasswordPageView), new UIPropertyMetadata(false, OnIsClear));

        /// <summary>
        /// Runs only when the value of IsClear actually changes, in either direction. The default
        /// is false, so the first clear needs a move to true, and each later clear needs another
        /// change of value.
        /// </summary>
        private static void OnIsClear(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            SetPasswordPageView view = sender as SetPasswordPageView;
            if (view != null)
            {
                view.txtConfirmPassword.Clear();
                view.txtPassword.Clear();
            }
        }

        /// <summary>
        /// Static accessors for the same property. Unlike TargetPassword they also allow a write,
        /// and they take object, so the type is checked only at run time.
        /// </summary>
        public static object GetTargetPassword(DependencyObject obj)
        {
            return obj.GetValue(TargetPasswordProperty);
        }
        public static void SetTargetPassword(DependencyObject obj, object value)
        {
            obj.SetValue(TargetPasswordProperty, value);
        }

        public SecureString TargetPassword
        {
            get
            {
                return (SecureString)GetValue(TargetPasswordProperty);
            }
        }

        private SetPasswordPageViewModel _vm;

        public SetPasswordPageView()
        {
            this.InitializeComponent();
            this.Loaded += SetPasswordPageView_Loaded;
        }

        /// <summary>
        /// The view model is taken from DataContext only when the page loads. A DataContext set
        /// later is not picked up. A load after the first keeps a single subscription.
        /// </summary>
        private void SetPasswordPageView_Loaded(object sender, RoutedEventArgs e)
        {
            _vm = this.DataContext as SetPasswordPageViewModel;
            if (_vm != null)
            {
                _vm.ChangeLanguage(this.Resources);
                _vm.MessageBoxCalled -= ViewModel_MessageBoxCalled;
                _vm.MessageBoxCalled += ViewModel_MessageBoxCalled;
            }
        }

        private void ViewModel_MessageBoxCalled(object sender, EventArgs e)
        {
            // InvokeAsync queues the dialog on the page's dispatcher, so MsgBoxArgument is read
            // when the queued work runs, not when the event fires.
            Dispatcher.InvokeAsync(() =>
            {
                global::SecurityGuardGadget.Pages.MessageBoxWindow msgwin = new global::SecurityGuardGadget.Pages.MessageBoxWindow(_vm.MsgBoxArgument.MessageBoxText, _vm.MsgBoxArgument.MessageBoxType);
                // Owner is set first because SetWindowPosition reads the owner's size and
                // position.
                msgwin.Owner = Window.GetWindow(this);
                SetWindowPosition(msgwin, msgwin.Owner);
                msgwin.ShowDialog();
            });
        }

        /// <summary>
        /// Centers the child in the owner's area past offsets that scale with the owner's size
        /// against 1300 by 718. Example: an owner 1300 wide at Left 100 and a child 400 wide give
        /// widthRatio 1 and addwidth 360, so Left = 100 + 360 + 470 - 200 = 730. At an owner width
        /// of 650 the offset halves to 180.
        /// </summary>
        private void SetWindowPosition(Window child, Window owner)
        {
            //根据实际分辨率调整窗口位置
            double widthRatio = owner.Width / 1300;
            double heightRatio = owner.Height / 718;
            double addwidth = 360 * widthRatio;
            double addheight = 56 * heightRatio;
            child.Left = owner.Left + addwidth + (owner.Width - addwidth) / 2 - (child.Width / 2);
            child.Top = owner.Top + addheight + (owner.Height - addheight) / 2 - (child.Height / 2);
        }

        public void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // The rating and the published value both come from the current SecurePassword; the
            // confirmation box does not affect the indicator.
            PasswordStrength strength = PasswordRule.ConfirmStrength(txtPassword.SecurePassword);
            SetValue(SetPasswordPageView.TargetPasswordProperty, txtPassword.SecurePassword);
            // Resource references are looked up by key each time, so the text and images follow
            // whichever dictionaries ChangeLanguage left merged. Any strength value without its
            // own case is shown like None.
            switch (strength)
            {
                case PasswordStrength.None:
                default:
                    strengthText.SetResourceReference(TextBlock.TextProperty, "Strength");
                    strengthText.Foreground = new SolidColorBrush(Color.FromArgb(255, 157, 165, 190));
                    strengthImage.SetResourceReference(Image.SourceProperty, "PasswordStrengthbar_None");
                    break;

                case PasswordStrength.Weak:
                    strengthText.SetResourceReference(TextBlock.TextProperty, "Weak");
                    strengthText.Foreground = new SolidColorBrush(Color.FromArgb(255, 246, 81, 119));
                    strengthImage.SetResourceReference(Image.SourceProperty, "PasswordStrengthbar_Weak");
                    break;

                case PasswordStrength.Medium:
                    strengthText.SetResourceReference(TextBlock.TextProperty, "Medium");
                    strengthText.Foreground = new SolidColorBrush(Color.FromArgb(255, 80, 147, 255));
                    strengthImage.SetResourceReference(Image.SourceProperty, "PasswordStrengthbar_Medium");
                    break;

                case PasswordStrength.Strong:
                    strengthText.SetResourceReference(TextBlock.TextProperty, "Strong");
                    strengthText.Foreground = new SolidColorBrush(Color.FromArgb(255, 80, 193, 78));
                    strengthImage.SetResourceReference(Image.SourceProperty, "PasswordStrengthbar_Strong");
                    break;
            }
        }
    }
}
