/*
 * Code-behind for the gadget's page. It takes the view model as DataContext, and on Loaded it asks
 * the model to merge localized strings into the page resources and subscribes to the model's two
 * message events. Each event shows a modal MessageBoxWindow owned by the containing window, with
 * text from a resource key or an English fallback, positioned by SetWindowPosition.
 */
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

        /// <summary>
        /// This constructor sets no DataContext and no Loaded handler, so no message events are
        /// wired.
        /// </summary>
        public SystemRestrictionView()
        {
            InitializeComponent();
        }

        public SystemRestrictionView(SystemRestriction model)
        {
            this.DataContext = model;
            InitializeComponent();
            this.Loaded += SystemRestrictionView_Loaded;

        }

        void SystemRestrictionView_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            _vm = this.DataContext as SystemRestriction;
            if (_vm != null)
            {
                _vm.ChangeLanguage(this.Resources);
                // Loaded can fire more than once, for example when the control is re-added to the
                // tree. Removing the handler before adding it keeps a single subscription.
                _vm.MessageBoxCalled -= ViewModel_MessageBoxCalled;
                _vm.MessageBoxCalled += ViewModel_MessageBoxCalled;
                _vm.RestartMessageBoxCalled -= ViewModel_RestartMessageBoxCalled;
                _vm.RestartMessageBoxCalled += ViewModel_RestartMessageBoxCalled;
            }
        }

        private void ViewModel_MessageBoxCalled(object sender, EventArgs e)
        {
            // Invoke waits until the modal dialog closes, so the thread that raised the event
            // blocks until then. The restart variant uses InvokeAsync and returns at once.
            this.Dispatcher.Invoke(() =>
            {
                string content = this.TryFindResource("Success") as string;
                if (content == null || content == "")
                    content = "Setting Success";
                MessageBoxWindow messageBox = new MessageBoxWindow(content, _vm.MsgBoxArgument.MessageBoxType);
                // The owner is the window that contains this control. SetWindowPosition reads its
                // size and position.
                messageBox.Owner = Window.GetWindow(this);
                SetWindowPosition(messageBox, messageBox.Owner);
                messageBox.ShowDialog();
            });
        }

        private void ViewModel_RestartMessageBoxCalled(object sender, EventArgs e)
        {
            this.Dispatcher.InvokeAsync(() =>
            {
                string content = this.TryFindResource("Reboot") as string;
                if (content == null || content == "")
                    content = "Please reboot the compute to apply this setting.";
                MessageBoxWindow messageBox = new MessageBoxWindow(content, _vm.MsgBoxArgument.MessageBoxType);
                messageBox.Owner = Window.GetWindow(this);
                SetWindowPosition(messageBox, messageBox.Owner);
                messageBox.ShowDialog();
            });
        }

        /// <summary>
        /// Centres the child in the part of the owner window to the right of and below the
        /// offsets, which scale with the owner size against 1300 by 718. With an owner at (0,0) of
        /// 1300 by 718 and a child of 400 by 200: Left = 360 + 470 - 200 = 630, and Top = 56 + 331
        /// - 100 = 287.
        /// </summary>
        void SetWindowPosition(Window child, Window owner)
        {
            double widthFactor = owner.Width / 1300;
            double heightFactor = owner.Height / 718;

            double XoffsetLeft = 360 * widthFactor;
            double YoffsetTop = 56 * heightFactor;

            child.Left = owner.Left + XoffsetLeft + (owner.Width - XoffsetLeft) / 2d - (child.Width / 2);
            child.Top = owner.Top + YoffsetTop + (owner.Height - YoffsetTop) / 2d - (child.Height / 2);
        }
    }
}
