/*
 * Contract exposing one FlushAllCaches call to implementers in the fast-cell code.
 */
using Xamarin.Forms.Internals;

namespace ZennoRel.UI.FastCell
{
    [Preserve(AllMembers = true)]
    public interface IFastCellCache
    {
        void FlushAllCaches();
    }
}
