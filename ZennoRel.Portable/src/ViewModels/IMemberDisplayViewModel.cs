/*
 * Member display contract built on IViewModelBase. It covers contact details with call, SMS and
 * email commands; rank and recognition; enrolling sponsor and join date; left and right cycle view
 * models with their leg displays; DoublePib bonus and team builder sections; and a header, footer
 * and last updated date.
 */
using ZennoRel.Portable.Interfaces;
using System;
using System.Windows.Input;

namespace ZennoRel.Portable.ViewModels
{
    public interface IMemberDisplayViewModel : IViewModelBase
    {
        /// <summary>
        /// CacheDuration is read-only; the interface exposes the span but does not say how it is
        /// applied.
        /// </summary>
        TimeSpan CacheDuration { get; }
        ICommand CallMember { get; }
        string CycleStatusSectionHeader { get; }
        string DoublePibBonusDisplay { get; set; }
        string DoublePibFirstIconSource { get; set; }
        string DoublePibSecondIconSource { get; set; }
        string DoublePibSectionHeader { get; }
        string EmailAddress { get; set; }
        string EnrollingSponsorDisplay { get; set; }
        /// <summary>
        /// Each of the four team builder slots comes as a pair: its display text is get-only and
        /// its image source is settable.
        /// </summary>
        string FirstTeamBuilderDisplay { get; }
        string FirstTeamBuilderImageSource { get; set; }
        string Footer { get; set; }
        string FourthTeamBuilderDisplay { get; }
        string FourthTeamBuilderImageSource { get; set; }
        string Header { get; set; }
        bool IsMemberOptOut { get; set; }
        bool IsShadowing { get; set; }
        string JoinDateDisplay { get; set; }
        /// <summary>
        /// LeftCycleModel and RightCycleModel are get-only, so callers cannot replace either side
        /// but can bind to the CycleDisplayViewModel each one returns.
        /// </summary>
        CycleDisplayViewModel LeftCycleModel { get; }
        string LeftLegDisplay { get; }
        long MemberId { get; set; }
        Xamarin.Forms.Color MemberIdColor { get; set; }
        string MemberImagePath { get; set; }
        string MobilePhone { get; set; }
        string PotentialBonusDisplay { get; }
        string PrimaryPhone { get; set; }
        string RankImagePath { get; set; }
        string RecognitionName { get; set; }
        string RecognitionRank { get; set; }
        CycleDisplayViewModel RightCycleModel { get; }
        string RightLegDisplay { get; }
        ICommand RunAnimation { get; }
        string SecondTeamBuilderDisplay { get; }
        string SecondTeamBuilderImageSource { get; set; }
        ICommand SendEmail { get; }
        ICommand SendSms { get; }
        int TeamBuilderCouponRequirement { get; }
        string TeamBuilderSectionHeader { get; }
        string ThirdTeamBuilderDisplay { get; }
        string ThirdTeamBuilderImageSource { get; set; }
        string TotalCyclesDisplay { get; set; }
        string LastUpdatedDate { get; }
    }
}
