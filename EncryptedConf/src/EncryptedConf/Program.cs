/*
 * Encrypts an XML configuration file with a password from the command line. Main accepts exactly
 * six arguments and passes the input path, password and output path to DoEncryptConfig.
 * DoEncryptConfig checks that the input exists, streams it through an XmlReader in ValidateFormat,
 * then reads it again as text, encodes it as UTF-8 and writes the AES output bytes. Validation
 * problems reach ValidateFormat through the static numErrors and msgError fields, which
 * ErrorHandler sets. DoDecryptConfig applies the reverse transform with the same password.
 */
namespace EncryptedConf {
    using System;
    using System.IO;
    using System.Text;
    using System.Xml;
    using ZENRATOR.Security;

    class Program {
        static void Main(string[] args) {
            // Flags are compared after ToLower, so "-I", "-P" and "-O" are all accepted, but only
            // at positions 0, 2 and 4 with their values directly after them.
            if (args.Length == 6 && args[0].ToLower() == "-i" && args[2].ToLower() == "-p" && args[4].ToLower() == "-o") {
                // Failures print their own message inside DoEncryptConfig, so only success is
                // reported here.
                if (DoEncryptConfig(args[1], args[3], args[5]))
                    Console.WriteLine("Success");
            } else {
                Console.WriteLine("");
                Console.WriteLine("You can type the following command to use this program.");
                Console.WriteLine("--------------------------------------------------------------");
                Console.WriteLine("    EncryptedConf.exe -I \"file_path\" -P \"Passsword\" -O \"file_path\"");
                Console.WriteLine("--------------------------------------------------------------");
            } 
        }
        
        /// <summary>
        /// Written by ErrorHandler and read by ValidateFormat; nothing in this class sets them back
        /// to their initial values.
        /// </summary>
        static int numErrors = 0;
        static string msgError = "";

        /// <summary>
        /// Called by the validating reader for each validation event; it records the code 1 message
        /// and echoes it to the console.
        /// </summary>
        private static void ErrorHandler(object sender, System.Xml.Schema.ValidationEventArgs args) {
            msgError = ParseResultMessageInternal(1);
            numErrors = 1;
            Console.Write("{0}", msgError);
        }

        private static Stream GenerateStream(string filepath) {
            return File.OpenRead(filepath);
        }

        private static bool ValidateFormat(Stream xml)
        {
            try
            {
                System.Xml.Schema.XmlSchemaSet schema = new System.Xml.Schema.XmlSchemaSet();
                XmlReaderSettings setting = new XmlReaderSettings();
                setting.ValidationType = System.Xml.ValidationType.Schema;
                setting.Schemas.Add(schema);
                setting.ValidationEventHandler += new System.Xml.Schema.ValidationEventHandler(ErrorHandler);
                XmlReader objXmlReader = XmlReader.Create(xml, setting);
                // Reading to the end forces a full parse; malformed XML throws here and is caught
                // below.
                while (objXmlReader.Read()) { }
                // Validation events go to the handler instead of throwing, so they are turned into
                // an exception here to reach the catch.
                if (numErrors > 0)
                {
                    throw new Exception(msgError);
                }
                xml.Close();
                return true;
            }
            catch
            {
                // Any exception, including parse errors and the one thrown above, turns into
                // false.
                return false;
            }
        }

        private static bool DoEncryptConfig(string Infilepath, string password, string Outfilepath) {
            // The key is derived from the password before the file is checked, even when the input
            // is missing.
            WELTEZASecurityAES objAES = new WELTEZASecurityAES(password);

            if (File.Exists(Infilepath)) {
                Stream xmlStream = GenerateStream(Infilepath);
                // ValidateFormat consumes this stream, so the content is read again from the path
                // below.
                if (ValidateFormat(xmlStream)) {
                    string content = File.ReadAllText(Infilepath);
                    // The text is re-encoded as UTF-8 whatever encoding File.ReadAllText detected.
                    byte[] inputbuffer = Encoding.UTF8.GetBytes(content);
                    byte[] encryptbuffer = objAES.AESEncrypt(inputbuffer);
                    File.WriteAllBytes(Outfilepath, encryptbuffer);
                    return true;
                } else {
                    // ErrorHandler may already have printed this same message, so it can appear
                    // twice.
                    var errorMessage = ParseResultMessageInternal(1);
                    Console.Write("{0}", errorMessage);
                }
            } else {
                var errorMessage = ParseResultMessageInternal(0);
                Console.Write("{0}", errorMessage);
            }
            return false;
        }

        /// <summary>
        /// Mirrors DoEncryptConfig without the XML check; the decrypted bytes are written as they
        /// are, and exceptions from AESDecrypt are not caught here.
        /// </summary>
        private static void DoDecryptConfig(string Infilepath, string password, string Outfilepath) {
            WELTEZASecurityAES objAES = new WELTEZASecurityAES(password);

            if (File.Exists(Infilepath)) {
                byte[] inputbuffer = File.ReadAllBytes(Infilepath);
                byte[] outbuffer = objAES.AESDecrypt(inputbuffer);
                File.WriteAllBytes(Outfilepath, outbuffer);
            } else {
                var errorMessage = ParseResultMessageInternal(0);
                Console.Write("{0}", errorMessage);
            }
        }

        /// <summary>
        /// Maps 0 to the missing-file message and 1 to the format message; any other code gives an
        /// empty string.
        /// </summary>
        private static string ParseResultMessageInternal(int resultCode) {
            string errorString = String.Empty;

            switch (resultCode) {
                case 0:
                    errorString = "File is not exist.";
                    break;
                case 1:
                    errorString = "File content format error.";
                    break;
                default:
                    /*Do nothing.*/
                    break;
            }

            return errorString;
        }
    }
}
