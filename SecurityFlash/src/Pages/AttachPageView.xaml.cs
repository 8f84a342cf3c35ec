/*
 * Code-behind for the attach page, which gives the view model its single password box and shows a
 * modal MessageBoxWindow owned by the main window whenever the view model asks for one. The close
 * variant also shuts the main window once the dialog is dismissed.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace SecurityFlash.Pages
{
    public partial class AttachPageView : UserControl, IHavePassword
    {
        private AttachPageViewModel _vm;
        private Window _rootwnd;
        public AttachPageView(MainWindowViewModel mainvm, Window rootwnd)
        {
            InitializeComponent();
            _vm = new AttachPageViewModel(this, mainvm);
            _vm.MessageBoxCalled += ViewModel_MessageBoxCalled;
            _vm.CloseWindowMsgBoxCalled += ViewModel_CloseWindowMsgBoxCalled;
            _rootwnd = rootwnd;
        }
        private void ViewModel_MessageBoxCalled(object sender, System.EventArgs e)
        {
            // The view model raises these events from a worker task, so the dialog is queued onto
            // the UI thread. MsgBoxArgument is read when the queued delegate runs.
            Dispatcher.InvokeAsync(() =>
            {
                MessageBoxWindow msgwnd = new MessageBoxWindow(_vm.MsgBoxArgument.MessageBoxText, _vm.MsgBoxArgument.MessageBoxType);
                msgwnd.Owner = _rootwnd;
                msgwnd.ShowDialog();
            });
        }

        private void ViewModel_CloseWindowMsgBoxCalled(object sender, System.EventArgs e)
        {
            Dispatcher.InvokeAsync(() =>
            {
                MessageBoxWindow msgwnd = new MessageBoxWindow(_vm.MsgBoxArgument.MessageBoxText, _vm.MsgBoxArgument.MessageBoxType);
                msgwnd.Owner = _rootwnd;
                msgwnd.ShowDialog();
                // Runs after the dialog returns, whatever its result.
                _vm.CloseClick();
            });
        }
        
        #region IHavePassword Members
        public System.Security.SecureString Password1
        {
            get { return UserPassword.SecurePassword; }
        }

        public System.Security.SecureString Password2
        {
            // This page has one password box, so no second password exists.
            get { return null; }
        }
        #endregion
    }
}
