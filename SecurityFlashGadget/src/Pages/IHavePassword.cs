/*
 * Exposes two password entries as SecureString values, read-only to callers.
 */
using System.Windows.Controls;

namespace SecurityFlash.Pages
{
    public interface IHavePassword
    {
        System.Security.SecureString Password1 { get; }
        System.Security.SecureString Password2 { get; }
    }
}
