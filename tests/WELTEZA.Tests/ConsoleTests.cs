/*
 * Tests that the console's CoreGadget connects to a service and builds its module list from the UI
 * settings XML that the service returns. Most tests start a private ServiceServer that reads a
 * settings file written to a temp path. The gadget connects to that server, and the test checks
 * the group/contract/order entries and the HideSecurityGuard value the gadget parsed. The last
 * test points the shared network at a closed port and expects failure.
 */
using System;
using System.IO;
using System.Linq;
using WELTEZA2Console;
using WELTEZAService;
using Xunit;

namespace WELTEZA.Tests
{
    [Collection("Service")]
    public class ConsoleTests
    {
        public ConsoleTests(ServiceFixture service)
        {
            // xUnit builds a new instance for every test, so this reset runs before each test in
            // the class.
            service.Server.Reset();
        }

        /// <summary>
        /// Asks a stand-in offering the given module list, through the console's IMatrix, as the
        /// console does at start.
        /// </summary>
        static CoreGadget ConnectWithModules(string uiSettings, out bool connected)
        {
            // A GUID file name keeps repeated or parallel runs from sharing one settings file.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            File.WriteAllText(file, uiSettings);
            // Port 0 lets the OS choose a free port. This server answers with the module list from
            // the file instead of the shared service's defaults.
            ServiceServer server = new ServiceServer(0, file);
            server.Start();
            try
            {
                CoreGadget core = new CoreGadget();
                core.Init(new MainWindowViewModel());
                // The port is swapped only for this call. The server is stopped in the finally
                // block once the connect attempt returns, so everything the gadget keeps must be
                // read during the call.
                connected = ServiceFixture.WithServicePort(server.Port, core.TryConnectService);
                return core;
            }
            finally
            {
                server.Stop();
            }
        }

        static string[] Entries(CoreGadget core)
        {
            // Flattens each entry to Group/Contract/Order. A nested module takes its parent
            // element as group, so SystemRestriction under SecurityGuard gives
            // "SecurityGuard/SystemRestriction/1".
            return core.ServiceValidGadgetList.Select(g => g.GroupName + "/" + g.ContractName + "/" + g.Order).ToArray();
        }

        [Fact]
        public void CoreGadgetListsTheServicesModulesInServiceOrder()
        {
            bool connected;
            CoreGadget core = ConnectWithModules("<UISettings><Productivity><SystemInformation O='2'/><SystemBacktrack O='1'/></Productivity>"
                + "<Security><SecurityDrive O='3'/><SecurityGuard O='5'><SystemRestriction O='1'/></SecurityGuard></Security>"
                + "<HideSecurityGuard>1</HideSecurityGuard></UISettings>", out connected);

            Assert.True(connected);
            // Entries keep document order, not O order: SystemInformation (O=2) is listed before
            // SystemBacktrack (O=1).
            Assert.Equal(new[] { "Productivity/SystemInformation/2", "Productivity/SystemBacktrack/1", "Security/SecurityDrive/3",
                "Security/SecurityGuard/5", "SecurityGuard/SystemRestriction/1" }, Entries(core));
            Assert.Equal("1", core.HideSecurityGuard);
        }

        [Fact]
        public void CoreGadgetKeepsWhatItParsedBeforeAModuleWithoutOrder()
        {
            bool connected;
            CoreGadget core = ConnectWithModules("<UISettings><Productivity><SystemInformation O='1'/><SystemBacktrack/></Productivity>"
                + "<Security><SecurityDrive O='3'/></Security><HideSecurityGuard>1</HideSecurityGuard></UISettings>", out connected);

            Assert.True(connected);
            // Parsing stops at SystemBacktrack, which has no O attribute. The entry before it is
            // kept, SecurityDrive after it is dropped, and HideSecurityGuard keeps its default "0"
            // because it is never reached.
            Assert.Equal(new[] { "Productivity/SystemInformation/1" }, Entries(core));
            Assert.Equal("0", core.HideSecurityGuard);
        }

        [Fact]
        public void CoreGadgetFailsWhenNoServiceAnswers()
        {
            CoreGadget core = new CoreGadget();
            core.Init(new MainWindowViewModel());
            // With nothing listening the connect fails and the module list stays empty.
            Assert.False(ServiceFixture.WithServicePort(ServiceFixture.ClosedPort(), core.TryConnectService));
            Assert.Empty(core.ServiceValidGadgetList);
        }
    }
}
