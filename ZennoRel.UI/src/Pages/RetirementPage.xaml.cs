/*
 * Hides the footer image and picks a background image from the platform, screen width and device
 * idiom, then reports a screen view to the app's analytics each time the page appears; the view
 * model comes from the app-wide container.
 */
using Xamarin.Forms;
using MvvmHelpers;
using ZennoRel.Portable.Interfaces;
using Autofac;
using ZennoRel.Portable.Setup;

namespace ZennoRel.UI.Pages
{
    public partial class RetirementPage : ContentPage
    {
        public RetirementPage()
        {
            InitializeComponent();

            m_footerImage.IsVisible = false;

            BackgroundImageSource = "a280_loginscreen_bkgrd.png";

            // On iOS the default image stays unless the main page is narrower than 400 units;
            // every other platform gets the no-footer image.
            if (Device.RuntimePlatform == "iOS")
            {
                if (Application.Current.MainPage.Width < 400)
                {
                    BackgroundImageSource = "a280_loginscreen_bkgrd850h.png";
                }
            }
            else
            {
                BackgroundImageSource = "a280_loginscreen_bkgrdnoftr.png";
            }
            // Checked last, so tablets override any platform choice.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                BackgroundImageSource = "a280_loginscreen_bkgrd_tablet@3x.png";
            }
        }


        public IRetirementViewModel Model
        {
            get
            {
                // Resolved on every read rather than cached on the page.
                return AppContainer.Current.Resolve<IRetirementViewModel>();
            }
        }

        App BellatroApp => (App)Application.Current;

        protected override void OnAppearing()
        {
            base.OnAppearing();

            BellatroApp.Analytics.TrackScreen("Retirement");
        }
    }
}
