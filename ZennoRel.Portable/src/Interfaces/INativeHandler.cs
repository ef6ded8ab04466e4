/*
 * Exposes an HttpMessageHandler through a single read-only property.
 */
using System.Net.Http;
using Xamarin.Forms.Internals;

namespace ZennoRel.Portable.Interfaces
{
    [Preserve(AllMembers = true)]
    public interface INativeHandler
    {
        HttpMessageHandler GetHandler { get; }
    }
}
