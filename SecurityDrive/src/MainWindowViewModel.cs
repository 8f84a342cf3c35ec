/*
 * Attaches a drive through a native helper DLL, after checking the typed password with the same
 * helper. Each native call goes through a wrapper that picks the 32-bit or 64-bit DLL by pointer
 * size. The constructor sets the helper's config directory first. OnShow reports and closes when
 * CheckExistVHDX returns true. OkClick checks the password and attaches the drive on a worker
 * task, under a machine-wide named mutex. During the attach it sets a bit in the
 * NoDriveTypeAutoRun policy value and restores the old value afterwards. Results reach the window
 * through the shared MsgBoxArgument object, which is filled just before MessageBoxCalled or
 * AlreadyAttachCalled is raised.
 */
using System;
using System.Threading.Tasks;
using Control = System.Windows.Controls.Control;
using ZENRATOR;
using System.Windows;
using System.Threading;
using System.Windows.Input;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32;
using Application = System.Windows.Application;

namespace SecurityDrive
{
    /// <summary>
    /// Lets the view model pull the password from its owner window as a SecureString; OkClick reads
    /// only Password1.
    /// </summary>
    public interface IHavePassword
    {
        SecureString Password1 { get; }
        SecureString Password2 { get; }
    }

    /// <summary>
    /// MessageBoxWindowViewModel shows a single OK button for MB_OK, and an OK and a Cancel button
    /// for any other value.
    /// </summary>
    public enum MessageBoxType
    {
        MB_OK,
        MB_OKCANCEL
    }

    public class MsgBoxParameters
    {
        public string MessageBoxText;
        public MessageBoxType MessageBoxType;

        /// <summary>
        /// Defaults to empty text with a single OK button.
        /// </summary>
        public MsgBoxParameters()
        {
            MessageBoxText = "";
            MessageBoxType = MessageBoxType.MB_OK;
        }
    }

    /// <summary>
    /// The view model for the MainWindow
    /// </summary>
    class MainWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// A single instance is shared by every report; each report overwrites its text and type
        /// and then raises an event, and the window reads it later from its dispatcher.
        /// </summary>
        public MsgBoxParameters MsgBoxArgument;

        /// <summary>
        /// The 32-bit and 64-bit imports name the same entry points in two DLLs; only the wrappers
        /// below call them.
        /// </summary>
        [DllImport("AsSecureDriveHelper.dll", CharSet = CharSet.Unicode, EntryPoint = "SetConfigDirectory", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool SetConfigDirectory_32(string confDir);

        [DllImport("AsSecureDriveHelper.dll", CharSet = CharSet.Unicode, EntryPoint = "AttachDrive", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool AttachDrive_32(string password, bool IsUSB);

        [DllImport("AsSecureDriveHelper.dll", CharSet = CharSet.Unicode, EntryPoint = "CheckPassword", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool CheckPassword_32(string password);

        [DllImport("AsSecureDriveHelper.dll", CharSet = CharSet.Unicode, EntryPoint = "CheckExistVHDX", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool CheckExistVHDX_32(bool IsUSB);

        [DllImport("AsSecureDriveHelper_x64.dll", CharSet = CharSet.Unicode, EntryPoint = "SetConfigDirectory", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool SetConfigDirectory_64(string confDir);

        [DllImport("AsSecureDriveHelper_x64.dll", CharSet = CharSet.Unicode, EntryPoint = "AttachDrive", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool AttachDrive_64(string password, bool IsUSB);

        [DllImport("AsSecureDriveHelper_x64.dll", CharSet = CharSet.Unicode, EntryPoint = "CheckPassword", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool CheckPassword_64(string password);

        [DllImport("AsSecureDriveHelper_x64.dll", CharSet = CharSet.Unicode, EntryPoint = "CheckExistVHDX", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool CheckExistVHDX_64(bool IsUSB);


        public static bool SetConfigDirectory(string confDir)
        {
            // IntPtr.Size is 8 in a 64-bit process, so any other size selects the 32-bit DLL.
            if (IntPtr.Size != 8)
            {
                return SetConfigDirectory_32(confDir);
            }
            else
            {
                return SetConfigDirectory_64(confDir);
            }
        }

        /// <summary>
        /// The password crosses as a plain UTF-16 string because of CharSet.Unicode; every call in
        /// this class passes false for IsUSB.
        /// </summary>
        public static bool AttachDrive(string password, bool IsUSB)
        {
            if (IntPtr.Size != 8)
            {
                return AttachDrive_32(password, IsUSB);
            }
            else
            {
                return AttachDrive_64(password, IsUSB);
            }
        }

        /// <summary>
        /// OkClick calls this before taking the mutex, so a wrong password never waits on another
        /// process.
        /// </summary>
        public static bool CheckPassword(string password)
        {
            if (IntPtr.Size != 8)
            {
                return CheckPassword_32(password);
            }
            else
            {
                return CheckPassword_64(password);
            }
        }

        /// <summary>
        /// Called only from OnShow, always with false.
        /// </summary>
        public static bool CheckExistVHDX(bool IsUSB)
        {
            if (IntPtr.Size != 8)
            {
                return CheckExistVHDX_32(IsUSB);
            }
            else
            {
                return CheckExistVHDX_64(IsUSB);
            }
        }
        
        private string _PasswordStatusText = "";
        private Visibility _PasswordStatusVisibility = Visibility.Collapsed;
        /// <summary>
        /// Holds either "" or "Error"; it is a string flag for the view, not a bool.
        /// </summary>
        private string _IsError = "";

        /// <summary>
        /// Static, so every new view model overwrites it with the same path.
        /// </summary>
        private static string ConfigDirectiry = "";
        private bool _IsBtnEnabled = true;


        /// Gets the owner of the popup.
        /// 
        public Control Owner { get; protected set; }     

        public event EventHandler MessageBoxCalled;       
        public event EventHandler AlreadyAttachCalled;       

        public ICommand CloseClickCommand
        {
            // Created on the first get and then reused, so bindings always receive the same
            // command object.
            get { return _closeClickCommand ?? (_closeClickCommand = new RelayCommand(this.CloseClick)); }
        }

        private ICommand _closeClickCommand;

        public ICommand OkClickCommand
        {
            get { return _okClickCommand ?? (_okClickCommand = new RelayCommand(this.OkClick)); }
        }

        private ICommand _okClickCommand;

        private void CloseClick()
        {
            this.Close();
        }

        private void OkClick()
        {
            // The password box and the window's resources belong to the UI thread, so the password
            // is read here and the texts through the dispatcher. The native check and the attach
            // run off the UI thread, so the property setters below notify from a worker thread.
            // Owner must implement IHavePassword; otherwise pw is null and the next line throws.
            var pw = this.Owner as IHavePassword;
            // The plain string is captured by the task below and passed to both CheckPassword and
            // AttachDrive.
            string password = ConvertToUnsecureString(pw.Password1);

            Task.Run(delegate
            {                
                // The button is disabled as the task's first step and enabled again only in the
                // continuation, whatever the outcome.
                this.IsBtnEnabled = false;

                // Clears the previous error so that a retry after a wrong password starts with the
                // status line hidden.
                this.IsError = "";

                //全部清空
                this.PasswordStatusVisibility = Visibility.Collapsed;                               
                                                             
                // A wrong password skips the mutex and the registry work and goes straight to the
                // else branch.
                if (CheckPassword(password))
                {
                    // The named mutex makes attach attempts take turns across processes on this
                    // machine; it is released only after the attach result is reported, or when
                    // the attempt throws.
                    Mutex mutex = new Mutex(false, "BRIVERIAAttachDrive");

                    // No timeout is given, so this worker blocks until any other holder releases
                    // the mutex.
                    mutex.WaitOne();

                    try
                    {
                        GC.Collect();

                        int val = 0;
                        bool hadVal = false;
                        // Stays null when the key is missing or opening it for writing throws
                        // SecurityException; the registry steps are then skipped.
                        RegistryKey policyKey = null;
                        try
                        {
                            policyKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Policies\Explorer", true);
                        }
                        catch (SecurityException)
                        {
                        }

                        if (policyKey != null)
                        {
                            // A missing value reads as 0, and hadVal tells it apart from a stored
                            // 0, so the restore step can delete the value instead of writing 0.
                            val = (int)policyKey.GetValue("NoDriveTypeAutoRun", 0);
                            hadVal = policyKey.GetValue("NoDriveTypeAutoRun") != null;
                            // ORs in 8 and keeps the other bits. Example: a stored 145 (0x91)
                            // becomes 153 (0x99) for the attach; a stored 8 stays 8.
                            policyKey.SetValue("NoDriveTypeAutoRun", val | 8, RegistryValueKind.DWord);
                        }

                        bool IsOK;
                        try
                        {
                            Thread.Sleep(1000);
                            IsOK = AttachDrive(password, false);
                        }
                        finally
                        {
                            // Writes back the exact value read earlier, also when the attach
                            // throws. A value that was missing before is deleted again, which
                            // leaves the system default.
                            if (policyKey != null)
                            {
                                if (hadVal)
                                {
                                    policyKey.SetValue("NoDriveTypeAutoRun", val, RegistryValueKind.DWord);
                                }
                                else
                                {
                                    policyKey.DeleteValue("NoDriveTypeAutoRun", false);
                                }
                                policyKey.Dispose();
                            }
                        }

                        // A failure raises MessageBoxCalled and the window stays open for another
                        // try; success raises AlreadyAttachCalled, and the window closes after its
                        // dialog.
                        if (IsOK == false)
                        {
                            ShowFailMessage();
                        }
                        else
                        {
                            // FindResource has to run on the UI thread, so Dispatcher.Invoke
                            // blocks this worker until the lookup returns, while the mutex is
                            // still held.
                            this.MsgBoxArgument.MessageBoxText = this.Owner.Dispatcher.Invoke(() => this.Owner.FindResource("AttachSuccessText")) as string;
                            this.MsgBoxArgument.MessageBoxType = MessageBoxType.MB_OK;
                            AlreadyAttachCalled(this, EventArgs.Empty);
                        }
                    }
                    finally
                    {
                        // A Mutex must be released by the thread that acquired it, which the
                        // finally inside this same task delegate guarantees.
                        mutex.ReleaseMutex();
                        mutex.Dispose();
                    }
                }
                else
                {
                    // These three values switch the view to its wrong-password state; they are
                    // cleared again at the start of the next attempt.
                    this.IsError = "Error";
                    this.PasswordStatusVisibility = Visibility.Visible;
                    this.PasswordStatusText = this.Owner.Dispatcher.Invoke(() => this.Owner.FindResource("PasswordNotCorrect")) as string;
                }
            }).ContinueWith(t =>
            {
                // An exception above (the native helper missing, say) still ends as a failed
                // attach, and the button comes back either way.
                if (t.Exception != null)
                {
                    ShowFailMessage();
                }
                this.IsBtnEnabled = true;
            });
        }

        /// <summary>
        /// This setter and the three below raise PropertyChanged only when the value differs, and
        /// OkClick calls them from worker threads.
        /// </summary>
        public string PasswordStatusText
        {
            get { return _PasswordStatusText; }
            private set
            {
                if (_PasswordStatusText != value)
                {
                    _PasswordStatusText = value;
                    NotifyPropertyChanged("PasswordStatusText");
                }
            }
        }

        public Visibility PasswordStatusVisibility
        {
            get { return _PasswordStatusVisibility; }
            private set
            {
                if (_PasswordStatusVisibility != value)
                {
                    _PasswordStatusVisibility = value;
                    NotifyPropertyChanged("PasswordStatusVisibility");
                }
            }
        }


        public string IsError
        {
            get { return _IsError; }
            private set
            {
                if (_IsError != value)
                {
                    _IsError = value;
                    NotifyPropertyChanged("IsError");
                }
            }
        }

        public bool IsBtnEnabled
        {
            get { return _IsBtnEnabled; }
            private set
            {
                if (_IsBtnEnabled != value)
                {
                    _IsBtnEnabled = value;
                    NotifyPropertyChanged("IsBtnEnabled");
                }
            }
        }

        /// constructor
        public MainWindowViewModel(Control owner)
        {
            // Sets the owner's DataContext so its bindings see these properties, then configures
            // the helper before OnShow or OkClick makes any other native call.
            this.Owner = owner;
            this.Owner.DataContext = this;

            this.MsgBoxArgument = new MsgBoxParameters();

            // The path ends with a backslash, so the helper receives a directory prefix; the
            // Boolean result of SetConfigDirectory is ignored.
            ConfigDirectiry = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\ASUS\BRIVERIA Business Manager\SecurityDrive\";

            SetConfigDirectory(ConfigDirectiry);                
        }
        public void Close()
        {
            MainWindow wnd = this.Owner as MainWindow;

            // Invoke marshals the close to the UI thread, so this can be called from a worker task
            // or from the dispatcher itself.
            wnd.Dispatcher.Invoke(new Action(() =>
            {
                wnd.Close();
            }));
        }

        public void ShowFailMessage()
        {
            // The resource lookup goes through the dispatcher, so this works from the worker task
            // and from the continuation. MessageBoxCalled needs a subscriber, which MainWindow
            // adds in its constructor.
            this.MsgBoxArgument.MessageBoxText = this.Owner.Dispatcher.Invoke(() => this.Owner.FindResource("AttachFailText")) as string;
            this.MsgBoxArgument.MessageBoxType = MessageBoxType.MB_OK;
            MessageBoxCalled(this, EventArgs.Empty);
        }

        public string ConvertToUnsecureString(SecureString securePassword)
        {
            // A null SecureString yields an empty string, which is then passed on as the password.
            if (securePassword == null)
                return string.Empty;

            IntPtr unmanagedString = IntPtr.Zero;
            try
            {
                // Copies into unmanaged memory, builds a managed string from it, and the finally
                // zeroes and frees the unmanaged copy even if the conversion throws.
                unmanagedString = Marshal.SecureStringToGlobalAllocUnicode(securePassword);
                return Marshal.PtrToStringUni(unmanagedString);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(unmanagedString);
            }
        }

        public void OnShow()
        {
            // Runs on the UI thread from Window_Loaded, so FindResource is called directly here
            // without the dispatcher.
            if (CheckExistVHDX(false))
            {
                MsgBoxArgument.MessageBoxText = Owner.FindResource("AttachedText") as string;
                MsgBoxArgument.MessageBoxType = MessageBoxType.MB_OK;
                AlreadyAttachCalled(this, EventArgs.Empty);
            }        
        }
    }
}
