/*
 * Holds a callback type that reports transfer progress as byte counts.
 */
namespace ZennoRel.Portable.NativeHttp
{
    public delegate void ProgressDelegate(long bytes, long totalBytes, long totalBytesExpected);
}
