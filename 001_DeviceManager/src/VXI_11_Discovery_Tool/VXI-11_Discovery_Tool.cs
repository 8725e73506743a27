using System;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace VXI_11_Discovery_Tool {
    /*
        XID     int32   The hash of the RPC packet.  Value has no meaning I think.
        Type    int32   0 for this.
        RPC Version int32   Version of RPC Protocol.  Only vaild version is 2.
        Program number  int32   Probably the type of program the call is to.
        Program version int32   Version of the program the call is to.
        Procedure   int32   Procedure to be invoked.  Procedure 0, null procedure, may be used to test congestion between caller and server before initiating a transaction.
        Credentials variable length block   [See above].  Basically no credentials.  Just an authentication style and a length.
        Verification    variable length block   [See above].  Equal to none.  I do not know how this really works.
    */
    #region "RPC Call Header"
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    struct RpcCallPacket {
        /// <summary>
        /// Field order follows the wire order of the RPC call header, so sequential layout must be
        /// kept when adding or moving fields.
        /// </summary>
        public uint xid;
        public uint type;
        /// <summary>
        /// Nested by value, so call_body's fields sit inline between type and prgm rather than as a
        /// reference.
        /// </summary>
        public call_body cbody;
        /// <summary>
        /// These four trailing fields are the procedure arguments after the header: program,
        /// version, protocol and port.
        /// </summary>
        public uint prgm;
        public uint vers;
        public uint proto;
        public uint port;
    }
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    struct call_body {
        public uint rpcvers;
        public uint prog;
        public uint vers;
        public uint proc;
        public opaque_auth cred;
        public opaque_auth verf;
    }
    /*
        XID     int32   Hash of the call packet.
        type    int32   1 - reply packet
        State   int32   0: call was successful
                        1: call was denied somehow.  See below for info.
        verify  opaque auth     Basically no creditials here.
        Return State    int32   0: success - call body below is valid for the call
                                1: Program was unavailable
                                2: Program mismatch, see next two atomics
                                Low Limit   int32   see program mismatch
                                High Limit  int32   see program mismatch
                                3: Call version off, see limits above.
                                4: Authentication error.  Something odd happened with authentication
        PROG proto  int32   Communication protocol.  0 - reserved, 1 - TCP, 2 - UDP
        PROG Port   int32   TCP or UDP port for PROG
    */
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    struct RpcReplyPacket {
        public uint xid;
        public uint type;
        public reply_body rbody;
        public uint port;
    }
    #endregion
    #region "RPC Data Types"
    /// <summary>
    /// Only flavor and length are held, so this matches an auth block with no body bytes, which
    /// fits a length of zero.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    struct opaque_auth {
        /// <summary>
        /// Stored as an enum but laid out as a four-byte int, matching the other header fields.
        /// </summary>
        public auth_flavor flavor;
        public uint length;
    }
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    struct reply_body {
        /// <summary>
        /// A replystate of MSG_ACCEPTED (0) is what makes verf and acceptstate meaningful.
        /// </summary>
        public uint replystate;
        public opaque_auth verf;
        public uint acceptstate;
    }
    /// <summary>
    /// Values match the RPC type field: 0 for a call, 1 for a reply.
    /// </summary>
    enum msg_type {
        CALL = 0,
        REPLY = 1
    }
    /// <summary>
    /// Only SUCCESS means the reply carries a usable port.
    /// </summary>
    enum accept_stat {
        SUCCESS = 0,
        PROG_UNAVAIL = 1,
        PROG_MISMATCH = 2,
        PROC_UNAVAIL = 3,
        GARBAGE_ARGS = 4
    }
    enum reply_stat {
        MSG_ACCEPTED = 0,
        MSG_DENIED = 1
    }
    enum auth_flavor {
        AUTH_NULL = 0,
        AUTH_UNIX = 1,
        AUTH_SHORT = 2,
        AUTH_DES = 3
    }
    #endregion
}
