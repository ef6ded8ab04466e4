/*
 * The side of a member: the member itself, the left leg or the right leg.
 */
using Xamarin.Forms.Internals;

namespace ZennoRel.Portable.Enums
{
    [Preserve(AllMembers = true)]
    public enum DownlineLeg
    {
        SameMember,
        Left,
        Right
    }
}
