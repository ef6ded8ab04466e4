/*
 * Shows the splash screen: when the page appears it marks the view model busy, picks a background
 * image and footer visibility, then broadcasts "start_verification". The view model is resolved on
 * first access and set back to not busy when the page disappears.
 */
using System.Runtime.CompilerServices;

using FormsToolkit;
using ZennoRel.Portable.Setup;
using ZennoRel.Portable.Interfaces;
using Autofac;
using Xamarin.Forms;

namespace ZennoRel.UI.Pages
{
    public partial class SplashPage : ContentPage
    {
        #region Fields

        ISplashViewModel m_SplashViewModel;

        #endregion

        #region Constructors

        public SplashPage()
        {
            InitializeComponent();
        }

        #endregion

        #region Method Overrides

        protected override void OnAppearing()
        {
            base.OnAppearing();
            BellatroApp.Analytics.TrackScreen("Splash");
            Model.IsBusy = true;

			m_footerImage.IsVisible = true;

            m_Page.BackgroundImageSource = "a280_loginscreen_bkgrd.png";
			if (Device.RuntimePlatform == "iOS")
			{

                // Narrow iOS screens, under 400 units wide, get the 850h background; wider iOS
                // screens keep the default.
                if(Xamarin.Forms.Application.Current.MainPage.Width < 400)
                {
				    m_Page.BackgroundImageSource = "a280_loginscreen_bkgrd850h.png";
                }
			}
			else
			{
				m_Page.BackgroundImageSource = "a280_loginscreen_bkgrdnoftr.png";
				m_footerImage.IsVisible = false;
			}

			// The tablet check runs after the platform branch, so it overrides it: an iOS tablet
			// ends with the tablet image and the footer hidden.
			if (Device.Idiom == TargetIdiom.Tablet)
			{
				m_Page.BackgroundImageSource = "a280_loginscreen_bkgrd_tablet@3x.png";
				m_footerImage.IsVisible = false;
			}

			MessagingService.Current.SendMessage("start_verification");
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Model.IsBusy = false;
        }

        #endregion

        #region Properties
        public ISplashViewModel Model
        {
			// Resolved from the container once, then cached in the field for later reads.
			get { return m_SplashViewModel ?? (m_SplashViewModel = AppContainer.Current.Resolve<ISplashViewModel>()); }
        }

        App BellatroApp
        {
            get
            {
                return (App)Application.Current;
            }
        }
        #endregion


    }
}
