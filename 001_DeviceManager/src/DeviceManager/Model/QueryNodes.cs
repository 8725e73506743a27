using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace DeviceManager.Model
{
    /// <summary>
    /// Queries the devices on LAN and USB through the uci library, and the serial ports, off the
    /// UI thread; the results are handed back on the owner's thread through RefreshNodes.
    /// </summary>
    public class QueryNodes
    {
        /// <summary>
        /// Most nodes one query lists.
        /// </summary>
        public const int MaxNodes = 64;
        /// <summary>
        /// Query time-out, ms.
        /// </summary>
        public const int QueryTimeOut = 5000;

        /// <summary>
        /// Context of the owner's thread; results are posted to it.
        /// </summary>
        private SynchronizationContext _context;

        /// <summary>
        /// Called on the owner's thread when a query finished, after Nodes and QueryUART were set.
        /// </summary>
        public RefreshItems RefreshNodes;

        public QueryNodes(MainWindow owner)
            : this(new DispatcherSynchronizationContext(owner.Dispatcher))
        {
        }

        public QueryNodes(SynchronizationContext context)
        {
            _context = context;
            Nodes = new List<COMNode>();
            QueryUART = new List<COMNode>();
        }

        /// <summary>
        /// LAN and USB devices of the last query.
        /// </summary>
        public List<COMNode> Nodes { get; private set; }
        /// <summary>
        /// Serial ports, listed by every query.
        /// </summary>
        public List<COMNode> QueryUART { get; private set; }

        /// <summary>
        /// Starts a query and returns at once. QueryClass.COM lists the serial ports only.
        /// </summary>
        public void Run(QueryClass queryClass)
        {
            Task.Run(() =>
            {
                QueryArgs args = new QueryArgs();
                List<COMNode> nodes = new List<COMNode>();
                switch (queryClass)
                {
                    case QueryClass.All:
                        args.QueryTypeFlags = (int)QueryClass.LAN | (int)QueryClass.USB;
                        Query(uci.QueryNodeType.UCI_LAN | uci.QueryNodeType.UCI_USB, nodes, ref args);
                        break;
                    case QueryClass.LAN:
                        args.QueryTypeFlags = (int)QueryClass.LAN;
                        Query(uci.QueryNodeType.UCI_LAN, nodes, ref args);
                        break;
                    case QueryClass.USB:
                        args.QueryTypeFlags = (int)QueryClass.USB;
                        Query(uci.QueryNodeType.UCI_USB, nodes, ref args);
                        break;
                    case QueryClass.COM:
                        args.QueryTypeFlags = (int)QueryClass.COM;
                        break;
                }
                List<COMNode> ports = ListSerialPorts();
                _context.Post(state =>
                {
                    Nodes = nodes;
                    QueryUART = ports;
                    if (RefreshNodes != null)
                        RefreshNodes(ref args);
                }, null);
            });
        }

        /// <summary>
        /// Adds the nodes of the given types to nodes and counts them in args. A failed query adds
        /// nothing.
        /// </summary>
        private static void Query(uci.QueryNodeType type, List<COMNode> nodes, ref QueryArgs args)
        {
            uci.QParams param = new uci.QParams { Type = type, TimeOut = QueryTimeOut };
            uci.Node[] buffer = new uci.Node[MaxNodes];
            UInt32 count = 0;
            int r = uci.UCIInterop.QueryAllConnections(ref param, buffer, ref count, QueryTimeOut);
            if (uci.UCIInterop.UCIError(r))
            {
                Console.WriteLine("Query nodes failed: {0}", r);
                return;
            }
            for (int i = 0; i < count && i < buffer.Length; i++)
            {
                uci.Node node = buffer[i];
                if (node.Type == uci.QueryNodeType.UCI_LAN)
                    args.LANCount++;
                else if (node.Type == uci.QueryNodeType.UCI_USB)
                    args.USBCount++;
                else
                    continue;
                nodes.Add(new COMNode
                {
                    COMInfo = node,
                    DisplayName = string.IsNullOrEmpty(node.IDN) ? node.Name : node.IDN
                });
            }
        }

        /// <summary>
        /// The serial ports as nodes; a port's uci address is <c>[T:COM][PORT:name]</c>.
        /// </summary>
        private static List<COMNode> ListSerialPorts()
        {
            List<COMNode> ports = new List<COMNode>();
            foreach (string name in SerialPort.GetPortNames())
            {
                ports.Add(new COMNode
                {
                    COMInfo = new uci.Node { UCIAddr = string.Format("[T:COM][PORT:{0}]", name) },
                    DisplayName = name,
                    Dispr = name
                });
            }
            return ports;
        }
    }
}
