namespace DeviceManager.Model
{
    /// <summary>
    /// A device found by a query (LAN or USB), or a serial port.
    /// </summary>
    public class COMNode
    {
        /// <summary>
        /// The node as the uci library reported it; for a serial port only UCIAddr is set.
        /// </summary>
        public uci.Node COMInfo { get; set; }
        /// <summary>
        /// Name shown in the tree and passed to the started program.
        /// </summary>
        public string DisplayName { get; set; }
        /// <summary>
        /// Optional fourth start argument of the started program; no query fills it.
        /// </summary>
        public string SaleWay { get; set; }
        /// <summary>
        /// Tree header of a serial port: the port name.
        /// </summary>
        public string Dispr { get; set; }
    }
}
