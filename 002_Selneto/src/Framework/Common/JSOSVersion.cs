using System;

namespace Selneto.Framework.Common
{
    /// <summary>
    /// The version of the running operating system, read once when the object is created.
    /// </summary>
    public class OperatingSystemVersion
    {
        /// <summary>Value of OSVersion on a platform that is none of the Windows versions.</summary>
        public const OSVersion CUnknownOSVersion = (OSVersion)(-1);

        public OperatingSystemVersion()
        {
            OperatingSystem lOS = Environment.OSVersion;
            OSVersion = CUnknownOSVersion;

            if (lOS.Platform != PlatformID.Win32NT)
                return;

            switch (lOS.Version.Major * 10 + lOS.Version.Minor)
            {
                case 40: OSVersion = OSVersion.WinNT4; break;
                case 50: OSVersion = OSVersion.Win2000; break;
                case 51: OSVersion = OSVersion.WinXP; break;
                case 52: OSVersion = OSVersion.Win2003; break;
                case 60: OSVersion = OSVersion.Vista; break;
                case 61: OSVersion = OSVersion.Win7; break;
                case 62: OSVersion = OSVersion.Win8; break;
                case 63: OSVersion = OSVersion.Win81; break;
                case 100: OSVersion = OSVersion.Win10; break;
            }
        }

        public OSVersion OSVersion { get; private set; }
    }

    /// <summary>
    /// One release of Windows. GetOSVersionInfo hands out the single WinXP and Vista objects, so a
    /// version compares with them by == .
    /// </summary>
    public class OSVersionInfo
    {
        public static readonly OSVersionInfo WinXP = new OSVersionInfo();
        public static readonly OSVersionInfo Vista = new OSVersionInfo();

        private OSVersionInfo()
        {
        }

        public static OSVersionInfo GetOSVersionInfo(OSVersion sVersion)
        {
            if (sVersion == OSVersion.WinXP)
                return WinXP;
            if (sVersion == OSVersion.Vista)
                return Vista;
            return new OSVersionInfo();
        }
    }
}
