/*
 * View model for a gadget that reads and changes three restriction switches, a DirectX hook switch
 * and a lock screen timeout through XML commands sent with SendRequestAndWait. OnShow loads the
 * current values with GetSetting and records them in the _final fields, which hold the last
 * confirmed state. The bindable properties hold the user's edits, and every edit recomputes
 * IsListChanged against the _final fields. Apply sends SetSetting with only the changed items,
 * commits the ones the reply confirms and rolls back the ones it rejects. It then raises an event
 * that the view turns into a message box.
 */
using System;
using System.Windows.Input;
using System.Windows.Controls;
using System.ComponentModel;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Windows;
using ZENRATOR;
using Mvvm;
using Common;
using SystemRestriction.Page;

namespace SystemRestriction
{
    public class SystemRestriction : GadgetBase, INotifyPropertyChanged, ISecurityGuardGadget
    {
        #region Getter/Setter
        /// <summary>
        /// Called with true before applying and with false afterwards. The false call also runs
        /// when applying throws, because the exception is caught first.
        /// </summary>
        public Action<bool> maskCallback;
        /// <summary>
        /// Starts at index 2, the same as _selectedIndex, whose timeout value is "3".
        /// </summary>
        private int _finalSelectTimeoutIndex = 2;
        private bool _finalLockScreenStatus;
        private bool _finalRegistryToolStatus;
        private bool _finalSystemTimeStatus;
        private bool _finalD3dHookStatus;
        /// <summary>
        /// ApplyClick sets MessageBoxType before raising either event, and the view reads it when
        /// it builds the dialog.
        /// </summary>
        public MsgBoxParameters MsgBoxArgument;

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public event EventHandler MessageBoxCalled;
        public event EventHandler RestartMessageBoxCalled;
        #region ISecurityGuardGadget implementation
        public bool Authenticate()
        {
            return true;
        }
        #endregion
        /// <summary>
        /// The command parameter is ignored.
        /// </summary>
        private void ApplyClick(object obj)
        {
            bool isSettingChanged = false;
            IsApplying = true;
            MatrixService.StartLoadingAnimation();
            if (maskCallback != null)
                maskCallback(true);
            // The restart check is computed before applying, because a successful SetSetting
            // copies the edits into the _final fields and the comparison would then be false. A
            // timeout change alone does not trigger the restart message.
            try
            {
                // if system time setting is changed, device needs restart to apply it
                isSettingChanged |= (_finalSystemTimeStatus != IsSystemTime);
                // if lock screen setting is changed, device needs restart to apply it
                isSettingChanged |= (_finalLockScreenStatus != IsLockScreen);

                if (ApplyCurrentSystemRestrictionList())
                {
                    if (isSettingChanged)
                    {
                        MsgBoxArgument.MessageBoxType = MessageBoxType.MB_OK;
                        // Both events are raised without a null check. The view subscribes in its
                        // Loaded handler; without a subscriber the call throws, the catch swallows
                        // it, and IsListChanged keeps its value.
                        RestartMessageBoxCalled(this, EventArgs.Empty);
                    }
                    else
                    {
                        MsgBoxArgument.MessageBoxType = MessageBoxType.MB_OK;
                        MessageBoxCalled(this, EventArgs.Empty);
                    }
                    // On failure, ApplyCurrentSystemRestrictionList has already set IsListChanged
                    // to true.
                    IsListChanged = false;
                }
            }
            catch (Exception) { }
            if (maskCallback != null)
                maskCallback(false);
            MatrixService.StopLoadingAnimation();
            IsApplying = false;
        }

        private bool ApplyCurrentSystemRestrictionList()
        {

            // SetSetting also returns false when the request itself fails or the reply cannot be
            // read.
            if (!SetSetting())
            {
                System.Windows.MessageBox.Show("You set system restricion fail");
                // Forced to true regardless of what the rollbacks in SetSetting left, so the edits
                // still count as pending.
                IsListChanged = true;
                return false;
            }
            return true;

        }

        #region (ICommand) ApplyClickCommand
        public ICommand ApplyClickCommand
        {
            get
            {
                // Created once on first read and reused afterwards.
                if (_applyClickCommand != null)
                    return _applyClickCommand;
                else
                    return _applyClickCommand = new RelayCommand<object>(ApplyClick);
            }
        }
        #endregion
        public bool IsApplying {
            get { return _isApplying; }
            private set {
                if(_isApplying != value) {
                    _isApplying = value;
                    OnPropertyChanged("IsApplying");
                }
            }
        }
        private bool _isApplying = false;
        public bool IsListChanged {
            get { return _isListChanged; }
            set {
                if (_isListChanged != value) {
                    _isListChanged = value;
                    OnPropertyChanged("IsListChanged");
                }
            }
        }
        /// <summary>
        /// Starts as true and stays so until a GetSetting reply has been read.
        /// </summary>
        private bool _isListChanged = true;

        /// <summary>
        /// Each edit setter raises PropertyChanged only on a real change and then recomputes
        /// IsListChanged.
        /// </summary>
        public bool IsLockScreen {
            get { return _isLockScreen; }
            set {
                if (_isLockScreen != value) {
                    _isLockScreen = value;
                    OnPropertyChanged("IsLockScreen");
                    UpdateIsListChanged();
                } 
            }
        }
        public bool IsDirectX3D
        {
            get { return _isDirectX3D; }
            set
            {
                if (_isDirectX3D != value)
                {
                    _isDirectX3D = value;
                    OnPropertyChanged("IsDirectX3D");
                    UpdateIsListChanged();
                }
            }
        }
        public bool IsRegistryEditor {
            get { return _isRegistryEditor; }
            set {
                if (_isRegistryEditor != value) {
                    _isRegistryEditor = value;
                    OnPropertyChanged("IsRegistryEditor");
                    UpdateIsListChanged();
                } 
            }
        }
        public bool IsSystemTime {
            get { return _isSystemTime; }
            set {
                if (_isSystemTime != value) {
                    _isSystemTime = value;
                    OnPropertyChanged("IsSystemTime");
                    UpdateIsListChanged();
                } 
            }
        }
        /// <summary>
        /// Index into the nine-entry timeout table. Any int is accepted, and an unknown index maps
        /// to "3".
        /// </summary>
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                if (value != _selectedIndex)
                {
                    _selectedIndex = value;
                    OnPropertyChanged("SelectedIndex");
                    UpdateIsListChanged();
                }
            }
        } 
        private RelayCommand<object> _applyClickCommand;
        private bool _isLockScreen;
        private bool _isDirectX3D;
        private bool _isRegistryEditor;
        private bool _isSystemTime;
        private object _view;
        private int _selectedIndex = 2;
        /// <summary>
        /// Replaced in Init by the current UI culture name.
        /// </summary>
        private string _currMUIUri = "en-US";
        #endregion

        #region implement IGadget interface
        public override string AppName { get { return ("SystemRestriction"); } }

        public override Version AppVersion { get { return (new Version(0, 1, 0, 0)); } }

        public override string AppContractName { get { return ("SystemRestriction"); } }

        public override int AppID { get { return (21); } }

        public override GadgetGroupID GroupID { get { return (GadgetGroupID.SecurityGuard); } }

        public override int Order { get { return (6); } }

        public override object MainPage { get { return (_view); } }

        /// <summary>
        /// Creates the view with this object as its DataContext.
        /// </summary>
        public override bool Init(IMatrix matrixService)
        {
            _currMUIUri = MultiLanguage.GetCurrentUICultureName();
            this.MatrixService = matrixService;
            _view = new SystemRestrictionView(this);
            return true;
        }
        
        /// <summary>
        /// For a culture other than en-US, this merges the assembly's string/&lt;culture&gt;.xaml
        /// dictionary and removes the first merged dictionary whose Source contains "en-US". If
        /// loading fails, the exception from setting Source is swallowed before Add, so nothing is
        /// merged.
        /// </summary>
        public void ChangeLanguage(ResourceDictionary pageResource)
        {
            if (_currMUIUri != "en-US")
            {
                try
                {
                    Uri uri = new Uri("pack://application:,,,/SystemRestriction;component/string/" + _currMUIUri + ".xaml");
                    ResourceDictionary rd = new ResourceDictionary();
                    rd.Source = uri;
                    pageResource.MergedDictionaries.Add(rd);
                    for (int i = 0; i < pageResource.MergedDictionaries.Count; i++)
                    {
                        if (pageResource.MergedDictionaries[i].Source != null)
                        {
                            string dictName = pageResource.MergedDictionaries[i].Source.ToString();
                            if (pageResource.MergedDictionaries[i].Source != null)
                            {
                                if (dictName.Contains("en-US"))
                                {
                                    pageResource.MergedDictionaries.RemoveAt(i);
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Each show re-reads the device state and overwrites unapplied edits for every element
        /// present in the reply.
        /// </summary>
        public override bool OnShow()
        {
            GetSystemRestrictionInfo();
            return true;
        }
        #endregion
        public SystemRestriction():base(){
            MsgBoxArgument = new MsgBoxParameters();
        }
        #region Public Definitions
        /// <summary>
        /// A timeout change counts only while the lock screen is on, matching what SetSetting
        /// sends.
        /// </summary>
        private void UpdateIsListChanged()
        {
            // With the lock screen on and the index moved from 2 to 4, the result is true. With
            // the lock screen off and only the index moved, the result is false.
            IsListChanged = (_finalLockScreenStatus != IsLockScreen)
                || ((IsLockScreen) && (SelectedIndex != _finalSelectTimeoutIndex))
                || (IsRegistryEditor != _finalRegistryToolStatus)
                || (IsDirectX3D != _finalD3dHookStatus)
                || (IsSystemTime != _finalSystemTimeStatus);
        }

        private void GetSystemRestrictionInfo()
        {
            XElement cmdXml = new XElement("Command");
            cmdXml.SetAttributeValue("Name", "GetSetting");
            XElement respXml = null;

            // When Result is false, no property is touched and IsListChanged keeps its value.
            WELTEZARequestResult reqResult = base.SendRequestAndWait(cmdXml);

            if (reqResult.Result)
            {
                respXml = reqResult.ReplyXml;

                try
                {
                    XElement settingElement;
                    settingElement = respXml.Element("LockScreen");

                    if (settingElement != null)
                    {
                        // "true" matches in any letter case, and every other text counts as false.
                        IsLockScreen = (settingElement.Value.ToUpper() == "TRUE");
                        _finalLockScreenStatus = IsLockScreen;
                        // A LockScreen element without a Timeout attribute throws here. The catch
                        // then skips every later element and the reset of IsListChanged.
                        SetLockscreenIndex(settingElement.Attribute("Timeout").Value);
                        _finalSelectTimeoutIndex = SelectedIndex;

                    }
                    settingElement = respXml.Element("Hook");
                    if (settingElement != null)
                    {
                        IsDirectX3D = (settingElement.Value.ToUpper() == "TRUE");
                        _finalD3dHookStatus = IsDirectX3D;
                    }
                    settingElement = respXml.Element("RegistryEditor");
                    if (settingElement != null)
                    {
                        IsRegistryEditor = (settingElement.Value.ToUpper() == "TRUE");
                        _finalRegistryToolStatus = IsRegistryEditor;
                    }
                    settingElement = respXml.Element("SystemTime");
                    if (settingElement != null)
                    {
                        IsSystemTime = (settingElement.Value.ToUpper() == "TRUE");
                        _finalSystemTimeStatus = IsSystemTime;
                    }
                    // Needed because each setter above ran UpdateIsListChanged before its _final
                    // field was assigned, which could have left it true.
                    IsListChanged = false;
                }
                catch (Exception) { }


            }//END OF Result
        }

        private bool SetSetting()
        {

            XElement cmdXml = new XElement("Command");
            cmdXml.SetAttributeValue("Name", "SetSetting");
            bool isSuccess = false;
            // The lock screen element is sent when on/off changed or, while on, when the timeout
            // changed. With the lock screen off, a timeout change alone sends nothing. With no
            // changes at all, the command is still sent with no child elements.
            if ((IsLockScreen != _finalLockScreenStatus)
                || ((IsLockScreen) && (SelectedIndex != _finalSelectTimeoutIndex)))
            {
                int lockscreenTime = 0;
                // The parse cannot fail, because GetLockscreenTimeValue returns digits for any
                // index.
                lockscreenTime = int.Parse(GetLockscreenTimeValue(SelectedIndex));
                // A bool content is written as "true" or "false".
                XElement elementLockScreen = new XElement("Lockscreen", IsLockScreen);
                elementLockScreen.SetAttributeValue("Timeout", lockscreenTime);
                cmdXml.Add(elementLockScreen);
            }

            if ((IsDirectX3D != _finalD3dHookStatus))
            {

                XElement elementD3dHook = new XElement("D3dhook", IsDirectX3D);
                cmdXml.Add(elementD3dHook);
            }
            if ((IsRegistryEditor != _finalRegistryToolStatus))
            {
                XElement elementRegistryEditor = new XElement("RegistryEditor", IsRegistryEditor);
                cmdXml.Add(elementRegistryEditor);
            }
            if ((IsSystemTime != _finalSystemTimeStatus))
            {
                XElement elementSystemTime = new XElement("SystemTime", IsSystemTime);
                cmdXml.Add(elementSystemTime);
            }

            // An item missing from the reply is neither committed nor rolled back, and it does not
            // count as a failure.
            bool isAllSuccess = true;
            XElement respXml = null;

            WELTEZARequestResult reqResult = base.SendRequestAndWait(cmdXml);

            if (reqResult.Result)
            {
                respXml = reqResult.ReplyXml;
                try
                {
                    XElement settingElement;
                    // Reply elements are read under different names from those sent: LockScreen
                    // for Lockscreen and Directx for D3dhook.
                    settingElement = respXml.Element("LockScreen");
                    if (settingElement != null)
                    {
                        if (settingElement.Value == "Success")
                        {
                            _finalLockScreenStatus = IsLockScreen;
                            _finalSelectTimeoutIndex = SelectedIndex;
                        }
                        else
                        {
                            // The rollback goes through the setters, which raise PropertyChanged
                            // and recompute IsListChanged.
                            IsLockScreen = _finalLockScreenStatus;
                            SelectedIndex = _finalSelectTimeoutIndex;
                            isAllSuccess = false;
                        }
                    }
                    
                    settingElement = respXml.Element("RegistryEditor");
                    if (settingElement != null)
                    {
                        if (settingElement.Value == "Success")
                        {
                            _finalRegistryToolStatus = IsRegistryEditor;
                        }
                        else
                        {
                            IsRegistryEditor = _finalRegistryToolStatus;
                            isAllSuccess = false;
                        }
                    }
                    settingElement = respXml.Element("SystemTime");
                    if (settingElement != null)
                    {
                        if (settingElement.Value == "Success")
                        {
                            _finalSystemTimeStatus = IsSystemTime;
                        }
                        else
                        {
                            IsSystemTime = _finalSystemTimeStatus;
                            isAllSuccess = false;
                        }
                    }
                    settingElement = respXml.Element("Directx");
                    if (settingElement != null)
                    {
                        if (settingElement.Value == "Success")
                        {
                            _finalD3dHookStatus = IsDirectX3D;
                        }
                        else
                        {
                            IsDirectX3D = _finalD3dHookStatus;
                            isAllSuccess = false;
                        }
                    }
                    // isSuccess stays false if the request failed or reading the reply threw.
                    isSuccess = isAllSuccess;
                }
                catch (Exception) { }
                
            }//END OF Result
            return isSuccess;
        }

        #endregion

        #region lockscreen
        /// <summary>
        /// Set the index via the the value of the string.
        /// </summary>
        /// <param name="lockscreenTime">123(second)</param>
        private void SetLockscreenIndex(string lockscreenTime)
        {
            // For example, "10" selects index 4. Null or any unlisted text falls through to index
            // 2.
            if (lockscreenTime == "1") { SelectedIndex = 0; return; }
            if (lockscreenTime == "2") { SelectedIndex = 1; return; }
            if (lockscreenTime == "3") { SelectedIndex = 2; return; }
            if (lockscreenTime == "5") { SelectedIndex = 3; return; }
            if (lockscreenTime == "10") { SelectedIndex = 4; return; }
            if (lockscreenTime == "15") { SelectedIndex = 5; return; }
            if (lockscreenTime == "20") { SelectedIndex = 6; return; }
            if (lockscreenTime == "25") { SelectedIndex = 7; return; }
            if (lockscreenTime == "30") { SelectedIndex = 8; return; }
            SelectedIndex = 2;
        }

        /// <summary>
        /// Get the value of the string via the index
        /// </summary>
        /// <param name="lockscreenSelectedIndex">index 0,1,2 ...</param>
        /// <returns>return 123(seconds)</returns>
        private string GetLockscreenTimeValue(int lockscreenSelectedIndex)
        {
            // The inverse of SetLockscreenIndex: index 4 gives "10", which SetSetting parses to
            // 10. Out-of-range indexes give "3".
            string timeoutValue = string.Empty;
            switch (lockscreenSelectedIndex)
            {
                case 0:
                    timeoutValue = "1";
                    break;
                case 1:
                    timeoutValue = "2";
                    break;
                case 2:
                    timeoutValue = "3";
                    break;
                case 3:
                    timeoutValue = "5";
                    break;
                case 4:
                    timeoutValue = "10";
                    break;
                case 5:
                    timeoutValue = "15";
                    break;
                case 6:
                    timeoutValue = "20";
                    break;
                case 7:
                    timeoutValue = "25";
                    break;
                case 8:
                    timeoutValue = "30";
                    break;
                default:
                    timeoutValue = "3";
                    break;
            }
            return timeoutValue;
        }
        #endregion

        public void SetMaskActionCallback(Action<bool> callback)
        {
            // Replaces any earlier callback. Null turns the mask calls off.
            maskCallback = callback;
        }
    }
}
