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
        [DllImport("libc", EntryPoint = "setenv")]
        private static extern int setenv(string name, string value, int overwrite);

        public static void SetNodes(string records)
        {
            setenv("UCI_NODES", records, 1);
        }
    }
}
