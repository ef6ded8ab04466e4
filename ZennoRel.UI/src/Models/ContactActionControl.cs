using Xamarin.Forms;
using ZennoRel.UI.Controls;

namespace ZennoRel.Models
{
    /// <summary>
    /// The parts of the profile page that its contact sheet acts on. While the sheet is open the
    /// page under it takes no taps or pulls; when it closes the page comes back and the sheet is
    /// emptied, ready for the next opening.
    /// </summary>
    public class ContactActionControl
    {
        private readonly BottomSheetControl m_BottomSheet;
        private readonly StackLayout m_InfoShowing;
        private readonly Button m_StatsButton;
        private readonly Button m_NotificationsButton;
        private readonly Grid m_GridSelector;
        private readonly ScrollDetectingListView m_NotificationsListView;
        private readonly PullToRefreshLayout m_RefreshLayout;
        private readonly StackLayout m_StatsLayout;
        private readonly Label m_PullDownRefreshLabel;
        private readonly Label m_Title;
        private readonly Label m_Description;
        private readonly Label m_Phone;
        private readonly Label m_Text;
        private readonly Label m_Email;

        public ContactActionControl(BottomSheetControl bottomSheet, StackLayout infoShowing, Button statsButton,
            Button notificationsButton, Grid gridSelector, ScrollDetectingListView notificationsListView,
            Image profileMainBackground, PullToRefreshLayout refreshLayout, StackLayout statsLayout,
            Label pullDownRefreshLabel, Label title, Label description, Label phone, Label text, Label email)
        {
            m_BottomSheet = bottomSheet;
            m_InfoShowing = infoShowing;
            m_StatsButton = statsButton;
            m_NotificationsButton = notificationsButton;
            m_GridSelector = gridSelector;
            m_NotificationsListView = notificationsListView;
            m_RefreshLayout = refreshLayout;
            m_StatsLayout = statsLayout;
            m_PullDownRefreshLabel = pullDownRefreshLabel;
            m_Title = title;
            m_Description = description;
            m_Phone = phone;
            m_Text = text;
            m_Email = email;
        }

        /// <summary>
        /// Called by the sheet as it opens. A disabled tab selector also keeps the header buttons
        /// from opening the sheet a second time.
        /// </summary>
        public void OnOpened()
        {
            m_InfoShowing.IsVisible = true;
            SetPageEnabled(false);
        }

        public void OnClosed()
        {
            m_BottomSheet.IsVisible = false;
            m_Title.Text = string.Empty;
            m_Description.Text = string.Empty;
            m_Phone.IsVisible = false;
            m_Text.IsVisible = false;
            m_Email.IsVisible = false;
            SetPageEnabled(true);
        }

        private void SetPageEnabled(bool enabled)
        {
            m_GridSelector.IsEnabled = enabled;
            m_StatsButton.IsEnabled = enabled;
            m_NotificationsButton.IsEnabled = enabled;
            m_NotificationsListView.IsEnabled = enabled;
            m_RefreshLayout.IsEnabled = enabled;
            m_StatsLayout.IsEnabled = enabled;
            m_PullDownRefreshLabel.IsEnabled = enabled;
        }
    }
}
