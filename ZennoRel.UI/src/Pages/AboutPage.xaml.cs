/*
 * Shows the About screen, exposing a view model resolved from the app container and logging an
 * analytics screen view each time the page appears.
 */
using Autofac;
using MobileApps.Core;
using ZennoRel.Portable.Interfaces;
using ZennoRel.Portable.Setup;
using Plugin.Connectivity;
using Xamarin.Forms;
using MobileApps.UI.Core.Controls;
using ZennoRel.Localization;
using ZennoRel.UI.Views;
using Xamarin.Essentials;

namespace ZennoRel.UI.Pages
{
    public partial class AboutPage : ContentPage
    {

        public AboutPage()
        {
            InitializeComponent();
        }

        public IAboutViewModel Model
        {
            // Resolved from the container on every read, not cached.
            get { return AppContainer.Current.Resolve<IAboutViewModel>(); }
        }

        App BellatroApp => (App)Application.Current;

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Fires on each appearance, including returns to this page.
            BellatroApp.Analytics.TrackScreen("About");
        }
    }
}
