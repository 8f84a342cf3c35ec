using System.Reflection;
using System.Threading;

namespace SecureDeleteWindow
{
    public partial class App : System.Windows.Application
    {
        //static-constructor to check if another instance of program already is running
        static App() 
        {
            // The assembly name names a system-wide semaphore, so every running copy opens the
            // same one.
            singleInstanceWatcher_ = new Semaphore(0, 1, Assembly.GetExecutingAssembly().GetName().Name, out createdNew_);
            // Exits before MainWindow opens, so a second copy shows no window.
            if (!createdNew_) System.Environment.Exit(-1);
        }

        static private readonly Semaphore singleInstanceWatcher_;
        static private readonly bool createdNew_;
    }
}
