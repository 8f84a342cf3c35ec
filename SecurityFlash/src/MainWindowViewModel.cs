/*
 * Drives a window that unlocks and re-keys a secure virtual disk through a native helper library.
 * The constructor points native DLL loading at the bundled helper folder and installs or updates
 * the driver when the system copy is missing or older. It also sets an Explorer autorun policy bit
 * and registers for mediator messages. After the window loads, Loaded shows the attach page and
 * runs checks that may end the session, while later "ChangePage" messages switch pages through
 * SwitchPageCalled. The MW methods forward to the native exports, and two helpers turn
 * SecureString values into plain strings for them.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Controls;
using ZENRATOR;
using Microsoft.Win32;

namespace SecurityFlash
{
    /// <summary>
    /// Identifies the page on display; CurrentView holds one of these, and the window's page switch
    /// reads it when SwitchPageCalled is raised.
    /// </summary>
    public enum SecurityFlashPage
    {
        PAGE_UNKNOWN = 0,
        PAGE_ATTACH,
        PAGE_RESETPASSWORD,
    };

    /// <summary>
    /// Selects the buttons of the closing message box and travels in MsgBoxArgument with its text.
    /// </summary>
    public enum MessageBoxType
    {
        MB_OK = 0,
        MB_OKCANCEL,
    };

    public class MainWindowViewModel : ViewModelBase
    {
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool SetDllDirectory(string lpPathName);
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool Wow64DisableWow64FsRedirection(ref IntPtr ptr);
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool Wow64RevertWow64FsRedirection(IntPtr ptr);

        /// <summary>
        /// These exports resolve from the folder set by SetDllDirectory in the constructor; the
        /// Unicode charset passes strings as UTF-16, and bool results marshal as 4-byte Win32 BOOLs
        /// by default.
        /// </summary>
        [DllImport("AsSecureDriveHelper.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = false, CharSet = CharSet.Unicode)]
        public static extern bool AttachDrive(string password, bool IsUSB);
        [DllImport("AsSecureDriveHelper.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = false, CharSet = CharSet.Unicode)]
        public static extern bool CheckPassword(string password);

        [DllImport("AsSecureDriveHelper.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = false, CharSet = CharSet.Unicode)]
        public static extern bool CheckExistVHDX(bool IsUSB);

        [DllImport("AsSecureDriveHelper.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = false, CharSet = CharSet.Unicode)]
        public static extern bool SetPassword(string oldPassword, string newPassword, bool TPM);

        private SecurityFlashPage _currentView;
        public SecurityFlashPage CurrentView
        {
            get => _currentView;
            set
            {
                // The notification fires only on a real change, so setting the same page twice
                // notifies once.
                if (_currentView != value)
                {
                    _currentView = value;
                    NotifyPropertyChanged("CurrentView");
                }
            }
        }

        public System.Windows.Controls.Control Owner { get; protected set; }
        public event EventHandler SwitchPageCalled;
        public event EventHandler CloseWindowMsgBoxCalled;
        /// <summary>
        /// Shared holder for the text and type of the next closing message box; Loaded fills it
        /// just before raising CloseWindowMsgBoxCalled.
        /// </summary>
        public MsgBoxParameters MsgBoxArgument;

        public MainWindowViewModel(System.Windows.Controls.Control owner)
        {
            Owner = owner;
            // Setting the owner's DataContext makes this view model the source for the window's
            // bindings.
            Owner.DataContext = this;

            // Adds the bundled subfolder to the DLL search path so the native helper imports
            // resolve from it; this must happen before the first native call.
            SetDllDirectory(AppDomain.CurrentDomain.BaseDirectory + "BRIVERIA_SecurityFlash");

            // The driver is installed unless its service key exists and the system copy is at
            // least as new as the bundled one.
            bool installDriver = true;
            RegistryKey keyLocalMachine = Registry.LocalMachine;
            RegistryKey key = keyLocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\services\\BRIVERIASecDrive", false);
            if (key != null)
            {
                IntPtr OldValue = IntPtr.Zero;
                // Redirection is turned off so that a 32-bit process checks the real system
                // drivers folder rather than the redirected one; it is restored after the version
                // check.
                Wow64DisableWow64FsRedirection(ref OldValue);
                if (File.Exists(Environment.SystemDirectory + @"\drivers\BRIVERIASecDrive.sys"))
                {
                    FileVersionInfo bundledDriverInfo = FileVersionInfo.GetVersionInfo(AppDomain.CurrentDomain.BaseDirectory + "BRIVERIA_SecurityFlash\\BRIVERIASecDrive.sys");
                    System.Version versionOfApp = new System.Version(bundledDriverInfo.FileVersion);
                    FileVersionInfo systemDriverInfo = FileVersionInfo.GetVersionInfo(Environment.SystemDirectory + @"\drivers\BRIVERIASecDrive.sys");
                    System.Version versionInSystem = new System.Version(systemDriverInfo.FileVersion);
                    // CompareTo is zero or less when the bundled version is equal to or older than
                    // the installed one, e.g. bundled 1.0.3 against installed 1.0.5 gives a
                    // negative result and skips the install.
                    if (versionOfApp.CompareTo(versionInSystem) <= 0)
                        installDriver = false;
                }
                Wow64RevertWow64FsRedirection(OldValue);
            }

            if (installDriver)
            {
                string PCInstallDriverPath;
                string PCInstallDriverCommand;
                // 64-bit systems run the bundled installer with the argument "0"; other systems go
                // through RUNDLL32 and SETUPAPI with an INF.
                if (Environment.Is64BitOperatingSystem)
                {
                    PCInstallDriverPath = AppDomain.CurrentDomain.BaseDirectory + "BRIVERIA_SecurityFlash\\InstallSDDriver.exe";
                    PCInstallDriverCommand = "0";
                }
                else
                {
                    System.OperatingSystem osInfo = Environment.OSVersion;
                    System.Version osVersion = osInfo.Version;
                    PCInstallDriverPath = "RUNDLL32.EXE";
                    // 32-bit systems install from an INF; 132 is the flag argument passed to
                    // InstallHinfSection, and the folder is chosen below by major OS version. The
                    // path is quoted, so a folder name with spaces stays one argument.
                    PCInstallDriverCommand = "SETUPAPI.DLL,InstallHinfSection DefaultInstall 132 \"" + AppDomain.CurrentDomain.BaseDirectory + "BRIVERIA_SecurityFlash\\";

                    // A major version of 10 or higher picks the win10_x86 folder; e.g. a major
                    // version of 6 gets win7_x86.
                    if (osVersion.Major >= 10)
                    {
                        PCInstallDriverCommand += "win10_x86";
                    }
                    else
                    {
                        PCInstallDriverCommand += "win7_x86";
                    }

                    PCInstallDriverCommand += @"\ASUSSecDrive.inf""";
                }

                ProcessStartInfo PCInstallDriverInfo = new ProcessStartInfo(PCInstallDriverPath);
                PCInstallDriverInfo.Arguments = PCInstallDriverCommand;
                PCInstallDriverInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory + "BRIVERIA_SecurityFlash\\";
                PCInstallDriverInfo.CreateNoWindow = true;
                // UseShellExecute is off so that CreateNoWindow takes effect and no console window
                // appears.
                PCInstallDriverInfo.UseShellExecute = false;
                Process PCInstallDriver = new Process();
                PCInstallDriver.StartInfo = PCInstallDriverInfo;
                PCInstallDriver.Start();
                // Waits at most one second; the constructor goes on even if the installer is still
                // running.
                PCInstallDriver.WaitForExit(1000);
            }


            RegistryKey hklm = Registry.LocalMachine;
            // The key is opened writable, and when it is absent the policy is left untouched.
            RegistryKey explorerPolicies = hklm.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Policies\Explorer", true);
            if (explorerPolicies != null)
            {
                int noDriveTypeAutoRun = (int)(explorerPolicies.GetValue("NoDriveTypeAutoRun", 0));
                // OR-ing sets bit 0x08 and keeps every other bit, e.g. a stored 0x91 becomes 0x99;
                // a missing value starts from 0 and becomes 0x08.
                noDriveTypeAutoRun |= 0x08;
                explorerPolicies.SetValue("NoDriveTypeAutoRun", noDriveTypeAutoRun, RegistryValueKind.DWord);
            }
			
            // Subscribes this instance to "ChangePage" messages, which then arrive in
            // MessageNotification.
            Mediator.Register(this, "ChangePage");
            MsgBoxArgument = new MsgBoxParameters();
        }

        public void Loaded()
        {
            // The attach page is requested first, so it is already in place behind any closing
            // message box.
            CurrentView = SecurityFlashPage.PAGE_ATTACH;
            SwitchPageCalled(this, EventArgs.Empty);

            // The checks run in turn until one is true; only that one queues a box, since closing
            // the box closes the window.
            if (CheckSHA256KB() == true)
            {
                MsgBoxArgument.MessageBoxText = Owner.FindResource("InstallKB") as string;
                MsgBoxArgument.MessageBoxType = SecurityFlash.MessageBoxType.MB_OK;
                CloseWindowMsgBoxCalled(this, EventArgs.Empty);
            }
            else if (CheckReadOnly() == true)
            {
                MsgBoxArgument.MessageBoxText = Owner.FindResource("DiskReadOnly") as string;
                MsgBoxArgument.MessageBoxType = SecurityFlash.MessageBoxType.MB_OK;
                CloseWindowMsgBoxCalled(this, EventArgs.Empty);
            }
            else if (MWCheckExistVHDX(true) == true)
            {
                MsgBoxArgument.MessageBoxText = Owner.FindResource("AttachedText") as string;
                MsgBoxArgument.MessageBoxType = SecurityFlash.MessageBoxType.MB_OK;
                CloseWindowMsgBoxCalled(this, EventArgs.Empty);
            }
        }

        public override void MessageNotification(string message, object args)
        {
            switch (message)
            {
                case "ChangePage":
                    // Options other than "Attach" and "ResetPassword", or an argument that is not
                    // a string, change nothing.
                    string option = args as string;
                    if (option == "Attach")
                    {
                        CurrentView = SecurityFlashPage.PAGE_ATTACH;
                        SwitchPageCalled(this, EventArgs.Empty);
                    }
                    else if (option == "ResetPassword")
                    {
                        // The window reads the entered password from the current page before it
                        // replaces that page, so this switch expects to come from a page that
                        // provides one.
                        CurrentView = SecurityFlashPage.PAGE_RESETPASSWORD;
                        SwitchPageCalled(this, EventArgs.Empty);
                    }
                    break;
            }
        }

        public bool ComparePassword(SecureString securePassword1, SecureString securePassword2)
        {
            // Null inputs or unequal lengths return false without decrypting either value.
            if ((securePassword1 == null) || (securePassword2 == null) || (securePassword1.Length != securePassword2.Length))
                return false;
            else
            {
                // Compare the actual values.
                IntPtr valuePtr1 = IntPtr.Zero;
                IntPtr valuePtr2 = IntPtr.Zero;
                try
                {
                    // Each value is copied into a BSTR and read into a managed string, and the two
                    // strings are compared ordinally.
                    valuePtr1 = System.Runtime.InteropServices.Marshal.SecureStringToBSTR(securePassword1);
                    valuePtr2 = System.Runtime.InteropServices.Marshal.SecureStringToBSTR(securePassword2);

                    string unsecure1 = Marshal.PtrToStringBSTR(valuePtr1);
                    string unsecure2 = Marshal.PtrToStringBSTR(valuePtr2);

                    return unsecure1.Equals(unsecure2);
                }
                finally
                {
                    // Both BSTRs are zeroed and freed even if a later conversion or the comparison
                    // throws; a pointer still at zero was never allocated.
                    if (valuePtr1 != IntPtr.Zero)
                        System.Runtime.InteropServices.Marshal.ZeroFreeBSTR(valuePtr1);

                    if (valuePtr2 != IntPtr.Zero)
                        System.Runtime.InteropServices.Marshal.ZeroFreeBSTR(valuePtr2);
                }
            }
        }

        public string ConvertToUnsecureString(SecureString securePassword)
        {
            if (securePassword == null)
                return string.Empty;

            IntPtr unmanagedString = IntPtr.Zero;
            try
            {
                // The secure value is copied into unmanaged UTF-16 memory and read back as a
                // managed string; the finally block zeroes and frees that memory on both success
                // and exception.
                unmanagedString = System.Runtime.InteropServices.Marshal.SecureStringToGlobalAllocUnicode(securePassword);
                return System.Runtime.InteropServices.Marshal.PtrToStringUni(unmanagedString);
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.ZeroFreeGlobalAllocUnicode(unmanagedString);
            }
        }

        /// <summary>
        /// The MW methods pass their arguments unchanged to the native exports and return the
        /// native result; passwords go across as plain strings.
        /// </summary>
        public bool MWAttachDrive(string password, bool IsUSB)
        {
            return AttachDrive(password, IsUSB);
        }

        public bool MWCheckPassword(string password)
        {
            return CheckPassword(password);
        }

        public bool MWCheckExistVHDX(bool IsUSB)
        {
            return CheckExistVHDX(IsUSB);
        }

        public bool MWSetPassword(string oldPassword, string newPassword, bool TPM)
        {
            return SetPassword(oldPassword, newPassword, TPM);
        }

        /// <summary>
        /// Returns true only when the removable storage policy key exists and its Deny_Write value
        /// is exactly 1; a missing key or value counts as writable.
        /// </summary>
        public bool CheckReadOnly()
        {
            RegistryKey localMachine = Registry.LocalMachine;
            RegistryKey removableDiskPolicy = localMachine.OpenSubKey(@"SOFTWARE\Policies\Microsoft\Windows\RemovableStorageDevices\{53f5630d-b6bf-11d0-94f2-00a0c91efb8b}", false);
            if (removableDiskPolicy == null)
                return false;
            int readOnly = (int)(removableDiskPolicy.GetValue("Deny_Write", 0));
            if (readOnly != 1)
                return false;
            return true;
        }

        //https://aka.ms/certheaderkb3033929
        public bool CheckSHA256KB()
        {
            // Only OS version 6.1 is checked; any other version returns false without querying
            // installed updates.
            System.OperatingSystem osInfo = Environment.OSVersion;
            System.Version osVersion = osInfo.Version;
            if ((osVersion.Major != 6) || (osVersion.Minor != 1))
                return false;

            // Lists installed updates through WMI and returns false as soon as a HotFixID starting
            // with KB3033929 is found; true means the update is missing.
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT HotFixID FROM Win32_QuickFixEngineering");
            ManagementObjectCollection hotFixes = searcher.Get();
            foreach (ManagementObject hotFix in hotFixes)
            {
                if (hotFix["HotFixID"].ToString().StartsWith("KB3033929"))
                    return false;
            }
            return true;
        }
    }
}
