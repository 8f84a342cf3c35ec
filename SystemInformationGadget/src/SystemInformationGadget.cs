/*
 * Shows a system information panel as a gadget plugin that is found through MEF. Init composes
 * this assembly, which builds the shared SystemInformationView from the gadget and its IMatrix,
 * and that view creates the view model that does the work. The view model follows the gadget's
 * show and hide events and keeps two threads sampling CPU usage and frequency while _keepSampling
 * is true. On the first show whose GetSystemInfo request succeeds, it fills the processor, system,
 * BIOS, memory and OS fields from the reply. SMBiosReader separately parses the raw SMBIOS table
 * kept in the registry into two static structs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using ZENRATOR;
using System.Windows.Markup;
using System.Xml.Linq;
using Microsoft.Win32;



namespace SystemInformationGadget
{
    /// <summary>
    /// Exported under the "Plugin.Gadget" contract as IGadget, with Shared creation, so one
    /// container hands out a single instance.
    /// </summary>
    [Export("Plugin.Gadget", typeof(IGadget))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class SystemInformationGadget : GadgetBase
    {
        /// <summary>
        /// Filled by ComposeParts in Init with the part exported as "SystemInformation.MainPage",
        /// which here is SystemInformationView. It stays null if Init fails before composition.
        /// </summary>
        [Import("SystemInformation.MainPage")]
        object _mainPage;

        // Basic information
        public override string AppName { get { return "System Information"; } }
        public override Version AppVersion { get { return new Version(0, 1, 0, 0); } }
        public override string AppContractName { get { return "SystemInformation"; } }
        public override int AppID { get { return 20; } }

        /// <summary>
        /// Raised by OnShow and OnHide with null event args; the view model starts and stops its
        /// sampling threads from these two events.
        /// </summary>
        public event EventHandler GadgetIsHiding;
        public event EventHandler GadgetIsShowing;
        /// <summary>
        /// Carries the XML passed to ProcessServiceUpdate; the view model's handler for it does
        /// nothing.
        /// </summary>
        public event EventHandler<XElement> ServiceUpdateReceived;

        /// <summary>
        /// Neither constructor does any setup, and this one ignores its IMatrix argument: the
        /// matrix reaches the gadget only through Init.
        /// </summary>
        public SystemInformationGadget(IMatrix matrix)
        {

        }

        public SystemInformationGadget()
        {

        }

        public override GadgetGroupID GroupID
        {
            get
            {
                return GadgetGroupID.DataDisplay;
            }
        }

        public override int Order
        {
            get
            {
                return 5;
            }
        }

        public override object MainPage
        {
            get
            {
                return _mainPage;
            }
        }

        /// <summary>
        /// Builds a container over the executing assembly, registers this gadget as "Gadget" and
        /// the matrix as "IMatrix", then composes this object so the main-page import is filled.
        /// The two ComposeExportedValue calls must come first, because building the view runs its
        /// importing constructor, which asks for exactly those two contracts. Any exception makes
        /// Init return false, and MatrixService then stays unassigned because it is set only after
        /// composition succeeds.
        /// </summary>
        public override bool Init(IMatrix matrix)
        {
            bool ret = false;
            try
            {
                var catalog = new AssemblyCatalog(Assembly.GetExecutingAssembly());
                var container = new CompositionContainer(catalog);
                container.ComposeExportedValue("Gadget", this);
                container.ComposeExportedValue("IMatrix", matrix);
                container.ComposeParts(this);
                MatrixService = matrix;
                ret = true;
            }
            catch (CompositionException)
            {

            }
            catch (Exception)
            {

            }
            return ret;
        }

        /// <summary>
        /// Passes the XML on unchanged; with no subscriber attached, the update is dropped.
        /// </summary>
        public override void ProcessServiceUpdate(XElement content)
        {
            if (ServiceUpdateReceived != null)
                ServiceUpdateReceived(this, content);
        }

        /// <summary>
        /// Returns true at once. The request that GadgetIsShowing starts runs on a pool task, so
        /// true does not mean the data has loaded.
        /// </summary>
        override public bool OnShow()
        {
            if (GadgetIsShowing != null)
                GadgetIsShowing(this, null);
            return true;
        }

        /// <summary>
        /// Returns true at once; the sampling threads notice the hide only at their next loop
        /// check.
        /// </summary>
        public override bool OnHide()
        {
            if (GadgetIsHiding != null)
                GadgetIsHiding(this, null);
            return true;
        }

    }

    [Export("SystemInformation.MainPage")]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class SystemInformationView : UserControl
    {
        /// <summary>
        /// Taken from DataContext when the control has loaded, not in the constructor.
        /// </summary>
        SystemInformationViewModel vm;
        [ImportingConstructor]
        public SystemInformationView(
        [Import("Gadget", typeof(SystemInformationGadget))]
            SystemInformationGadget gadget, [Import("IMatrix", typeof(IMatrix))]
            IMatrix matrix)
        {
            // The view model is created before InitializeComponent so the XAML bindings find their
            // DataContext as soon as they are built. Its constructor also reads the CPU clock
            // through WMI and starts the sampling threads, so building the view has those side
            // effects.
            this.DataContext = new SystemInformationViewModel(gadget, matrix);
            this.InitializeComponent();
            this.Loaded += SystemInformationView_Load;
        }
        /// <summary>
        /// Mouse.OverrideCursor applies to the whole application, so the hand cursor stays until
        /// MouseLeave sets it back to null.
        /// </summary>
        private void TextBlock_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Hand;

        }
        private void TextBlock_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            System.Windows.Input.Mouse.OverrideCursor = null;
        }
        /// <summary>
        /// Language switching waits for Loaded because ChangeLanguage edits this control's
        /// Resources, which are in place only after InitializeComponent has loaded the XAML.
        /// </summary>
        private void SystemInformationView_Load(object sender, RoutedEventArgs e)
        {
            vm = this.DataContext as SystemInformationViewModel;
            vm.ChangeLanguage(this.Resources);

        }
    }

    /// <summary>
    /// Bindable state behind the view. Each *Title property holds a label whose default is the
    /// English text. The matching value properties start empty and are filled either by the
    /// sampling threads (CPUUsage, CPUFrequency) or once by UpdateSystemInformation.
    /// </summary>
    class SystemInformationViewModel : ViewModelBase
    {
        /// <summary>
        /// One row per memory module. It is changed only on the UI thread, through the dispatcher
        /// in UpdateSystemInformation.
        /// </summary>
        private ObservableCollection<MemoryInfo> _memories = new ObservableCollection<MemoryInfo>();
        public ObservableCollection<MemoryInfo> MemoryItems
        {
            get
            {
                return _memories;
            }
        }
        /// <summary>
        /// Culture name of the UI, read in the constructor; "en-US" makes ChangeLanguage leave the
        /// default dictionary in place.
        /// </summary>
        private string _currMUIUri = "en-US";

        /// <summary>
        /// Stays true until a GetSystemInfo request succeeds. Each show therefore retries the
        /// request until one works, and later shows skip it.
        /// </summary>
        bool _IsFirstInitial = true;
        private string _processorTitle = "PROCESSOR";
        public string ProcessorTitle
        {
            get { return _processorTitle; }
            private set
            {
                if (_processorTitle != value)
                {
                    _processorTitle = value;
                    NotifyPropertyChanged("ProcessorTitle");
                }
            }
        }
        private string _processorNameTitle = "Name:";
        public string ProcessorNameTitle
        {
            get { return _processorNameTitle; }
            private set
            {
                if (_processorNameTitle != value)
                {
                    _processorNameTitle = value;
                    NotifyPropertyChanged("ProcessorNameTitle");
                }
            }
        }
        private string _processorName = "";
        public string ProcessorName
        {
            get { return _processorName; }
            private set
            {
                if (_processorName != value)
                {
                    _processorName = value;
                    NotifyPropertyChanged("ProcessorName");
                }
            }
        }

        private bool _isShowProcessSocket = false;
        public bool IsShowProcessorSocket
        {
            get { return _isShowProcessSocket; }
            private set
            {
                if (_isShowProcessSocket != value)
                {
                    _isShowProcessSocket = value;
                    NotifyPropertyChanged("IsShowProcessorSocket");
                }
            }
        }

        private string _processorSocketTitle = "Socket";
        public string ProcessorSocketTitle
        {
            get { return _processorSocketTitle; }
            private set
            {
                if (_processorSocketTitle != value)
                {
                    _processorSocketTitle = value;
                    NotifyPropertyChanged("ProcessorSocketTitle");
                }
            }
        }
        private string _processorSocket = "";
        public string ProcessorSocket
        {
            get { return _processorSocket; }
            private set
            {
                if (_processorSocket != value)
                {
                    _processorSocket = value;
                    NotifyPropertyChanged("ProcessorSocket");
                }
            }
        }
        private string _systemTitle = "SYSTEM";
        public string SystemTitle
        {
            get { return _systemTitle; }
            private set
            {
                if (_systemTitle != value)
                {
                    _systemTitle = value;
                    NotifyPropertyChanged("SystemTitle");
                }
            }
        }
        private string _productTitle = "Product:";
        public string ProductTitle
        {
            get { return _productTitle; }
            private set
            {
                if (_productTitle != value)
                {
                    _productTitle = value;
                    NotifyPropertyChanged("ProductTitle");
                }
            }
        }
        private string _product = "";
        public string Product
        {
            get { return _product; }
            private set
            {
                if (_product != value)
                {
                    _product = value;
                    NotifyPropertyChanged("Product");
                }
            }
        }
        private string _pcSerialNumberTitle = "PC Serial:";
        public string PCSerialNumberTitle
        {
            get { return _pcSerialNumberTitle; }
            private set
            {
                if (_pcSerialNumberTitle != value)
                {
                    _pcSerialNumberTitle = value;
                    NotifyPropertyChanged("PCSerialNumberTitle");
                }
            }
        }
        private string _pcSerialNumber = "";
        public string PCSerialNumber
        {
            get { return _pcSerialNumber; }
            private set
            {
                if (_pcSerialNumber != value)
                {
                    _pcSerialNumber = value;
                    NotifyPropertyChanged("PCSerialNumber");
                }
            }
        }
        private string _biosTitle = "BIOS";
        public string BIOSTitle
        {
            get { return _biosTitle; }
            private set
            {
                if (_biosTitle != value)
                {
                    _biosTitle = value;
                    NotifyPropertyChanged("BIOSTitle");
                }
            }
        }

        private string _biosReleaseDateTitle = "ReleaseDate:";
        public string BIOSReleaseDateTitle
        {
            get { return _biosReleaseDateTitle; }
            private set
            {
                if (_biosReleaseDateTitle != value)
                {
                    _biosReleaseDateTitle = value;
                    NotifyPropertyChanged("BIOSReleaseDateTitle");
                }
            }
        }
        private string _biosReleaseDate = "";
        public string BIOS_ReleaseDate
        {
            get { return _biosReleaseDate; }
            private set
            {
                if (_biosReleaseDate != value)
                {
                    _biosReleaseDate = value;
                    NotifyPropertyChanged("BIOS_ReleaseDate");
                }
            }
        }
        private string _biosVersionTitle = "Version:";
        public string BIOSVERSIONTitle
        {
            get { return _biosVersionTitle; }
            private set
            {
                if (_biosVersionTitle != value)
                {
                    _biosVersionTitle = value;
                    NotifyPropertyChanged("BIOSVERSIONTitle");
                }
            }
        }
        private string _biosVersion = "";
        public string BIOS_Version
        {
            get { return _biosVersion; }
            private set
            {
                if (_biosVersion != value)
                {
                    _biosVersion = value;
                    NotifyPropertyChanged("BIOS_Version");
                }
            }
        }
        /// <summary>
        /// Visibility name as text for the tooltip on the extra-modules line; set to "Visible" only
        /// when the reply lists more than two modules.
        /// </summary>
        private string _istooltipshow = "Collapsed";
        public string IsToolTipShow
        {
            get { return _istooltipshow; }
            private set
            {
                if (_istooltipshow != value)
                {
                    _istooltipshow = value;
                    NotifyPropertyChanged("IsToolTipShow");
                }
            }
        }
        private string _memorytitle = "MEMORY ";
        public string MEMORYTitle
        {
            get { return _memorytitle; }
            private set
            {
                if (_memorytitle != value)
                {
                    _memorytitle = value;
                    NotifyPropertyChanged("MEMORYTitle");
                }
            }
        }
        /// <summary>
        /// Set to the last '|'-separated part of the Memory reply, written as a space, that part
        /// and a closing parenthesis.
        /// </summary>
        private string _totalmemory = "";
        public string TOTALMemory
        {
            get { return _totalmemory; }
            private set
            {
                if (_totalmemory != value)
                {
                    _totalmemory = value;
                    NotifyPropertyChanged("TOTALMemory");
                }
            }
        }
        private string _slot1memorytitle = "Slot 1 Module Size:";
        public string SLOT1MEMORYTitle
        {
            get { return _slot1memorytitle; }
            private set
            {
                if (_slot1memorytitle != value)
                {
                    _slot1memorytitle = value;
                    NotifyPropertyChanged("SLOT1MEMORYTitle");
                }
            }
        }
        private string _slot2memorytitle = "Slot 2 Module Size:";
        public string SLOT2MEMORYTitle
        {
            get { return _slot2memorytitle; }
            private set
            {
                if (_slot2memorytitle != value)
                {
                    _slot2memorytitle = value;
                    NotifyPropertyChanged("SLOT2MEMORYTitle");
                }
            }
        }
        private string _OSTitle = "OPERATION SYSTEM";
        public string OSTitle
        {
            get { return _OSTitle; }
            private set
            {
                if (_OSTitle != value)
                {
                    _OSTitle = value;
                    NotifyPropertyChanged("OSTitle");
                }
            }
        }
        private string _OSVersionTitle = "Version:";
        public string OSVersionTitle
        {
            get { return _OSVersionTitle; }
            private set
            {
                if (_OSVersionTitle != value)
                {
                    _OSVersionTitle = value;
                    NotifyPropertyChanged("OSVersionTitle");
                }
            }
        }
        private string _OS = "";
        public string OS
        {
            get { return _OS; }
            private set
            {
                if (_OS != value)
                {
                    _OS = value;
                    NotifyPropertyChanged("OS");
                }
            }
        }
        private string _SystemUsageTitle = "SYSTEM USAGE";
        public string SystemUsageTitle
        {
            get { return _SystemUsageTitle; }
            private set
            {
                if (_SystemUsageTitle != value)
                {
                    _SystemUsageTitle = value;
                    NotifyPropertyChanged("SystemUsageTitle");
                }
            }
        }
        private string _CPUUsageTitle = "CPU Usage:";
        public string CPUUsageTitle
        {
            get { return _CPUUsageTitle; }
            private set
            {
                if (_CPUUsageTitle != value)
                {
                    _CPUUsageTitle = value;
                    NotifyPropertyChanged("CPUUsageTitle");
                }
            }
        }
        private string _CPUUsage = "";
        public string CPUUsage
        {
            get { return _CPUUsage; }
            private set
            {
                if (_CPUUsage != value)
                {
                    _CPUUsage = value;
                    NotifyPropertyChanged("CPUUsage");
                }
            }
        }
        private string _CPUFrequencyTitle = "CPU Frequency:";
        public string CPUFrequencyTitle
        {
            get { return _CPUFrequencyTitle; }
            private set
            {
                if (_CPUFrequencyTitle != value)
                {
                    _CPUFrequencyTitle = value;
                    NotifyPropertyChanged("CPUFrequencyTitle");
                }
            }
        }
        private string _CPUFrequency = "";
        public string CPUFrequency
        {
            get { return _CPUFrequency; }
            private set
            {
                if (_CPUFrequency != value)
                {
                    _CPUFrequency = value;
                    NotifyPropertyChanged("CPUFrequency");
                }
            }
        }

        // Variables related to service connection
        double _requestProgress;
        bool _isWaitingReply;

        public double RequestProgress
        {
            get
            {
                return _requestProgress;
            }
            set
            {
                if (_requestProgress != value)
                {
                    _requestProgress = value;
                    NotifyPropertyChanged("RequestProgress");
                }
            }
        }

        /// <summary>
        /// Clearing this flag also resets RequestProgress to 0, so the progress display does not
        /// keep its last value once the wait is over.
        /// </summary>
        public bool IsWaitingReply
        {
            get
            {
                return _isWaitingReply;
            }
            set
            {
                if (_isWaitingReply != value)
                {
                    _isWaitingReply = value;
                    NotifyPropertyChanged("IsWaitingReply");
                    if (!_isWaitingReply)
                        RequestProgress = 0;
                }
            }
        }
        /// <summary>
        /// Maximum CPU clock as WMI reports it, in MHz; UpdateCPUSpeed multiplies the performance
        /// percentage by it.
        /// </summary>
        uint _maxClockSpeed;
        /// <summary>
        /// Subscribes to the gadget events and reads _maxClockSpeed before it starts either
        /// sampling thread, because UpdateCPUSpeed multiplies by that value from its first pass.
        /// The WMI path picks the processor whose DeviceID is 'CPU0', so only that processor's
        /// clock is used.
        /// </summary>
        public SystemInformationViewModel(SystemInformationGadget gadget, IMatrix matrix)
        {
            _currMUIUri = MultiLanguage.GetCurrentUICultureName();
            _gadget = gadget;
            _gadget.GadgetIsShowing += OnGadgetIsShowing;
            _gadget.GadgetIsHiding += OnGadgetIsHiding;
            _gadget.ServiceUpdateReceived += OnGadgetServiceUpdateReceived;
            // The using block releases the WMI object right after the single read; the cast
            // unboxes the property value as a uint.
            using (ManagementObject processor = new ManagementObject("Win32_Processor.DeviceID='CPU0'"))
            {
                _maxClockSpeed = (uint)processor["MaxClockSpeed"];
            }

            // These are foreground threads. Their loops end only when _keepSampling turns false,
            // which Closing, hiding and a failed request do.
            Thread speedThread = new Thread(() => UpdateCPUSpeed());
            speedThread.Start();
            _cpuSpeedThread = speedThread;
            Thread usageThread = new Thread(() => UpdateCPUUsage());
            usageThread.Start();
            _cpuUsageThread = usageThread;
            _matrix = matrix;
            // Closing clears _keepSampling; without it, the foreground sampling threads would keep
            // running after the main window closes.
            Application.Current.MainWindow.Closing += new CancelEventHandler(MainWindow_Closing);
        }
        //Language
        public void ChangeLanguage(ResourceDictionary pageResource)
        {
            if (_currMUIUri != "en-US")
            {
                try
                {
                    var uri = new Uri("pack://application:,,,/SystemInformationGadget;component/string/" + _currMUIUri + ".xaml");

                    ResourceDictionary dict = new ResourceDictionary();
                    dict.Source = uri;
                    pageResource.MergedDictionaries.Add(dict);
                    // The loop breaks right after RemoveAt, so the shifted indexes never skip an
                    // entry, and at most one en-US dictionary is removed.
                    for (int i = 0; i < pageResource.MergedDictionaries.Count; i++)
                    {
                        if (pageResource.MergedDictionaries[i].Source != null)
                        {
                            var source = pageResource.MergedDictionaries[i].Source.ToString();
                            if (pageResource.MergedDictionaries[i].Source != null && (source.Contains("en-US")))
                            {
                                pageResource.MergedDictionaries.RemoveAt(i);
                                break;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine(ex.Message);
                }
            }


        }
        /// <summary>
        /// Shared by both sampling loops, the show and hide handlers and Closing; each loop tests
        /// it once per pass, about once a second.
        /// </summary>
        bool _keepSampling = true;
        void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            _keepSampling = false;
        }

        void OnGadgetServiceUpdateReceived(object sender, XElement e)
        {

        }

        /// <summary>
        /// Runs on its own thread. It takes two raw samples of total processor utility one second
        /// apart and lets CounterSample.Calculate turn them into the percentage for that interval;
        /// for example, 12.34 becomes "12.3 %". An exception is written to debug output and the
        /// loop goes on. The counter is disposed only after _keepSampling turns false.
        /// </summary>
        void UpdateCPUUsage()
        {
            PerformanceCounter utilityCounter = new PerformanceCounter("Processor Information", "% Processor Utility", "_Total");
            while (_keepSampling)
            {
                try
                {
                    CounterSample firstSample = utilityCounter.NextSample();
                    Thread.Sleep(1000);
                    CounterSample secondSample = utilityCounter.NextSample();
                    // Calculate needs both samples: a rate counter gives a percentage only as the
                    // change between two readings.
                    CPUUsage = CounterSample.Calculate(firstSample, secondSample).ToString("0.0") + " %";

                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine(ex.Message);
                }
            }
            utilityCounter.Dispose();
        }
        /// <summary>
        /// Uses the same one-second, two-sample pattern as UpdateCPUUsage, but on the % Processor
        /// Performance counter, scaled to MHz by _maxClockSpeed. It disposes both counters once the
        /// loop ends.
        /// </summary>
        void UpdateCPUSpeed()
        {

            PerformanceCounter frequencyCounter = new PerformanceCounter("Processor Information", "Processor Frequency", "_Total");
            PerformanceCounter performanceCounter = new PerformanceCounter("Processor Information", "% Processor Performance", "_Total");
            while (_keepSampling)
            {
                try
                {

                    CounterSample firstSample = performanceCounter.NextSample();
                    Thread.Sleep(1000);
                    CounterSample secondSample = performanceCounter.NextSample();
                    // % Processor Performance is a percentage of base speed and can exceed 100
                    // while boosting, so the result can exceed _maxClockSpeed. For example, 85.0 % of
                    // 2400 gives "2040.0 Mhz".
                    CPUFrequency = ((CounterSample.Calculate(firstSample, secondSample) / 100F) * _maxClockSpeed).ToString("0.0") + " Mhz";

                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine(ex.Message);
                }
            }
            frequencyCounter.Dispose();
            performanceCounter.Dispose();
        }

        /// <summary>
        /// Sets _keepSampling before checking the threads. If the panel is shown again within about
        /// a second of hiding, the old threads are still alive and see the flag true again, so they
        /// keep going and no second pair starts. Only the speed thread's liveness is checked, and
        /// both threads are replaced together. The request runs in Task.Run so showing the panel
        /// does not block while the reply is awaited.
        /// </summary>
        void OnGadgetIsShowing(object sender, EventArgs e)
        {
            // Restarted loops must not exit at once.
            _keepSampling = true;
            if (!_cpuSpeedThread.IsAlive)
            {
                Thread speedThread = new Thread(() => UpdateCPUSpeed());
                speedThread.Start();
                _cpuSpeedThread = speedThread;
                Thread usageThread = new Thread(() => UpdateCPUUsage());
                usageThread.Start();
                _cpuUsageThread = usageThread;
            }
            Task.Run(() =>
            {
                if (_IsFirstInitial)
                {
                    // The request is a Command element whose text is GetSystemInfo. Progress
                    // values from the wait reach RequestProgress through OnReportProgress.
                    XElement command = new XElement("Command", "GetSystemInfo");
                    var result = _gadget.SendRequestAndWait(command, new Progress<double>(OnReportProgress));
                    if (result.Result)
                    {
                        UpdateSystemInformation(result.ReplyXml);
                        _IsFirstInitial = false;
                        _keepSampling = true;
                    }
                    else
                    {
                        // With null, UpdateSystemInformation changes nothing, and _IsFirstInitial
                        // stays true, so the next show sends the request again.
                        UpdateSystemInformation(null);
                        // A failed request also stops both counter loops until the next show sets
                        // _keepSampling again.
                        _keepSampling = false;
                    }
                }

            });
        }

        void OnGadgetIsHiding(object sender, EventArgs e)
        {
            // The loops stop at their next _keepSampling check, up to about one second later.
            _keepSampling = false;
        }

        /// <summary>
        /// Called by the Progress&lt;double&gt; for each value reported during the wait; assigning
        /// RequestProgress raises its change notification.
        /// </summary>
        void OnReportProgress(double progress)
        {
            RequestProgress = progress;
        }

        /// <summary>
        /// Fills the system fields only while ProcessorName is still empty, so once a reply has set
        /// it, later calls read nothing. A missing element throws a NullReferenceException, which
        /// is caught and logged, and the fields assigned before the failure keep their values.
        /// </summary>
        public void UpdateSystemInformation(XElement update)
        {
            if (ProcessorName == "" && update != null)
            {
                try
                {
                    string processorName = update.Element("ProcessorName").Value;
                    // Inserts a space before the last three characters; for example, "X1.5GHz"
                    // becomes "X1.5 GHz". A name shorter than three characters makes Insert throw,
                    // and ProcessorName and every later field stay empty.
                    this.ProcessorName = processorName.Insert(processorName.Length - 3, " ");
                    this.Product = update.Element("ModelName").Value;
                    this.PCSerialNumber = update.Element("SystemSN").Value;
                    this.BIOS_ReleaseDate = update.Element("BIOSRD").Value;
                    this.BIOS_Version = update.Element("BIOSVersion").Value;
                    // Every part but the last becomes a module row, and the last part is the
                    // total. For example, "8 GB|8 GB|16 GB" gives two visible rows and TOTALMemory
                    // " 16 GB)".
                    string[] slot = update.Element("Memory").Value.Split('|');
                    // More than three parts means more than two modules: the list shows the first
                    // two, and the "..." line's tooltip lists the rest (the collapsed rows).
                    if (slot.Length > 3)
                        IsToolTipShow = "Visible";
                    // Dispatcher.Invoke waits until the UI thread has run the lambda, so each
                    // lambda reads j and slot before the loop moves on; a call that did not wait
                    // could see a later j.
                    for (int j = 0; j < slot.Length; j++)
                    {
                        // The bound collection belongs to the UI thread, and this runs on a pool thread.
                        if (j < slot.Length - 1)
                            Application.Current.Dispatcher.Invoke(new Action(() => this.MemoryItems.Add(new MemoryInfo() { MemorySize = slot[j], MemoryIsVisible = j < 2 ? "Visible" : "Collapsed" })));
                        if (j == slot.Length - 1)
                            this.TOTALMemory = " " + slot[j] + ")";
                    }
                    // OS is set last, so a failure anywhere above leaves it empty.
                    this.OS = update.Element("OS").Value;
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine(ex.Message);
                }
            }

        }

        IMatrix _matrix;
        SystemInformationGadget _gadget;
        private Thread _cpuSpeedThread;
        private Thread _cpuUsageThread;
    }

    /// <summary>
    /// Parses the raw SMBIOS table that Windows keeps in the registry, filling Type0 with BIOS
    /// strings and Type1 with system strings. The results live in static fields, so they are shared
    /// across the process and overwritten by each read.
    /// </summary>
    public static class SMBiosReader
    {
        #region PublicMethod

        public static SMBIOS_Type_0 Type0;
        public static SMBIOS_Type_1 Type1;
        /// <summary>
        /// 從登入檔讀取smbios資訊
        /// </summary>
        /// <returns></returns>
        public static bool SMBiosRead()
        {
            byte[] bData = (byte[])Registry.LocalMachine.OpenSubKey("SYSTEM").OpenSubKey("CurrentControlSet").OpenSubKey("services").OpenSubKey("mssmbios").OpenSubKey("Data").GetValue("SMBiosData");

            int iBegin = 0;
            // Offset of the first structure: the first 8 bytes of the registry value are a header,
            // not an SMBIOS structure.
            int iLength = 8;

            // The structures are read in sequence. Type_0_Read returns the offset just past its
            // string set, which is where Type_1_Read starts, and a -1 from either one makes
            // SMBiosRead return false.
            if (iBegin != -1)
            {
                //先判斷Type為0
                iBegin = Type_0_Read(bData, iLength);
            }

            if (iBegin != -1)
            {
                //再判斷Type為1
                iBegin = Type_1_Read(bData, iBegin);
            }

            if (iBegin == -1)
            {
                return false;
            }

            return true;
        }

        #endregion

        #region PrivateMethod
        /// <summary>
        /// Reads one structure at iTypeStart without checking its type byte. Byte 1 gives the
        /// length of the formatted area, the strings follow it, and the set ends at the first pair
        /// of zero bytes. Each zero before that pair ends one string, and the bytes before the pair
        /// form the last string; for example, 'A',0,'B',0,'C',0,0 gives A, B and C. It returns the
        /// offset after the two zeros, which is the next structure, or -1 if anything throws.
        /// </summary>
        static int Type_0_Read(byte[] bData, int iTypeStart)
        {
            int iStart;
            byte[] bHeader;
            byte[] bBody;
            int iBodyLength;
            int iEnd;
            List<string> lStr = new List<string>();
            List<byte> lByte = new List<byte>();
            try
            {
                iBodyLength = Convert.ToInt32(bData[iTypeStart + 1]);

                bHeader = new byte[iBodyLength];
                Array.Copy(bData, iTypeStart, bHeader, 0, iBodyLength);

                iStart = iTypeStart + iBodyLength;

                #region 找結尾

                for (iEnd = iStart; iEnd < bData.Length; iEnd++)
                {
                    if (bData[iEnd] == 0x00 && bData[iEnd + 1] == 0x00)
                    {
                        break;
                    }
                }

                #endregion

                bBody = new byte[iEnd - (iTypeStart + iBodyLength)];
                Array.Copy(bData, iTypeStart + iBodyLength, bBody, 0, iEnd - (iTypeStart + iBodyLength));

                #region 取資料

                foreach (byte b in bBody)
                {
                    if (b != 0x00)
                    {
                        lByte.Add(b);
                    }
                    else
                    {
                        // Strings are decoded with Encoding.Default.
                        lStr.Add(System.Text.Encoding.Default.GetString(lByte.ToArray()));
                        lByte.Clear();
                    }
                }

                lStr.Add(System.Text.Encoding.Default.GetString(lByte.ToArray()));

                // Strings are taken by their position in the set; fewer than three makes this
                // indexing throw, and the method returns -1.
                Type0.BIOSVendor = lStr[0];
                Type0.BIOSVersion = lStr[1];
                Type0.BIOSReleaseDate = lStr[2];

                #endregion

                iEnd = iEnd + 2;
            }
            catch (Exception)
            {
                iEnd = -1;
            }

            return iEnd;
        }

        /// <summary>
        /// Walks the structure the same way as Type_0_Read but takes six strings. With fewer than
        /// six, the indexing throws after the earlier Type1 fields are assigned, so Type1 can be
        /// left partly filled while the method returns -1.
        /// </summary>
        static int Type_1_Read(byte[] bData, int iTypeStart)
        {
            int iStart;
            byte[] bHeader;
            byte[] bBody;
            int iBodyLength;
            int iEnd;
            List<string> lStr = new List<string>();
            List<byte> lByte = new List<byte>();
            try
            {
                iBodyLength = Convert.ToInt32(bData[iTypeStart + 1]);
                bHeader = new byte[iBodyLength];
                Array.Copy(bData, iTypeStart, bHeader, 0, iBodyLength);

                iStart = iTypeStart + iBodyLength;

                #region 找結尾

                for (iEnd = iStart; iEnd < bData.Length; iEnd++)
                {
                    if (bData[iEnd] == 0x00 && bData[iEnd + 1] == 0x00)
                    {
                        break;
                    }
                }

                #endregion

                bBody = new byte[iEnd - (iTypeStart + iBodyLength)];
                Array.Copy(bData, iTypeStart + iBodyLength, bBody, 0, iEnd - (iTypeStart + iBodyLength));

                #region 取資料

                foreach (byte b in bBody)
                {
                    if (b != 0x00)
                    {
                        lByte.Add(b);
                    }
                    else
                    {
                        lStr.Add(System.Text.Encoding.Default.GetString(lByte.ToArray()));
                        lByte.Clear();
                    }
                }

                lStr.Add(System.Text.Encoding.Default.GetString(lByte.ToArray()));

                Type1.Manufacturer = lStr[0];
                Type1.ProductName = lStr[1];
                Type1.Version = lStr[2];
                Type1.SerialNumber = lStr[3];
                Type1.SKUNumber = lStr[4];
                Type1.Family = lStr[5];

                #endregion

                iEnd = iEnd + 2;
            }
            catch (Exception)
            {
                iEnd = -1;
            }

            return iEnd;
        }

        #endregion
    }

    #region StructDefine
    /// <summary>
    /// Field holder for the BIOS structure; Type_0_Read fills only the three string fields.
    /// </summary>
    public struct SMBIOS_Type_0
    {
        public string BIOSVendor;
        public string BIOSVersion;
        public string BIOSReleaseDate;
        public byte ROMSize;

    }

    /// <summary>
    /// Field holder for the system structure; Type_1_Read fills the six string fields.
    /// </summary>
    public struct SMBIOS_Type_1
    {
        public string Manufacturer;
        public string ProductName;
        public string Version;
        public string SerialNumber;
        public string SKUNumber;
        public string Family;
        public byte UUID;
    }
    #endregion
}
