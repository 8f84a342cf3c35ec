using System;
using System.Windows;
using System.Windows.Input;
using ZENRATOR;
using SecurityFlash.Pages;

namespace SecurityFlash
{
    public partial class MainWindow : PerMonitorDpiWindow
    {
        /// <summary>
        /// Created in the constructor and shared with every page view; the view model's events
        /// drive all page changes and the final close.
        /// </summary>
        private MainWindowViewModel _vm;

        public MainWindow()
        {
            InitializeComponent();

            _vm = new MainWindowViewModel(this);
            _vm.SwitchPageCalled += new EventHandler(SwitchPage);
            _vm.CloseWindowMsgBoxCalled += new EventHandler(ViewModel_CloseWindowMsgBoxCalled);
        }

        /// <summary>
        /// Raised by the view model, possibly off the UI thread, so the page swap is marshalled
        /// through the dispatcher.
        /// </summary>
        public void SwitchPage(object sender, EventArgs e)
        {
            Dispatcher.InvokeAsync(() => 
            {
                switch (_vm.CurrentView)
                {
                    case SecurityFlashPage.PAGE_ATTACH:
                        MainPage.Content = new AttachPageView(_vm, Window.GetWindow(this));
                        break;
                    case SecurityFlashPage.PAGE_RESETPASSWORD:
                        // The reset page is seeded with the first password of whatever page is
                        // showing, so that page must implement IHavePassword or this dereferences
                        // null.
                        IHavePassword passwordPage = MainPage.Content as IHavePassword;
                        MainPage.Content = new ResetPasswordPageView(_vm, Window.GetWindow(this), passwordPage.Password1);
                        break;
                }
            });
        }

        private void ViewModel_CloseWindowMsgBoxCalled(object sender, EventArgs e)
        {
            // Shows the message modally and then closes the main window; each raise of the event
            // queues its own box and close. The text is taken now, since the view model may reuse
            // MsgBoxArgument before the queued box runs.
            string text = _vm.MsgBoxArgument.MessageBoxText;
            MessageBoxType type = _vm.MsgBoxArgument.MessageBoxType;
            Dispatcher.InvokeAsync(() => 
            {
                var messageBox = new MessageBoxWindow(text, type);
                messageBox.Owner = Window.GetWindow(this);
                messageBox.ShowDialog();
                this.Close();
            });
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _vm.Loaded();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove lets the window be moved by pressing the left button anywhere on it.
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }
    }
}
