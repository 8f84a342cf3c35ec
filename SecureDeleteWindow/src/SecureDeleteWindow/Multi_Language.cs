/*
 * Chooses a translation INI file once and then looks up display strings in it. IniInitial stores
 * the chosen file and language name in static fields, so Translate and MainWindow's language
 * checks depend on it having run first. A forced-language file found through the registry wins
 * over the entry for the current UI culture's LCID, which in turn wins over English.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using Microsoft.Win32;

namespace SecureDeleteWindow
{
    class Multi_Language
    {
        private const string _MainSection_        = "Languages";
        private const string _Translations_       = "Translations";
        private const string _DefaultLanguage_    = "English";

        /// <summary>
        /// Static so the static Translate can read it; it stays null until IniInitial assigns it.
        /// </summary>
        private static String m_LanguageFile;
        private String m_DefaultlanguageFile;
        public static String g_szLCID;
        public static String g_szCountryName;
        public static int g_iLCID;
        
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern uint GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, StringBuilder lpReturnedString, uint nSize, string lpFileName);
        [DllImport("kernel32.dll")]
        public static extern Int32 GetSystemDefaultLCID();


        public void IniInitial(String szGadgetFolder)
        {
            String languageFolder        = (Path.GetDirectoryName(Assembly.GetEntryAssembly().Location)) + "\\LangFiles";
            String szLocaleFile          = languageFolder + "\\AsMultiLang.ini";
            this.m_DefaultlanguageFile   = languageFolder + "\\English\\English.ini";

            // ReadRegistryKey returns null when the key or value is missing, and concatenating
            // null leaves just ForceMultiLang.ini, a path relative to the working directory.
            String forceCountryFile = ReadRegistryKey("", "RootPath") + "ForceMultiLang.ini";

            try
            {
                g_iLCID = System.Globalization.CultureInfo.CurrentUICulture.LCID;
                g_szLCID = g_iLCID.ToString();
                StringBuilder sb = new StringBuilder(255);
                // GetPrivateProfileString returns the number of characters copied, so 0, meaning a
                // missing or empty entry, falls through to the next source.
                if (File.Exists(forceCountryFile) && GetPrivateProfileString(_MainSection_, "Language", "", sb, 255, forceCountryFile) != 0)
                {
                    // A value such as German gives LangFiles\German\German.ini under the entry
                    // assembly's folder.
                    m_LanguageFile = languageFolder + "\\" + sb + "\\" + sb + ".ini";
                    g_szCountryName = sb.ToString();
                }

                else if (GetPrivateProfileString(_MainSection_, g_szLCID, "", sb, 255, szLocaleFile) != 0)
                {
                    m_LanguageFile = languageFolder + "\\" + sb + "\\" + sb + ".ini";
                    g_szCountryName = sb.ToString();
                }
                else
                {
                    m_LanguageFile   = this.m_DefaultlanguageFile;
                  
                   g_szCountryName = _DefaultLanguage_;
                }

                if (!File.Exists(m_LanguageFile))
                {
                    return;
                }


            }
            catch (Exception ex)
            {
                return;
            }


        }

        public static String Translate(String szString)
        {
             StringBuilder sb = new StringBuilder(255);
              // The key itself is the default, so a missing entry or file returns the input text
              // unchanged; results longer than 254 characters are cut off at the buffer size.
              GetPrivateProfileString(_Translations_, szString, szString, sb, 255, m_LanguageFile);
             return sb.ToString();
        }
        protected String ReadRegistryKey(String subkey, String keyName)
        {
            RegistryKey regKey = null;
            String str = null;
            try
            {
                regKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\BRIVERIA\\BRIVERIA Manager");

                if (subkey != "")
                    using (RegistryKey parentKey = regKey)
                        regKey = regKey.OpenSubKey(subkey);

                if (regKey == null)
                {
                    return null;
                }

                // A non-string value makes the cast throw, and the catch turns that into null, the
                // same as a missing key or value.
                str = (String)regKey.GetValue(keyName);
                if (str == null)
                {

                    return null;
                }
                return str;

            }
            catch (Exception ex)
            {
                return null;
            }
            finally
            {
                if (regKey != null)
                    regKey.Close();
            }
        }

        public static String GetCurrentUICultureName()
        {
            return System.Globalization.CultureInfo.CurrentUICulture.Name;
        }
    }
}
