/*
 * Member profile view model: the signed-in member and the current downline member as display
 * models, commands to load or refresh their data and to record accepted terms, and commands to
 * call, email or text the downline member.
 */
using ZennoRel.Portable.ViewModels;
using System.Windows.Input;
using Xamarin.Forms.Internals;

namespace ZennoRel.Portable.Interfaces
{
    [Preserve(AllMembers = true)]
    public interface IMemberViewModel : IViewModelBase
    {
        ICommand CallDownlineMember { get; }
        MemberDisplayViewModel CurrentDownlineMember { get; }
        ICommand LoadDownlineMemberData { get; }
        ICommand LoadSignedInMemberData { get; }
        ICommand MemberAcceptedTerms { get; }
        ICommand RefreshMemberData { get; }
        ICommand SendEmailToDownlineMember { get; }
        ICommand SendSmsToDownlineMember { get; }
        MemberDisplayViewModel SignedInMember { get; }
    }
}
