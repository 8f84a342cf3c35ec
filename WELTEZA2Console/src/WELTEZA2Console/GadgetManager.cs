/*
 * Finds plugin gadget DLLs beside the entry executable, checks them in a separate AppDomain, then
 * loads the accepted ones and places their gadgets into a group tree supplied by the caller. Init
 * must run first. It stores the matrix, the group collection and the service list, then calls
 * LoadGadgets. LoadGadgets asks GetValidGadgetAssemblies to fill each service entry's FilePath
 * through GadgetValidator, then creates the IGadget types found in each file that got a path.
 * AddGadget files each gadget under a group keyed by its GroupID, initialises it with the matrix,
 * and records the default gadget and the Security Guard's sub-gadget list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using ZENRATOR;

namespace WELTEZA2Console
{
    /// <summary>
    /// Holds state that Init fills once; the other public members assume Init has run, since
    /// _groupList is null until then.
    /// </summary>
    class GadgetManager
    {
        /// <summary>
        /// Only these four group IDs can get a new group in AddGadget. A gadget whose GroupID is
        /// not listed here, and that has no existing group with the same numeric ID, is logged and
        /// dropped.
        /// </summary>
        Dictionary<GadgetGroupID, string> GroupIdList = new Dictionary<GadgetGroupID, string> {
        { GadgetGroupID.ProductivityKit  , "PRODUCTIVITY KIT" },
        { GadgetGroupID.SecurityManagement  , "SECURITY MANAGEMENT" },
        { GadgetGroupID.Tools  , "Tools" },
        { GadgetGroupID.Others  , "Others" }
        };

        /// <summary>
        /// Supplied by the caller in Init; this class adds and removes groups and items in that
        /// same collection rather than replacing it.
        /// </summary>
        ObservableCollection<GroupItem> _groupList;
        /// <summary>
        /// Every gadget placed in a group; GetGadgetInstance searches this list first.
        /// </summary>
        List<IGadget>                   _gadgetList = new List<IGadget>();
        /// <summary>
        /// Replaced twice: first by Init with the caller's list, then by GetValidGadgetAssemblies
        /// with the validator's list, which carries the FilePath values it set.
        /// </summary>
        List<ServiceValidGadget>        _serviceValidGadgetList = new List<ServiceValidGadget>();
        /// <summary>
        /// Returns the current list object, which AddGadget may swap for the Security Guard
        /// gadget's own list, so a reference kept earlier by a caller can go stale.
        /// </summary>
        public List<IGadget> SGadgetList
        {
            get
            {
                return _sgadgetList;
            }
        }
        List<IGadget> _sgadgetList = new List<IGadget>();
        IMatrix _matrix;
        /// <summary>
        /// Stays null until an item whose Name is "System Information" is added; if several are
        /// added, the last one wins.
        /// </summary>
        GadgetItem defaultShownGadget;

        /// <summary>
        /// Loading runs synchronously inside this call, so groups and items are already in
        /// groupList when Init returns.
        /// </summary>
        public void Init(
            IMatrix matrix,
            ObservableCollection<GroupItem> groupList,
           List<ServiceValidGadget> serviceValidGadgetList
        )
        {
            this._matrix = matrix;
            this._groupList = groupList;
            this._serviceValidGadgetList = serviceValidGadgetList;
            LoadGadgets();
        }

        /// <summary>
        /// Searches the main list before the Security Guard's sub-gadgets, so a contract name found
        /// in both returns the main one; returns null when neither list has it.
        /// </summary>
        public IGadget GetGadgetInstance(string gadgetName)
        {
            IGadget found = _gadgetList.Find(gadget => gadget.AppContractName == gadgetName);

            if (found == null)
            {
                found = _sgadgetList.Find(gadget => gadget.AppContractName == gadgetName);
            }

            return found;
        }

        public GadgetItem GetDefaultShownGadget()
        {
            return defaultShownGadget;
        }

        /// <summary>
        /// Each failure is logged and the loop continues, so one failing gadget does not stop the
        /// others from uninstalling.
        /// </summary>
        public void OnUninstallGadgets()
        {
            foreach (GroupItem group in _groupList)
            {
                foreach (GadgetItem g in group.Children)
                {
                    try
                    {
                        g.IGadgetObject.OnUnInstall();
                    }
                    catch (Exception ex)
                    {
                        Logger.log_error("Exception when uninstall gadget - " + g.IGadgetObject.AppName + ", " + ex.Message, 0, "GadgetManager", "OnUninstallGadgets");
                    }
                }
            }

        }

        /// <summary>
        /// Removes only the first item whose AppName is "Security Guard", from its group and from
        /// _gadgetList. _sgadgetList is left unchanged, so its sub-gadgets stay reachable through
        /// GetGadgetInstance.
        /// </summary>
        public void HideSecurityGuardImmediately()
        {
            foreach (GroupItem group in _groupList)
            {
                foreach (GadgetItem g in group.Children)
                {
                    try
                    {
                        if (g.IGadgetObject.AppName == "Security Guard")
                        {
                            // Removing from the collection being enumerated would make the next
                            // iteration throw; returning right after the removal keeps that from
                            // happening.
                            group.Children.Remove(g);
                            this._gadgetList.Remove(g.IGadgetObject);
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.log_error("Exception when HideSecurityGuardImmediately - " + g.IGadgetObject.AppName + ", " + ex.Message, 0, "GadgetManager", "HideSecurityGuardImmediately");
                    }
                }
            }

        }

        /// <summary>
        /// Appends a group named "Test" with ID 0 holding a single DummyPage item, without calling
        /// Init on that gadget.
        /// </summary>
        void LoadDefaultGadget()
        {
            IGadget testGadget = new DummyPage();

            GroupItem defaultGroup = new GroupItem("Test", 0);
            _groupList.Add(defaultGroup);

            GadgetItem defaultGadget = new GadgetItem(testGadget);
            defaultGroup.Children.Add(defaultGadget);
        }

        /// <summary>
        /// Errors are caught at two levels: a failing entry is logged and skips only itself, and a
        /// failure outside the loop leaves the tree partly built.
        /// </summary>
        void LoadGadgets()
        {
            try
            {
                // Called for its side effect: it replaces _serviceValidGadgetList with entries
                // whose FilePath points at validated DLLs.
                GetValidGadgetAssemblies();
                // When any entry has the contract name "SecurityGuard", every entry whose group
                // name is "SecurityGuard" is skipped below.
                bool hasGuardContract = _serviceValidGadgetList.Exists(f => f.ContractName == "SecurityGuard");

                // Entries load in ascending Order, e.g. Orders 3, 1, 2 load as 1, 2, 3, which
                // decides the order gadgets are appended within their groups.
                foreach (var serviceGadget in _serviceValidGadgetList.OrderBy(f => f.Order).ToList())
                {

                    try
                    {
                        if (serviceGadget.GroupName == "SecurityGuard" && hasGuardContract)
                        {
                            continue;
                        }

                        // An entry with no matching validated file keeps a null FilePath and loads
                        // nothing.
                        if (serviceGadget.FilePath != null)
                        {


                            //load all possible IGadget type objects
                            foreach (Type type in Assembly.LoadFrom(serviceGadget.FilePath).GetTypes())
                            {
                                // Every concrete IGadget type in the file is created, not only the
                                // one that set the path. LoadFrom brings the assembly into the
                                // current domain.
                                if (type != typeof(IGadget)
                                    && type != typeof(GadgetBase)
                                    && typeof(IGadget).IsAssignableFrom(type))
                                {

                                    IGadget gadget = null;
                                    try
                                    {
                                        // Abstract types, or types without a public parameterless
                                        // constructor, fail here; the exception is swallowed and
                                        // the null result is logged as a warning below.
                                        gadget = Activator.CreateInstance(type) as IGadget;
                                    }
                                    catch (Exception)
                                    {
                                    }

                                    if (gadget != null)
                                    {
                                        AddGadget(gadget);
                                    }
                                    else
                                    {
                                        Logger.log_warning("Failed to plugin - " + Path.GetFileName(serviceGadget.FilePath), "GadgetManager", "LoadGadgets");
                                    }
                                }
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        // A failing file or AddGadget call skips the rest of this entry's types,
                        // but later entries still load.
                        Logger.log_error(ex.Message, 1, "GadgetManager", "LoadGadgets");
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Matches a group by comparing its ID to the gadget's numeric GroupID, so groups already
        /// in the caller's collection are reused.
        /// </summary>
        void AddGadget(IGadget gadget)
        {
            GroupItem group = _groupList.Where(g => g.ID == (int)gadget.GroupID).FirstOrDefault();
            if (group == null)
            {
                if (GroupIdList.ContainsKey(gadget.GroupID))
                {
                    string groupName = GroupIdList[gadget.GroupID];

                    group = new GroupItem(groupName, (int)gadget.GroupID);

                    // The productivity group always goes on top: if Tools was created first, the
                    // kit group is inserted at index 0 ahead of it.
                    if (groupName == "PRODUCTIVITY KIT")
                    {
                        _groupList.Insert(0, group);
                    }
                    else
                    {
                        _groupList.Add(group);
                    }

                }
                else
                {
                    // With no group, the gadget is neither initialised nor recorded.
                    Logger.log_debug("Unknown Gadget Group, ignore - " + gadget.AppName, 1, "GadgetManager", "AddGadget");
                }


            }

            if (group != null)
            {
                GadgetItem newGadget = new GadgetItem(gadget);
                // Init runs before the item joins its group, so the gadget already holds the
                // matrix when it becomes visible.
                gadget.Init(_matrix);

                // Matched on the item's Name, while the Security Guard test below reads AppName
                // from the gadget.
                if (newGadget.Name == "System Information")
                {
                    defaultShownGadget = newGadget;
                }
                else if (gadget.AppName == "Security Guard")
                {

                    try
                    {
                        // The property is looked up by name on the runtime type. Unless it returns
                        // a List<IGadget>, _sgadgetList keeps its previous list, and any exception
                        // is swallowed.
                        PropertyInfo propSG = gadget.GetType().GetProperty("SGadgetList");

                        if (propSG != null)
                        {
                            var value = propSG.GetValue(gadget) as List<IGadget>;

                            if (value != null)
                            {
                                _sgadgetList = value;
                            }
                        }
                    }
                    catch (Exception)
                    {

                    }
                }

                group.Children.Add(newGadget);
                _gadgetList.Add(gadget);
            }
        }

        /// <summary>
        /// Runs inside the validation AppDomain; deriving from MarshalByRefObject lets
        /// GetValidGadgetAssemblies call it through a proxy across the domain boundary.
        /// </summary>
        class GadgetValidator : MarshalByRefObject
        {
            AssemblyName _sdkName;
            public string Message { get; private set; }
            /// <summary>
            /// Returns -1, setting Message, when the file does not reference the SDK assembly with
            /// exactly the same full name. Otherwise it returns 2 when the first IGadget type is a
            /// security guard gadget, 1 for any other IGadget type, and 0 when there is none.
            /// </summary>
            public int Validate(string filename)
            {
                int ret = 0;
                // LoadFile loads into this validation domain, so the file is released when that
                // domain is unloaded.
                Assembly testedAssembly = Assembly.LoadFile(filename);

                AssemblyName asmTarget = null;
                try
                {
                    // First throws when no reference has the SDK's simple name; the catch then
                    // leaves asmTarget null.
                    asmTarget = testedAssembly.GetReferencedAssemblies().First((AssemblyName asmName) =>
                        {
                            return asmName.Name == _sdkName.Name;
                        });
                }
                catch (Exception)
                {
                }

                // The full-name comparison includes version, culture and public key token. For
                // example, a plugin built against another SDK version returns -1, and the message
                // shows both names.
                if (asmTarget == null || asmTarget.ToString() != _sdkName.ToString())
                {
                    Message = "Failed to load " + Path.GetFileName(filename) + ", the reference SDK is difference.\r\n\tCurrent == " + _sdkName.ToString();
                    if (asmTarget != null)
                    {
                        Message += "\r\n\tPlugin  == " + asmTarget.ToString();
                    }
                    return -1;
                }


                Type[] types = testedAssembly.GetTypes();
                foreach (Type type in types)
                {
                    if (type != typeof(IGadget)
                        && type != typeof(GadgetBase)
                        && typeof(IGadget).IsAssignableFrom(type))
                    {

                        IGadget gadget = null;

                        try
                        {
                            gadget = Activator.CreateInstance(type) as IGadget;
                            // Every service entry with this contract name gets the file path. If
                            // creation fails, no path is set, but the type still counts below.
                            string contractName = gadget.AppContractName;
                            foreach (var it in ValidatorServiceValidGadgetList)
                            {
                                if (it.ContractName == contractName)
                                {
                                    it.FilePath = filename;
                                }
                            }
                        }
                        catch (Exception)
                        {

                        }
                        // Only the first qualifying type decides the result, since both branches
                        // break.
                        if (typeof(ISecurityGuardGadget).IsAssignableFrom(type))
                        {
                            ret = 2;
                            break;
                        }
                        else
                        {
                            ret = 1;
                            break;
                        }
                    }
                }
                return ret;
            }


            public void SetTargetSDKInfo(AssemblyName sdkName)
            {
                _sdkName = sdkName;
            }

            /// <summary>
            /// Starts empty and is swapped for the caller's list; GetServiceValidGadgetList hands
            /// back the list holding the paths set by Validate.
            /// </summary>
            List<ServiceValidGadget> ValidatorServiceValidGadgetList = new List<ServiceValidGadget>();
            public void SetServiceValidGadgetList(List<ServiceValidGadget> svgList)
            {
                ValidatorServiceValidGadgetList = svgList;
            }
            public List<ServiceValidGadget> GetServiceValidGadgetList()
            {
                return ValidatorServiceValidGadgetList;
            }
        }

        /// <summary>
        /// Returns paths of accepted plugin DLLs; guard DLLs are added only when no accepted path
        /// contains "SecurityGuard".
        /// </summary>
        List<string> GetValidGadgetAssemblies()
        {
            List<string> validDlls = new List<string>();
            List<string> validGuardDlls = new List<string>();

            AssemblyName sdkName = null;
            try
            {
                // First throws when WELTEZACommon is not loaded; sdkName then stays null.
                sdkName = AppDomain.CurrentDomain.GetAssemblies().First(asm =>
                   {
                       return asm.GetName().Name == "WELTEZACommon";
                   }).GetName();

            }
            catch (Exception)
            {
            }

            // A separate domain lets the DLLs opened for checking be released by unloading it,
            // instead of staying loaded in this domain.
            AppDomain validationDomain = AppDomain.CreateDomain("GadgetValidation");
            // The validator type lives in the entry assembly, so the new domain loads that
            // assembly to create it, and this side receives a proxy.
            GadgetValidator validator = validationDomain.CreateInstanceFromAndUnwrap(
                Assembly.GetEntryAssembly().Location,
                typeof(GadgetValidator).FullName
                ) as GadgetValidator;

            validator.SetTargetSDKInfo(sdkName);
            validator.SetServiceValidGadgetList(_serviceValidGadgetList);
            // The domain is unloaded even when the enumeration throws, for example on a subfolder
            // that cannot be read.
            try
            {
                // Searches the executable's folder and all of its subfolders for DLLs.
                foreach (string dllFile in Directory.EnumerateFiles(
                    Path.GetDirectoryName(Assembly.GetEntryAssembly().Location),
                    "*.dll",
                    SearchOption.AllDirectories
                    ))
                {
                    // Lowercasing the whole path makes this match case-insensitive, so the SDK
                    // assembly itself is never validated.
                    if (dllFile.ToLower().Contains("weltezacommon.dll"))
                        continue;

                    try
                    {
                        int nRet = validator.Validate(dllFile);

                        if (nRet == 1)
                        {
                            validDlls.Add(dllFile);
                        }
                        else if (nRet == 2)
                        {
                            validGuardDlls.Add(dllFile);
                        }
                        else if (nRet == -1)
                        {
                            Logger.log_error(validator.Message, 1, "GadgetManager", "GetValidGadgetAssemblies");
                        }
                    }
                    catch (BadImageFormatException ex)
                    {
                        // One specific HResult is ignored without logging; every other bad-image
                        // error is logged.
                        if (ex.HResult != -2146234344)
                        {
                            Logger.log_error(ex.Message, 1, "GadgetManager", "GetValidGadgetAssemblies");
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.log_error(ex.Message, 1, "GadgetManager", "GetValidGadgetAssemblies");
                    }
                }
                // Read before the domain is unloaded, while the validator proxy can still be
                // called.
                _serviceValidGadgetList = validator.GetServiceValidGadgetList();
            }
            finally
            {
                AppDomain.Unload(validationDomain);
            }
            GC.Collect();


            // For example, accepted paths [A.dll, SecurityGuardX.dll] keep the guard DLLs out,
            // while [A.dll, B.dll] appends them; the match is case-sensitive.
            if (validDlls.Find(gadget => gadget.IndexOf("SecurityGuard") >= 0) == null)
            {
                validDlls.AddRange(validGuardDlls);
            }

            return validDlls;
        }


    }

    /// <summary>
    /// Each setter raises a change notification only when the value actually changes, so assigning
    /// the same value is silent.
    /// </summary>
    class GroupItem : BindableBase
    {
        public int ID
        {
            get
            {
                return _id;
            }
            set
            {
                if (_id != value)
                {
                    _id = value;
                    NotifyPropertyChanged("ID");
                }
            }
        }
        int _id;

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }
        string _name;

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                if (value != _isSelected)
                {
                    _isSelected = value;
                    NotifyPropertyChanged("IsSelected");
                }
            }
        }
        bool _isSelected;

        public bool IsExpanded
        {
            get
            {
                return _isExpanded;
            }
            set
            {
                if (value != _isExpanded)
                {
                    _isExpanded = value;
                    NotifyPropertyChanged("IsExpanded");
                }
            }
        }
        bool _isExpanded;

        public double FontSize
        {
            get
            {
                return _fontSize;
            }
            set
            {
                if (value != _fontSize)
                {
                    _fontSize = value;
                    NotifyPropertyChanged("FontSize");
                }
            }
        }
        double _fontSize;

        public bool IsGadget
        {
            get
            {
                return _isGadget;
            }
            set
            {
                if (value != _isGadget)
                {
                    _isGadget = value;
                    NotifyPropertyChanged("IsGadget");
                }
            }
        }
        bool _isGadget;

        /// <summary>
        /// The collection is created once in the constructor, and items are added and removed in
        /// place, so bindings to it stay valid.
        /// </summary>
        public ObservableCollection<GadgetItem> Children
        {
            get
            {
                return _children;
            }
        }

        ObservableCollection<GadgetItem> _children;

        /// <summary>
        /// Defaults are assigned through the properties: expanded, not a gadget, font size 13, and
        /// no children yet.
        /// </summary>
        public GroupItem(string name, int id)
        {
            this.Name = name;
            this.ID = id;
            this.IsExpanded = true;
            this.IsGadget = false;
            this.FontSize = 13;
            _children = new ObservableCollection<GadgetItem>();
        }
    }
}
