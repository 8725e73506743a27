/*
 * Owns a block of unmanaged memory from Marshal.AllocHGlobal, optionally filled from bytes, from
 * part of an Int32 array or from a structure. The finalizer releases the block, so callers must
 * keep this object reachable while native code uses its address.
 */
using System;
using System.Runtime.InteropServices;

namespace Virtual_Console.Model
{
    public class Pointer
    {
        private IntPtr _ptr;

        public Pointer(Int32 size)
        {
            Size = size;
            _ptr = Marshal.AllocHGlobal(size);
        }

        public Pointer(Byte[] data)
            : this(data.Length * Marshal.SizeOf(typeof(Byte))) 
        {
            Marshal.Copy(data, 0, _ptr, data.Length);
        }

        /// <summary>
        /// Sized for the whole array, but only cnt elements starting at iStart are copied, to the
        /// start of the block.
        /// </summary>
        public Pointer(Int32[] data, int iStart, int cnt)
            : this(data.Length * Marshal.SizeOf(typeof(Int32)))
        {
            Marshal.Copy(data, iStart, _ptr, cnt);
        }

        /// <summary>
        /// Sized for count elements of ty; nothing is copied in.
        /// </summary>
        public Pointer(Type ty, int count)
            : this(count * Marshal.SizeOf(ty))
        {

        }

        public Pointer(Object obj, Boolean needCopy)
        {
            this.Size = Marshal.SizeOf(obj);
            _ptr = Marshal.AllocHGlobal(this.Size);

            if(needCopy)
                Marshal.StructureToPtr(obj, _ptr, false);
        }

        public static explicit operator IntPtr(Pointer p)
        {
            return p.Ptr;
        }

        ~Pointer()
        {
            Marshal.FreeHGlobal(_ptr);
        }

        /// <summary>
        /// Fills obj from the memory with PtrToStructure and returns that same obj.
        /// </summary>
        public Object ToObject(Object obj)
        {
            Marshal.PtrToStructure(_ptr, obj);
            return obj;
        }

        public IntPtr Ptr
        {
            get { return _ptr; }
        }

        public Int32 Size
        {
            get;
            set;
        }
    }
}
