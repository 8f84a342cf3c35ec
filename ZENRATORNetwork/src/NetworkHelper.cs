using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;

namespace ZENRATOR.Network
{
    internal static class NetworkHelper
    {
        private const int AF_INET = 2;
        private const int TCP_TABLE_OWNER_PID_LISTENER = 3;
        private const int LoopbackAddress = 0x0100007F;

        [DllImport("iphlpapi.dll")]
        private static extern uint GetExtendedTcpTable(IntPtr tcpTable, ref int size, bool sort, int ipVersion, int tableClass, uint reserved);

        /// <summary>
        /// The TCP port on which a process of that name listens on loopback (or on every address),
        /// read from the Windows TCP table. 0 when there is no such process or port, or no table
        /// (off Windows).
        /// </summary>
        public static int GetLoopbackServerListeningPort(string processName)
        {
            try
            {
                int[] ids = Process.GetProcessesByName(processName).Select(p => p.Id).ToArray();
                if (ids.Length == 0)
                {
                    return 0;
                }

                int size = 0;
                GetExtendedTcpTable(IntPtr.Zero, ref size, false, AF_INET, TCP_TABLE_OWNER_PID_LISTENER, 0);
                IntPtr table = Marshal.AllocHGlobal(size);
                try
                {
                    if (GetExtendedTcpTable(table, ref size, false, AF_INET, TCP_TABLE_OWNER_PID_LISTENER, 0) != 0)
                    {
                        return 0;
                    }

                    // A row count, then rows of six DWORDs: state, local address, local port (network
                    // byte order), remote address, remote port, owning process id.
                    int count = Marshal.ReadInt32(table);
                    for (int i = 0; i < count; i++)
                    {
                        IntPtr row = table + 4 + i * 24;
                        int address = Marshal.ReadInt32(row, 4);
                        int port = Marshal.ReadInt32(row, 8);
                        if ((address == LoopbackAddress || address == 0) && ids.Contains(Marshal.ReadInt32(row, 20)))
                        {
                            return ((port & 0xFF) << 8) | ((port >> 8) & 0xFF);
                        }
                    }
                }
                finally
                {
                    Marshal.FreeHGlobal(table);
                }
            }
            catch (Exception)
            {
            }
            return 0;
        }
    }
}
