/*
 * Creates the view model with this window as its owner, then turns the view model's two events
 * into modal message windows. The view model can raise these events from a worker task, so both
 * handlers queue their work on this window's dispatcher. The already-attached path closes the main
 * window once the dialog is dismissed. The window hands the typed password to the view model
 * through IHavePassword, and it starts the view model's startup check when it has loaded.
 */
using System;
using System.Windows;
using ZENRATOR;
using System.Windows.Input;
using System.Security;
using Control = System.Windows.Controls.Control;
using Application = System.Windows.Application;

namespace SecurityDrive
{
    /// <summary>
    /// MainWindow.xaml interaction logic
    /// </summary>
    public partial class MainWindow : PerMonitorDpiWindow, IHavePassword
    {
        private MainWindowViewModel _vm;

        public MainWindow()
        {
            InitializeComponent();

            // The view model's constructor sets this window's DataContext to itself.
            _vm = new MainWindowViewModel(this);

            _vm.MessageBoxCalled += ViewModel_MessageBoxCalled;
            _vm.AlreadyAttachCalled += ViewModel_AlreadyAttachCalled;
        }

        private void ViewModel_MessageBoxCalled(object sender, EventArgs e)
        {
            this.Dispatcher.InvokeAsync(() =>
            {
                // MsgBoxArgument is read when the queued action runs, not when the event fires, so
                // it shows whatever text is stored at that moment.
                new MessageBoxWindowView(_vm.MsgBoxArgument.MessageBoxText, _vm.MsgBoxArgument.MessageBoxType)
                {
                    Owner = Window.GetWindow(this)
                }.ShowDialog();
            });
        }

        private void ViewModel_AlreadyAttachCalled(object sender, EventArgs e)
        {
            this.Dispatcher.InvokeAsync(() =>
            {
                new MessageBoxWindowView(_vm.MsgBoxArgument.MessageBoxText, _vm.MsgBoxArgument.MessageBoxType)
                {
                    Owner = Window.GetWindow(this)
                }.ShowDialog();

                // ShowDialog blocks until the message window closes, so the main window closes
                // only after the user dismisses the message.
                _vm.Close();
            });
        }

        public SecureString Password1
        {
            get
            {
                return this.UserPassword.SecurePassword;
            }
        }

        public SecureString Password2
        {
            get
            {
                // The view model reads only Password1.
                return null;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {           
            // OnShow may close this window through AlreadyAttachCalled, so it runs after loading
            // rather than in the constructor.
            _vm.OnShow();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }
    }
}
