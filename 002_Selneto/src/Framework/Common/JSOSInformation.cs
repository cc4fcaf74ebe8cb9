using System;

#region Using WPF

using System.Windows;

#endregion

namespace Selneto.Framework.Common
{
    /// <summary>
    /// Libraries introduced with .NET Framework 3.0.
    /// </summary>
    public enum WindowsFoundationLibrary
    {
        WCF,
        WPF,
        WF,
        CardSpace
    }

    /// <summary>
    /// Values match the platform ids reported by the OS version info.
    /// </summary>
    public enum OSPlatformId
    {
        Win32s = 0,
        Win32Windows = 1,
        Win32NT = 2,
        WinCE = 3
    }

    /// <summary>
    /// Build numbers of the named releases, e.g. 2600 for Windows XP.
    /// </summary>
    public enum OSBuildNumber
    {
        None = 0,
        Win2000SP4 = 2195,
        WinXPSP2 = 2600,
        Win2003SP1 = 3790
    }
    
    /// <summary>
    /// Suite mask bits; several may be set together, so test with a bitwise AND, not equality.
    /// </summary>
    [Flags]
    public enum OSSuites
    {
        None = 0x00000000,
        /// <summary>
        /// Microsoft Small Business Server was once installed on the system, but may have been upgraded to another version of Windows.
        /// </summary>
        SmallBusiness = 0x00000001,
        /// <summary>
        /// Windows Server 2008 Enterprise, Windows Server 2003, Enterprise Edition, or Windows 2000 Advanced Server is installed.
        /// </summary>
        Enterprise = 0x00000002,
        /// <summary>
        /// Windows Server 2008 , Windows Server 2003, Standard Edition; or Windows 2000 Server is installed.
        /// </summary>
        BackOffice = 0x00000004,
        /// <summary>
        /// Windows Server 2003, Windows XP Professional, Windows XP Home Edition,
        /// or Windows 2000 Professional is installed.
        /// </summary>
        Communications = 0x00000008,
        /// <summary>
        /// Terminal Services is installed. On Windows XP and Windows 2000,
        /// this value indicates that Remote Desktop is installed.
        /// </summary>
        Terminal = 0x00000010,
        /// <summary>
        /// Microsoft Small Business Server is installed with the restrictive client license in force.
        /// </summary>
        SmallBusinessRestricted = 0x00000020,
        /// <summary>
        /// Windows XP Embedded is installed.
        /// </summary>
        EmbeddedNT = 0x00000040,
        /// <summary>
        /// Windows Server 2008 Datacenter or Windows Server 2003, Datacenter Edition is installed.
        /// </summary>
        Datacenter = 0x00000080,
        /// <summary>
        /// Remote Desktop is installed, but only one interactive session is supported.
        /// This value is only found on Windows XP Professional.
        /// </summary>
        SingleUserTS = 0x00000100,
        /// <summary>
        /// Windows Vista Home Premium, Windows Vista Home Basic, or Windows XP Home Edition is installed.
        /// </summary>
        Personal = 0x00000200
        /// <summary>
        /// Web Server Edition of Windows Server 2008 or Windows Server 2003, Web Edition is installed.
        /// </summary>
        ,
        Blade = 0x00000400,
        /// <summary>
        /// Windows XP Embedded is installed with an embedded restricted license in force
        /// </summary>
        EmbeddedRestricted = 0x00000800,
    }

    /// <summary>
    /// Numeric values match the product type byte of the extended OS version info, so they can be
    /// cast directly.
    /// </summary>
    public enum OSProductType
    {
        /// <summary>
        /// A product type constant has not yet been ssigned to the Operating System.
        /// </summary>
        Invalid = 0,

        /// <summary>
        /// The operating system is Windows XP Professional, Windows XP Home Edition or Windows 2000 Professional.
        /// </summary>
        Workstation = 1,

        /// <summary>
        /// The system is a domain controller and the operating system is Windows Server 2008,
        /// Windows Server 2003 or Windows 2000 Server.
        /// </summary>
        DomainController = 2,
        /// <summary>
        /// The operating system is Windows Server 2008, Windows Server 2003 or Windows 2000 Server.
        /// Note that a server that is also a domain controller is reported as VER_NT_DOMAIN_CONTROLLER, not VER_NT_SERVER.
        /// </summary>
        Server = 3
    }


    /// <summary>Version of the operating system</summary>
    public enum OSVersion
    {
        /// <summary>Windows 32s</summary>
        Win32s,
        /// <summary>Windows 95</summary>
        Win95,
        /// <summary>Windows 98</summary>
        Win98,
        /// <summary>Windows ME</summary>
        WinME,
        /// <summary>Windows NT 3.51</summary>
        WinNT351,
        /// <summary>Windows NT4</summary>
        WinNT4,
        /// <summary>Windows 2000</summary>
        Win2000,
        /// <summary>Windows XP</summary>
        WinXP,
        /// <summary>Windows 2003</summary>
        Win2003,
        /// <summary>Windows CE</summary>
        WinCE,
        /// <summary>Windows Vista</summary>
        Vista,
        /// <summary>Windows 7</summary>
        Win7,
        /// <summary>Windows 8</summary>
        Win8,
        /// <summary>Windows 8.1</summary>
        Win81,
        /// <summary>Windows 10</summary>
        Win10
    }

    /// <summary>The versions of .NET Framework that are currently available</summary>
    public enum FrameworkVersion
    {
        /// <summary>Microsoft .NET Framework 1.0</summary>
        Fx10,
        /// <summary>Microsoft .NET Framework 1.1</summary>
        Fx11,
        /// <summary>Microsoft .NET Framework 2.0</summary>
        Fx20,
        /// <summary>Microsoft .NET Framework 3.0</summary>
        Fx30,
        /// <summary>Microsoft .NET Framework 3.5</summary>
        Fx35,
        /// <summary>Microsoft .NET Framework 4 (The full version)</summary>
        Fx40FullVersion,
        /// <summary>Microsoft .NET Framework 4 (The Client version)</summary>
        Fx40ClientVersion,
        /// <summary>Any version above v4.5</summary>
        Fx45OrHigher,
        /// <summary>Microsoft .NET Framework 4.5</summary>
        Fx45,
        /// <summary>Microsoft .NET Framework 4.5.1</summary>
        Fx451,
        /// <summary>Microsoft .NET Framework 4.5.2</summary>
        Fx452,
        /// <summary>Microsoft .NET Framework 4.6</summary>
        Fx46,
        /// <summary>Microsoft .NET Framework 4.6.1</summary>
        Fx461,
        /// <summary>Microsoft .NET Framework 4.6.2</summary>
        Fx462,
        /// <summary>Microsoft .NET Framework 4.7</summary>
        Fx47
    }
}
