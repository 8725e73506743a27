using System.Runtime.InteropServices;
using Xunit;

// The native stand-ins keep one state per process (sessions, devices, callback).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The uci stand-in reads its devices from UCI_NODES with getenv; .NET keeps its own copy of
    /// the environment on Linux, so the variable is set through libc.
    /// </summary>
    internal static class Native
    {
        /// <summary>
        /// A USB signal generator and a LAN power supply, as UCI_NODES records.
        /// </summary>
        public const string UsbAddr = "[T:usb][PID:0x1234][VID:0x5678][ADDR:1-2]";
        public const string LanAddr = "[T:TCPIP][IP:127.0.0.1][PORT:5025]";
        public const string UsbNode = "UTG2025A|SG|SN001|" + UsbAddr;
        public const string LanNode = "UTP3305S|POWER|SN002|" + LanAddr;

        [DllImport("libc", EntryPoint = "setenv")]
        private static extern int setenv(string name, string value, int overwrite);

        public static void SetNodes(string records)
        {
            setenv("UCI_NODES", records, 1);
        }
    }
}
