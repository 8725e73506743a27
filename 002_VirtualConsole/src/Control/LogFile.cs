using System;
using System.IO;

namespace Virtual_Console.Control
{
    /// <summary>
    /// A text log: each Append adds one time-stamped line to the file. The file name is taken as
    /// given, so a bare name lands in the current directory.
    /// </summary>
    public class LogFile
    {
        private readonly string _fileName;
        private readonly object _lock = new object();

        public LogFile(string fileName)
        {
            _fileName = fileName;
        }

        /// <summary>
        /// Timer threads log too, so lines are written one at a time.
        /// </summary>
        public void Append(string text)
        {
            lock (_lock)
            {
                File.AppendAllText(_fileName, string.Format("{0:HH:mm:ss.fff} {1}{2}", DateTime.Now, text, Environment.NewLine));
            }
        }
    }
}
