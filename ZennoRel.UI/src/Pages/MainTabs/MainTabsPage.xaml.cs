using FormsToolkit;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZennoRel.UI.Pages.MainTabs
{
    /// <summary>
    /// The signed-in home: the team notifications tab and the my-profile tab.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainTabsPage : TabbedPage
    {
        private bool m_HasLanded;

        public MainTabsPage()
        {
            InitializeComponent();
            FollowCurrentPageTitle();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Reaching the tabs starts the push registration; once per sign-in is enough, so a
            // return from a pushed page does not register again.
            if (m_HasLanded)
            {
                return;
            }

            m_HasLanded = true;
            MessagingService.Current.SendMessage("landed_on_tabs");
        }

        protected override void OnCurrentPageChanged()
        {
            base.OnCurrentPageChanged();
            FollowCurrentPageTitle();
        }

        /// <summary>
        /// The navigation bar above the tabs shows the title (or the title view) of the tab on
        /// show, and follows it when the tab's view model changes it.
        /// </summary>
        private void FollowCurrentPageTitle()
        {
            SetBinding(TitleProperty, new Binding(nameof(Title), source: CurrentPage));
            NavigationPage.SetTitleView(this, CurrentPage == null ? null : NavigationPage.GetTitleView(CurrentPage));
        }
    }
}
