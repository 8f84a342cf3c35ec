using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using static System.Environment;
using Microsoft.Win32;
using SecurityFlash.Pages;
using ZENRATOR;
using Microsoft.Win32.SafeHandles;
using System.Windows.Controls;

namespace SecurityFlash
{
    /// <summary>
    /// type of (Windows) MessageBox to show
    /// </summary>
    public enum MessageBoxType
    {
        /// <summary>Show the MessageBox with an OK only.</summary>
        MB_OK = 0,

        /// <summary>Show the MessageBox with an OK and Cancel button.</summary>
        MB_OKCANCEL = 1,

        /// <summary>Show the MessageBox with an Yes and No button.</summary>
        MB_YESNO = 2
    }

    /// <summary>
    /// the available pages in the dialog
    /// </summary>
    internal enum SecurityFlashPage
    {
        /// <summary>
        /// Placed first so a default or unset value reads as no known page.
        /// </summary>
        PAGE_UNKNOWN,
        PAGE_INTRODUCTION,
        PAGE_CREATE,
        PAGE_REMOVE,
    }
}
