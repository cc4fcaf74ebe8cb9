namespace Selneto.Framework.Common
{
    /// <summary>
    /// Indices for GetSystemMetrics (SafeNativeMethods), the SM_ constants of user32.
    /// </summary>
    internal enum SystemMetric : int
    {
        SM_CXSCREEN = 0,
        SM_CYSCREEN = 1,
        SM_CMONITORS = 80,
        SM_REMOTESESSION = 0x1000
    }
}
