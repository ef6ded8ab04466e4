/*
 * Builds the display state for the signed-in member and for one downline member from member
 * records fetched by id over HTTP, and exposes commands that load, refresh and contact them. Each
 * load fetches the record, resets the coupon and double-PIB fields, then fills cycle, coupon,
 * double-PIB and profile values into SignedInMember or CurrentDownlineMember. The shared flag
 * m_IsDownline must be set before those setters run, because it picks the image colours and
 * downline flags they write. Results reach the views through MessagingService messages for
 * navigation, error pages and alerts, not through return values.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using FormsToolkit;
using ZennoRel.Localization;
using ZennoRel.Portable.Interfaces;
using ZennoRel.Portable.Membership;
using ZennoRel.Portable.Messaging;
using MobileApps.Core.Extensions;
using MobileApps.Core.Helpers;
using MobileApps.Core.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Essentials;
namespace ZennoRel.Portable.ViewModels
{
	[Preserve ( AllMembers = true)]
	public class MemberViewModel : ViewModelBase, IMemberViewModel
    {
        #region Fields

        static readonly TimeSpan s_RefreshTime = TimeSpan.FromMinutes ( 30 );
        readonly IDataManager m_DataManager;
        readonly IErrorHandler m_ErrorHandler;
        readonly IHttpHelper m_HttpHelper;
        readonly ISettingsViewModel m_Settings;
        ICommand m_CallDownlineMember;
        MemberDisplayViewModel m_CurrentDownlineMember;
        ICommand m_LoadDownlineMemberData;
        ICommand m_LoadSignedInMemberData;
        ICommand m_MemberAcceptedTerms;
        ICommand m_RefreshMemberData;
        ICommand m_SendEmailToDownlineMember;
        ICommand m_SendSmsToDownlineMember;
        MemberDisplayViewModel m_SignedInMember;
        /// <summary>
        /// Shared between loads: true gives brown images and downline flags, false gives blue or
        /// gray ones. Each load entry point sets it before filling a model, so the value left from
        /// the previous load must not be relied on.
        /// </summary>
        bool m_IsDownline = false;
        #endregion

        #region Constructors

        public MemberViewModel ( ISettingsViewModel settings
                               , IErrorHandler errorHandler
                               , IHttpHelper httpHelper
                               , IDataManager manager )
            : base ( settings
                   , errorHandler )
        {
            m_ErrorHandler = errorHandler;
            m_Settings = settings;
            m_DataManager = manager;
            m_HttpHelper = httpHelper;
        }

        #endregion

        #region Properties


        /// <summary>
        /// Like every command here, it is created on first access and then cached, so bindings
        /// always get the same instance. The long parameter is the id of the member to call.
        /// </summary>
        public ICommand CallDownlineMember
        {
            get
            {
                return m_CallDownlineMember
                ?? ( m_CallDownlineMember = new Command < long > ( async l => await CallDownlineMemberAsync ( l ) ) );
            }
        }

        /// <summary>
        /// Never returns null: the getter creates an empty model on first access, and again after
        /// Teardown clears the field.
        /// </summary>
        public MemberDisplayViewModel CurrentDownlineMember
        {
            get
            {
                return m_CurrentDownlineMember ?? ( m_CurrentDownlineMember = new MemberDisplayViewModel ( m_Settings , m_ErrorHandler ) );
            }
        }



        /// <summary>
        /// The parameter is the notification row that was tapped. Its IsBusy flag is raised while
        /// the member loads.
        /// </summary>
        public ICommand LoadDownlineMemberData
        {
            get
            {
                return m_LoadDownlineMemberData
                       ?? ( m_LoadDownlineMemberData = new Command < SingleNotificationViewModel > ( async l => await LoadDownlineMemberDataAsync ( l ) ) );
            }
        }



        public ICommand LoadSignedInMemberData
        {
            get
            {
                return m_LoadSignedInMemberData
                ?? ( m_LoadSignedInMemberData = new Command ( async () => await LoadSignedInMemberDataAsync ( ) ) );
            }
        }

        public ICommand MemberAcceptedTerms
        {
            get
            {
                return m_MemberAcceptedTerms
                ?? ( m_MemberAcceptedTerms = new Command ( async () => await MemberAcceptedTermsAsync ( ) ) );
            }
        }

        /// <summary>
        /// The bool parameter picks the target: true refreshes CurrentDownlineMember, false reloads
        /// the signed-in member.
        /// </summary>
        public ICommand RefreshMemberData
        {
            get
            {
                return m_RefreshMemberData
                       ?? ( m_RefreshMemberData = new Command < bool > ( async b => await RefreshMemberDataAsync ( b ) ) );
            }
        }



        public ICommand SendEmailToDownlineMember
        {
            get
            {
                return m_SendEmailToDownlineMember
                ?? ( m_SendEmailToDownlineMember = new Command < long > ( async l => await SendEmailToDownlineMemberAsync ( l ) ) );
            }
        }

        public ICommand SendSmsToDownlineMember
        {
            get
            {
                return m_SendSmsToDownlineMember
                ?? ( m_SendSmsToDownlineMember = new Command < long > ( async l => await SendSmsToDownlineMemberAsync ( l ) ) );
            }
        }

        public MemberDisplayViewModel SignedInMember
        {
            get
            {
                return m_SignedInMember ?? ( m_SignedInMember = new MemberDisplayViewModel ( m_Settings , m_ErrorHandler ) );
            }
        }


        #endregion

        #region 1. Public Methods

        /// <summary>
        /// Dropping both display models means the next access to SignedInMember or
        /// CurrentDownlineMember builds a fresh, empty model.
        /// </summary>
        public override void Teardown()
        {
            base.Teardown ( );

            m_SignedInMember = null;
            m_CurrentDownlineMember = null;
        }

        #endregion

        #region 2. Internal Methods

        /// <summary>
        /// Produces a bold amount, a line break, then the localized "more needed" text. The "0"
        /// format rounds to a whole number, so 150.6 shows as "151".
        /// </summary>
        static FormattedString GetBvRemainingDisplay ( decimal bvRemaining )
        {
            var result = new FormattedString ( );
            result.Spans.Add ( GetSpan ( bvRemaining.ToString ( "0" ) , true ) );
            result.Spans.Add ( new Span { Text = Environment.NewLine } );
            result.Spans.Add ( GetSpan ( Strings.more_needed , false ) );

            return result;
        }

        /// <summary>
        /// The progress count becomes part of the resource name, so a downline count of 3 gives
        /// "a280_pie_3_brown" and a signed-in count of 3 gives "a280_pie_3_blue". An image must
        /// exist for every count that can occur.
        /// </summary>
        string GetCouponImageSource ( int progress )
        {
            return m_IsDownline ? $"a280_pie_{progress}_brown" : $"a280_pie_{progress}_blue";
        }

        /// <summary>
        /// Non-bold text reads "DetailTextColor" from the application resources, so that key must
        /// be defined. On Android a light sans-serif family is also set, and every span is 12
        /// points.
        /// </summary>
        static Span GetSpan ( string spanText , bool useBold )
        {
            var result = new Span
            {
                BackgroundColor = Color.Transparent ,
                ForegroundColor = useBold ? Color.Black : ( Color ) Application.Current.Resources [ "DetailTextColor" ] ,
                Text = spanText
            };
            if ( useBold )
            {
                result.FontAttributes = FontAttributes.Bold;
            }

            if ( Xamarin.Forms.Device.RuntimePlatform == "Android" )
            {
                result.FontFamily = "sans-serif-light";
            }

            result.FontSize = 12;
            return result;
        }

        /// <summary>
        /// All four pies get the empty image. This matters because SetCouponValues returns early
        /// and leaves the later pies untouched, so without this reset a previous member's pies
        /// would still show.
        /// </summary>
        void ResetCouponData ( MemberDisplayViewModel memberModel )
        {
            memberModel.FirstTeamBuilderImageSource = memberModel.SecondTeamBuilderImageSource = memberModel.ThirdTeamBuilderImageSource = memberModel.FourthTeamBuilderImageSource = GetCouponImageSource ( 0 );
        }

        static void ResetDoublePibData ( MemberDisplayViewModel memberModel )
        {
            memberModel.DoublePibBonusDisplay = "US$0.00";
        }

        /// <summary>
        /// Splits the all-time enroller count into pie images of at most couponReq each. Example
        /// with couponReq 3, all 8, month 2: first 3, second 3, leftover 2. The month count 2 is
        /// kept because 8-2 is not below 6, giving a third pie of 2 and no fourth. With all 8 and
        /// month 8 the month count is replaced by the leftover 2.
        /// </summary>
        void SetCouponValues ( MemberDisplayViewModel model , FidoBelsatorMember member )
        {
            int enrollerClubCountAll = member.EnrollersClubCountAll;
            int couponReq = model.TeamBuilderCouponRequirement;

            int firstPieCount = Math.Min ( enrollerClubCountAll
                                          , couponReq );
            model.FirstTeamBuilderImageSource = GetCouponImageSource ( firstPieCount );

            int overAll = enrollerClubCountAll - couponReq;
            // If the total fits in the first pie, the later pies keep the empty images set by
            // ResetCouponData.
            if ( overAll <= 0 ) return;

            int secondPieCount = Math.Min ( overAll , couponReq );
            model.SecondTeamBuilderImageSource = GetCouponImageSource ( secondPieCount );

            int firstTwoPiesCount = couponReq * 2;
            overAll = enrollerClubCountAll - firstTwoPiesCount;
            if ( overAll <= 0 ) return;

            int enrollerClubCountMonth = member.EnrollersClubCountMonth;
            // When all enrollments fall in this month, or too few predate it to fill the first two
            // pies, the leftover after those pies is used instead. Example: all 10, month 5 gives
            // 10-5=5, which is below 6, so the count becomes 4. The third pie then shows 3 and the
            // fourth shows 1.
            if ( enrollerClubCountAll == enrollerClubCountMonth
            || enrollerClubCountAll - enrollerClubCountMonth < firstTwoPiesCount )
            {
                enrollerClubCountMonth = overAll;
            }

            int thirdPieCount = Math.Min ( enrollerClubCountMonth , couponReq );
            model.ThirdTeamBuilderImageSource = GetCouponImageSource ( thirdPieCount );

            overAll = enrollerClubCountMonth - couponReq;
            if ( overAll <= 0 ) return;

            int fourthPieCount = Math.Min ( overAll , couponReq );
            model.FourthTeamBuilderImageSource = GetCouponImageSource ( fourthPieCount );
        }

        void SetDoublePibValues ( MemberDisplayViewModel memberModel , FidoBelsatorMember member )
        {
            // "F" is fixed-point with the current culture's default number of decimals.
            memberModel.DoublePibBonusDisplay = string.Format ( "US${0:F}" , member.DoublePibAmountEarnedCurrentPeriod );

            // Level 0 leaves both icons off, level 1 lights the first, and level 2 or more lights
            // both. Only the colour pair depends on m_IsDownline.
            if ( m_IsDownline )
            {
                memberModel.DoublePibFirstIconSource = member.DoublePibLevel > 0 ? "a280_dpib_brown.png" : "a280_dpib_lightbrown.png";
                memberModel.DoublePibSecondIconSource = member.DoublePibLevel > 1 ? "a280_dpib_brown.png" : "a280_dpib_lightbrown.png";
            }
            else
            {
                memberModel.DoublePibFirstIconSource = member.DoublePibLevel > 0 ? "a280_dpib_blue.png" : "a280_dpib_gray.png";
                memberModel.DoublePibSecondIconSource = member.DoublePibLevel > 1 ? "a280_dpib_blue.png" : "a280_dpib_gray.png";
            }
        }

        #endregion

        #region 3. Commands

        async Task CallDownlineMemberAsync ( long memberId )
        {
            // While shadowing another member, the contact commands do nothing and show no message.
            if ( Settings.IsShadowing ) return;

            // Gets null on any load failure, after the error page has already been requested.
            FidoBelsatorMember profile = await LoadContactMemberDataAsync ( memberId );

            if ( profile.IsNull ( ) )
            {
                MessagingUtils.SendAlert ( Strings.error , Strings.server_error );
                return;
            }

            var phoneNumber = profile.ContactInfo.PrimaryPhone;
            // The primary phone is preferred, and the mobile number is used only when the primary
            // is blank.
            phoneNumber = phoneNumber.IsBlank ( ) ? profile.ContactInfo.MobilePhone : phoneNumber;

            if ( phoneNumber.IsBlank ( ) )
            {
                MessagingUtils.SendAlert ( Strings.info , string.Format ( Strings.no_phone_numbers_for , profile.RecognitionName ) );
                return;
            }
            // Opens the platform dialer through Xamarin.Essentials with the number after the
            // "tel:" scheme.
            await Launcher.OpenAsync ( new Uri ( "tel:" + phoneNumber ) );
        }

        async Task LoadDownlineMemberDataAsync ( long memberId )
        {
            // Checked before the load because a failed reload of the member already on screen
            // keeps its old values. A failed load of a different member navigates to the error
            // page instead.
            var isTheSameDownlineMember = CurrentDownlineMember?.MemberId == memberId;

            // Set before the load so that every setter below uses downline styling.
            m_IsDownline = true;
            FidoBelsatorMember member = await LoadMemberDataAsync ( memberId );

            if ( member.IsNull ( ) )
            {
                if ( isTheSameDownlineMember ) return;

                MessagingService.Current.SendMessage ( "navigate_to_error_page" , Strings.error );
                throw new Exception ( string.Format ( "Error Loading Member {0}" , Settings.MemberId ) );
            }

            // Resets come first so that pies and amounts missing from the new record do not keep
            // the previous member's values.
            ResetCouponData ( CurrentDownlineMember );
            ResetDoublePibData ( CurrentDownlineMember );

            SetCycleStatusValues ( CurrentDownlineMember , member );
            SetCouponValues ( CurrentDownlineMember , member );
            SetDoublePibValues ( CurrentDownlineMember , member );
            SetProfileDisplayValues ( CurrentDownlineMember , member );
        }

        /// <summary>
        /// Wraps the id-based load for a notification. If the load succeeds, it sends
        /// "move_to_downline_profile" with CurrentDownlineMember so the view can navigate. If it
        /// fails, the error is logged and shown as an alert instead, and the notification's busy
        /// flag is cleared in every case.
        /// </summary>
        async Task LoadDownlineMemberDataAsync ( SingleNotificationViewModel model )
        {
            model.IsBusy = true;
            try
            {
                await LoadDownlineMemberDataAsync ( model.MemberId );

                var message = new MemberLoadedMessageArg
                {
                    IsDownline = true ,
                    Model = CurrentDownlineMember
                };

                this.m_IsDownline = true;
                MessagingService.Current.SendMessage ( "move_to_downline_profile" , message );
            }
            catch ( Exception ex )
            {
                this.ErrorHandler.LogException ( ex );
                MessagingUtils.SendAlert ( Strings.error , Strings.server_error );
            }
            finally
            {
                model.IsBusy = false;
            }
        }

        /// <summary>
        /// A successful response is returned as is. Any exception is logged, then the error page is
        /// requested and a new exception is thrown, so callers must catch it. The finally block
        /// clears this view model's IsBusy even when a caller set it earlier.
        /// </summary>
        async Task<FidoBelsatorMember> LoadMemberDataAsync ( long memberId )
        {
            try
            {
                this.IsBusy = true;

                return await this.m_HttpHelper.GetAsync < FidoBelsatorMember > ( $"Member/GetMember/{memberId}" , "LoadMemberDataAsync" , true );
            }
            catch ( Exception ex )
            {
                this.ErrorHandler.LogException ( ex );

                MessagingService.Current.SendMessage ( "navigate_to_error_page" , Strings.server_error );

                throw new Exception ( string.Format ( "Error Loading Member {0}" , Settings.MemberId ) );
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// For the contact commands: a failed load has sent the error page and rethrown, so it is
        /// logged here and gives null, which the callers answer with their alert.
        /// </summary>
        async Task<FidoBelsatorMember> LoadContactMemberDataAsync ( long memberId )
        {
            try
            {
                return await LoadMemberDataAsync ( memberId );
            }
            catch ( Exception ex )
            {
                ErrorHandler.LogException ( ex );
                return null;
            }
        }

        /// <summary>
        /// Failures are logged and shown as an alert here, so the command never faults.
        /// </summary>
        async Task LoadSignedInMemberDataAsync ( )
        {
            try
            {
                FidoBelsatorMember member  = await LoadMemberDataAsync ( this.Settings.MemberId );
                // Set only after the await, but before any setter reads it, so the signed-in model
                // gets blue or gray styling.
                m_IsDownline = false;
                if ( member.IsNull ( ) )
                {
                    // A null result keeps the values already shown. The error page is requested
                    // only when SignedInMember is null, and the throw is caught below.
                    if ( SignedInMember.IsNull ( ) )
                    {
                        MessagingService.Current.SendMessage ( "navigate_to_error_page" , Strings.error );

                        throw new Exception ( string.Format ( "Error Loading Member {0}" , Settings.MemberId ) );
                    }

                    return;
                }

                ResetCouponData ( SignedInMember );
                ResetDoublePibData ( SignedInMember );

                SetCycleStatusValues ( SignedInMember , member );
                SetCouponValues ( SignedInMember , member );
                SetDoublePibValues ( SignedInMember , member );
                SetProfileDisplayValues ( SignedInMember , member );
                // Marks the session as logged in and sends the navigation for the main tabs or the
                // terms page.
                VerifyMember ( member );

                // SetProfileDisplayValues has already read Settings.IsShadowing, so the model
                // shows the value from before this update.
                Settings.IsShadowing = member.IsShadowing;
            }
            catch ( Exception ex )
            {
                ErrorHandler.LogException ( ex );
                MessagingUtils.SendAlert ( Strings.error , Strings.server_error );
            }
        }

        /// <summary>
        /// Calls base.Teardown rather than this class's override, so both member display models are
        /// kept when moving to the splash screen.
        /// </summary>
        async Task MemberAcceptedTermsAsync ( )
        {
            await Task.Delay ( 0 );

            base.Teardown ( );
            MessagingService.Current.SendMessage ( "navigate_splash" );
        }

        async Task RefreshDownlineMemberAsync ( )
        {
            // Any failed load is logged and shown as an alert, not rethrown.
            if ( CurrentDownlineMember.IsNull ( ) ) return;

            try
            {
                await LoadDownlineMemberDataAsync ( CurrentDownlineMember.MemberId );
            }
            catch ( Exception ex )
            {
                ErrorHandler.LogException ( ex );
                MessagingUtils.SendAlert ( Strings.error , Strings.server_error );
            }
        }

        /// <summary>
        /// IsBusy stays raised around the whole refresh and is cleared by the finally block.
        /// Exceptions from the signed-in load or the animation still reach the command.
        /// </summary>
        async Task RefreshMemberDataAsync ( bool isDownline )
        {
            try
            {
                IsBusy = true;

                if ( isDownline )
                {
                    this.m_IsDownline = true;
                    await RefreshDownlineMemberAsync ( );
                }
                else
                {
                    this.m_IsDownline = false;    
                    await LoadSignedInMemberDataAsync ( );
                }

                // The animation runs on the model chosen by the parameter, even when the load kept
                // the old values.
                if ( isDownline )
                    CurrentDownlineMember.RunAnimation.Execute ( null );
                else
                    SignedInMember.RunAnimation.Execute ( null );
            }
            finally
            {
                IsBusy = false;
            }
        }

        async Task SendEmailToDownlineMemberAsync ( long memberId )
        {
            if ( Settings.IsShadowing ) return;

            FidoBelsatorMember profile = await LoadContactMemberDataAsync ( memberId );

            if ( profile.IsNull ( ) )
            {
                MessagingUtils.SendAlert ( Strings.error , Strings.server_error );
                return;
            }

            // Unlike the phone path, a missing ContactInfo is treated as no email address.
            if ( string.IsNullOrWhiteSpace ( profile.ContactInfo?.EmailAddress ) )
            {
                MessagingUtils.SendAlert ( Strings.info , string.Format ( Strings.no_email_for , profile.RecognitionName ) );
                return;
            }

            // Opens the mail app with the "mailto:" scheme.
            await Launcher.OpenAsync ( new Uri ( "mailto:" + profile.ContactInfo.EmailAddress ) );            
        }

        async Task SendSmsToDownlineMemberAsync ( long memberId )
        {
            if ( Settings.IsShadowing ) return;

            FidoBelsatorMember profile = await LoadContactMemberDataAsync ( memberId );

            if ( profile.IsNull ( ) )
            {
                MessagingUtils.SendAlert ( Strings.error , Strings.server_error );
                return;
            }

            // Only the mobile number is used for text messages. The primary phone is not a
            // fallback here.
            if ( string.IsNullOrWhiteSpace ( profile.ContactInfo?.MobilePhone ) )
            {
                MessagingUtils.SendAlert ( Strings.info , string.Format ( Strings.no_mobile_phone_number_for , profile.RecognitionName ) );
                return;
            }
            // Opens the messaging app with the "sms:" scheme.
            await Launcher.OpenAsync ( new Uri ( "sms:" + profile.ContactInfo.MobilePhone ) );
        }

        /// <summary>
        /// A null model or record only requests the error page and leaves the model unchanged.
        /// </summary>
        void SetCycleStatusValues ( MemberDisplayViewModel memberModel , FidoBelsatorMember member )
        {
            if ( memberModel == null || member == null )
            {
                MessagingService.Current.SendMessage ( "navigate_to_error_page" , Strings.server_error );
            }
            else
            {
                // Cycle Data
                bool isLeftBvLower = member.CurrentCycleBvLeft < member.CurrentCycleBvRight; // Use whichever value is LOWER

                CycleDisplayViewModel leftCycleModel = memberModel.LeftCycleModel;
                CycleDisplayViewModel rightCycleModel = memberModel.RightCycleModel;
                // The weaker side needs 300 and the stronger side 600. Example: left 100 and right
                // 500 gives left 300, right 600. With left 200 still needed, the left bar shows
                // 100 and 100/300 ≈ 0.333. Equal volumes count as left not lower, so left needs
                // 600.
                leftCycleModel.BvRequired = isLeftBvLower ? 300 : 600;
                rightCycleModel.BvRequired = isLeftBvLower ? 600 : 300;
                leftCycleModel.CurrentBv = leftCycleModel.BvRequired - member.VolumeNeededForNextCycleLeft;
                rightCycleModel.CurrentBv = rightCycleModel.BvRequired - member.VolumeNeededForNextCycleRight;
                leftCycleModel.RemainingBvDisplay = GetBvRemainingDisplay ( member.VolumeNeededForNextCycleLeft );
                rightCycleModel.RemainingBvDisplay = GetBvRemainingDisplay ( member.VolumeNeededForNextCycleRight );
                leftCycleModel.IndicatorPercentage = Convert.ToSingle ( leftCycleModel.CurrentBv / leftCycleModel.BvRequired );
                rightCycleModel.IndicatorPercentage = Convert.ToSingle ( rightCycleModel.CurrentBv / rightCycleModel.BvRequired );
                leftCycleModel.IsLeft = true;
                rightCycleModel.IsLeft = false;
                leftCycleModel.IsDownline = m_IsDownline;
                rightCycleModel.IsDownline = m_IsDownline;
                memberModel.TotalCyclesDisplay = string.Format ( Strings.total_cycles , member.TotalCycles.ToString ( "0" ) );

                // Uses local time in the current culture's default format.
                memberModel.LastUpdatedDate = DateTime.Now.ToString ( );
            }
        }

        /// <summary>
        /// Reads IsMemberOptOut from the model, so it must be called after that flag is set.
        /// </summary>
        void SetMemberOptOutStatus ( MemberDisplayViewModel memberModel )
        {
            if ( memberModel.IsMemberOptOut )
            {
                memberModel.CallMemberIconImageSource = "a280_call_opt_out";
                memberModel.TextMemberIconImageSource = "a280_text_opt_out";
                memberModel.EmailMemberIconImageSource = "a280_email_opt_out";
            }
            else
            {
                memberModel.CallMemberIconImageSource = "a280_call";
                memberModel.TextMemberIconImageSource = "a280_text";
                memberModel.EmailMemberIconImageSource = "a280_email";
            }
        }

        void SetProfileDisplayValues ( MemberDisplayViewModel memberModel , FidoBelsatorMember member )
        {
            memberModel.RecognitionName = member.RecognitionName;
            memberModel.RecognitionRank = member.RecognitionRank;
            memberModel.JoinDateDisplay = string.Format ( Strings.joined , member.JoinDate.ToString ( "MMMM yyyy" ) );
            memberModel.IsShadowing = Settings.IsShadowing;
            // While shadowing, the displayed id and the image URL built from it refer to the
            // shadowed member, shown in fuchsia.
            memberModel.MemberId = member.IsShadowing ? member.ShadowedMemberId : member.MemberId;
            memberModel.MemberIdColor = member.IsShadowing ? Color.Fuchsia : ( Color ) Application.Current.Resources [ "MessageText280" ];

            // Any record whose id differs from the signed-in id is treated as a downline. Only
            // downlines get contact fields and the sponsor line, and the sponsor line is cleared
            // first so an earlier value is not left behind.
            bool isNotSignedInMember = member.MemberId != Settings.MemberId;
            memberModel.EnrollingSponsorDisplay = string.Empty;
            if ( isNotSignedInMember )
            {
                memberModel.RankImagePath = "a280_rank_brown.png";
                // Contact info for downline
                memberModel.PrimaryPhone = member.ContactInfo.PrimaryPhone;
                memberModel.MobilePhone = member.ContactInfo.MobilePhone;
                memberModel.EmailAddress = member.ContactInfo.EmailAddress;

                memberModel.EnrollingSponsorDisplay = member.EnrollingSponsor.IsBlank ( ) ? string.Empty : string.Format ( Strings.enrolled_by , member.EnrollingSponsor );
            }
            else
                memberModel.RankImagePath = "a280_rank_blue.png";

            memberModel.MemberImagePath = $"{Settings.CurrentBaseUrl}Image/GetmemberImage?memberid={memberModel.MemberId}";

            // Member OptOut Info
            memberModel.IsMemberOptOut = member.ContactInfo.IsMemberOptOut;
            SetMemberOptOutStatus ( memberModel );
        }

        /// <summary>
        /// Sends "navigate_main_tabs" when the current terms are accepted, otherwise
        /// "navigate_terms_startup".
        /// </summary>
        void VerifyMember ( FidoBelsatorMember member )
        {
            Settings.FirstLogin = false;
            Settings.IsLoggedIn = true;

            var navigationMessage = member.HasAcceptedCurrentTerms ? "navigate_main_tabs" : "navigate_terms_startup";

            MessagingService.Current.SendMessage ( navigationMessage );
        }

        /// <summary>
        /// These explicit interface members pass straight through to the base class's properties.
        /// </summary>
        bool IViewModelBase.CanLoadMore
        {
            get
            {
                return base.CanLoadMore;
            }

            set
            {
                base.CanLoadMore = value;
            }
        }

        string IViewModelBase.Icon
        {
            get
            {
                return base.Icon;
            }

            set
            {
                base.Icon = value;
            }
        }

        bool IViewModelBase.IsBusy
        {
            get
            {
                return base.IsBusy;
            }

            set
            {
                base.IsBusy = value;
            }
        }

        bool IViewModelBase.IsNotBusy
        {
            get
            {
                return base.IsNotBusy;
            }

            set
            {
                base.IsNotBusy = value;
            }
        }

        string IViewModelBase.Subtitle
        {
            get
            {
                return base.Subtitle;
            }

            set
            {
                base.Subtitle = value;
            }
        }

        string IViewModelBase.Title
        {
            get
            {
                return base.Title;
            }

            set
            {
                base.Title = value;
            }
        }

        #endregion
    }
}
