/*
 * Exercises the device-manager model: QueryNodes discovery over the uci library, its serial-port
 * listing, and Module's lookup of companion program paths. Each query test sets the device records
 * through Native.SetNodes, runs a QueryNodes bound to a QueueContext, then calls RunPosted so the
 * RefreshNodes callback runs on the test thread before the captured QueryArgs and query.Nodes are
 * checked. Module.Load is checked first with default settings and then with a settings override
 * that is reset afterwards.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using DeviceManager.Model;
using DeviceManager.Properties;
using uci;
using Xunit;

namespace Tests
{
    /// <summary>
    /// DeviceManager's device query and program paths, over the uci stand-in.
    /// </summary>
    public class DeviceManagerTests
    {
        /// <summary>
        /// Stands in for the window's Dispatcher: what QueryNodes posts runs on the test thread.
        /// </summary>
        private sealed class QueueContext : SynchronizationContext
        {
            /// <summary>
            /// Post fills this queue and RunPosted drains it; the blocking collection lets
            /// RunPosted wait for a post that has not arrived yet.
            /// </summary>
            private readonly BlockingCollection<Action> _posted = new BlockingCollection<Action>();

            /// <summary>
            /// Post does not run the callback. It wraps the callback with its state so that it runs
            /// only when RunPosted takes it, which puts RefreshNodes on the test thread.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state)
            {
                _posted.Add(() => d(state));
            }

            public void RunPosted()
            {
                Action action;
                // TryTake waits at most 10000 ms, so a query that never posts fails here instead
                // of hanging the run.
                Assert.True(_posted.TryTake(out action, 10000), "the query handed nothing back");
                // Only one posted action runs per call, so each Run needs its own RunPosted.
                action();
            }
        }

        [Fact]
        public void QueryNodes_Run_HandsTheNodesAndCountsBackThroughTheContext()
        {
            // Two records joined by ';' give one USB node and one LAN node.
            Native.SetNodes(Native.UsbNode + ";" + Native.LanNode);
            QueueContext ui = new QueueContext();
            QueryNodes query = new QueryNodes(ui);
            QueryArgs result = new QueryArgs();
            // RefreshNodes receives the args by ref; the lambda copies them into result so the
            // assertions see the last posted value.
            query.RefreshNodes = (ref QueryArgs args) => result = args;

            query.Run(QueryClass.All);
            // result stays at its initial value until this runs the posted callback.
            ui.RunPosted();
            Assert.Equal(1, result.LANCount);
            Assert.Equal(1, result.USBCount);
            // The flags are expected to hold only the LAN and USB bits combined, not the All value
            // that was requested.
            Assert.Equal((int)QueryClass.LAN | (int)QueryClass.USB, result.QueryTypeFlags);
            // Nodes keep the record order, USB first, and each name is the first field of its
            // record.
            Assert.Equal(new[] { "UTG2025A", "UTP3305S" }, query.Nodes.Select(n => n.COMInfo.Name));
            Assert.Equal(Native.UsbAddr, query.Nodes[0].COMInfo.UCIAddr);
            // The PID is parsed from the hex text 0x1234 in UsbAddr. ADDR stays the text "1-2".
            Assert.Equal(0x1234, query.Nodes[0].COMInfo.USB.PID);
            Assert.Equal("1-2", query.Nodes[0].COMInfo.USB.Addr);
            Assert.Equal("UTG2025A", query.Nodes[0].DisplayName);
            Assert.Equal("POWER", query.Nodes[1].COMInfo.DevType);

            // A second Run replaces Nodes rather than appending, so the LAN-only query leaves one
            // entry and a USB count of 0.
            query.Run(QueryClass.LAN);
            ui.RunPosted();
            Assert.Equal(1, result.LANCount);
            Assert.Equal(0, result.USBCount);
            Node lan = Assert.Single(query.Nodes).COMInfo;
            Assert.Equal("127.0.0.1", lan.LAN.IP);
            Assert.Equal(5025, lan.LAN.Port);
            Assert.Equal("SN002", lan.SN);
        }

        [Fact]
        public void QueryNodes_RunCOM_ListsTheSerialPortsOnly()
        {
            Native.SetNodes(Native.UsbNode);
            QueueContext ui = new QueueContext();
            QueryNodes query = new QueryNodes(ui);
            // Both counts start at -1, so a zero sum afterwards shows that the posted args
            // replaced them.
            QueryArgs result = new QueryArgs { LANCount = -1, USBCount = -1 };
            query.RefreshNodes = (ref QueryArgs args) => result = args;

            query.Run(QueryClass.COM);
            ui.RunPosted();
            Assert.Equal(0, result.LANCount + result.USBCount);
            // The USB record is still in UCI_NODES, yet a COM run leaves Nodes empty.
            Assert.Empty(query.Nodes);
            // The list is compared in order with the system's own serial-port names.
            Assert.Equal(SerialPort.GetPortNames(), query.QueryUART.Select(n => n.Dispr));
            // For a port named COM3, the address would be "[T:COM][PORT:COM3]".
            Assert.All(query.QueryUART, n => Assert.Equal("[T:COM][PORT:" + n.Dispr + "]", n.COMInfo.UCIAddr));
        }

        [Fact]
        public void Module_Load_FindsTheProgramsBesideThisOneUnlessTheSettingsSayOtherwise()
        {
            Module module = new Module();
            module.Load();
            // With empty settings, each path is a fixed file name combined with
            // AppContext.BaseDirectory.
            Assert.Equal(Path.Combine(AppContext.BaseDirectory, "SG Virtual Control Panel.exe"), module.PathVirtualCtrlPanel);
            Assert.Equal(Path.Combine(AppContext.BaseDirectory, "EditArb.exe"), module.PathARBEditor);

            // A non-empty setting wins over the default, and Load reads the settings again on each
            // call.
            Settings.Default["PathARBEditor"] = "/opt/arb/EditArb.exe";
            try
            {
                module.Load();
                Assert.Equal("/opt/arb/EditArb.exe", module.PathARBEditor);
            }
            finally
            {
                // This reset sits in finally because Settings.Default is shared with every later
                // test in the process.
                Settings.Default["PathARBEditor"] = string.Empty;
            }
        }
    }
}
