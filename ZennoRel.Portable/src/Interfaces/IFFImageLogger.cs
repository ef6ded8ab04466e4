using FFImageLoading.Helpers;
using Xamarin.Forms.Internals;

namespace ZennoRel.Portable.Interfaces
{
    /// <summary>
    /// The logger the platform hands to FFImageLoading's configuration.
    /// </summary>
    [Preserve(AllMembers = true)]
    public interface IFFImageLogger : IMiniLogger
    {
    }
}
