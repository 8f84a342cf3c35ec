/*
 * Hosts the main pages of the two modules held in the view model's slot array, and tells each
 * module when its tab is shown or hidden. On load it merges the current culture's strings, puts
 * slot 1's page in the system-restriction host and slot 0's page in the device-lock host, and
 * calls OnShow on slot 0. On unload it empties both hosts. A tab change maps the tab's TabIndex to
 * a slot index.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ZENRATOR;
namespace SecurityGuard.Pages
{
    /// <summary>
    /// FeaturesPageView.xaml 的交互逻辑
    /// </summary>
    public partial class FeaturesPageView : UserControl
    {
        public FeaturesPageView()
        {
            InitializeComponent();
            this.Loaded += FeaturesPageView_Loaded;
            this.Unloaded += FeaturesPageView_Unloaded;
        }
        
        FeaturesPageViewModel _vm;
        private void FeaturesPageView_Loaded(object sender, RoutedEventArgs e)
        {
            _vm = this.DataContext as FeaturesPageViewModel;
            _vm.ChangeLanguage(this.Resources);

            
            if (_vm._securityGadgetSlots[1] != null)
            {
                IGadget gadget = _vm._securityGadgetSlots[1];
                systemrestriction.Content = gadget.MainPage;
                
            }
            if (_vm._securityGadgetSlots[0] != null)
            {
                IGadget gadget = _vm._securityGadgetSlots[0];
                devicelock.Content = gadget.MainPage;

                // At load only the device-lock module gets OnShow. The other module gets OnShow
                // later, from TabControl_SelectionChanged, when its tab is selected.
                _vm._securityGadgetSlots[0].OnShow();
            }
        }

        /// <summary>
        /// The modules and their pages live for the whole process, so each features page hands
        /// them back when it leaves; the next page can then host them again.
        /// </summary>
        private void FeaturesPageView_Unloaded(object sender, RoutedEventArgs e)
        {
            devicelock.Content = null;
            systemrestriction.Content = null;
        }

        /// <summary>
        /// A tab's TabIndex doubles as its slot index, so a tab with TabIndex 1 drives
        /// _securityGadgetSlots[1]. A null slot or an index outside 0–1 throws inside its try and
        /// is ignored, so the other half of the switch still runs.
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection can change before Loaded has set _vm, so the DataContext is read here
            // again and a missing view model ends the handler.
            _vm = this.DataContext as FeaturesPageViewModel;
            if (_vm == null)
            {
                return;
            }

            if (e.RemovedItems.Count > 0)
            {
                try
                {
                    TabItem removedTab = e.RemovedItems[0] as TabItem;
                    _vm._securityGadgetSlots[removedTab.TabIndex].OnHide();
                }
                catch (Exception)
                {

                }
            }

            if (e.AddedItems.Count > 0)
            {

                try
                {
                    TabItem addedTab = e.AddedItems[0] as TabItem;
                    _vm._securityGadgetSlots[addedTab.TabIndex].OnShow();
                }
                catch (Exception)
                {

                }
            }
        }
    }
}
