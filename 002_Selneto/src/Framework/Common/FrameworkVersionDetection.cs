using System;
using Microsoft.Win32;

namespace Selneto.Framework.Common
{
    /// <summary>
    /// Detects installed .NET Framework versions from the setup keys under
    /// HKLM\SOFTWARE\Microsoft\NET Framework Setup\NDP, read-only. A missing key means not installed.
    /// </summary>
    public static class FrameworkVersionDetection
    {
        public static string CClassname = "FrameworkVersionDetection";

        private const string CNdpKey = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\";

        /// <summary>
        /// True when the setup key of the version carries its install flag; from 4.5 on, when the
        /// Release number of v4\Full reaches the one of that version.
        /// </summary>
        public static bool IsInstalled(FrameworkVersion sFrameworkVersion)
        {
            return ReadSetupValue(sFrameworkVersion, null) != null;
        }

        /// <summary>
        /// The Version value of the setup key, or 0.0.0.0 when the version is not installed.
        /// </summary>
        public static Version GetExactVersion(FrameworkVersion sFrameworkVersion)
        {
            Version lVersion;
            if (Version.TryParse(Convert.ToString(ReadSetupValue(sFrameworkVersion, "Version")), out lVersion))
            {
                return lVersion;
            }
            return new Version(0, 0, 0, 0);
        }

        /// <summary>
        /// Returns the named value (null: the install flag) of the version's setup key if the
        /// version is installed, otherwise null.
        /// </summary>
        private static object ReadSetupValue(FrameworkVersion sFrameworkVersion, string sValueName)
        {
            string lSubKey = "v4\\Full";
            string lFlagName = "Install";
            int lMinRelease = 0;
            switch (sFrameworkVersion)
            {
                case FrameworkVersion.Fx10: return null; // 1.0 has no NDP setup key
                case FrameworkVersion.Fx11: lSubKey = "v1.1.4322"; break;
                case FrameworkVersion.Fx20: lSubKey = "v2.0.50727"; break;
                case FrameworkVersion.Fx30: lSubKey = "v3.0\\Setup"; lFlagName = "InstallSuccess"; break;
                case FrameworkVersion.Fx35: lSubKey = "v3.5"; break;
                case FrameworkVersion.Fx40ClientVersion: lSubKey = "v4\\Client"; break;
                case FrameworkVersion.Fx40FullVersion: break;
                case FrameworkVersion.Fx45OrHigher:
                case FrameworkVersion.Fx45: lMinRelease = 378389; break;
                case FrameworkVersion.Fx451: lMinRelease = 378675; break;
                case FrameworkVersion.Fx452: lMinRelease = 379893; break;
                case FrameworkVersion.Fx46: lMinRelease = 393295; break;
                case FrameworkVersion.Fx461: lMinRelease = 394254; break;
                case FrameworkVersion.Fx462: lMinRelease = 394802; break;
                case FrameworkVersion.Fx47: lMinRelease = 460798; break;
            }
            try
            {
                using (RegistryKey lKey = Registry.LocalMachine.OpenSubKey(CNdpKey + lSubKey))
                {
                    if (lKey == null || Convert.ToInt32(lKey.GetValue(lFlagName, 0)) != 1 || Convert.ToInt32(lKey.GetValue("Release", 0)) < lMinRelease)
                    {
                        return null;
                    }
                    return sValueName == null ? lKey.GetValue(lFlagName) : lKey.GetValue(sValueName);
                }
            }
            catch (Exception ex)
            {
                JSGItems.LogIPC(JSGItems.ELogMsgType.Debug, JSGItems.ELogPriority.Low, "<" + CClassname + ".ReadSetupValue>", ex.Message);
                return null;
            }
        }
    }
}
