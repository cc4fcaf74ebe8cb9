/*
 * Managed layouts of Win32 token-information structures and enums used to query a process token's
 * elevation and integrity label.
 */
using System;
using System.Security.Principal;


namespace Selneto.Framework.Common
{
    /// <summary>
    /// https://msdn.microsoft.com/en-us/library/windows/desktop/aa379626.aspx
    /// </summary>
    internal struct TOKEN_ELEVATION
    {
        /// <summary>
        /// Nonzero means the token is elevated.
        /// </summary>
        public Int32 TokenIsElevated;
    }

    /// <summary>
    /// https://msdn.microsoft.com/en-us/library/aa446664.aspx
    /// </summary>
    internal enum SECURITY_IMPERSONATION_LEVEL
    {
        SecurityAnonymous = 0,
        SecurityIdentification = 1,
        SecurityImpersonation = 2,
        SecurityDelegation = 3
    }


    /// <summary>
    /// https://msdn.microsoft.com/en-us/library/windows/desktop/bb530717.aspx
    /// </summary>
    internal struct SID_AND_ATTRIBUTES
    {
        /// <summary>
        /// A raw native pointer to the SID, not a managed object; reading it requires marshalling
        /// from this address.
        /// </summary>
        public IntPtr Sid;
        public UInt32 Attributes;
    }

    /// <summary>
    /// https://msdn.microsoft.com/en-us/library/windows/desktop/bb530716.aspx
    /// </summary>
    internal struct TOKEN_MANDATORY_LABEL
    {
        /// <summary>
        /// Label.Sid identifies the token's integrity level.
        /// </summary>
        public SID_AND_ATTRIBUTES Label;
    }

    /// <summary>
    /// https://msdn.microsoft.com/en-us/library/windows/desktop/bb530718.aspx
    /// </summary>
    internal enum TOKEN_ELEVATION_TYPE
    {
        /// <summary>
        /// Numbering starts at 1; the following members take 2 and 3.
        /// </summary>
        TokenElevationTypeDefault = 1,
        TokenElevationTypeFull,
        TokenElevationTypeLimited
    }

}
