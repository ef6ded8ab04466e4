/*
 * Code-behind for a login page that resolves its view model lazily from the Autofac container.
 * Each time the page appears, it masks and clears the password, picks a background image and
 * footer visibility by platform, screen size and device idiom, and shows the environment name
 * unless it is PROD. The entries' completion handlers move focus from user name to password, then
 * run the login command.
 */
using System;
using Autofac;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

using ZennoRel.Portable.Interfaces;
using ZennoRel.Portable.Setup;

namespace ZennoRel.UI.Pages
{
    public partial class LoginPage
    {
        public LoginPage()
        {
            InitializeComponent();
        }

        ILoginViewModel m_Model;
        public ILoginViewModel Model
        {
            // Resolved on first access and cached in m_Model, so later reads reuse the same
            // instance.
            get { return m_Model ?? (m_Model = AppContainer.Current.Resolve<ILoginViewModel>()); }
        }

        App BellatroApp
        {
            get { return (App)Application.Current; }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            BellatroApp.Analytics.TrackScreen("Login");

            // Uses the toggle command rather than setting the flag, so a password left revealed
            // last visit is masked again.
            if (Model.PasswordEntryIsPassword == false)
            {
                Model.TogglePasswordView.Execute(null);
            }

            m_PasswordInput.Text = string.Empty;
            m_footerImage.IsVisible = true;
            BackgroundImageSource = "a280_loginscreen_bkgrd.png";
            if (Device.RuntimePlatform == Device.iOS)
            {
                if (Application.Current.MainPage.Width < 400)
                {
                    BackgroundImageSource = "a280_loginscreen_bkgrd850h.png";
                }

                if (Application.Current.MainPage.Height < 700)
                {
                    m_footerImage.IsVisible = false;
                }
            }

            // Runs after the iOS checks, so on an iOS tablet it overrides both the narrow-screen
            // image and the footer choice.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                m_footerImage.IsVisible = false;
                BackgroundImageSource = "a280_loginscreen_bkgrd_tablet@3x.png";
            }

            // ToUpper makes the match case-insensitive, so "prod" also hides the label.
            if (Model.Environment.ToUpper() == "PROD")
            {
                m_environmentLabel.Text = String.Empty;
                m_environmentLabel.IsVisible = false;
                m_buildNumberLabel.Padding = new Thickness(0, 5, 80, 0);
            }
            else
            {
                m_environmentLabel.Text = "(" + Model.Environment + ")";
                m_environmentLabel.IsVisible = true;
                m_buildNumberLabel.Padding = new Thickness(0, 5, 0, 0);
            }
        }

        void OnPasswordCompleted(object sender, EventArgs e)
        {
            // The CanExecute guard makes pressing return do nothing while login isn't allowed.
            if (Model.Login.CanExecute(null))
            {
                Model.Login.Execute(null);
            }
        }

        void OnUserNameCompleted(object sender, EventArgs e)
        {
            m_PasswordInput.Focus();
        }
    }
}
