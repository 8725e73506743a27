/*
 * Declares the connection exceptions used by the panel code: CaptureScreen throws
 * ExceptionNoConnect, and a ConnectBreakException caught around a key press shows its message and
 * disconnects.
 */
using System;

namespace Virtual_Console
{
    internal class SGException
    {
        public SGException()
        { }
    }

    /// <summary>
    /// 用户无屏幕硬件间连接异常
    /// </summary>
    public class ExceptionNoConnect : Exception
    {
        public ExceptionNoConnect() { }
        public ExceptionNoConnect(string message) : base(message) { }
    }
    /// <summary>
    /// 连接已断开异常
    /// </summary>
    public class ConnectBreakException : Exception
    {
        public ConnectBreakException() { }
        public ConnectBreakException(string message) : base(message) { }
    }
}
