/*
 * Shows either the top-level or the subcategory notification filters, picked once at construction,
 * from the notifications view model in the app container, and logs a screen view to analytics each
 * time the page appears.
 */
using Autofac;
using FormsToolkit;
using ZennoRel.Portable.Interfaces;
using ZennoRel.Portable.Setup;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZennoRel.UI.Pages
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class NotificationFiltersPage : ContentPage
    {
        public NotificationFiltersPage(bool isSubCategoryPage)
        {
            IsSubCategoryPage = isSubCategoryPage;
            InitializeComponent();
            m_ListView.ItemsSource = isSubCategoryPage ? Model.SubcategoryFilters : Model.TopLevelFilters;
        }

        public bool IsSubCategoryPage { get; }

        /// <summary>
        /// Resolved from the container on every read, so whether callers share one instance depends
        /// on how the container registers it.
        /// </summary>
        public INotificationsViewModel Model => AppContainer.Current.Resolve<INotificationsViewModel>();

        App BellatroApp => (App)Application.Current;

        protected override void OnAppearing()
        {
            base.OnAppearing();
            BellatroApp.Analytics.TrackScreen("Notifications_Filter");
        }
    }
}
