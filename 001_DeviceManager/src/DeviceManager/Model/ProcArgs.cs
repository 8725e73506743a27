namespace DeviceManager.Model
{
    /// <summary>
    /// A program the main window started, and the device it was started for.
    /// </summary>
    public class ProcArgs
    {
        public ProcArgs(string path, string procName, int processId, uci.Node node)
        {
            Path = path;
            ProcName = procName;
            ProcessID = processId;
            NodeDescriptor = node;
        }

        public string Path { get; private set; }
        /// <summary>
        /// Process name without path or extension, as Process.GetProcessesByName takes it.
        /// </summary>
        public string ProcName { get; private set; }
        public int ProcessID { get; private set; }
        public uci.Node NodeDescriptor { get; private set; }
    }
}
