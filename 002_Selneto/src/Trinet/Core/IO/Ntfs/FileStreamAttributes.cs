using System;

namespace Trinet.Core.IO.Ntfs
{
    /// <summary>
    /// Attribute bits of an NTFS stream; combinations are possible, and None means no bit is set.
    /// </summary>
    [Flags]
    public enum FileStreamAttributes {
        /// <summary>
        /// Unknown
        /// </summary>
        None = 0x00000000,
        /// <summary>
        /// Last access time will be updated when reading the stream.
        /// </summary>
        ModifiedWhenRead = 0x00000001,
        /// <summary>
        /// Contains security id info @ 0x24
        /// </summary>
        ContainsSecurity = 0x00000002,
        /// <summary>
        /// Has StreamPropertiesStruct @ 0x50
        /// </summary>
        ContainsProperties = 0x00000004,
        /// <summary>
        /// Sparse stream.
        /// </summary>
        Sparse = 0x00000008,
    }
}
