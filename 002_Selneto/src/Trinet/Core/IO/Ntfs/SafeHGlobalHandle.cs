using System;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace Trinet.Core.IO.Ntfs
{
    /// <summary>
    /// Marshal handle class to be used within a Constrained Execution Region.
    /// </summary>
    internal sealed class SafeHGlobalHandle : SafeHandle
    {
        /// <summary>
        /// Byte count passed to Allocate; it stays 0 for a handle made by Invalid().
        /// </summary>
        private readonly int _size;

        /// <summary>
        /// Allocates a handle from a existing NTFS allocated block memory.
        /// </summary>
        /// <param name="toManage">The allocated memory pointer.</param>
        /// <param name="size">The memory size of the block.</param>
        /// <remarks>Used by the <see cref="Allocate"/> method.</remarks>
        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        private SafeHGlobalHandle(IntPtr toManage, int size)
            : base(IntPtr.Zero, true)
        {
            _size = size;
            // The handle is set only after the size is stored, so a handle that owns memory always
            // reports its real size.
            SetHandle(toManage);
        }

        /// <summary>
        /// Leaves the handle at IntPtr.Zero, so IsInvalid is true and ReleaseHandle is never called
        /// for it.
        /// </summary>
        private SafeHGlobalHandle()
            : base(IntPtr.Zero, true)
        {
        }

        public override bool IsInvalid
        {
            get { return IntPtr.Zero == handle; }
        }

        public int Size
        {
            get { return _size; }
        }

        /// <summary>
        /// Allocates a memory block of a given size and creates a marshall handle using HGlobal methods.
        /// </summary>
        /// <param name="bytes">Memory size to allocate.</param>
        public static SafeHGlobalHandle Allocate(int bytes)
        {
            return new SafeHGlobalHandle(Marshal.AllocHGlobal(bytes), bytes);
        }

        public static SafeHGlobalHandle Invalid()
        {
            return new SafeHGlobalHandle();
        }

        /// <summary>
        /// Called at most once, and only for a non-zero handle that owns its memory (ownsHandle is
        /// true in both constructors).
        /// </summary>
        protected override bool ReleaseHandle()
        {
            Marshal.FreeHGlobal(handle);
            return true;
        }
    }
}
