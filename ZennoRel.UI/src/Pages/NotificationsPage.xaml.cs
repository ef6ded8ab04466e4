/*
 * Shows the notifications list page and decides what happens when it appears and disappears.
 * OnAppearing loads notifications through the resolved view model and records a screen view, but
 * does this at most once per ten seconds, since appearing also fires on tab changes. Outside the
 * first launch of an app version, it picks a background image from a 52-week schedule by the
 * current calendar week. On iOS it also matches the pull-to-refresh colour to that image. Leaving
 * the page flushes the fast-cell caches, and the list handlers reset selection and refresh state
 * at once.
 */
using System;
using Autofac;
using ZennoRel.Portable.Interfaces;
using ZennoRel.Portable.Setup;
using ZennoRel.UI.Controls;
using ZennoRel.UI.FastCell;
using Xamarin.Forms;

namespace ZennoRel.UI.Pages
{
    public partial class NotificationsPage : ContentPage
    {
        /// <summary>
        /// Starts at DateTime.MinValue, so the first OnAppearing always passes the ten-second
        /// guard.
        /// </summary>
        private DateTime m_LastCalled;

        /// <summary>
        /// One entry per week, indexed by week number minus one; values cycle 1, 2, 3 and the final
        /// entry is 2.
        /// </summary>
        private int[] m_backgroundImageSchedule = new int[]
        {
            1, 2, 3, 1, 2, 3, 1, 2, 3, 1, 2, 3, 1, 2, 3, 1, 2, 3, 1, 2, 3, 1, 2, 3, 1, 2,
            3, 1, 2, 3, 1, 2, 3, 1, 2, 3, 1, 2, 3, 1, 2, 3, 1, 2, 3, 1, 2, 3, 1, 2, 3, 2
        };

        public NotificationsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Resolved from the container on every access rather than stored on the page.
        /// </summary>
        public INotificationsViewModel Model => AppContainer.Current.Resolve<INotificationsViewModel>();

        App BellatroApp => (App) Application.Current;

        protected override void OnAppearing()
        {
            base.OnAppearing();

            //This Method Gets Called On Every Tab Change, so very briefly set a variable that will stop it running the logic after the first call.
            if (DateTime.UtcNow - m_LastCalled < TimeSpan.FromSeconds(10))
            {
                return;
            }

            if (Model.LoadNotifications.CanExecute(null))
            {
                Model.LoadNotifications.Execute(null);
            }

            BellatroApp.Analytics.TrackScreen("Notifications");

            // Stamped only after a full run, so coming back within ten seconds skips loading,
            // tracking and the background change.
            m_LastCalled = DateTime.UtcNow;

            if (!Xamarin.Essentials.VersionTracking.IsFirstLaunchForCurrentVersion)
            {
                var calendarWeekOfGivenDay = GetBackImageIndexForTheWeek();
                // Example: week 5 gives index 4 and value 2, so the image is bkgrd2.png and, on
                // iOS, the secondary colour is used.
                m_BackgroundImage.Source = $"a280_notifications_bkgrd{m_backgroundImageSchedule[calendarWeekOfGivenDay - 1]}.png";

                //Set The List View To Change Color On Pull Down Refresh
                if (Device.RuntimePlatform == Device.iOS)
                {
                    // Only image 1 uses the primary colour, as the XAML's default pairing does;
                    // images 2 and 3 use the secondary one.
                    if (m_backgroundImageSchedule[calendarWeekOfGivenDay - 1] == 1)
                    {
                        m_NotificationsListView.RefreshControlColor = (Color) Application.Current.Resources["PrimaryButton280"];
                    }
                    else
                    {
                        m_NotificationsListView.RefreshControlColor = (Color) Application.Current.Resources["SecondaryButton280"];

                    }
                }
            }
		}

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            AppContainer.Current.Resolve<IFastCellCache>().FlushAllCaches();
        }

        /// <summary>
        /// Clearing the selection leaves no row highlighted after a tap.
        /// </summary>
        void OnItemSelected(object sender, SelectedItemChangedEventArgs e) =>
            m_NotificationsListView.SelectedItem = null;

        void OnItemTapped(object sender, ItemTappedEventArgs e) =>
            m_NotificationsListView.SelectedItem = null;

        /// <summary>
        /// Ends the pull-to-refresh indicator at once; this handler reloads nothing itself.
        /// </summary>
        void OnListViewRefresh(object sender, EventArgs e) =>
            ((ListView) sender).EndRefresh();

        private int GetBackImageIndexForTheWeek()
        {
            var weekOfYear = System.Globalization.CultureInfo.CurrentCulture.Calendar
                .GetWeekOfYear(DateTime.Now, System.Globalization.CalendarWeekRule.FirstDay, DayOfWeek.Monday);
            // Weeks 53 and later fall back to 1, which keeps the index inside the 52-entry
            // schedule.
            if (weekOfYear > 52 || weekOfYear < 0) return 1;
            return weekOfYear;
        }
    }
}
