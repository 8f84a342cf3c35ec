using System;
using System.IO;
using System.Text;
using Xunit;
using ZENRATOR.Security;

namespace WELTEZA.Tests
{
    [Collection("Service")]
    public class SecGrdTests
    {
        public SecGrdTests(ServiceFixture service)
        {
            // Create succeeds only while no password exists, so each test needs the service's
            // reset state.
            service.Server.Reset();
        }

        /// <summary>
        /// Runs SecGrd's Main in this process; it keeps the fixture's network configuration.
        /// </summary>
        static string RunSecGrd(params string[] args)
        {
            // Console output is captured by ToolsTests.RunMain for the duration of Main.
            return ToolsTests.RunMain(typeof(SecGrd.Program).Assembly, args);
        }

        static string NewFolder()
        {
            // A new folder per test makes the first export take the plain file name.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void CreateSetsThePasswordOnlyWhenNoneExists()
        {
            // The switch is matched regardless of case: "-create" reaches the same command and
            // fails because "pw" is already set.
            Assert.Equal("Create password is successful.", RunSecGrd("-Create", "pw"));
            Assert.Equal("Error, cannot set password.", RunSecGrd("-create", "other"));
            Assert.Equal("Set successful", RunSecGrd("-HiddenUI", "-p", "pw"));
        }

        [Fact]
        public void CreateReportsAPasswordTheServiceRefuses()
        {
            // The service refuses an empty password, and the tool prints the same message as for
            // an existing one.
            Assert.Equal("Error, cannot set password.", RunSecGrd("-Create", ""));
        }

        [Fact]
        public void AESDecryptsWithANewInstanceFromTheSameKey()
        {
            byte[] plain = Encoding.UTF8.GetBytes("<SecurityGuardConfig><DeviceLock/></SecurityGuardConfig>");

            // Separate instances built from the same key, so decryption depends only on the key
            // and not on state left in the encrypting instance.
            Assert.Equal(plain, new SecGrd.AES("pw").AESDecrypt(new SecGrd.AES("pw").AESEncrypt(plain)));
        }

        [Fact]
        public void HiddenUIWithAWrongPasswordReportsIt()
        {
            RunSecGrd("-Create", "pw");

            Assert.Equal("Error, the password is wrong.", RunSecGrd("-HiddenUI", "-p", "wrong"));
        }

        [Fact]
        public void ExportWritesTheFileAndThenANumberedOne()
        {
            string dir = NewFolder();
            RunSecGrd("-Create", "pw");

            string first = Path.Combine(dir, "SecurityGuard.Config.xml");
            string second = Path.Combine(dir, "SecurityGuard.Config(1).xml");
            // A second export to the same folder does not overwrite; it adds "(1)" to the name,
            // and both files hold the same configuration.
            Assert.Equal("Success, export to " + first, RunSecGrd("-Export", dir, "-p", "pw"));
            Assert.Equal("Success, export to " + second, RunSecGrd("-Export", dir, "-p", "pw"));
            Assert.Contains("<SystemRestriction>", File.ReadAllText(first));
            Assert.Equal(File.ReadAllText(first), File.ReadAllText(second));
        }

        [Fact]
        public void ImportReportsThePerModuleResults()
        {
            string dir = NewFolder();
            RunSecGrd("-Create", "pw");
            RunSecGrd("-Export", dir, "-p", "pw");
            string file = Path.Combine(dir, "SecurityGuard.Config.xml");
            // Switching SystemTime to True makes the import add a second line, after "\r\n", about
            // taking effect at the next reboot.
            File.WriteAllText(file, File.ReadAllText(file).Replace("<SystemTime>False</SystemTime>", "<SystemTime>True</SystemTime>"));

            Assert.Equal("SystemRestriction and DeviceLock import config successful.\r\nset systemtime will effect when next reboot", RunSecGrd("-Import", file, "-p", "pw"));
            Assert.Equal("Error, the password is wrong.", RunSecGrd("-Import", file, "-p", "wrong"));
        }

        [Fact]
        public void ImportSecureReportsTheServicesResult()
        {
            string dir = NewFolder();
            RunSecGrd("-Create", "pw");
            string document = "<SecurityGuardConfig><SystemRestriction><RegistryEditor>True</RegistryEditor></SystemRestriction><DeviceLock/></SecurityGuardConfig>";
            string secure = Path.Combine(dir, "secure.bin"), otherKey = Path.Combine(dir, "other.bin");
            // The secure file is encrypted with the key "pw", the same text as the service
            // password. The same document under "other" is refused as input data error. This
            // command takes no -p, and its messages end with a newline.
            File.WriteAllBytes(secure, new WELTEZASecurityAES("pw").AESEncrypt(Encoding.UTF8.GetBytes(document)));
            File.WriteAllBytes(otherKey, new WELTEZASecurityAES("other").AESEncrypt(Encoding.UTF8.GetBytes(document)));

            Assert.Equal("Import_Secure Success." + Environment.NewLine, RunSecGrd("-Import_Secure", secure));
            Assert.Equal("Error, Input data error." + Environment.NewLine, RunSecGrd("-Import_Secure", otherKey));
        }

        [Fact]
        public void AllowListImportedIsTheOneExported()
        {
            string dir = NewFolder();
            RunSecGrd("-Create", "pw");
            RunSecGrd("-Export", dir, "-p", "pw");
            string file = Path.Combine(dir, "SecurityGuard.Config.xml"), exported = Path.Combine(dir, "allow.xml");
            // Puts one application into the exported file's empty Direct3D allow list. After
            // importing it, an export of the allow list must contain it again.
            File.WriteAllText(file, File.ReadAllText(file).Replace("<D3dAllowList />", "<D3dAllowList><App>game.exe</App></D3dAllowList>"));

            Assert.Equal("Directx 3d allow list take effect at next reboot.", RunSecGrd("-ImportAllowList", file, "-p", "pw"));
            Assert.Equal("Success", RunSecGrd("-ExportAllowList", exported, "-p", "pw"));
            Assert.Contains("<App>game.exe</App>", File.ReadAllText(exported));
        }

        [Fact]
        public void UnknownArgumentsPrintTheUsage()
        {
            // "-x" is not a recognised switch, so the tool prints its usage text instead of
            // importing.
            Assert.Contains("SecGrd.exe -Import_Secure file_path", RunSecGrd("-Import", "a.xml", "-x", "pw"));
        }

        [Fact]
        public void NoServiceRunningPrintsTheConnectError()
        {
            // With the service port pointed at a closed port, the tool prints its connect error.
            Assert.Equal("Error :Failed to connect to service" + Environment.NewLine,
                ServiceFixture.WithServicePort(ServiceFixture.ClosedPort(), () => RunSecGrd("-Create", "pw")));
        }
    }
}
