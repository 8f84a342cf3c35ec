/*
 * Holds one memory-module row for the system information list. It has a size text and a visibility
 * text, and each one raises a change notification only when the new value differs, so assigning an
 * equal value refreshes nothing.
 */
using ZENRATOR;

namespace SystemInformationGadget
{
    public class MemoryInfo : BindableBase
    {
        private string _memorySize = "";

        public string MemorySize
        {
            get
            {
                return _memorySize;
            }
            set
            {
                if (_memorySize != value)
                {
                    _memorySize = value;
                    NotifyPropertyChanged("MemorySize");
                }
            }
        }
        /// <summary>
        /// Holds a Visibility name as text: the view model sets "Visible" for the first two module
        /// rows and "Collapsed" for the rest.
        /// </summary>
        private string _memoryisVisible = "";
        public string MemoryIsVisible
        {
            get
            {
                return _memoryisVisible;
            }
            set
            {
                if (_memoryisVisible != value)
                {
                    _memoryisVisible = value;
                    NotifyPropertyChanged("MemoryIsVisible");
                }
            }
        }

    }

}
