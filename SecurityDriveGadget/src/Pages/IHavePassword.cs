/*
 * Gives two SecureString passwords; creation compares both, other dialogs read the first.
 */
using System.Security;

namespace SecurityDrive.Pages
{
    public interface IHavePassword
    {
        SecureString Password1
        {
            get;
        }

        SecureString Password2
        {
            get;
        }
    }
}
