using Autofac;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZennoRel.Portable.Interfaces;
using ZennoRel.Portable.Setup;

namespace ZennoRel.UI.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TermsAndConditionsPage : ContentPage
    {
        public TermsAndConditionsPage(bool startup)
        {
            // Set before InitializeComponent: the accept and sign-out buttons read it once through
            // m_Page, and it raises no change notification.
            IsStartup = startup;
            InitializeComponent();
        }

        /// <summary>
        /// True when the member has to accept the current terms before going on; only then are
        /// accept and sign out offered.
        /// </summary>
        public bool IsStartup { get; }

        /// <summary>
        /// Resolved from the container on every read; the XAML binds the links and buttons through
        /// this property.
        /// </summary>
        public ITermsViewModel Model => AppContainer.Current.Resolve<ITermsViewModel>();

        App BellatroApp => (App)Application.Current;

        protected override void OnAppearing()
        {
            base.OnAppearing();
            BellatroApp.Analytics.TrackScreen("Terms");
        }
    }
}
