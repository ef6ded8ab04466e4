/*
 * Holds one notification entry for a view to bind to: its ids, the member and category it
 * concerns, display flags and its formatted text. Setters on view-facing properties raise change
 * notification so bound views refresh. Id, MemberId, CategoryId, CategoryImageUrl and TestingId
 * are plain auto-properties, so changes to them after binding do not reach the view.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ZennoRel.Portable.ViewModels
{
    /// <summary>
    /// AllMembers keeps every member from being stripped by the linker, which matters because the
    /// members are reached only through data binding.
    /// </summary>
    [Preserve( AllMembers = true )]
    public class SingleNotificationViewModel : MvvmHelpers.BaseViewModel
    {
        #region Constructors

        public SingleNotificationViewModel()
        {
            // Assigned through the property so a bound view shows the localized text before any
            // data is set.
            LoadingMessage = Localization.Strings.loading_member_profile;
        }

        #endregion


        #region Properties

        /// <summary>
        /// Expression-bodied, so the value is fixed at 30 minutes and callers cannot change it.
        /// </summary>
        public TimeSpan CacheDuration => TimeSpan.FromMinutes( 30 );

        /// <summary>
        /// A separate, longer span of one day for category data.
        /// </summary>
        public TimeSpan CategoryCacheDuration => TimeSpan.FromDays( 1 );

        public int CategoryId { get; set; }

        public string CategoryImageUrl { get; set; }

        private FormattedString m_FormattedNotificationText;

        public FormattedString FormattedNotificationText
        {
            get => m_FormattedNotificationText;
            set
            {
                m_FormattedNotificationText = value;
                // With no argument, the caller's member name supplies "FormattedNotificationText".
                // There is no equality check, so assigning the same value still raises the event.
                OnPropertyChanged();
            }
        }

        public int Id { get; set; }

        /// <summary>
        /// Backs IsDeleted despite the shorter name.
        /// </summary>
        private bool m_IsDelete;

        public bool IsDeleted
        {
            get => m_IsDelete;
            set
            {
                m_IsDelete = value;
                OnPropertyChanged();
            }
        }

        private bool m_IsForDownlineMember;

        public bool IsForDownlineMember
        {
            get => m_IsForDownlineMember;
            set
            {
                m_IsForDownlineMember = value;
                OnPropertyChanged();
            }
        }

        private bool m_IsForNotificationsTab;

        public bool IsForNotificationsTab
        {
            get => m_IsForNotificationsTab;
            set
            {
                m_IsForNotificationsTab = value;
                OnPropertyChanged();
            }
        }

        private bool m_IsPlaceholder;

        public bool IsPlaceholder
        {
            get => m_IsPlaceholder;
            set
            {
                m_IsPlaceholder = value;
                OnPropertyChanged();
            }
        }

        private string m_LoadingMessage;

        public string LoadingMessage
        {
            get => m_LoadingMessage;
            set
            {
                m_LoadingMessage = value;
                OnPropertyChanged();
            }
        }

        public long MemberId { get; set; }

        private string m_MemberName;

        public string MemberName
        {
            get => m_MemberName;
            set
            {
                m_MemberName = value;
                OnPropertyChanged();
            }
        }

        public int TestingId { get; set; }
        private string m_UserImageUrl;

        public string UserImageUrl
        {
            get => m_UserImageUrl;
            set
            {
                m_UserImageUrl = value;
                OnPropertyChanged();
            }
        }

        #endregion
    }
}
