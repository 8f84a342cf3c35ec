using System.Windows;

namespace SecurityDrive
{
    /// <summary>
    /// Opens MainWindow (StartupUri); the en-US strings the view models look up sit in its resources.
    /// </summary>
    public partial class App : Application
    {
    }
}
