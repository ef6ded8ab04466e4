/*
 * Sets up the app's shared services, chooses the first page, and turns app-wide messages into page
 * changes and dialogs. The constructor that takes an ISetup runs Init (AppInitializer, the image
 * loader with the HTTP helper's client, the settings view model), then shows the login page on
 * first login or the splash page otherwise. OnStart and OnResume attach the connectivity handler
 * and the message subscriptions, and OnSleep detaches them and stamps the background time, so the
 * listeners exist only while the app is in the foreground. Messages that switch screens replace
 * MainPage through ChangeMainPage, while navigation inside the tabs pushes onto Navigation on the
 * main thread. Dialog messages show an alert or action sheet and pass the user's answer to the
 * message's callback.
 */
using FFImageLoading;
using FFImageLoading.Config;
using FormsToolkit;
using ZennoRel.Portable.Interfaces;
using ZennoRel.Abstractions;
using ZennoRel.Localization;
using ZennoRel.Portable.Messaging;
using ZennoRel.Portable.Setup;
using ZennoRel.UI.Pages;
using ZennoRel.UI.Pages.MainTabs;
using ZennoRel.UI.Pages.Navigation;
using Microsoft.AppCenter;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using System;
using Autofac;
using MobileApps.Core.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;
using Application = Xamarin.Forms.Application;
using Page = Xamarin.Forms.Page;

namespace ZennoRel.UI
{
	public partial class App : Application
	{
        #region Fields

        /// <summary>
        /// Supplies the App Center IDs and enabled types, and is handed to AppInitializer.Init.
        /// </summary>
        private readonly ISetup m_Setup;
        /// <summary>
        /// Caches the resolved settings view model so Init reuses one instance instead of resolving
        /// again.
        /// </summary>
        private ISettingsViewModel m_ISettingsViewModel;
        /// <summary>
        /// Guards Init so its setup runs at most once while the flag stays true.
        /// </summary>
        private bool m_IsInitialized = false;
        /// <summary>
        /// Guards InitMessagingListeners against subscribing twice; TearDownMessagingListeners
        /// clears it so the next foreground call subscribes again.
        /// </summary>
        private bool m_ListenersInitialized;

        #endregion

        #region Public Properties

        /// <summary>
        /// Resolved from AppContainer on each access rather than stored.
        /// </summary>
        public IFirebaseAnalytics Analytics
        {
            get
            {
                return AppContainer.Current.Resolve<IFirebaseAnalytics>();
            }
        }


        /// <summary>
        /// The navigation stack that hosts the main tabs; the pages the tabs open are pushed on it.
        /// </summary>
        public INavigation Navigation { get; set; }

        /// <summary>
        /// Resolved from AppContainer on each access; PushOnTabs uses it to push onto Navigation.
        /// </summary>
        public INavigationService NavigationService
        {
            get
            {
                return AppContainer.Current.Resolve<INavigationService>();
            }
        }

        /// <summary>
        /// App-wide display settings and the contact details the profile page shows.
        /// </summary>
        public static GlobalSettings Settings => GlobalSettings.Instance;

        #endregion

        #region Private Properties

        private ISettingsViewModel SettingsViewModel { get; set; }

        #endregion

        #region Constructor

        public App()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Init must run before NavigateToLoginOrSplash, which reads SettingsViewModel.FirstLogin.
        /// </summary>
        public App(ISetup setup)
        {

            m_Setup = setup;

            InitializeComponent();

            Init();

            //Navigate to either the login page or the splash screen
            NavigateToLoginOrSplash();

        }



        #endregion
        #region Protected Methods

        protected override void OnResume()
        {
            // Takes the current state before hooking the handler, so ConnectivityChanged compares
            // against a fresh value.
            SettingsViewModel.IsConnected = CrossConnectivity.Current.IsConnected;
            CrossConnectivity.Current.ConnectivityChanged += ConnectivityChanged;

            // Restores the subscriptions that OnSleep removed; the flag makes this a no-op if they
            // are still present.
            InitMessagingListeners();
            AppInitializer.MessageCenter.Subscribe();

            //Test the last time open - If less than 5 minutes or the App has just been installed, do nothing
            if (SettingsViewModel.FirstLogin ||
                SettingsViewModel.LastBackgroundedTime >= DateTime.UtcNow - TimeSpan.FromMinutes(5))
            {
                // Example: backgrounded 3 minutes ago, the stored time is later than now minus 5
                // minutes, so nothing happens; after 7 minutes the check fails and the splash page
                // is shown.
                return;
            }

            //Navigate back to the Splash screen to check for updates
            MessagingService.Current.SendMessage("navigate_splash");
        }

        private void InitAppCenter()
        {
            // Produces a string of the form "ios=<id>;android=<id>;", the platform-keyed format
            // AppCenter.Start accepts.
            var appcenterAppString = $"ios={m_Setup.iOSAppCenterApplicationID};android={m_Setup.AndroidAppCenterApplicationID};";

            AppCenter.Start(appcenterAppString, m_Setup.AppCenterTypesEnabled);
        }

        protected override void OnSleep()
        {
            m_IsInitialized = false;
            TearDownMessagingListeners();
            // Unhooks the handler that OnStart or OnResume attached, so it is attached once per
            // foreground period.
            CrossConnectivity.Current.ConnectivityChanged -= ConnectivityChanged;

            // Read by OnResume to decide whether enough time has passed to go back to the splash
            // page.
            SettingsViewModel.LastBackgroundedTime = DateTime.UtcNow;
            AppInitializer.MessageCenter.Unsubscribe();
        }

        protected override void OnStart()
        {
            // App Center starts only here, not in OnResume.
            InitAppCenter();

            SettingsViewModel.IsConnected = CrossConnectivity.Current.IsConnected;
            CrossConnectivity.Current.ConnectivityChanged += ConnectivityChanged;
            InitMessagingListeners();
            AppInitializer.MessageCenter.Subscribe();


        }

        /// <summary>
        /// Handler when network connectivity changed.
        /// Notify the user when they lose the connection. (Not the other way around)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected async void ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // Keeps the previous state before overwriting it, so the transition can be detected.
            bool wasConnected = SettingsViewModel.IsConnected;
            SettingsViewModel.IsConnected = e.IsConnected;
            // Only a change from connected to disconnected continues: wasConnected true and
            // e.IsConnected false; reconnecting or a repeated offline event returns here.
            if (!wasConnected || e.IsConnected) return;

            
            var task = Current?.MainPage?.DisplayAlert( Strings.offline, Strings.offline_message,
                Strings.ok.ToUpperInvariant());

            // With no application or main page the task is null and no alert is shown.
            if (task != null)
                await task;
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Shows an action sheet with the title and cancel text upper-cased; the destruction text
        /// and items are shown as given.
        /// </summary>
        private static async void DisplayChoice(IMessagingService service, MessagingServiceChoice choice)
        {
            var task = Current?.MainPage?.DisplayActionSheet(choice.Title.ToUpper(), choice.Cancel.ToUpper(),
                choice.Destruction, choice.Items);

            // Without a main page the sheet is skipped and OnCompleted is never called.
            if (task == null)
                return;

            var result = await task;
            // Passes the chosen button's text to the sender's callback.
            choice.OnCompleted?.Invoke(result);
        }

        /// <summary>
        /// Shows a one-button alert and calls the callback once it is dismissed; with no main page
        /// neither happens.
        /// </summary>
        private static async void DisplayMessage(IMessagingService service, MessagingServiceAlert alert)
        {
            var task = Current?.MainPage?.DisplayAlert(alert.Title, alert.Message, alert.Cancel);

            if (task == null)
                return;

            await task;
            alert.OnCompleted?.Invoke();
        }

        /// <summary>
        /// Shows a two-button alert; the callback gets true when the Positive button is pressed and
        /// false for Negative.
        /// </summary>
        private static async void DisplayQuestion(IMessagingService service, MessagingServiceQuestion question)
        {
            var task = Current?.MainPage?.DisplayAlert(question.Title, question.Question, question.Positive,
                question.Negative);

            if (task == null)
                return;

            var result = await task;
            question.OnCompleted?.Invoke(result);
        }

        private void Init()
        {
            if (m_IsInitialized)
            {
                return;
            }

            //Initialize the app
            AppInitializer.Init(m_Setup);

            //Initialize the ImageService
            var imageConfig = new Configuration
            {
                HttpClient = AppContainer.Current.Resolve<IHttpHelper>().GetClient(),
            };

            // The image loader now downloads through the same HttpClient the HTTP helper provides.
            ImageService.Instance.Initialize(imageConfig);

            SettingsViewModel = m_ISettingsViewModel ?? (m_ISettingsViewModel = AppContainer.Current.Resolve<ISettingsViewModel>());

            m_IsInitialized = true;
        }

        private void InitMessagingListeners()
        {
            if (m_ListenersInitialized)
            {
                return;
            }

            // The three dialog messages carry a payload; the handlers above display it on the
            // current main page.
            MessagingService.Current.Subscribe<MessagingServiceAlert>("message", DisplayMessage);
            MessagingService.Current.Subscribe<MessagingServiceQuestion>("question", DisplayQuestion);
            MessagingService.Current.Subscribe<MessagingServiceChoice>("choice", DisplayChoice);

            //Global Navigations
            MessagingService.Current.Subscribe<string>("navigate_to_error_page",
                (m, e) => ChangeMainPage(new ErrorPage(e)));

            MessagingService.Current.Subscribe("navigate_login", (m) =>
            {
                ChangeMainPage(new LoginPage());
            });

            MessagingService.Current.Subscribe("navigate_main_tabs", (m) =>
            {
                ChangeMainPage(new ZennoRelNavigationPage(new MainTabsPage()));
            });

            MessagingService.Current.Subscribe("navigate_splash", (m) =>
            {
                ChangeMainPage(new SplashPage());
            });

            MessagingService.Current.Subscribe("navigate_terms_startup", (m) =>
            {
               ChangeMainPage(new NavigationPage(new TermsAndConditionsPage(true/*startup*/)));
            });

            MessagingService.Current.Subscribe("navigate_upgrade", (m) =>
            {
               ChangeMainPage(new UpgradePage());
            });

            MessagingService.Current.Subscribe("navigate_app_retirement", (m) =>
            {
                ChangeMainPage(new RetirementPage());
            });

            // The trouble page is shown modally over the current page rather than replacing
            // MainPage; pop_login_trouble_page closes it.
            MessagingService.Current.Subscribe("login_trouble_page", async (m) =>
            {
               await Current.NavigationProxy.PushModalAsync(new ZennoRelNavigationPage(new LoginTroublePage()), true);
            });

            MessagingService.Current.Subscribe("pop_login_trouble_page", async (m) =>
            {
                await Current.NavigationProxy.PopModalAsync(true);
            });

            //Navigations within the main tabs
            MessagingService.Current.Subscribe("navigate_preferences", (m) =>
            {
                PushOnTabs(() => new SettingsPage());
            });

            MessagingService.Current.Subscribe("navigate_about", (m) =>
            {
                PushOnTabs(() => new AboutPage());
            });

            MessagingService.Current.Subscribe("navigate_filter_page", (m) =>
            {
                PushOnTabs(() => new NotificationFiltersPage(false));
            });

            MessagingService.Current.Subscribe("navigate_filter_subpage", (m) =>
            {
                PushOnTabs(() => new NotificationFiltersPage(true));
            });

            // The loaded member argument is passed to the profile page being pushed.
            MessagingService.Current.Subscribe<MemberLoadedMessageArg>("move_to_downline_profile", (m, e) =>
            {
                PushOnTabs(() => new ProfilePage(e));
            });

            m_ListenersInitialized = true;
        }

        private void ChangeMainPage(Page page)
        {
            try
            {
                //If the new main page will be the same type as the current.. don't.
                if (MainPage.GetType() == page.GetType())
                {
                    return;
                }

                //Otherwise.. we really need to change.
                MainPage = page;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Pushes the page on the stack that hosts the main tabs, on the main thread, since the
        /// view models send these messages from any thread.
        /// </summary>
        private void PushOnTabs(Func<Page> createPage)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // The factory is called inside the main-thread action, so the page is also
                // constructed on the main thread.
                await NavigationService.PushAsync(Navigation, createPage());
            });
        }

        /// <summary>
        /// Assigns MainPage directly rather than through ChangeMainPage, which reads the type of
        /// the current MainPage.
        /// </summary>
        private void NavigateToLoginOrSplash()
        {
            if (SettingsViewModel.FirstLogin)
            {
                MainPage = new LoginPage();
                return;
            }

            MainPage = new SplashPage();

        }

        private void TearDownMessagingListeners()
        {
            // Removes each key subscribed in InitMessagingListeners with the same payload type, so
            // no handler stays attached while the app sleeps.
            MessagingService.Current.Unsubscribe<MessagingServiceQuestion>("question");
            MessagingService.Current.Unsubscribe<MessagingServiceAlert>("message");
            MessagingService.Current.Unsubscribe<MessagingServiceChoice>("choice");
            MessagingService.Current.Unsubscribe<string>("navigate_to_error_page");
            MessagingService.Current.Unsubscribe("navigate_login");
            MessagingService.Current.Unsubscribe("navigate_main_tabs");
            MessagingService.Current.Unsubscribe("navigate_splash");
            MessagingService.Current.Unsubscribe("navigate_terms_startup");
            MessagingService.Current.Unsubscribe("navigate_upgrade");
            MessagingService.Current.Unsubscribe("login_trouble_page");
            MessagingService.Current.Unsubscribe("pop_login_trouble_page");
            MessagingService.Current.Unsubscribe("navigate_app_retirement");
            MessagingService.Current.Unsubscribe("navigate_preferences");
            MessagingService.Current.Unsubscribe("navigate_about");
            MessagingService.Current.Unsubscribe("navigate_filter_page");
            MessagingService.Current.Unsubscribe("navigate_filter_subpage");
            MessagingService.Current.Unsubscribe<MemberLoadedMessageArg>("move_to_downline_profile");

            m_ListenersInitialized = false;
        }

        #endregion
    }
}
