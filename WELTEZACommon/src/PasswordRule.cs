/*
 * Rates and checks passwords held in a SecureString by copying them into a managed string.
 * ConfirmStrength returns None when the password is empty and Weak for 1 to 7 characters. From 8
 * characters up it counts the character classes present (letters, digits, anything else): all
 * three give Strong, two give Medium, and one stays Weak. IsValidPassword accepts only characters
 * from 0x21 to 0x7E, so spaces and non-ASCII characters fail, while an empty password passes.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Text.RegularExpressions;

namespace ZENRATOR
{
    public static class PasswordRule
    {
        public static PasswordStrength ConfirmStrength(SecureString password)
        {
            PasswordStrength retVal = PasswordStrength.None;
            // Each lookahead is anchored at the start, so it matches if its class appears anywhere
            // in the string. For example, abcd1234 scores 2 and is Medium, while abcd123! scores 3
            // and is Strong.
            string matchShouldLetter = @"^(?=.*[a-zA-Z])", matchShouldNum = @"^(?=.*[0-9])", matchShouldSymbol = @"^(?=.*[^a-zA-Z0-9])";
            string pwd = ToPlainString(password);
            if (password.Length > 0)
                retVal = PasswordStrength.Weak;

            if (password.Length >= 8)
            {
                int strengthLevel = 0;
                strengthLevel = (Regex.IsMatch(pwd, matchShouldLetter)) ? strengthLevel + 1 : strengthLevel;
                strengthLevel = (Regex.IsMatch(pwd, matchShouldNum)) ? strengthLevel + 1 : strengthLevel;
                strengthLevel = (Regex.IsMatch(pwd, matchShouldSymbol)) ? strengthLevel + 1 : strengthLevel;

                if (strengthLevel == 3)
                    retVal = PasswordStrength.Strong;
                else if (strengthLevel > 1)
                    retVal = PasswordStrength.Medium;
            }

            return retVal;
        }

        /// <summary>
        /// Validate the password. For now it will only do the character legitimacy checking
        /// </summary>
        /// <param name="password">The password.</param>
        /// <returns></returns>
        public static bool IsValidPassword(SecureString password)
        {
            string unmatchCharRegex = @"[^\x21-\x7E]";
            Regex isNotValidFormat = new Regex(unmatchCharRegex);

            string pwd = ToPlainString(password);

            return !isNotValidFormat.IsMatch(pwd);
        }

        private static string ToPlainString(SecureString password)
        {
            // The BSTR is zeroed and freed in the finally block, even if the conversion throws.
            IntPtr bstr = Marshal.SecureStringToBSTR(password);
            try
            {
                return Marshal.PtrToStringBSTR(bstr);
            }
            finally
            {
                Marshal.ZeroFreeBSTR(bstr);
            }
        }
    }
}
