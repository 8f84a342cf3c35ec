/*
 * Startup runs as a fixed chain: hook the window for the show-window message, check client and
 * service versions, and connect through CoreGadget. It then loads gadgets into GroupList,
 * subscribes to service updates and shows the default gadget. Afterwards, gadgets reach the
 * service only through the IMatrix methods. These wrap each XML request in a WELTEZAXml tagged
 * with the sender's contract name and send it to the local machine. Updates come back and are
 * routed by that contract name to a single gadget.
 */
using System;
using System.Collections.ObjectModel;
using System.Net;
using System.Windows;
using System.Windows.Interop;
using System.Xml.Linq;
using ZENRATOR;
using ZENRATOR.Network;

namespace WELTEZA2Console
{
    /// <summary>
    /// DataContext of MainWindow and the console's IMatrix: connects to the service, loads the
    /// gadgets into GroupList, shows the selected gadget's page and carries every gadget request to
    /// the service.
    /// </summary>
    class MainWindowViewModel : ViewModelBase, IMatrix
    {
        /// <summary>
        /// Holds every loaded gadget; the default-gadget choice and update routing both look
        /// gadgets up here.
        /// </summary>
        GadgetManager _gadgetManager = new GadgetManager();
        /// <summary>
        /// The gadget whose page is in CurrentPage; it stays null until the first ShowGadget.
        /// </summary>
        GadgetItem _currentGadget;
        /// <summary>
        /// Registered message ID, set in Init before the hook that compares against it.
        /// </summary>
        int _showWindowMessage;

        public event EventHandler RequestShowMainWindow;
        public event EventHandler<PopupMessageBoxType> PopupMessageBoxRequest;

        public ObservableCollection<GroupItem> GroupList { get; } = new ObservableCollection<GroupItem>();

        public object CurrentPage
        {
            get { return _currentPage; }
            private set
            {
                if (_currentPage != value)
                {
                    _currentPage = value;
                    NotifyPropertyChanged("CurrentPage");
                }
            }
        }
        object _currentPage;

        public bool IsLoading
        {
            get { return _isLoading; }
            private set
            {
                if (_isLoading != value)
                {
                    _isLoading = value;
                    NotifyPropertyChanged("IsLoading");
                }
            }
        }
        bool _isLoading;

        /// <summary>
        /// Runs on the UI thread once the console shows: gadget Init builds WPF views. Stops at the
        /// first failure after asking for its message box.
        /// </summary>
        public void Init(IntPtr hwnd)
        {
            // The same message a second copy broadcasts from App's static constructor.
            _showWindowMessage = App.RegisterWindowMessage(App.ShowWindowMessageName);
            // The hook is attached before any check that can fail, so the show-window message
            // still raises RequestShowMainWindow after startup stops early.
            HwndSource.FromHwnd(hwnd).AddHook(WndProc);

            WELTEZANetwork.Instance.Init(new NetworkConfig { EnableUpdateChannel = true, Role = IdentifyRole.LocalMachine });
            VersionCheckResult version = WELTEZANetwork.Instance.CheckSoftwareCompatibility(App.AppVersion, App.MatchServerVersion, App.MinimumSupportedServerVersion);
            // A null result is reported as the service not being installed.
            if (version == null)
            {
                RaisePopup(PopupMessageBoxType.ServiceDoesntInstalled);
                return;
            }
            // Both sides must report COMPATIBLE; any other status on either side asks for a
            // critical update.
            if (version.ClientStatus != VersionCheckStatus.COMPATIBLE || version.ServerStatus != VersionCheckStatus.COMPATIBLE)
            {
                RaisePopup(PopupMessageBoxType.NeedCriticalUpdateService);
                return;
            }

            CoreGadget core = new CoreGadget();
            core.Init(this);
            if (!core.TryConnectService())
            {
                RaisePopup(PopupMessageBoxType.InternalFailure);
                return;
            }

            _gadgetManager.Init(this, GroupList, core.ServiceValidGadgetList);
            // Only the exact string "1" hides Security Guard; null or any other value leaves it
            // shown.
            if (core.HideSecurityGuard == "1")
                _gadgetManager.HideSecurityGuardImmediately();

            // Updates are subscribed only after the manager is filled, so OnServiceUpdate can find
            // gadgets by contract.
            WELTEZANetwork.Instance.UpdateEvent += OnServiceUpdate;
            ShowGadget(_gadgetManager.GetDefaultShownGadget());
        }

        /// <summary>
        /// The old gadget is hidden before the new page is set; choosing the shown gadget again does
        /// nothing.
        /// </summary>
        public void ShowGadget(GadgetItem gadgetItem)
        {
            if (gadgetItem == null || gadgetItem == _currentGadget)
                return;

            if (_currentGadget != null)
            {
                _currentGadget.IGadgetObject.OnHide();
                _currentGadget.IsSelected = false;
            }
            _currentGadget = gadgetItem;
            // The page is set before OnShow, so the gadget's show handling runs with its page
            // already in the window.
            CurrentPage = gadgetItem.IGadgetObject.MainPage;
            gadgetItem.IGadgetObject.OnShow();
            gadgetItem.IsSelected = true;
        }

        void RaisePopup(PopupMessageBoxType type)
        {
            PopupMessageBoxRequest?.Invoke(this, type);
        }

        IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == _showWindowMessage)
                RequestShowMainWindow?.Invoke(this, EventArgs.Empty);
            // handled stays false, so the message goes on to the default window procedure after
            // the event.
            return IntPtr.Zero;
        }

        /// <summary>
        /// Updates arrive on a pool thread; the gadget named by the contract gets them on the UI
        /// thread.
        /// </summary>
        void OnServiceUpdate(object sender, WELTEZAPacketEventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // An update whose contract matches no loaded gadget is dropped.
                IGadget gadget = _gadgetManager.GetGadgetInstance(e.XmlContent.ContractName);
                if (gadget != null)
                    gadget.ProcessServiceUpdate(e.XmlContent.ActionContent);
            }));
        }

        static WELTEZAXml CreateRequest(IGadget sender, XElement request)
        {
            return new WELTEZAXml(WELTEZAXml.ActionType.REQUEST) { ContractName = sender.AppContractName, ActionContent = request };
        }

        #region IMatrix

        public bool SendRequest(IGadget sender, XElement request)
        {
            return SendRequest(sender, request, null, null);
        }

        public bool SendRequest(IGadget sender, XElement request, byte[] buffer)
        {
            return SendRequest(sender, request, buffer, null);
        }

        public bool SendRequest(IGadget sender, XElement request, byte[] buffer, IProgress<double> progress)
        {
            // Result blocks the calling thread until the send task finishes. Every request goes to
            // the loopback address, the service on this machine.
            return WELTEZANetwork.Instance.SendRequest(IPAddress.Loopback, CreateRequest(sender, request), buffer, progress).Result;
        }

        public WELTEZARequestResult SendRequestAndWait(IGadget sender, XElement request)
        {
            return SendRequestAndWait(sender, request, null, null, null);
        }

        public WELTEZARequestResult SendRequestAndWait(IGadget sender, XElement request, byte[] buffer)
        {
            return SendRequestAndWait(sender, request, buffer, null, null);
        }

        /// <summary>
        /// This overload reports only service-side progress; the sending step gets no progress
        /// reporter.
        /// </summary>
        public WELTEZARequestResult SendRequestAndWait(IGadget sender, XElement request, IProgress<double> serviceProgress)
        {
            return SendRequestAndWait(sender, request, null, null, serviceProgress);
        }

        public WELTEZARequestResult SendRequestAndWait(IGadget sender, XElement request, byte[] buffer, IProgress<double> sendProgress, IProgress<double> serviceProgress)
        {
            // The three shorter overloads end here, passing null for the buffer or progress they
            // omit.
            return WELTEZANetwork.Instance.SendRequestAndWait(IPAddress.Loopback, CreateRequest(sender, request), buffer, sendProgress, serviceProgress).ToWELTEZARequestResult();
        }

        /// <summary>
        /// Gadgets call these from worker threads, so the change goes through the dispatcher.
        /// </summary>
        public void StartLoadingAnimation()
        {
            // BeginInvoke queues the change without waiting, so the gadget's thread continues at
            // once. A Start followed by a Stop from one thread applies in that order.
            Application.Current.Dispatcher.BeginInvoke(new Action(() => IsLoading = true));
        }

        public void StopLoadingAnimation()
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() => IsLoading = false));
        }

        #endregion IMatrix
    }
}
