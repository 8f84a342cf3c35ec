/*
 * Holds the modules for the features page in a two-slot array, swaps the page's string resources
 * to the current UI culture, and exposes a loading-mask flag that other code toggles through the
 * mediator. AddSecurityGadgets places modules by AppName: "Device Lock" goes in slot 0 and
 * "SystemRestriction" in slot 1, which is how the view reads them. The constructor registers for
 * the "SetLoadingMask" message. The message's boolean argument flows through MessageNotification
 * and IsMask into SetLoadingMask, which notifies only when the value actually changes.
 */
using ZENRATOR;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace SecurityGuard.Pages
{
    internal class FeaturesPageViewModel : ViewModelBase
    {
        public ObservableCollection<ISecurityGuardGadget> SecurityGadgets
        {
            get { return _securityGadgets; }
        }

        private ObservableCollection<ISecurityGuardGadget> _securityGadgets = new ObservableCollection<ISecurityGuardGadget>();

        private object _deviceLockView;
        private object _webFilterView;
        private object _systemRestrictionView;
        /// <summary>
        /// Fixed at two slots, indexed as in AddSecurityGadgets. A slot stays null when no loaded
        /// module has the matching AppName.
        /// </summary>
        public IGadget[] _securityGadgetSlots = new IGadget[2];

        public object DeviceLockView
        {
            get
            {
                return _deviceLockView;
            }
            set
            {
                if (_deviceLockView != value)
                {
                    _deviceLockView = value;
                }
            }
        }
        public object WebFilterView
        {
            get
            {
                return _webFilterView;
            }
            set
            {
                if (_webFilterView != value)
                {
                    _webFilterView = value;
                }
            }
        }
        public object SystemRestrictionView
        {
            get
            {
                return _systemRestrictionView;
            }
            set
            {
                if (_systemRestrictionView != value)
                {
                    _systemRestrictionView = value;
                }
            }
        }

        private bool _setLoadingMask;
        /// <summary>
        /// One string serves both as the mediator message name and as the property name passed to
        /// change notification, so binding and messaging stay in step.
        /// </summary>
        private const string MSG_MASK_MESSAGE = "SetLoadingMask";
        public bool SetLoadingMask
        {
            get
            {
                return _setLoadingMask;
            }
            // Only IsMask writes this, and IsMask is reached through the mediator message.
            private set
            {
                if (_setLoadingMask != value)
                {
                    _setLoadingMask = value;
                    this.NotifyPropertyChanged(MSG_MASK_MESSAGE);
                }
            }
        }

        /// <summary>
        /// Replaced in the constructor by the current UI culture name. For en-US no swap happens in
        /// ChangeLanguage.
        /// </summary>
        private String _currMUIUri = "en-US";

        public FeaturesPageViewModel()
        {
            _currMUIUri = MultiLanguage.GetCurrentUICultureName();
            Mediator.Register(this, MSG_MASK_MESSAGE);
        }

        /// <summary>
        /// For a culture other than en-US, adds the dictionary at string/&lt;culture&gt;.xaml in
        /// the SecurityGuardGadget assembly, then drops one merged dictionary whose source contains
        /// "en-US". For example, culture fr-FR loads .../string/fr-FR.xaml. If the file is missing,
        /// setting Source throws before Add runs, and the catch leaves the page unchanged.
        /// </summary>
        public void ChangeLanguage(ResourceDictionary pageResource)
        {
            if (_currMUIUri != "en-US")
            {
                try
                {
                    Uri uri = new Uri("pack://application:,,,/SecurityGuardGadget;component/string/" + _currMUIUri + ".xaml");
                    ResourceDictionary lanRes = new ResourceDictionary();
                    lanRes.Source = uri;
                    pageResource.MergedDictionaries.Add(lanRes);

                    // The scan starts at the front, so an en-US dictionary placed earlier is found
                    // before the one just added at the end. It breaks after one removal because
                    // RemoveAt shifts the later indices.
                    for (int i = 0; i < pageResource.MergedDictionaries.Count; i++)
                    {
                        if (pageResource.MergedDictionaries[i].Source != null)
                        {
                            string source = pageResource.MergedDictionaries[i].Source.ToString();
                            if ((pageResource.MergedDictionaries[i].Source != null) && source.Contains("en-US"))
                            {
                                pageResource.MergedDictionaries.RemoveAt(i);
                                break;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }

            }
        }

        public void IsMask(bool isMask)
        {
            SetLoadingMask = isMask;
        }

        /// <summary>
        /// Matching is exact and case-sensitive. A later module with the same AppName overwrites an
        /// earlier one, and names matching neither are left out.
        /// </summary>
        public void AddSecurityGadgets(List<IGadget> list)
        {
            foreach (IGadget gadget in list)
            {
                if (gadget.AppName == "SystemRestriction")
                {
                    _securityGadgetSlots[1] = gadget;
                }
                if (gadget.AppName == "Device Lock")
                {
                    _securityGadgetSlots[0] = gadget;
                }

            }
        }


        public override void MessageNotification(string message, object args)
        {
            if (message == MSG_MASK_MESSAGE)
            {
                // args must be a boxed bool; any other type makes this cast throw.
                this.IsMask((bool)args);

            }
        }
    }
}
