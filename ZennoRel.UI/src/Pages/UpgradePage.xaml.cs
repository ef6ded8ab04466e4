using Autofac;
using Xamarin.Forms;
using ZennoRel.Portable.Interfaces;
using ZennoRel.Portable.Setup;

namespace ZennoRel.UI.Pages
{
    /// <summary>
    /// Shown when this version of the app must be updated: the blurb, the update link and the way
    /// back to the login page. The twin of RetirementPage.
    /// </summary>
    public partial class UpgradePage : ContentPage
    {
        public UpgradePage()
        {
            InitializeComponent();

            m_footerImage.IsVisible = false;

            BackgroundImageSource = "a280_loginscreen_bkgrd.png";

            if (Device.RuntimePlatform == "iOS")
            {
                // Reads the current main page's width, so that page must already be set; iOS
                // widths under 400 get the shorter image.
                if (Application.Current.MainPage.Width < 400)
                {
                    BackgroundImageSource = "a280_loginscreen_bkgrd850h.png";
                }
            }
            else
            {
                BackgroundImageSource = "a280_loginscreen_bkgrdnoftr.png";
            }

            if (Device.Idiom == TargetIdiom.Tablet)
            {
                BackgroundImageSource = "a280_loginscreen_bkgrd_tablet@3x.png";
            }
        }

        /// <summary>
        /// Resolved from the container on every read, and each binding path reads it.
        /// </summary>
        public IUpgradeViewModel Model => AppContainer.Current.Resolve<IUpgradeViewModel>();

        App BellatroApp => (App)Application.Current;

        protected override void OnAppearing()
        {
            base.OnAppearing();

            BellatroApp.Analytics.TrackScreen("Upgrade");
        }
    }
}
