/*
 * Wraps one gadget for the console's list, exposing its name and a selection flag that
 * MainWindowViewModel.ShowGadget sets and clears.
 */
using ZENRATOR;

namespace WELTEZA2Console
{
    /// <summary>
    /// Tree node for one gadget; the DataContext of its GadgetButton.
    /// </summary>
    class GadgetItem : BindableBase
    {
        public IGadget IGadgetObject { get; private set; }

        public string Name
        {
            // The name is read from the gadget on each access and never announced as changed, so
            // bindings do not refresh it.
            get { return IGadgetObject.AppName; }
        }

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

        public GadgetItem(IGadget gadget)
        {
            IGadgetObject = gadget;
        }
    }
}
