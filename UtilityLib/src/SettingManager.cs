/*
 * Stores and restores any XML-serializable object as a file under a shared folder, optionally
 * passing the bytes through CipherManager. Load and Save must agree on IsCipherEnabled, since Load
 * decrypts exactly when the flag is set. Both swallow every exception: Load then returns a new T
 * and Save returns false.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;

namespace UtilityLib
{
    public class SettingManager
    {
        private static string _folder = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);
        private static bool _isCipherEnabled = false;

        /// <summary>
        /// Appends a backslash when one is missing, so "C:\App" reads back as "C:\App\" and file
        /// names can be concatenated directly.
        /// </summary>
        public static string Folder { get { return _folder + (_folder[_folder.Length - 1] == '\\' ? "" : "\\"); } set { _folder = value; } }
        public static bool IsCipherEnabled { get { return _isCipherEnabled; } set { _isCipherEnabled = value; } }

        public static T Load<T>(string file) where T : new()
        {
            MemoryStream stream = null;

            try
            {
                XmlSerializer formatter = new XmlSerializer(typeof(T));
                byte[] buffer = null;

                if (IsCipherEnabled)
                {
                    // Decrypt returns null on a bad key or padding; new MemoryStream(null) then
                    // throws, and the catch turns that into a default T.
                    buffer = CipherManager.Decrypt(File.ReadAllBytes(Folder + file));
                }
                else
                {
                    buffer = File.ReadAllBytes(Folder + file);
                }

                stream = new MemoryStream(buffer);
                // DTDs are refused and no resolver is set, so the file cannot pull in outside
                // entities.
                XmlReaderSettings readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                using (XmlReader reader = XmlReader.Create(stream, readerSettings))
                {
                    return (T)formatter.Deserialize(reader);
                }
            }
            catch (Exception)
            {
                return new T();
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
        }

        public static bool Save<T>(string file, T s) {
            MemoryStream stream = new MemoryStream();

            try
            {
                if (!System.IO.Directory.Exists(Folder))
                {
                    System.IO.Directory.CreateDirectory(Folder);
                }

                XmlSerializer formatter = new XmlSerializer(typeof(T));
                formatter.Serialize(stream, s);
                byte[] buffer = null;

                if (IsCipherEnabled)
                {
                    // A null from Encrypt makes File.WriteAllBytes throw, so Save reports false
                    // instead of writing a file.
                    buffer = CipherManager.Encrypt(stream.ToArray());
                }
                else
                {
                    buffer = stream.ToArray();
                }

                File.WriteAllBytes(Folder + file, buffer);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                stream.Close();
            }
        }
    }
}
