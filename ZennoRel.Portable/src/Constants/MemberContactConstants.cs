/*
 * Image resource names for the call, email and text icons, each paired with an _opt_out variant.
 */
namespace ZennoRel.Portable.Constants
{
    public class MemberContactConstants
    {
        public const string CallMemberIcon = "a280_call";
        public const string CallMemberIconOptOut = "a280_call_opt_out";
        public const string EmailMemberIcon = "a280_email";
        public const string EmailMemberIconOptOut = "a280_email_opt_out";
        public const string TextMemberIcon = "a280_text";
        public const string TextMemberIconOptOut = "a280_text_opt_out";
    }
}
