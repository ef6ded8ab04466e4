/*
 * Social network types; Facebook is the only value.
 */
using Xamarin.Forms.Internals;

namespace ZennoRel.Portable.Enums
{
    [Preserve(AllMembers = true)]
    public enum SocialType
    {
        Facebook
    }
}
