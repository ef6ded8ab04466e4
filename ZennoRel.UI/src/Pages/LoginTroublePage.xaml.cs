/*
 * Builds the login help screen: the constructor picks a background image by platform, page width
 * and device idiom, the view model is resolved lazily from the app container, and each appearance
 * is reported to analytics.
 */
using Autofac;
using Autofac.Core;
using ZennoRel.Portable;
using ZennoRel.Portable.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZennoRel.UI.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginTroublePage : ContentPage
    {
        ZennoRel.Portable.Interfaces.ILoginTroubleViewModel m_ViewModel;

        public ILoginTroubleViewModel Model
        {
            // Resolved on first read and cached in the field, so later reads return the same
            // instance.
            get { return m_ViewModel ?? (m_ViewModel = Portable.Setup.AppContainer.Current.Resolve<ILoginTroubleViewModel>()); }
        }
        private App BellatroApp
        {
            get { return (App)Application.Current; }
        }

        public LoginTroublePage()
        {
            InitializeComponent();

            BackgroundImageSource = "a280_loginscreen_bkgrd.png";

            if (Device.RuntimePlatform == "iOS")
            {
                // Needs the main page already set; on iOS, widths under 400 switch to the shorter
                // image.
                if (Application.Current.MainPage.Width < 400)
                {
                    BackgroundImageSource = "a280_loginscreen_bkgrd850h.png";
                }
            }
            else
            {
                BackgroundImageSource = "a280_loginscreen_bkgrdnoftr.png";
            }

            // Runs last, so tablets get the tablet image whatever the platform branch chose.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                BackgroundImageSource = "a280_loginscreen_bkgrd_tablet@3x.png";
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            BellatroApp.Analytics.TrackScreen("LoginHelp");
        }
    }
}
