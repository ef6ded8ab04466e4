/*
 * Shows an error screen for a given message, picking the background image and whether the footer
 * image is visible from the platform, screen size and device idiom, and records the screen with
 * analytics each time it appears.
 */
using System;
using Autofac;
using FormsToolkit;
using ZennoRel.Portable.Interfaces;
using ZennoRel.Portable.Setup;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZennoRel.UI.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ErrorPage : ContentPage
    {

        public ErrorPage(string messageToDisplay)
        {
            // Set before InitializeComponent so the value is already there when the XAML is
            // loaded.
            MessageToDisplay = messageToDisplay;
            InitializeComponent();
            Title = Localization.Strings.application_error.ToUpper();
            m_footerImage.IsVisible = true;
            BackgroundImageSource = "a280_loginscreen_bkgrd.png";
            if (Device.RuntimePlatform == "iOS")
            {
                if (Application.Current.MainPage.Width < 400) //Iphone 6 7 8 et autre petits
                {
                    BackgroundImageSource = "a280_loginscreen_bkgrd850h.png";
                }
                if (Application.Current.MainPage.Height < 700) //Iphone 6 7 8 et autre petits
                {
                    m_footerImage.IsVisible = false;
                }

            }

            // Runs after the iOS size checks, so on a tablet its image and hidden footer replace
            // any size-based choice.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                m_footerImage.IsVisible = false;
                BackgroundImageSource = "a280_loginscreen_bkgrd_tablet@3x.png";
            }

        }
        public string MessageToDisplay { get; }
        
        
        /// <summary>
        /// The getter calls Resolve on every read.
        /// </summary>
        public IErrorOfflineViewModel Model => AppContainer.Current.Resolve<IErrorOfflineViewModel>();
        private App BellatroApp { get { return (App)Application.Current; } }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            BellatroApp.Analytics.TrackScreen("Error");
        }
    }
}
