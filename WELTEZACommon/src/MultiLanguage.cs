/*
 * Chooses a language INI file in a folder next to the entry assembly, then looks strings up in
 * that file's Translations section through the Win32 GetPrivateProfileString call. The file is
 * chosen in this order: the Language key in ForceMultiLang.ini beside the executable; otherwise
 * the entry for the current UI culture's LCID in the Languages section of AsMultiLang.ini;
 * otherwise English\English.ini. If the chosen file is missing, or any exception occurs during
 * setup, the problem is logged and not thrown. A separate static override controls the culture
 * name reported by GetCurrentUICultureName.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace ZENRATOR
{
    public class MultiLanguage
    {
        #region Variables
        private const string _MainSection_ = "Languages";
        private const string _Translations_ = "Translations";
        private const string _DefaultLanguage_ = "English";
        private string m_LanguageFile;
        private string m_DefaultlanguageFile;

        public int g_iLCID;
        public string g_szLCID;
        public string g_szCountryName;
        private static string _cultureName = string.Empty;
        private string m_InitialFolder;
        #endregion

        #region Constructors/Destructors
        public MultiLanguage(string szLanguageFolderName)
        {
            try
            {
                // A new instance always starts with this field null, so the folder name is simply
                // recorded here.
                if (null == m_InitialFolder)
                {
                    m_InitialFolder = szLanguageFolderName;
                }

                // For example, with the executable in C:\App and the folder named Lang, this gives
                // C:\App\Lang\AsMultiLang.ini and the default file
                // C:\App\Lang\English\English.ini.
                string szFolder = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\" + szLanguageFolderName;
                string szLanguagePath = szFolder + "\\" + "AsMultiLang.ini";
                m_DefaultlanguageFile = szFolder + "\\" + _DefaultLanguage_ + "\\" + _DefaultLanguage_ + ".ini";
                string szForceMultiLang = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\" + "ForceMultiLang.ini";
                
                //set a default value for g_iLCID
                g_iLCID = CultureInfo.CurrentUICulture.LCID;
                g_szLCID = Convert.ToString(g_iLCID);

                // The buffer holds 255 characters; the API cuts longer values to fit.
                StringBuilder szCountryName = new StringBuilder(255);

                //read a Force Language setting from ForceMultiLang.ini, if the key exists
                if ((File.Exists(szForceMultiLang)) && (0 != GetPrivateProfileString(_MainSection_, "Language", string.Empty, szCountryName, 255, szForceMultiLang)))
                {
                    // Reached when ForceMultiLang.ini exists and its value is not empty, since a
                    // return of 0 means the key is missing or empty. For example, the value French
                    // gives <folder>\French\French.ini.
                    m_LanguageFile = szFolder + "\\" + szCountryName + "\\" + szCountryName + ".ini";
                    g_szCountryName = szCountryName.ToString();
                }
                // read the key
                else if (0 != GetPrivateProfileString(_MainSection_, g_szLCID, string.Empty, szCountryName, 255, szLanguagePath))
                {
                    // The LCID is used as the key in decimal text form, for example 1033.
                    m_LanguageFile = szFolder + "\\" + szCountryName + "\\" + szCountryName + ".ini";
                    g_szCountryName = szCountryName.ToString();
                }
                else
                {
                    m_LanguageFile = m_DefaultlanguageFile;
                    g_szCountryName = _DefaultLanguage_;
                }

                // A missing file is only logged. Translate still works and returns its input
                // unchanged, because the API falls back to the default value.
                if (!File.Exists(m_LanguageFile))
                {
                    Logger.log_error("File Not Exists: " + m_LanguageFile, -1, "MultiLanguage", "Initial");
                }
            }
            catch (Exception e)
            {
                Logger.log_error("Exception: " + e.ToString(), -1, "MultiLanguage", "Initial");
            }
        }
        #endregion

        #region Multi Language Function
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern uint GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, StringBuilder lpReturnedString, uint nSize, string lpFileName);

        [DllImport("kernel32.dll")]
        public static extern int GetSystemDefaultLCID();

        public string Translate(string szString)
        {
            string szResult = "";

            try
            {
                StringBuilder szTranslateText = new StringBuilder(255);
                // The default value passed is the input itself, so a missing key or missing file
                // returns szString unchanged. Results longer than 254 characters are cut.
                GetPrivateProfileString(_Translations_, szString, szString, szTranslateText, 255, m_LanguageFile);
                // Turns the six-character escape text written in the INI file into a real U+200F
                // right-to-left mark.
                szResult = szTranslateText.ToString().Replace("\\u200f", "\u200F");
            }
            catch (Exception e)
            {
                Logger.log_error("Exception: " + e.ToString(), -1, "MultiLanguage", "Translate");
            }

            // An empty string is returned only when an exception was caught.
            return szResult;
        }
        #endregion

        /// <summary>
        /// For better framework compatibility, do NOT use other than System.Globalization.CultureInfo.
        /// </summary>
        public static string GetCurrentUICultureName()
        {
            // A non-empty override wins. zh-HK, matched case-insensitively, is reported as zh-TW.
            // If the override was set to null, it is not equal to the empty string, so null is
            // returned.
            string retVal = _cultureName == string.Empty ? System.Globalization.CultureInfo.CurrentUICulture.Name : _cultureName;

            if (0 == string.Compare(retVal, "zh-HK", true))
                retVal = "zh-TW";
            return retVal;
        }

        public static void SetCurrentUICultureName(string name)
        {
            // Static, so it applies to every caller. Setting an empty string brings back the live
            // UI culture lookup.
            _cultureName = name;
        }
    }

}
