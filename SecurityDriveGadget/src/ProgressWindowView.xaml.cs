/*
 * Shows a message with a progress bar that advances on a timer until the caller stops it, then
 * shows 100% and closes itself. The view model starts a background thread in its constructor. That
 * thread updates the bound progress value and text every half second. After Stop sets the shared
 * finish flag, the thread fills the bar and closes the window through its dispatcher.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using ZENRATOR;

namespace SecurityDrive
{
    public partial class ProgressWindowView : PerMonitorDpiWindow
    {
        ProgressWindowViewModel _vm;

        public ProgressWindowView(String msg, SecurityDriveGadget sdGadget)
        {
            this.InitializeComponent();

            sdGadget.ChangeLanguage(this.Resources);
            
            _vm = new ProgressWindowViewModel(this, msg);
        }

        /// <summary>
        /// Only sets the flag; the window closes itself within about a second, once the worker
        /// leaves its current sleep and finishes.
        /// </summary>
        public void Stop()
        {
            _vm.Stop();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }

    }

    internal class ProgressWindowViewModel : ViewModelBase
    {
        private bool _isFinish = false;
        public System.Windows.Controls.Control Owner { get; protected set; }

        private double _ProgressBarValue = 0;
        public double ProgressBarValue
        {
            get { return _ProgressBarValue; }
            private set { if (_ProgressBarValue != value) { _ProgressBarValue = value; NotifyPropertyChanged("ProgressBarValue"); } }
        }

        private String _ProgressBoxMessageText = "";
        public String ProgressBoxMessageText
        {
            get { return _ProgressBoxMessageText; }
            private set { if (_ProgressBoxMessageText != value) { _ProgressBoxMessageText = value; NotifyPropertyChanged("ProgressBoxMessageText"); } }
        }

        private String _ProgressText = "";
        public String ProgressText
        {
            get { return _ProgressText; }
            private set { if (_ProgressText != value) { _ProgressText = value; NotifyPropertyChanged("ProgressText"); } }
        }

        public ProgressWindowViewModel(System.Windows.Controls.Control owner, string msg)
        {
            this.Owner = owner;
            this.Owner.DataContext = this;

            ProgressBoxMessageText = msg;

            Start();
        }

        public void Start()
        {
            // A background thread, so a window never stopped does not keep the process alive
            // once the application shuts down.
            Thread worker = new Thread(DoWork);
            worker.IsBackground = true;
            worker.Start();
        }

        public void Stop()
        {
            _isFinish = true;
        }
        public void DoWork()
        {
            // The bar counts up one percent per 500 ms and is held at 99 until Stop. When i
            // reaches 100 it is reset to 99, so the condition i <= 100 keeps holding as i
            // alternates between 99 set and 100 incremented.
            for (int i = 0; (!_isFinish && i <= 100); i++)
            {
                if (i >= 100)
                    i = 99;
                ProgressBarValue = i;
                ProgressText = ProgressBarValue.ToString() + "%";
                Thread.Sleep(500);
            }

            // Reached only after Stop, so the bar ends at 100% for half a second before the window
            // closes.
            ProgressBarValue = 100;
            ProgressText = ProgressBarValue.ToString() + "%";
            Thread.Sleep(500);
            Close();
        }

        /// <summary>
        /// DoWork runs on the worker thread, so the close is marshalled to the window's dispatcher.
        /// </summary>
        private void Close()
        {
            var wnd = (this.Owner as ProgressWindowView);
            wnd.Dispatcher.Invoke(new Action(() =>
            {
                wnd.Close();
            }));

        }
    }
}
