// Stand-in for the background service: System Information (contract SystemInformation). A real
// service reads the machine's firmware tables; this one tells what the runtime knows of the
// machine it runs on, and leaves serial number and BIOS empty.
using System;
using System.Xml.Linq;
using Microsoft.VisualBasic.Devices;

namespace WELTEZAService
{
    /// <summary>
    /// &lt;Command&gt;GetSystemInfo&lt;/Command&gt; → ProcessorName, ModelName, SystemSN, BIOSRD,
    /// BIOSVersion, Memory ("module size|...|total"), OS.
    /// </summary>
    internal class SystemInformationContract : ServiceContract
    {
        public override string Name
        {
            get { return "SystemInformation"; }
        }

        public override XElement Handle(XElement request)
        {
            if (request.Value != "GetSystemInfo")
            {
                return null;
            }

            // The total memory stands for the one module known.
            string memory = Math.Round(new ComputerInfo().TotalPhysicalMemory / (1024.0 * 1024 * 1024)) + " GB";
            return Reply(
                new XElement("ProcessorName", Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER") ?? (Environment.ProcessorCount + " logical processors")),
                new XElement("ModelName", Environment.MachineName),
                new XElement("SystemSN", ""),
                new XElement("BIOSRD", ""),
                new XElement("BIOSVersion", ""),
                new XElement("Memory", memory + "|" + memory),
                new XElement("OS", Environment.OSVersion.VersionString));
        }
    }
}
