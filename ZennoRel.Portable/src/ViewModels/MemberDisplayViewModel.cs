/*
 * Backs a screen that shows one member's profile: bindable display strings, image sources, two
 * cycle sub-view-models, and commands that dial, email or text the member. Each settable display
 * property goes through SetProperty so bound views refresh, while commands and cycle models are
 * built lazily on first read and then reused. The constructor subscribes to the
 * "profile_image_updated" message so a new image path replaces the shown one, and Teardown removes
 * that subscription. All three contact commands share one guard: nothing happens while shadowing
 * or when the member opted out, and a missing number or address raises an info alert instead.
 */
namespace ZennoRel.Portable.ViewModels
{
    using System;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using FormsToolkit;
    using Interfaces;
    using Localization;
    using MobileApps.Core.Extensions;
    using MobileApps.Core.Helpers;
    using MobileApps.Core.Interfaces;
    using Plugin.Messaging;
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;

    /// <summary>
    /// Keeps every member from being stripped by the Xamarin linker, since the view reaches these
    /// properties only through data binding by reflection.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class MemberDisplayViewModel : ViewModelBase, IMemberDisplayViewModel
    {
        private ICommand m_CallMember;
        private ICommand m_RunAnimation;
        private ICommand m_SendEmail;
        private ICommand m_SendSms;
        private string m_DoublePibFirstIconSource;
        private string m_DoublePibSecondIconSource;
        private string m_CallMemberIconImageSource;
        private string m_EmailMemberIconImageSource;
        private string m_FirstTeamBuilderImageSource;
        private string m_FourthTeamBuilderImageSource;
        private string m_MemberImagePath;
        private string m_SecondTeamBuilderImageSource;
        private string m_TextMemberIconImageSource;
        private string m_ThirdTeamBuilderImageSource;
        private string m_DoublePibBonusDisplay;
        private string m_EnrollingSponsorDisplay;
        private string m_JoinDateDisplay;
        private string m_RankImagePath;
        private string m_RecognitionName;
        private string m_RecognitionRank;
        private string m_TotalCyclesDisplay;
        private string m_LastUpdatedDate;

        private bool m_MemberIsOptOut;
        private long m_MemberId;
        private Color m_MemberIdColor;
        private CycleDisplayViewModel m_LeftCycleModel;
        private CycleDisplayViewModel m_RightCycleModel;

        public MemberDisplayViewModel(ISettingsViewModel settings, IErrorHandler errorHandler) : base(settings, errorHandler)
        {
            // Lives as long as the instance is subscribed, so Teardown must run to end it.
            MessagingService.Current.Subscribe<string>("profile_image_updated", UpdateImageLocation);
        }

        private void UpdateImageLocation(IMessagingService sender, string imagePath)
        {
            // A null or empty path is ignored and the current image stays.
            if (string.IsNullOrEmpty(imagePath))
                return;
            // Clearing first means the final assignment is a real change even if the same path
            // arrives again, so the view reloads an image rewritten at an unchanged location.
            MemberImagePath = string.Empty;
            MemberImagePath = imagePath;
        }

        public TimeSpan CacheDuration => TimeSpan.FromMinutes(5);

        public string DoublePibFirstIconSource
        {
            get => m_DoublePibFirstIconSource;
            set => SetProperty(ref m_DoublePibFirstIconSource, value);
        }

        public string DoublePibSecondIconSource
        {
            get => m_DoublePibSecondIconSource;
            set => SetProperty(ref m_DoublePibSecondIconSource, value);
        }

        /// <summary>
        /// Built once on first read, so every binding gets the same command instance.
        /// </summary>
        public ICommand CallMember => m_CallMember ?? (m_CallMember = new Command(async () => await CallMemberAsync()));

        public string CallMemberIconImageSource
        {
            get => m_CallMemberIconImageSource;
            set => SetProperty(ref m_CallMemberIconImageSource, value);
        }

        public string CycleStatusSectionHeader => Strings.cycle_status;

        public string DoublePibBonusDisplay { get => m_DoublePibBonusDisplay; set => SetProperty(ref m_DoublePibBonusDisplay, value); }

        public string DoublePibSectionHeader => Strings.double_pib;

        /// <summary>
        /// Plain auto-properties with no change notification; they are read only when a contact
        /// command runs, not displayed.
        /// </summary>
        public string EmailAddress { get; set; }

        public string EmailMemberIconImageSource
        {
            get => m_EmailMemberIconImageSource;
            set => SetProperty(ref m_EmailMemberIconImageSource, value);
        }

        public string EnrollingSponsorDisplay { get => m_EnrollingSponsorDisplay; set => SetProperty(ref m_EnrollingSponsorDisplay, value); }

        public string FirstTeamBuilderDisplay => Strings.first;

        public string FirstTeamBuilderImageSource
        {
            get => m_FirstTeamBuilderImageSource;
            set => SetProperty(ref m_FirstTeamBuilderImageSource, value);
        }

        public string FourthTeamBuilderDisplay => Strings.expert;

        public string FourthTeamBuilderImageSource
        {
            get => m_FourthTeamBuilderImageSource;
            set => SetProperty(ref m_FourthTeamBuilderImageSource, value);
        }

        public bool IsMemberOptOut
        {
            get => m_MemberIsOptOut;
            set => SetProperty(ref m_MemberIsOptOut, value);
        }

        /// <summary>
        /// No change notification; only the contact guards read it.
        /// </summary>
        public bool IsShadowing { get; set; }

        public string JoinDateDisplay { get => m_JoinDateDisplay; set => SetProperty(ref m_JoinDateDisplay, value); }

        /// <summary>
        /// Created on first access, so the view and RunAnimation always work on the same instance.
        /// </summary>
        public CycleDisplayViewModel LeftCycleModel => m_LeftCycleModel ?? (m_LeftCycleModel = new CycleDisplayViewModel());

        /// <summary>
        /// Takes the first letter of the localized word in upper case, for example "left" gives
        /// "L".
        /// </summary>
        public string LeftLegDisplay => Strings.left.ToUpperInvariant().Substring(0, 1);

        public long MemberId { get => m_MemberId; set => SetProperty(ref m_MemberId, value); }

        public Color MemberIdColor { get => m_MemberIdColor; set => SetProperty(ref m_MemberIdColor, value); }

        public string MemberImagePath
        {
            get => m_MemberImagePath;
            set => SetProperty(ref m_MemberImagePath, value);
        }

        public string MobilePhone { get; set; }

        public string PotentialBonusDisplay => Strings.potential_bonus;

        public string PrimaryPhone { get; set; }

        public string RankImagePath { get => m_RankImagePath; set => SetProperty(ref m_RankImagePath, value); }

        public string RecognitionName { get => m_RecognitionName; set => SetProperty(ref m_RecognitionName, value); }

        public string RecognitionRank { get => m_RecognitionRank; set => SetProperty(ref m_RecognitionRank, value); }

        public CycleDisplayViewModel RightCycleModel => m_RightCycleModel ?? (m_RightCycleModel = new CycleDisplayViewModel());

        /// <summary>
        /// Same rule as LeftLegDisplay, so "right" gives "R".
        /// </summary>
        public string RightLegDisplay => Strings.right.ToUpperInvariant().Substring(0, 1);

        /// <summary>
        /// Starts the right cycle's animation, then the left one's, through their own commands with
        /// no parameter.
        /// </summary>
        public ICommand RunAnimation => m_RunAnimation ?? (m_RunAnimation = new Command(() =>
        {
            RightCycleModel.RunAnimation.Execute(null);
            LeftCycleModel.RunAnimation.Execute(null);
        }));

        public string SecondTeamBuilderDisplay => Strings.second;

        public string SecondTeamBuilderImageSource
        {
            get => m_SecondTeamBuilderImageSource;
            set => SetProperty(ref m_SecondTeamBuilderImageSource, value);
        }

        public ICommand SendEmail => m_SendEmail ?? (m_SendEmail = new Command(async () => await SendEmailAsync()));

        public ICommand SendSms => m_SendSms ?? (m_SendSms = new Command(async () => await SendSmsAsync()));

        public int TeamBuilderCouponRequirement => 5;

        public string TeamBuilderSectionHeader => Strings.team_builders_club;

        public string TextMemberIconImageSource
        {
            get => m_TextMemberIconImageSource;
            set => SetProperty(ref m_TextMemberIconImageSource, value);
        }

        public string ThirdTeamBuilderDisplay => Strings.beginner;

        public string ThirdTeamBuilderImageSource
        {
            get => m_ThirdTeamBuilderImageSource;
            set => SetProperty(ref m_ThirdTeamBuilderImageSource, value);
        }

        public string TotalCyclesDisplay { get => m_TotalCyclesDisplay; set => SetProperty(ref m_TotalCyclesDisplay, value); }

        public string LastUpdatedDate { get => m_LastUpdatedDate; set => SetProperty(ref m_LastUpdatedDate, value); }

        public override void Teardown()
        {
            base.Teardown();
            // Matches the subscription made in the constructor, so image updates stop reaching
            // this instance.
            MessagingService.Current.Unsubscribe<string>("profile_image_updated");
        }

        private async Task CallMemberAsync()
        {
            // Task.Delay(0) returns a completed task, so the remaining steps run synchronously in
            // the caller's context.
            await Task.Delay(0);

            // dont call out if blank or if we're shadowing the member or if they have OptedOut
            if (IsShadowing || IsMemberOptOut) return;

            // Falls back to the mobile number when the primary one is blank, and stores the
            // result: with primary blank and mobile set, PrimaryPhone now holds the mobile number
            // for later calls too.
            PrimaryPhone = PrimaryPhone.IsBlank() ? MobilePhone : PrimaryPhone;
            // Reached only when both numbers are blank.
            if (PrimaryPhone.IsBlank())
            {
                // Names the member through RecognitionName in the localized message.
                MessagingUtils.SendAlert(Strings.info, string.Format(Strings.no_phone_numbers_for, RecognitionName));
                return;
            }

            // If the device cannot place calls, the command ends silently with no alert.
            if (CrossMessaging.Current.PhoneDialer.CanMakePhoneCall)
                CrossMessaging.Current.PhoneDialer.MakePhoneCall(PrimaryPhone);
        }

        private async Task SendEmailAsync()
        {
            // Same completed-task await as in CallMemberAsync; the rest runs synchronously.
            await Task.Delay(0);

            // dont send an email if shadowing the member or if they have OptedOut
            if (IsShadowing || IsMemberOptOut) return;

            // Whitespace-only addresses count as missing, just like null or empty.
            if (string.IsNullOrWhiteSpace(EmailAddress))
            {
                MessagingUtils.SendAlert(Strings.info, string.Format(Strings.no_email_for, RecognitionName));
                return;
            }

            // On a device without email support nothing happens and no alert is shown.
            if (CrossMessaging.Current.EmailMessenger.CanSendEmail)
                CrossMessaging.Current.EmailMessenger.SendEmail(EmailAddress);
        }

        private async Task SendSmsAsync()
        {
            // Same completed-task await as the other contact methods.
            await Task.Delay(0);

            // dont send SMS if shadowing the member or if they have OptedOut
            if (IsShadowing || IsMemberOptOut) return;

            // Texting uses only MobilePhone; unlike calling, there is no fallback to PrimaryPhone,
            // so a member with just a primary number gets this alert.
            if (string.IsNullOrWhiteSpace(MobilePhone))
            {
                MessagingUtils.SendAlert(Strings.info, string.Format(Strings.no_mobile_phone_number_for, RecognitionName));
                return;
            }

            // When the device cannot send SMS, the command ends without feedback.
            if (CrossMessaging.Current.SmsMessenger.CanSendSms)
                CrossMessaging.Current.SmsMessenger.SendSms(MobilePhone);
        }
    }
}
