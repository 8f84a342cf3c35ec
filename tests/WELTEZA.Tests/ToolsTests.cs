/*
 * Tests standalone utilities without the service. It runs the encryption tool's Main in-process
 * and checks both the printed text and that the output file decrypts back to the input. It also
 * checks how PluginBase counts start and stop calls, and that SettingManager saves and loads with
 * the cipher on and off. Missing files, folders it cannot create, and a CipherManager round trip
 * are covered too. RunMain is shared with the SecGrd tests.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using PluginLib;
using UtilityLib;
using Xunit;
using ZENRATOR.Security;

namespace WELTEZA.Tests
{
    public class ToolsTests
    {
        /// <summary>
        /// Runs a program's Main in this process and returns what it printed.
        /// </summary>
        internal static string RunMain(Assembly program, params string[] args)
        {
            var output = new StringWriter();
            var original = Console.Out;
            // Console.Out is process-wide, so output goes to a StringWriter and the original
            // writer is restored in the finally block even when Main throws.
            Console.SetOut(output);
            // Main receives the argument array as its single parameter.
            try { program.EntryPoint.Invoke(null, new object[] { args }); }
            finally { Console.SetOut(original); }
            return output.ToString();
        }

        static string RunEncryptedConf(params string[] args)
        {
            return RunMain(typeof(WELTEZASecurityAES).Assembly, args);
        }

        [Fact]
        public void EncryptedConfWritesAFileThatDecryptsToTheInput()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            string input = Path.Combine(dir, "a.xml"), output = Path.Combine(dir, "a.bin");
            File.WriteAllText(input, "<Config><Item V=\"1\"/></Config>");

            // Options are an input file, a password and an output file. The lowercase forms in the
            // next test work as well.
            string printed = RunEncryptedConf("-I", input, "-P", "pw", "-O", output);

            Assert.Contains("Success", printed);
            byte[] plain = new WELTEZASecurityAES("pw").AESDecrypt(File.ReadAllBytes(output));
            // The decrypted bytes, read as UTF-8, must equal the input text exactly.
            Assert.Equal(File.ReadAllText(input), Encoding.UTF8.GetString(plain));
        }

        [Fact]
        public void EncryptedConfReportsAMissingInputWithoutSuccess()
        {
            string printed = RunEncryptedConf("-i", Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml"), "-p", "pw", "-o", "out.bin");

            // A GUID path that does not exist is reported, and no success is printed.
            Assert.Contains("File is not exist.", printed);
            Assert.DoesNotContain("Success", printed);
        }

        [Fact]
        public void EncryptedConfRefusesAnInputThatIsNoXml()
        {
            string input = Path.GetTempFileName(), output = input + ".bin";
            File.WriteAllText(input, "not a settings file");

            string printed = RunEncryptedConf("-I", input, "-P", "pw", "-O", output);

            // Exact equality: only the format error is printed, and no output file is written.
            Assert.Equal("File content format error.", printed);
            Assert.False(File.Exists(output));
        }

        class CountingPlugin : PluginBase
        {
            public int Starts, Stops;
            protected override void OnStart() { Starts++; }
            protected override void OnStop() { Stops++; }
        }

        [Fact]
        public void PluginStaysStartedUntilEachStartIsStopped()
        {
            // Two Starts run OnStart twice, and the first Stop leaves the plugin started. The
            // second Stop stops it, and the third still runs OnStop while the plugin stays
            // stopped, so OnStop runs three times.
            var plugin = new CountingPlugin();
            plugin.Start();
            plugin.Start();
            plugin.Stop();
            Assert.True(plugin.IsStarted);
            plugin.Stop();
            plugin.Stop();
            Assert.False(plugin.IsStarted);
            Assert.Equal(2, plugin.Starts);
            Assert.Equal(3, plugin.Stops);
        }

        public class Sample
        {
            public string Name { get; set; }
            public int Count { get; set; }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SettingManagerLoadsWhatItSaved(bool cipher)
        {
            // Folder and IsCipherEnabled are static. Each test sets its own folder, and the cipher
            // is switched back off in the finally block so later tests see plain files.
            SettingManager.Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            SettingManager.IsCipherEnabled = cipher;
            try
            {
                SettingManager.Save("sample.xml", new Sample { Name = "alpha", Count = 3 });
                var loaded = SettingManager.Load<Sample>("sample.xml");

                Assert.Equal("alpha", loaded.Name);
                Assert.Equal(3, loaded.Count);
                // Any trailing backslash is removed before combining the path. The stored text
                // contains "alpha" only when the cipher is off.
                string stored = File.ReadAllText(Path.Combine(SettingManager.Folder.TrimEnd('\\'), "sample.xml"));
                Assert.Equal(!cipher, stored.Contains("alpha"));
            }
            finally { SettingManager.IsCipherEnabled = false; }
        }

        [Fact]
        public void SettingManagerGivesDefaultsForAMissingFile()
        {
            SettingManager.Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            // A missing file yields a default-constructed object, not null, so Name is null.
            Assert.Null(SettingManager.Load<Sample>("missing.xml").Name);
        }

        [Fact]
        public void SettingManagerSaveReportsAFolderItCannotMake()
        {
            // GetTempFileName creates a file, so a folder beneath it cannot be made and Save
            // returns false instead of throwing.
            SettingManager.Folder = Path.Combine(Path.GetTempFileName(), "settings");

            Assert.False(SettingManager.Save("sample.xml", new Sample { Name = "alpha" }));
        }

        [Fact]
        public void CipherManagerRoundTrips()
        {
            byte[] plain = Encoding.UTF8.GetBytes("secret settings");
            byte[] cipher = CipherManager.Encrypt(plain);

            // The encrypted bytes must differ from the input and decrypt back to it.
            Assert.NotEqual(plain, cipher);
            Assert.Equal(plain, CipherManager.Decrypt(cipher));
        }
    }
}
