using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows;
using System;
using SystemRestriction.Page;

namespace SystemRestriction
{
    public partial class SystemRestrictionView : UserControl
    {
        private SystemRestriction _vm;

        public SystemRestrictionView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// DataContext is set before InitializeComponent so bindings find the model as soon as they
        /// are created.
        /// </summary>
        public SystemRestrictionView(SystemRestriction model)
        {
            this.DataContext = model;
            InitializeComponent();
            this.Loaded += SystemRestrictionView_Loaded;

        }

        void SystemRestrictionView_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Loaded can fire more than once. Removing each handler before adding it keeps exactly
            // one subscription.
            _vm = this.DataContext as SystemRestriction;
            if (_vm != null)
            {
                _vm.ChangeLanguage(this.Resources);
                _vm.MessageBoxCalled -= new EventHandler(ViewModel_MessageBoxCalled);
                _vm.MessageBoxCalled += new EventHandler(ViewModel_MessageBoxCalled);
                _vm.RestartMessageBoxCalled -= new EventHandler(ViewModel_ResetMessageBoxCalled);
                _vm.RestartMessageBoxCalled += new EventHandler(ViewModel_ResetMessageBoxCalled);
            }
        }

        private void ViewModel_MessageBoxCalled(object sender, EventArgs e)
        {
            // Raised from the worker dispatcher thread, so the dialog is created on this view's
            // dispatcher. Invoke blocks the caller until the dialog closes.
            this.Dispatcher.Invoke(new Action(() =>
            {
                string content = this.TryFindResource("Success") as string;
                // Falls back to fixed text when the resource is missing or empty.
                if (content == null || content == "")
                    content = "Setting Success";
                MessageBoxWindow msg = new MessageBoxWindow(content, _vm.MsgBoxArgument.MessageBoxType);
                msg.Owner = Window.GetWindow(this);
                SetWindowPosition(msg, msg.Owner);
                msg.ShowDialog();
            }));
        }

        private void ViewModel_ResetMessageBoxCalled(object sender, EventArgs e)
        {
            // InvokeAsync returns without waiting for the dialog to close.
            this.Dispatcher.InvokeAsync(new Action(() =>
            {
                string content = this.TryFindResource("Reboot") as string;
                if (content == null || content == "")
                    content = "Please reboot the compute to apply this setting.";
                MessageBoxWindow msg = new MessageBoxWindow(content, _vm.MsgBoxArgument.MessageBoxType);
                msg.Owner = Window.GetWindow(this);
                SetWindowPosition(msg, msg.Owner);
                msg.ShowDialog();
            }));
        }

        /// <summary>
        /// Centres the child in the part of the matrix window to the right of and below the
        /// offsets, which scale with the matrix size against 1300 by 718. With a matrix at (0,0) of
        /// 1300 by 718 and a child of 400 by 200: Left = 360 + 470 - 200 = 630, and Top = 56 + 331
        /// - 100 = 287.
        /// </summary>
        void SetWindowPosition(Window child, Window matrix)
        {
            double scaleFactor = matrix.Width / 1300;
            double heightFactor = matrix.Height / 718;

            double XoffsetLeft = 360 * scaleFactor;
            double YoffsetTop = 56 * heightFactor;

            child.Left = matrix.Left + XoffsetLeft + (matrix.Width - XoffsetLeft) / 2d - (child.Width / 2);
            child.Top = matrix.Top + YoffsetTop + (matrix.Height - YoffsetTop) / 2d - (child.Height / 2);
        }
    }
}
