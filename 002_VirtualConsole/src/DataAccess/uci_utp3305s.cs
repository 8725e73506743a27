/*
 * Sends text commands to a device through the inherited Write and Read calls and turns the replies
 * into a double, a string or raw bytes. Each exchange writes the command, then reads the reply
 * with the command string cleared. Every exchange runs under one static lock, so exchanges from
 * all instances are serialised. The public QueryValue overloads for numbers and strings retry
 * through the private QueryValueSingle methods, while SetParam only writes.
 */
using System;
using System.Text;
using System.Threading;
using uci;

namespace Virtual_Console.DataAccess
{
    public class uci_utp3305s : ucisgcom
    {
        /// <summary>
        /// Static, so it is shared by every instance. A write and its read therefore cannot
        /// interleave with another thread's exchange.
        /// </summary>
        protected static object _AccessLock_IO = new object();

        public uci_utp3305s()
        {
        }

        /// <summary>
        /// Tries at most retryCNT + 1 times, because the do body runs once before the count is
        /// tested. The default 1 gives up to two attempts, and 0 gives one.
        /// </summary>
        public Boolean QueryValue(String msg, int timeout, out double v, int retryCNT=1)
        {
            Boolean bRet = false;

            do
            {
                bRet = QueryValueSingle(msg, timeout, out v);
                Console.WriteLine("QueryValue : r = {0}, cnt = {1}", bRet, retryCNT);
            }
            while (retryCNT-- > 0 && bRet == false);

            return bRet;
        }

        /// <summary>
        /// Same retry rule as the double overload; v holds the reply of the last attempt.
        /// </summary>
        public Boolean QueryValue(String msg, int timeout, out String v, int retryCNT = 1)
        {
            Boolean bRet = false;

            do
            {
                bRet = QueryValueSingle(msg, timeout, out v);
                Console.WriteLine("QueryValue : r = {0}, cnt = {1}", bRet, retryCNT);
            }
            while (retryCNT-- > 0 && bRet == false);

            return bRet;
        }

        public Boolean QueryValue(String msg, int timeout, Byte[] v)
        {
            int r;

            lock (_AccessLock_IO)
            {
                // Over TCP the caller's timeout is replaced by 250 for the read, while the write
                // always uses 1000.
                if (AppSetting.DevParams.COMType == uci.COMType.TCP)
                    timeout = 250;

                // A negative result from Write or Read counts as failure, and the read runs only
                // after a write that did not fail.
                r = Write(msg, 1000);

                if (r >= 0)
                {
                    msg = string.Empty;
                    r = Read(msg, v, (uint)timeout);
                }

                return (r >= 0);
            }
        }

        public Boolean QueryValue(String msg, int timeout, ref Byte v)
        {
            int r;
            Byte[] buff;

            lock (_AccessLock_IO)
            {
                if (AppSetting.DevParams.COMType == uci.COMType.TCP)
                    timeout = 250;

                r = Write(msg, 1000);

                if (r >= 0)
                {
                    // Reads into a 10-byte buffer but hands back only its first byte. v is left as
                    // passed in when the write or read fails.
                    buff = new Byte[10];
                    msg = string.Empty;
                    r = Read(msg, buff, (uint)timeout);

                    if (r >= 0)
                    {
                        v = buff[0];
                        return true;
                    }
                }

                return (r >= 0);
            }
        }

        /// <summary>
        /// Unlike QueryValue, the count here is the total number of attempts because of the
        /// pre-decrement: 3 gives up to three writes, and 0 or 1 give exactly one. The lock is held
        /// for the whole loop, including the 50 ms pause before each try.
        /// </summary>
        public Boolean SetParam(String msg, int repeatCount = 3)
        {
            Boolean bRet;
            lock (_AccessLock_IO)
            {
                bRet = false;

                do
                {
                    Console.WriteLine("{0}, c = {1}", msg, repeatCount);
                    Thread.Sleep(50);

                    if (Write(msg, 1000) >= 0)
                        bRet = true;
                }
                while (--repeatCount > 0 && bRet == false);

                return bRet;
            }
        }

        private Boolean QueryValueSingle(String msg, int timeout, out double v)
        {
            lock (_AccessLock_IO)
            {
                if (AppSetting.DevParams.COMType == uci.COMType.TCP)
                    timeout = 250;

                v = 0.0;
                String rd = "0";
                int r;

                r = Write(msg, 1000);

                if (r >= 0)
                {
                    // r is used as the number of bytes received, so only those bytes of the
                    // 64-byte buffer are decoded.
                    var f = new Byte[0x40];
                    msg = string.Empty;
                    r = Read(msg, f, (uint)timeout);

                    if (r >= 0)
                    {
                        rd = Encoding.ASCII.GetString(f, 0, r);

                        // Strips every CR and LF, not only a trailing one: "12.5\r\n" becomes
                        // "12.5" and parses to 12.5.
                        rd = System.Text.RegularExpressions.Regex.Replace(rd, @"[\r\n]", "");

                        // The result is true whenever the read succeeded. A reply that does not
                        // parse leaves v at 0. The device writes '.' decimals whatever the PC's
                        // culture.
                        double.TryParse(rd, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v);
                        return true;
                    }
                }

                return false;
            }
        }

        private Boolean QueryValueSingle(String msg, int timeout, out String v)
        {
            lock (_AccessLock_IO)
            {
                if (AppSetting.DevParams.COMType == uci.COMType.TCP)
                    timeout = 250;

                v = String.Empty;
                int r;

                r = Write(msg, 1000);

                if (r >= 0)
                {
                    var f = new Byte[0x200];
                    msg = string.Empty;

                    r = Read(msg, f, (uint)timeout);

                    if (r >= 0)
                    {
                        v = Encoding.ASCII.GetString(f, 0, r);

                        v = System.Text.RegularExpressions.Regex.Replace(v, @"[\r\n]", "");

                        return true;
                    }
                }

                return false;
            }
        }
    }
}
