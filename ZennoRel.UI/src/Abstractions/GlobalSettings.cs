using ZennoRel.Portable.ViewModels;

namespace ZennoRel.Abstractions
{
    /// <summary>
    /// App-wide display settings: the profile's appearance colours, and the contact details that
    /// the profile page's contact sheet shows, taken from the member on that page. Every text is
    /// non-null; a missing detail is empty.
    /// </summary>
    public class GlobalSettings
    {
        private GlobalSettings()
        {
        }

        public static GlobalSettings Instance { get; } = new GlobalSettings();

        /// <summary>
        /// Hex colours: 0 is the accent, 1 the profile page's background.
        /// </summary>
        public string[] SurveyAppearanceLocalNotifications { get; } = { "#00778B", "#B3D4D6" };

        public string TeamName { get; private set; } = string.Empty;

        /// <summary>
        /// The sheet's title when the member has no name.
        /// </summary>
        public string DefaultTeamName { get; private set; } = string.Empty;

        /// <summary>
        /// The number a call goes to.
        /// </summary>
        public string CallManager { get; private set; } = string.Empty;

        /// <summary>
        /// The number a text goes to.
        /// </summary>
        public string SmsManagerNumber { get; private set; } = string.Empty;

        public string TeamEmailAddress { get; private set; } = string.Empty;

        /// <summary>
        /// Takes the contact details from the member, as the member's own call, text and e-mail
        /// commands use them: a call goes to the primary phone or else the mobile one, a text only
        /// to the mobile one. A member who opted out, or one being shadowed, has no contacts.
        /// </summary>
        public void SetContactDetails(MemberDisplayViewModel member)
        {
            var reachable = !member.IsMemberOptOut && !member.IsShadowing;

            TeamName = Clean(member.RecognitionName);
            DefaultTeamName = "Member " + member.MemberId;
            CallManager = reachable ? Clean(string.IsNullOrWhiteSpace(member.PrimaryPhone) ? member.MobilePhone : member.PrimaryPhone) : string.Empty;
            SmsManagerNumber = reachable ? Clean(member.MobilePhone) : string.Empty;
            TeamEmailAddress = reachable ? Clean(member.EmailAddress) : string.Empty;
        }

        private static string Clean(string value) => value.Trim();
    }
}
