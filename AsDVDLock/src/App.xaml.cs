/*
 * Defines the WPF application object, whose constructor adds no startup work.
 */
using System.Windows;
using System.Management;
using System.Windows.Threading;

namespace AsDVDLock
{
    public partial class App : Application
    {
        /// <summary>
        /// Empty, so only the base Application constructor's setup runs.
        /// </summary>
        public App()
        {
        }
    }
}
