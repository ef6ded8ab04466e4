/*
 * Device platform: Unknown, iOS or Android, with all members preserved from the linker.
 */
using Xamarin.Forms.Internals;

namespace ZennoRel.Portable.Enums
{
    [Preserve(AllMembers = true)]
    public enum OsType
    {
        Unknown,
        Ios,
        Android
    }
}
