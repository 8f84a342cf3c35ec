using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;
using ZENRATOR.Network;

namespace WELTEZA.Tests
{
    [Collection("Service")]
    public class SecGrdTests
    {
        public SecGrdTests(ServiceFixture service)
        {
            service.Server.Reset();
        }

        /// <summary>
        /// Runs SecGrd's Main in this process; it keeps the fixture's network configuration.
        /// </summary>
        static string RunSecGrd(params string[] args)
        {
            var output = new StringWriter();
            var original = Console.Out;
            Console.SetOut(output);
            try { typeof(SecGrd.Program).Assembly.EntryPoint.Invoke(null, new object[] { args }); }
            finally { Console.SetOut(original); }
            return output.ToString();
        }

        static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void CreateSetsThePasswordOnlyWhenNoneExists()
        {
            Assert.Equal("Create password is successful.", RunSecGrd("-Create", "pw"));
            Assert.Equal("Error, cannot set password.", RunSecGrd("-create", "other"));
            Assert.Equal("Set successful", RunSecGrd("-HiddenUI", "-p", "pw"));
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
            File.WriteAllText(file, File.ReadAllText(file).Replace("<SystemTime>False</SystemTime>", "<SystemTime>True</SystemTime>"));

            Assert.Equal("SystemRestriction and DeviceLock import config successful.\r\nset systemtime will effect when next reboot", RunSecGrd("-Import", file, "-p", "pw"));
            Assert.Equal("Error, the password is wrong.", RunSecGrd("-Import", file, "-p", "wrong"));
        }

        [Fact]
        public void UnknownArgumentsPrintTheUsage()
        {
            Assert.Contains("SecGrd.exe -Import_Secure file_path", RunSecGrd("-Import", "a.xml", "-x", "pw"));
        }

        [Fact]
        public void NoServiceRunningPrintsTheConnectError()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int closedPort = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            NetworkConfig config = WELTEZANetwork.Instance.Config;
            int servicePort = config.ServerListenPort;
            config.ServerListenPort = closedPort;
            try
            {
                Assert.Equal("Error :Failed to connect to service" + Environment.NewLine, RunSecGrd("-Create", "pw"));
            }
            finally
            {
                config.ServerListenPort = servicePort;
            }
        }
    }
}
