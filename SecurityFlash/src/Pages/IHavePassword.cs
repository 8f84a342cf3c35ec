/*
 * Lets a page expose its two entered passwords as SecureString values.
 */
using System.Security;

namespace SecurityFlash.Pages
{
    public interface IHavePassword
    {
        SecureString Password1 { get; }

        SecureString Password2 { get; }
    }
}
