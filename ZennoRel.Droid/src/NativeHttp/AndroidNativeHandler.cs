/*
 * Gives the shared code a new OkHttp-backed AndroidNativeClientHandler on every GetHandler read.
 */
using System.Net.Http;
using ZennoRel.Portable.Interfaces;

namespace ZennoRel.Droid.NativeHttp
{
    public class AndroidNativeHandler : INativeHandler
    {
        HttpMessageHandler INativeHandler.GetHandler =>
            new AndroidNativeClientHandler();
    }
}
