using System;
using System.Runtime.InteropServices;
using System.Text;

namespace VisaService
{
    /// <summary>
    /// One VISA session to an instrument, opened through the default resource manager.
    /// Status values are VISA's: 0 or positive is success, negative is an error.
    /// </summary>
    public class VisaHelper
    {
        #region VISA library

        private const int VI_SUCCESS = 0;
        private const uint VI_NULL = 0;

        [DllImport("visa32.dll")]
        private static extern int viOpenDefaultRM(out uint sesn);

        [DllImport("visa32.dll")]
        private static extern int viOpen(uint sesn, string rsrcName, uint accessMode, uint openTimeout, out uint vi);

        [DllImport("visa32.dll")]
        private static extern int viWrite(uint vi, byte[] buf, uint cnt, out uint retCnt);

        [DllImport("visa32.dll")]
        private static extern int viClose(uint vi);

        #endregion

        private uint _defaultRM;
        private uint _session;

        /// <summary>
        /// The VISA resource string, for example "USB0::0x1234::0x5678::SN01::INSTR".
        /// </summary>
        public string Address { get; private set; }

        internal VisaHelper(string address)
        {
            this.Address = address;
        }

        /// <summary>
        /// Opens the resource manager and the instrument session; on failure nothing stays open.
        /// </summary>
        internal bool Open(uint timeout)
        {
            if (viOpenDefaultRM(out _defaultRM) < VI_SUCCESS)
            {
                return false;
            }
            if (viOpen(_defaultRM, this.Address, VI_NULL, timeout, out _session) < VI_SUCCESS)
            {
                viClose(_defaultRM);
                _defaultRM = 0;
                _session = 0;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends the bytes as they are.
        /// </summary>
        public int Write(byte[] data)
        {
            uint written;
            return viWrite(_session, data, (uint)data.Length, out written);
        }

        /// <summary>
        /// Sends "header #&lt;n&gt;&lt;length&gt;" followed by the data: an IEEE 488.2 definite-length
        /// block, as used to download a waveform file.
        /// </summary>
        public int WriteBlock(string header, byte[] data)
        {
            string length = data.Length.ToString();
            byte[] prefix = Encoding.ASCII.GetBytes(header + " #" + length.Length + length);
            byte[] message = new byte[prefix.Length + data.Length];
            Buffer.BlockCopy(prefix, 0, message, 0, prefix.Length);
            Buffer.BlockCopy(data, 0, message, prefix.Length, data.Length);
            return Write(message);
        }

        /// <summary>
        /// Closes the instrument session and the resource manager.
        /// </summary>
        public void Close()
        {
            if (_session != 0)
            {
                viClose(_session);
                _session = 0;
            }
            if (_defaultRM != 0)
            {
                viClose(_defaultRM);
                _defaultRM = 0;
            }
        }
    }
}
