/*
 * App-level outcome of a request; EnumExtensions maps HTTP status codes onto these values.
 */
namespace ZennoRel.Portable.Enums
{
    public enum ResponseStatusCode
    {
        Success,
        Offline,
        Exception,
        Timeout,
        NameResolution,
        BadRequest,
        NoLongerExists,
        NotImplemented
    }
}
