/*
 * Wraps a Marshal.AllocHGlobal block whose address is handed to native calls; the constructors
 * size it from a byte count, an array, an element type or a struct, and may copy data in. The
 * finalizer frees the block, so callers keep the Pointer reachable, for example with GC.KeepAlive,
 * until native code is done with Ptr.
 */
using System;
using System.Runtime.InteropServices;

namespace uci.Model
{
    ///指针辅助
    public class Pointer
    {
        ///得到原始指针
        static public explicit operator IntPtr(Pointer p) { return p.Ptr; }

        ///初始化
        public Pointer(int size) { Size = size; _ptr = Marshal.AllocHGlobal(size); }

        ///初始化
        public Pointer(byte[] data) : this(data.Length * Marshal.SizeOf(typeof(byte))) { Marshal.Copy(data, 0, _ptr, data.Length); }

        ///初始化
        public Pointer(int[] data,int iStart,int cnt) : this(data.Length * Marshal.SizeOf(typeof(int))) { Marshal.Copy(data, iStart, _ptr, cnt); }

        ///初始化
        public Pointer(Type ty, int count) : this(count * Marshal.SizeOf(ty)) { }

        ///初始化
        public Pointer(object obj, bool needCopy) { Size = Marshal.SizeOf(obj); _ptr = Marshal.AllocHGlobal(Size); if (needCopy) { Marshal.StructureToPtr(obj, _ptr, false); } }

        ///字节大小
        public int Size { get; set; }

        ///原始指针
        private IntPtr _ptr;

        ///正常应调用此析构处理
        ~Pointer() { Marshal.FreeHGlobal(_ptr); }

        /// <summary>
        /// Raw block address; assigning Size afterward does not reallocate it.
        /// </summary>
        public IntPtr Ptr { get { return _ptr; } }

        ///得到结构类型
        public object ToObject(object obj) { return Marshal.PtrToStructure(this._ptr, obj.GetType()); }
    }
}
