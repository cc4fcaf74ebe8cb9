/*
 * Declares user32 GetSystemMetrics; SetLastError lets callers read Marshal.GetLastWin32Error
 * afterward.
 */
using System.Runtime.InteropServices;

namespace Selneto.Framework.Common
{
    internal static class SafeNativeMethods
    {
        [DllImport("user32.dll", SetLastError = true)]
        internal static extern int GetSystemMetrics(SystemMetric smIndex);
    }
}
