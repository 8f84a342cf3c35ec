/*
 * Shared numeric and string identifiers: command codes, private window-message IDs and their
 * matching names, group and gadget IDs, and a registry path with the value names used beneath it.
 */
namespace DTSuite
{
    internal static class Constants
    {
        public const uint CMD_START_GADGET = 0x00010001;
        public const uint CMD_SHOW_GADGET = 0x00010002;
        public const uint CMD_HIDE_GADGET = 0x00010003;
        public const uint CMD_EXIT_GADGET = 0x00010004;
        public const uint CMD_TELL_GADGET = 0x00010005;

        /// <summary>
        /// Private message IDs are offsets above WM_USER (0x0400), which keeps them out of the
        /// system message range; for example, WM_CLOSE_APPS = 0x0400 + 0x0128 = 0x0528.
        /// </summary>
        public const uint WM_USER = 0x0400;
        public const uint WM_CLOSE_APPS = WM_USER + 0x0128;
        public const uint WM_SEND_MSG = WM_USER + 0x0129;
        public const uint WM_OPEN_GADGET = WM_USER + 0x0130;
        public const uint WM_MASK = WM_USER + 0x0131;
        public const uint WM_LOADING = WM_USER + 0x0132;

        /// <summary>
        /// Each name pairs with the WM_ constant of the same suffix above.
        /// </summary>
        public const string MSTR_CLOSE_APPS = "BRIVERIA Manager Msg - Close Apps";
        public const string MSTR_SEND_MSG = "BRIVERIA Manager Msg - Send Msg";
        public const string MSTR_OPEN_GADGET = "BRIVERIA Manager Msg - Open Gadget";
        public const string MSTR_MASK = "BRIVERIA Manager Msg - Mask";
        public const string MSTR_LOADING = "BRIVERIA Manager Msg - Loading";

        /// <summary>
        /// Group IDs step by 0x10, starting from GROUP_UNKNOWN at 0.
        /// </summary>
        public const uint GROUP_UNKNOWN = 0x0000;
        public const uint GROUP_SYSTEM = 0x0010;
        public const uint GROUP_UPDATTE = 0x0020;
        public const uint GROUP_SECURITY = 0x0030;
        public const uint GROUP_RECOVERY = 0x0040;
        public const uint GROUP_POWER = 0x0050;
        public const uint GROUP_SETTING = 0x0060;

        public const uint GADGET_SYSTEM_INFORMATION = 0x0101;
        public const uint GADGET_BIOS_UPDATE = 0x0210;
        public const uint GADGET_DRIVER_UPDATE = 0x0202;
        public const uint GADGET_AP_UPDATE = 0x0203;
        public const uint GADGET_AI_CHARGER = 0x0501;
        public const uint GADGET_POWER_MANAGER = 0x0602;

        /// <summary>
        /// Multi_Language.ReadRegistryKey opens this same path under HKEY_LOCAL_MACHINE, written
        /// there as its own literal.
        /// </summary>
        public const string BASE_SUB_KEY = "SOFTWARE\\BRIVERIA\\BRIVERIA Manager";

        public const string MATRIX_HANDLE_KEY_NAME = "Common - Matrix Handle";
        public const string OS_TYPE_KEY_NAME = "Common - OS Type";
        public const string PC_TYPE_KEY_NAME = "PC Type";
        public const string BIOS_RELEASE_DATE_KEY_NAME = "Common - BIOS Release Date";
        public const string BIOS_VERSION_KEY_NAME = "Common - BIOS Version";
    }
}
