/*
 * View model for a page that lists system restore points and lets the user create, restore or
 * delete them through gadget requests. When the gadget shows, a background refresh rebuilds the
 * list: it asks for the count, then requests each entry by index. Each reply is written into
 * shared properties and static fields, and the next step reads them to build one list item.
 * Create, restore and delete each ask for confirmation in a modal dialog and then send a command
 * on a background task. After a successful create or delete, the list is refreshed through the
 * same show handler.
 */
using ZENRATOR;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using System.Threading;
using System.Threading.Tasks;
using SystemBacktrack.Utilities;

namespace SystemBacktrack
{
    [Export("SystemBacktrack.ViewModel")]
    internal class SystemBacktrackViewModel : ViewModelBase, IPartImportsSatisfiedNotification
    {
        [ImportAttribute("Plugin.Gadget", typeof(IGadget))]
        private SystemBacktrackGadget _gadget = null;
        //execute _gadget.GadgetIsShowing event
        public void OnGadgetIsShowing(object sender, EventArgs e)
        {
            // The refresh runs on a worker thread, so the caller returns at once. Every change to
            // the UI collection inside it goes through the dispatcher.
            Task.Run(() => {              
                // One refresh at a time: a show, or the reload after a create or delete, waits
                // for the one still running, so the list and the shared fields stay whole.
                lock (RefreshLock)
                {
                    // The list is reset to just the title and the create button before any
                    // request, so entries from an earlier refresh never stay.
                    _matrix.StartLoadingAnimation();
                    InitialObservableCollection();
                    XElement newCommand = new XElement("Command", "GetSystemRestoreCount");
                    WELTEZARequestResult result = _gadget.SendRequestAndWait(newCommand, new Progress<double>(OnReportProgress));
                    //get real data
                    if (result.Result == true)
                    {
                        UpdateSystemRestorePointCount(result.ReplyXml);
                        // Entries are requested from the highest index down. For example, a count
                        // of "3" sends List-2, List-1 and List-0 in that order. A count of "0"
                        // sends none, and a count that is not a number makes Convert throw inside
                        // the task.
                        for (int i = Convert.ToInt32(strRestorePointCount) - 1; i >= 0; i--)
                        {
                            XElement listCommand = new XElement("SystemRestoreList", "List" + "-" + i.ToString());
                            WELTEZARequestResult listResult = _gadget.SendRequestAndWait(listCommand, new Progress<double>(OnReportProgress));
                            if (listResult.Result == true)
                            {
                                // The reply must be parsed before the item is added, because
                                // ADDObservableCollection reads the fields this call fills. The
                                // lock keeps another refresh from overwriting them in between.
                                UpdateSystemRestoreList(listResult.ReplyXml);
                                ADDObservableCollection();
                            }
                        }
                    }
                    _matrix.StopLoadingAnimation();
                }
            });
        }

        /// <summary>
        /// Any error, such as a missing RestorePointCount element, is swallowed, and the count
        /// keeps its previous value, which is "1" on first use.
        /// </summary>
        public void UpdateSystemRestorePointCount(XElement update)
        {
            if (update != null)
            {
                try {
                    RestorePointCount = update.Element("RestorePointCount").Value;
                    strRestorePointCount = RestorePointCount;
                }
                catch (Exception){}
            }
        }

        /// <summary>
        /// The fields are set in order, so if a later element is missing, the earlier fields are
        /// already updated and the rest keep the values of the previous entry.
        /// </summary>
        public void UpdateSystemRestoreList(XElement update)
        {
            if (update != null)
            {
                try {
                    SequenceNumber = update.Element("SequenceNumber").Value;
                    strSequenceNumber = SequenceNumber;

                    Description = update.Element("Description").Value;
                    strDescription = Description;

                    CreationTime = update.Element("CreationTime").Value;
                    strCreationTime = CreationTime;
                }
                catch (Exception){}
            }
        }

        //execute gadget.GadgetIsHiding event
        private void OnGadgetIsHiding(object sender, EventArgs e)
        {                 
            
        }

        /// <summary>
        /// Host service used here only to start and stop the loading animation around gadget
        /// requests.
        /// </summary>
        [ImportAttribute("IMatrix", typeof(IMatrix))]
        private IMatrix _matrix { get; set; }

    //==========================================
    //name:ObservableCollection
    //type:ObservableCollection<FrameworkElement>
    //purpose:to store control list data   
    //==========================================
        public ObservableCollection<System.Windows.FrameworkElement> ObservableCollection { get; set; }

    //==========================================
    //name:OnImportsSatisfied()
    //purpose:when satisify assign gadget event handles
    //==========================================
        public void OnImportsSatisfied()
        {           
            // MEF calls this once all imports are set, so the gadget is available here to attach
            // the show and hide handlers.
            _gadget.GadgetIsShowing += new EventHandler(OnGadgetIsShowing);
            _gadget.GadgetIsHiding += new EventHandler(OnGadgetIsHiding);  
            //declare, instanciate ObservableCollection<E>
            ObservableCollection = new ObservableCollection<System.Windows.FrameworkElement>();
            // The collection must exist before this call, because InitialObservableCollection
            // clears it, and before any refresh adds to it.
            InitialObservableCollection();            
        }

        //progress status receiver
        private void OnReportProgress(double progress)
        {
        }

        //initial user control
        //tilte,button control
        public void InitialObservableCollection()
        {       
            // Invoke runs synchronously on the UI thread, because the WPF elements built here and
            // the bound collection may only be touched there.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => {
                try 
                { 
                    ObservableCollection.Clear();
                    ResourceDictionary resource = Language.ChangeXAML();
                    System.Windows.Controls.TextBlock txtTitle = new System.Windows.Controls.TextBlock();
                    // The title text comes from the resource dictionary for the current culture.
                    // If the key is missing, the indexer returns null and ToString throws, which
                    // ends in the message box below.
                    txtTitle.Text = resource["LangSystemBacktrackerTital"].ToString();
                    //textBlock屬性
                    txtTitle.TextWrapping = TextWrapping.Wrap;
                    txtTitle.Margin = new Thickness(8, -50, 0, 0);
                    txtTitle.Height = 38;
                    txtTitle.Width = 884;
                    txtTitle.HorizontalAlignment = HorizontalAlignment.Left;
                    txtTitle.VerticalAlignment = VerticalAlignment.Top;
                    Color color = Color.FromRgb(0x18, 0x1B, 0x21);
                    txtTitle.Foreground = new SolidColorBrush(color);
                    txtTitle.FontFamily = new FontFamily("Segoe UI");
                    txtTitle.FontSize = 14.666666666666666;
                    txtTitle.FontWeight = FontWeights.Regular;
                    txtTitle.FontStyle = FontStyles.Normal;
                    ObservableCollection.Add(txtTitle);
                    //button
                    CreateSystemRestoreBtn addRestoreBtn = new CreateSystemRestoreBtn();
                    // Each rebuild creates a new button and attaches the create handler to it, so
                    // one click raises exactly one create flow.
                    addRestoreBtn._vm.CreateEvnet += new System.EventHandler(CreateEventHandler);
                    ObservableCollection.Add(addRestoreBtn);
                }
                catch (Exception e)
                {
                   MessageBox.Show(e.ToString());
                }
            }));
        }

        //change restore point creation time (UTC) to local time
         private DateTime  TranslationToLocalTime(string str)
         {
             // The input must have at least 14 digits, yyyyMMddHHmmss, in UTC. For example,
             // "20161117220415" gives 2016-11-17 22:04:15 UTC.
             //get year 
           
             int year = Convert.ToInt32(str.Substring(0, 4));
             //get month
             int month = Convert.ToInt32(str.Substring(4, 2));
                //get day
             int day = Convert.ToInt32(str.Substring(6, 2));
             // The date parts are clamped to at least 1, and the month to at most 12, so small
             // out-of-range values still make a valid DateTime.
             day = (day < 1) ? 1 : day;
             month = (month < 1) ? 1 : month;
             month = (month > 12) ? 12 : month;
             year = (year < 1) ? 1 : year;
             //get hour minute second
             string HourAndMinAndSec = str.Substring(8, 6);
             string HourAndMinAndSec2 = "";
             try
             {
                 // Parsing as a number drops leading zeros, and this format puts them back. For
                 // example, "041530" becomes 41530, which formats as "04:15:30".
                 HourAndMinAndSec2 = Convert.ToDouble(HourAndMinAndSec).ToString("0#:##:##", System.Globalization.CultureInfo.InvariantCulture);                                                           
             }
             catch (Exception)
             {
             }
              // If the parse above failed, the string is still empty and this Substring throws,
              // which the caller reports.
              int Hour = Convert.ToInt32(HourAndMinAndSec2.Substring(0, 2));
              //get minute
              int min = Convert.ToInt32(HourAndMinAndSec2.Substring(3, 2));
              //get second
              int second = Convert.ToInt32(HourAndMinAndSec2.Substring(6, 2));
              second = second> 59 ? 59 : second;
              second = second < 0? 0 : second;
              min = min > 59 ? 59 : min;
              min = min < 0 ? 0 : min;
              // An hour outside 0–23 becomes 0, while minutes and seconds are clamped to the
              // nearest end of 0–59.
              Hour= (Hour > 23||Hour<0)? 0 : Hour;             
              System.DateTime dt = new System.DateTime(year, month, day, Hour, min, second, System.DateTimeKind.Utc);
              return dt.ToLocalTime();
         }

        //add RestoreCutItem
        public void ADDObservableCollection()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => {
                try
                {
                    // The entry is built from the fields last filled by UpdateSystemRestoreList,
                    // so it must be called only right after that parse.
                    DateTime dt = TranslationToLocalTime(CreationTime);
                    // The date has no zero padding. For example, 7 November 2016 shows as
                    // "2016/11/7".
                    string dayToShow=dt.Year.ToString() + "/" + dt.Month.ToString() + "/" + dt.Day.ToString();
                    // TimeOfDay prints as hh:mm:ss, for example "06:04:15".
                    string HourAndMinAndSec = dt.TimeOfDay.ToString();
                    var restoreItem = new RestorePointModule(Convert.ToInt32(strSequenceNumber), dayToShow, HourAndMinAndSec, strDescription);
                    restoreItem._vm.RestoreEvnet += new System.EventHandler(RestoreEventHandler);
                    // Every item gets both the restore and the delete handler, and the item itself
                    // raises them with itself as sender.
                    restoreItem._vm.DeleteEvnet += new System.EventHandler(DeleteEventHandler);
                    ObservableCollection.Add(restoreItem);
                }
                catch (Exception) { MessageBox.Show(CreationTime); }
            }));
        }
        //when get create restore point button's event it will alarm
        //if confirm this will execut createing restore
        protected void CreateEventHandler(Object sender, EventArgs e)
        {
               //alarm
            try
            { 
            WindowMessage windowMessage = new WindowMessage("LangDoYouCreatePointText");
            windowMessage.Owner = Application.Current.MainWindow;
            // Centres the dialog in the part of the owner that lies 360 units right of its left
            // edge. For example, an owner at Left 0 with Width 1000 and a 400-wide dialog gives
            // 360 + 320 − 200 = 480.
            windowMessage.Left = windowMessage.Owner.Left + 360 + (windowMessage.Owner.Width - 360) / 2 - (windowMessage.Width / 2);
            // The same centring vertically, below a 56-unit top band of the owner.
            windowMessage.Top = windowMessage.Owner.Top + 56 + (windowMessage.Owner.Height - 56) / 2 - (windowMessage.Height / 2);
            // ShowDialog blocks until the dialog closes, so this flag is true exactly while the
            // confirmation is open.
            IsShowDisable = true;
            windowMessage.ShowDialog();
            if (windowMessage.DialogResult == true)
            {
                //Command current restore sys
                //and updata info
               
                Task.Run(() => {
                    _matrix.StartLoadingAnimation();
                    XElement command = new XElement("Command", "CreateSystemRestore");
                    WELTEZARequestResult result = _gadget.SendRequestAndWait(command, new Progress<double>(OnReportProgress));
                    if (result.Result == true)
                    {
                        // After a successful create, the refresh is delayed 5 seconds, and it is
                        // only queued: OnGadgetIsShowing starts its own task and returns at once.
                        Thread.Sleep(5000);
                        OnGadgetIsShowing(null, null);
                    }
                    _matrix.StopLoadingAnimation();
                });
            }
            IsShowDisable = false;
            }
            catch (Exception e1) 
            { 
                MessageBox.Show(e1.ToString());
                _matrix.StopLoadingAnimation();
            }
        }

        //when get restore sys point button's event it will alarm
        //if confirm this will execut restore sys
        protected void RestoreEventHandler(Object sender, EventArgs e)
        {
            try {
                WindowMessage windowMessage = new WindowMessage("LangDoYouRestorePointText");
                windowMessage.Owner = Application.Current.MainWindow;
                windowMessage.Left = windowMessage.Owner.Left + 360 + (windowMessage.Owner.Width - 360) / 2 - (windowMessage.Width / 2);
                windowMessage.Top = windowMessage.Owner.Top + 56 + (windowMessage.Owner.Height - 56) / 2 - (windowMessage.Height / 2);
                IsShowDisable = true;
                windowMessage.ShowDialog();
                if (windowMessage.DialogResult == true)
                {
                    //Command restore sys
                    Task.Run(() => {
                        _matrix.StartLoadingAnimation();                       
                        // The sequence number is taken from the sender's ToString, so the request
                        // is sent as "SequenceNumber-" followed by that text.
                        XElement command = new XElement("SetSystemRestore", "SequenceNumber" + "-" + sender.ToString());
                        //its not responce when restore start up
                        WELTEZARequestResult result = _gadget.SendRequestAndWait(command, new Progress<double>(OnReportProgress));
                        _matrix.StopLoadingAnimation();
                    });
                }
                IsShowDisable = false;
            }
             catch (Exception e1) 
            { 
                MessageBox.Show(e1.ToString());
                _matrix.StopLoadingAnimation();
            }
        }


        /// <summary>
        /// Loads a file-based resource set named by file from the application's base directory and
        /// returns the string for key. Any exception gives an empty string, and a missing key gives
        /// whatever GetString returns for it, which is null.
        /// </summary>
        public string ReadResourceValue(string file, string key)
        {
            string strValue = string.Empty;

            try
            {
                string strpath = AppDomain.CurrentDomain.BaseDirectory;
                System.Resources.ResourceManager resourcemanager =
                System.Resources.ResourceManager.CreateFileBasedResourceManager(file, strpath, null);

                strValue = resourcemanager.GetString(key);
            }
            catch (Exception)
            {
                strValue = string.Empty;
            }

            return strValue;
        }
        //when get delete restore point button's event it will alarm
        //if confirm this will execut delete restore
        protected void DeleteEventHandler(Object sender, EventArgs e)
        {
            try { 
            WindowMessage windowMessage = new WindowMessage("LangDoYouDeletePointText");
            windowMessage.Owner = Application.Current.MainWindow;
            windowMessage.Left = windowMessage.Owner.Left + 360 + (windowMessage.Owner.Width - 360) / 2 - (windowMessage.Width / 2);
            windowMessage.Top = windowMessage.Owner.Top + 56 + (windowMessage.Owner.Height - 56) / 2 - (windowMessage.Height / 2);
            IsShowDisable = true; 
            windowMessage.ShowDialog();
            if (windowMessage.DialogResult == true)
            {
                //Command delete restore sys
                //and updata RestorePointItem
                
                Task.Run(() => {
                    _matrix.StartLoadingAnimation();
                     // Built the same way as the restore command, with a different element name so
                     // the gadget deletes rather than restores.
                     XElement command = new XElement("DeleteSystemRestore", "SequenceNumber" + "-" + sender.ToString());
                     WELTEZARequestResult result = _gadget.SendRequestAndWait(command, new Progress<double>(OnReportProgress));
                     if (result.Result == true)
                     {
                         // A successful delete waits 2 seconds before queuing the refresh, a
                         // shorter wait than after a create.
                         Thread.Sleep(2000);
                         OnGadgetIsShowing(null, null);
                     }
                     _matrix.StopLoadingAnimation();
                });
            }
            IsShowDisable = false; 
            }
             catch (Exception e1) 
            { 
                MessageBox.Show(e1.ToString());
                _matrix.StopLoadingAnimation();
        }
        }
    

    //get RestorePoint IsShowDisable set/get
        private bool _IsShowDisable = false;
        /// <summary>
        /// The setter is private, so only the dialog handlers change it. It raises a change notice
        /// only when the value actually changes.
        /// </summary>
        public bool IsShowDisable
        {
            get
            {
                return _IsShowDisable;
            }
            private set
            {
                if (_IsShowDisable != value)
                {
                    _IsShowDisable = value;
                    NotifyPropertyChanged("IsShowDisable");
                }
            }
        }


        #region SequenceNumber + Description + CreationTime
        //get RestorePoint sequenceNumber set/get
        private string _SequenceNumber = "";
        /// <summary>
        /// This property and the two below hold the fields of the entry last parsed. Like the
        /// count, they notify bindings only on a real change.
        /// </summary>
        public string SequenceNumber
        {
            get
            {
                return _SequenceNumber;
            }

            private set
            {
                if (_SequenceNumber != value)
                {
                    _SequenceNumber = value;
                    NotifyPropertyChanged("SequenceNumber");
                }
            }
        }

        //get RestorePoint description set/get
        private string _Description = "";
        public string Description
        {
            get
            {
                return _Description;
            }

            private set
            {
                if (_Description != value)
                {
                    _Description = value;
                    NotifyPropertyChanged("Description");
                }
            }
        }

        //get RestorePoint creationTime set/get
        private string _CreationTime = "";
        public string CreationTime
        {
            get
            {
                return _CreationTime;
            }

            private set
            {
                if (_CreationTime != value)
                {
                    _CreationTime = value;
                    NotifyPropertyChanged("CreationTime");
                }
            }
        }

        //get RestorePoint count set/get
        private string _RestorePointCount = "";
        /// <summary>
        /// Kept as text. The refresh loop reads the numeric value from the static copy.
        /// </summary>
        public string RestorePointCount
        {
            get
            {
                return _RestorePointCount;
            }

            private set
            {
                if (_RestorePointCount != value)
                {
                    _RestorePointCount = value;
                    NotifyPropertyChanged("RestorePointCount");
                }
            }
        }
        /// <summary>
        /// These static copies are shared by every instance and used when a list item is built.
        /// Their initial values apply until the first reply is parsed.
        /// </summary>
        private static string strSequenceNumber = "0";
        private static string strDescription = "BRIVERIA";
        private static string strCreationTime = "201611172204";

        private static string strRestorePointCount = "1";
        /// <summary>
        /// Static, so refreshes from all instances and from the create and delete flows run one at
        /// a time.
        /// </summary>
        private static readonly object RefreshLock = new object();
        #endregion
        public SystemBacktrackViewModel()
        {
        }
    }
}
