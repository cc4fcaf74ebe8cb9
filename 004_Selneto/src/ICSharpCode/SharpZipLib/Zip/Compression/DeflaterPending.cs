namespace ICSharpCode.SharpZipLib.Zip.Compression
{
    /// <summary>
    /// Output buffer for the deflater, fixed at 65536 bytes (64 KB).
    /// </summary>
    public class DeflaterPending : PendingBuffer
    {
        /// <summary>
        /// Construct instance with default buffer size
        /// </summary>
        public DeflaterPending() : base(65536)
        {
        }
    }
}
