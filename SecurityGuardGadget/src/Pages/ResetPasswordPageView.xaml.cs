/*
 * Code-behind for the reset-password page. It grades the typed password's strength for display and
 * publishes the entered SecureString through the TargetPassword dependency property. Changing
 * IsClear empties both password boxes. When the view model raises MessageBoxCalled, the view shows
 * a modal message dialog over the owner window.
 */
using ZENRATOR;
using System;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using SecurityGuard;


namespace SecurityGuard.Pages
{
    /// <summary>
    /// ResetPasswordPageView.xaml 的交互逻辑
    /// </summary>
    public partial class ResetPasswordPageView : UserControl
    {
        public ResetPasswordPageView()
        {
            InitializeComponent();
            this.Loaded += ResetPasswordPageView_Loaded;
        }
        ResetPasswordPageViewModel _vm;
        SecurityGuardGadget _SecurityGuardGadget;

        /// <summary>
        /// Registered as an ordinary property of this view but also given static Get/Set accessors.
        /// PasswordBox_PasswordChanged writes the box's SecurePassword here on every edit.
        /// </summary>
        public static readonly DependencyProperty TargetPasswordProperty =
          DependencyProperty.Register("TargetPassword", typeof(SecureString), typeof(ResetPasswordPageView));

        public static object GetIsClear(DependencyObject obj)
        {
            return obj.GetValue(IsClearProperty);
        }
        public static void SetIsClear(DependencyObject obj, object value)
        {
            obj.SetValue(IsClearProperty, value);
        }
        /// <summary>
        /// OnIsClear runs on any change of value, true to false as well as false to true. Assigning
        /// the value it already holds does not run it.
        /// </summary>
        public static readonly DependencyProperty IsClearProperty =
            DependencyProperty.Register("IsClear", typeof(bool), typeof(ResetPasswordPageView), new UIPropertyMetadata(false, OnIsClear));
        private static void OnIsClear(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ResetPasswordPageView view = sender as ResetPasswordPageView;

            if (view != null)
            {
                view.txtConfirmPassword.Clear();
                view.txtPassword.Clear();
            }
        }
        public static object GetTargetPassword(DependencyObject obj)
        {
            return obj.GetValue(TargetPasswordProperty);
        }
        public static void SetTargetPassword(DependencyObject obj, object value)
        {
            obj.SetValue(TargetPasswordProperty, value);
        }
        /// <summary>
        /// Read-only wrapper; the value is written only through SetValue in
        /// PasswordBox_PasswordChanged or SetTargetPassword.
        /// </summary>
        public SecureString TargetPassword
        {
            get
            {
                return (SecureString)this.GetValue(TargetPasswordProperty);
            }
        }
        public void Clear()
        {
            txtPassword.Clear();
            txtConfirmPassword.Clear();
        }

        /// <summary>
        /// Subscribes each time the view loads, dropping the subscription of an earlier load, so
        /// each request opens one dialog.
        /// </summary>
        private void ResetPasswordPageView_Loaded(object sender, RoutedEventArgs e)
        {
            this._vm = this.DataContext as ResetPasswordPageViewModel;
            if (this._vm != null)
            {
                this._vm.ChangeLanguage(this.Resources);

                this._vm.MessageBoxCalled -= ViewModel_MessageBoxCalled;
                this._vm.MessageBoxCalled += ViewModel_MessageBoxCalled;
            }

        }
        private void ViewModel_MessageBoxCalled(object sender, EventArgs e)
        {
            // InvokeAsync queues the dialog on the UI thread and returns at once, so the raiser is
            // not blocked by ShowDialog. MsgBoxArgument is read when the queued action runs, not
            // when the event fires.
            this.Dispatcher.InvokeAsync(() =>
            {
                global::SecurityGuardGadget.Pages.MessageBoxWindow dlg = new global::SecurityGuardGadget.Pages.MessageBoxWindow(this._vm.MsgBoxArgument.MessageBoxText, this._vm.MsgBoxArgument.MessageBoxType);

                dlg.Owner = Window.GetWindow(this);
                SetWindowPosition(dlg, dlg.Owner);

                dlg.ShowDialog();
            });
        }
        /// <summary>
        /// Scales a 360 by 56 offset by the owner's size relative to 1300 by 718, then centres the
        /// child in the part of the owner to the right of and below that offset. Example: an owner
        /// 1300 by 718 at 0,0 with a 400 by 200 child gives Left 360 + 470 - 200 = 630 and Top 56 +
        /// 331 - 100 = 287. If either window's Width or Height is unset (NaN), the position becomes
        /// NaN.
        /// </summary>
        private void SetWindowPosition(Window child, Window owner)
        {
            double relativeScaleX = owner.Width / 1300;
            double relativeScaleY = owner.Height / 718;

            double offsetX = 360 * relativeScaleX;
            double offsetY = 56 * relativeScaleY;

            child.Left = owner.Left + offsetX + (owner.Width - offsetX) / 2 - child.Width / 2;
            child.Top = owner.Top + offsetY + (owner.Height - offsetY) / 2 - child.Height / 2;
        }

        public void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
             // Strength is graded, and TargetPassword updated, on every keystroke, including when
             // the box becomes empty.
             PasswordStrength passwordStrength = PasswordRule.ConfirmStrength(txtPassword.SecurePassword);
            this.SetValue(TargetPasswordProperty, txtPassword.SecurePassword);
            // Each strength sets a localized label through a resource key, a fixed text colour and
            // a strength-bar image. SetResourceReference keeps the label and image following any
            // later dictionary swap by ChangeLanguage.
            switch (passwordStrength)
            {
                case PasswordStrength.Weak:
                    {
                        strengthText.SetResourceReference(TextBlock.TextProperty, "Weak");

                        strengthText.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 246, 81, 119));
                        strengthImage.SetResourceReference(Image.SourceProperty, "PasswordStrengthbar_Weak");
                    }
                    break;
                case PasswordStrength.Medium:
                    strengthText.SetResourceReference(TextBlock.TextProperty, "Medium");

                    strengthText.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 80, 147, 255));
                    strengthImage.SetResourceReference(Image.SourceProperty, "PasswordStrengthbar_Medium");
                    break;
                case PasswordStrength.Strong:
                    strengthText.SetResourceReference(TextBlock.TextProperty, "Strong");

                    strengthText.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 80, 193, 78));
                    strengthImage.SetResourceReference(Image.SourceProperty, "PasswordStrengthbar_Strong");
                    break;
                // None and any unknown strength both show the neutral prompt.
                case PasswordStrength.None:
                default:
                    strengthText.SetResourceReference(TextBlock.TextProperty, "Strength");
                    strengthText.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 157, 165, 190));
                    strengthImage.SetResourceReference(Image.SourceProperty, "PasswordStrengthbar_None");
                    break;


            }
        }


    }
}
