using Xamarin.Forms.Internals;
using ZennoRel.UI.FastCell;

namespace ZennoRel.Droid.Helpers
{
    /// <summary>
    /// The Android side of the fast cells keeps no native row views of its own: FastViewCell builds
    /// its views once in Forms, and the list keeps those cells. So there is nothing here to clear.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class AndroidFastCellCache : IFastCellCache
    {
        public void FlushAllCaches()
        {
        }
    }
}
