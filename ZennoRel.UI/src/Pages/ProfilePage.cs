/*
 * Shows one member's profile: a header section, a stats pane of member sections, and a
 * notifications list that two buttons switch between. Setting MemberLoadModel rebuilds the header
 * and stats views through ShowMember, then raises change notifications so bindings to IsDownline
 * and Messages pick either the downline list or the profile list. OnAppearing keeps the tab's
 * member in step with the signed-in member and reports the screen to analytics. The view models
 * are resolved from AppContainer on each read rather than held. Tapping a contact icon fills a
 * bottom sheet from GlobalSettings and awaits a popup that is handed the page's controls.
 */
using System;  
using Autofac;
using MvvmHelpers;
using ZennoRel.Abstractions;
using ZennoRel.Localization;
using ZennoRel.Portable.Helpers;
using ZennoRel.Portable.Interfaces;
using ZennoRel.Portable.Messaging;
using ZennoRel.Portable.Setup;
using ZennoRel.Portable.ViewModels;
using ZennoRel.UI.Controls;
using ZennoRel.UI.Views;
using ZennoRel.Models;
using Xamarin.Forms;  
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Device = Xamarin.Forms.Device;

namespace ZennoRel.UI.Pages  
{    
    public partial class ProfilePage : ContentPage
    {
        public ProfilePage ()  
        {  
            // Must run before the lines below, because the m_ controls they set are created from
            // the XAML here and would still be null otherwise.
            InitializeComponent (); 
            // Index 1 of SurveyAppearanceLocalNotifications must exist and be a hex colour that
            // Color.FromHex accepts. The background image and the tab selector share this colour.
            m_ProfileMainBackground.BackgroundColor = Color.FromHex(App.Settings.SurveyAppearanceLocalNotifications[1]);
            m_GridSelector.BackgroundColor = Color.FromHex(App.Settings.SurveyAppearanceLocalNotifications[1]);

            // The button and label texts are set from the Strings resources in code rather than in
            // the markup.
            m_pullDownRefreshLabel.Text = Strings.pull_down_to_refresh;
            m_StatsButton.Text = Strings.stats;
            m_NotificationsButton.Text = Strings.notifications;
            m_bottomSheetPhone.Text = Strings.call;
            m_bottomSheetText.Text = Strings.text;
            m_bottomSheetEmail.Text = Strings.email;
        }

        /// <summary>
        /// A downline member's profile; the parameterless page is the my-profile tab, which shows
        /// the signed-in member.
        /// </summary>
        public ProfilePage(MemberLoadedMessageArg memberLoadModel) : this()
        {
            // Goes through the private setter so ShowMember runs; the chained this() has already
            // created the containers that ShowMember clears.
            MemberLoadModel = memberLoadModel;
        }

        #region Fields

        /// <summary>
        /// Stays null on the tab until OnAppearing first sets it; IsDownline treats null as not
        /// downline.
        /// </summary>
        private MemberLoadedMessageArg m_MemberLoadModel;

        #endregion

        #region Properties

        /// <summary>
        /// Resolved from the container on every read; the toolbar and the pull to refresh bind
        /// through it.
        /// </summary>
        public IMemberViewModel MemberModel => AppContainer.Current.Resolve<IMemberViewModel>();

        /// <summary>
        /// Messages reads through this, so it returns the lists of whichever instance the container
        /// gives at that moment.
        /// </summary>
        public INotificationsViewModel NoteModel => AppContainer.Current.Resolve<INotificationsViewModel>();

        /// <summary>
        /// The member shown and whether it is a downline member. Setting it rebuilds the sections.
        /// </summary>
        public MemberLoadedMessageArg MemberLoadModel
        {
            get { return m_MemberLoadModel; }
            private set
            {
                m_MemberLoadModel = value;
                // ShowMember reads value.Model and value.IsDownline without a check, so a null
                // value throws here; the views are rebuilt before any notification is raised.
                ShowMember();
                OnPropertyChanged();
                // IsDownline and Messages are computed from the field and raise nothing of their
                // own, so the setter raises them for them.
                OnPropertyChanged(nameof(IsDownline));
                OnPropertyChanged(nameof(Messages));
            }
        }

        /// <summary>
        /// With no member set this is false, so Messages gives NotificationsForProfileScreen, for
        /// example on the tab before its first OnAppearing.
        /// </summary>
        public bool IsDownline => m_MemberLoadModel != null && m_MemberLoadModel.IsDownline;

        /// <summary>
        /// The notifications about the member shown.
        /// </summary>
        public ObservableRangeCollection<SingleNotificationViewModel> Messages =>
            IsDownline ? NoteModel.NotificationsForDownlineMember : NoteModel.NotificationsForProfileScreen;

        /// <summary>
        /// The cast throws InvalidCastException if the running application is not an App; it is
        /// used here only for Analytics.
        /// </summary>
        App BellatroApp => (App)Xamarin.Forms.Application.Current;

        #endregion

        #region Method Overrides

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The tab shows whoever is signed in; that member's model is replaced after a sign-out.
            if (!IsDownline && (m_MemberLoadModel == null || m_MemberLoadModel.Model != MemberModel.SignedInMember))
            {
                // Runs only on the tab, when no member is held yet or the held model differs (by
                // !=) from SignedInMember; the setter raises Messages itself, so the else branch
                // covers only the case where the member is kept.
                MemberLoadModel = new MemberLoadedMessageArg { IsDownline = false, Model = MemberModel.SignedInMember };
            }
            else
            {
                // The lists are replaced when the notifications are torn down.
                OnPropertyChanged(nameof(Messages));
            }

            // The screen name tells a downline page apart from the profile tab.
            BellatroApp.Analytics.TrackScreen(IsDownline ? "DownlineProfile" : "Profile");
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The profile section goes in the header; the cycle status and, where the member's
        /// country has them, the double PIB and team builders sections go in the stats pane.
        /// </summary>
        private void ShowMember()
        {
            // Both containers are emptied first so that setting a member again replaces the
            // sections instead of stacking duplicates.
            m_ParentStack.Children.Clear();
            m_StackLayout.Children.Clear();

            // The member's model is passed to every section; ProfileSectionView below gets the
            // whole argument instead.
            var member = m_MemberLoadModel.Model;

            // A downline page is titled with the member's name; the tab has its own title.
            if (m_MemberLoadModel.IsDownline)
            {
                // When the page is not a downline one, Title is left as it is.
                Title = member.RecognitionName;
            }

            m_ParentStack.Children.Add(new ProfileSectionView(m_MemberLoadModel));
            m_StackLayout.Children.Add(new CycleStatusView(member));

            // The country code is read at each rebuild; a later change shows only after the next
            // set. The two checks are independent, e.g. a country that passes both gets cycle
            // status, double PIB and team builder views, in that order.
            var countryCode = AppContainer.Current.Resolve<ISettingsViewModel>().CountryCode;
            if (countryCode.ShouldShowDoublePibs())
            {
                m_StackLayout.Children.Add(new DoublePibView(member));
            }

            if (countryCode.ShouldShowTeamBuildersClub())
            {
                m_StackLayout.Children.Add(new TeamBuilderView(member));
            }
        }

        /// <summary>
        /// The stats pane and the notifications list share the space under the two buttons; the
        /// button of the pane on show is the filled one.
        /// </summary>
        private void ShowStats(bool showStats)
        {
            // The two panes are set to opposite values, so exactly one of them is visible.
            m_RefreshLayout.IsVisible = showStats;
            m_NotificationsListView.IsVisible = !showStats;
            // The two style keys are swapped between the buttons: with showStats true the stats
            // button gets BellatroBlueButton280 and the notifications button
            // BellatroBlueTextButton280, and the reverse with false.
            m_StatsButton.Style = (Style)Xamarin.Forms.Application.Current.Resources[showStats ? "BellatroBlueButton280" : "BellatroBlueTextButton280"];
            m_NotificationsButton.Style = (Style)Xamarin.Forms.Application.Current.Resources[showStats ? "BellatroBlueTextButton280" : "BellatroBlueButton280"];
        }

        private void OnStatsButtonClicked(object sender, EventArgs e) => ShowStats(true);

        private void OnNotificationsButtonClicked(object sender, EventArgs e) => ShowStats(false);

        /// <summary>
        /// Both handlers clear the selection, so a row does not stay highlighted.
        /// </summary>
        private void OnItemSelected(object sender, SelectedItemChangedEventArgs e) =>
            m_NotificationsListView.SelectedItem = null;

        private void OnItemTapped(object sender, ItemTappedEventArgs e) =>
            m_NotificationsListView.SelectedItem = null;

        #endregion

        /// <summary>
        /// Does nothing while m_GridSelector is disabled. The sender is cast to ImageButton and its
        /// StyleId picks the channel: "CodeText" for text, "CallIconHeader" for call, any other
        /// value for email.
        /// </summary>
        public async void OpenContactActionBottomSheet(object sender, EventArgs e)
        {
            if (m_GridSelector.IsEnabled)
            {
                // Fills the GlobalSettings contact values for the member shown; the branches below
                // read them, so this call must come first.
                GlobalSettings.Instance.SetContactDetails(MemberLoadModel.Model);
                if (((ImageButton)sender).StyleId.Equals("CodeText"))
                {
                    // Equals is called on each setting, so each must be non-null. With a team
                    // name, the name and the number are shown even if the number is empty; without
                    // one, DefaultTeamName is used when a number exists, or else a message with
                    // every action button hidden.
                    if (GlobalSettings.Instance.TeamName.Equals(""))
                    {
                        if (GlobalSettings.Instance.SmsManagerNumber.Equals(""))
                        {
                            m_bottomSheetTitle.Text = "No text contacts";
                            m_bottomSheetDesc.Text = "Please verify that you are connected and that your team has text contacts.";
                            m_bottomSheetPhone.IsVisible = false;
                            m_bottomSheetText.IsVisible = false;
                            m_bottomSheetEmail.IsVisible = false;
                        }
                        else
                        {
                            m_bottomSheetTitle.Text = GlobalSettings.Instance.DefaultTeamName;
                            // The number is passed through FormatToPhoneUILabel for display; only
                            // the text button is shown.
                            m_bottomSheetDesc.Text = FormatPhoneNumber.FormatToPhoneUILabel(GlobalSettings.Instance.SmsManagerNumber);
                            m_bottomSheetPhone.IsVisible = false;
                            m_bottomSheetText.IsVisible = true;
                            m_bottomSheetEmail.IsVisible = false;
                        }
                    }
                    else
                    {
                        m_bottomSheetTitle.Text = GlobalSettings.Instance.TeamName;
                        m_bottomSheetDesc.Text = FormatPhoneNumber.FormatToPhoneUILabel(GlobalSettings.Instance.SmsManagerNumber);
                        m_bottomSheetPhone.IsVisible = false;
                        m_bottomSheetText.IsVisible = true;
                        m_bottomSheetEmail.IsVisible = false;
                    }
                }
                else if (((ImageButton)sender).StyleId.Equals("CallIconHeader"))
                {
                    // Same shape as the text branch, using CallManager and showing only the phone
                    // button.
                    if (GlobalSettings.Instance.TeamName.Equals(""))
                    {
                        if (GlobalSettings.Instance.CallManager.Equals(""))
                        {
                            m_bottomSheetTitle.Text = "No phone contacts";
                            m_bottomSheetDesc.Text = "Please verify that you are connected and that your team has phone contacts.";
                            m_bottomSheetPhone.IsVisible = false;
                            m_bottomSheetText.IsVisible = false;
                            m_bottomSheetEmail.IsVisible = false;
                        }
                        else
                        {
                            m_bottomSheetTitle.Text = GlobalSettings.Instance.DefaultTeamName;
                            m_bottomSheetDesc.Text = FormatPhoneNumber.FormatToPhoneUILabel(GlobalSettings.Instance.CallManager);
                            m_bottomSheetPhone.IsVisible = true;
                            m_bottomSheetText.IsVisible = false;
                            m_bottomSheetEmail.IsVisible = false;
                        }
                    }
                    else
                    {
                        m_bottomSheetTitle.Text = GlobalSettings.Instance.TeamName;
                        m_bottomSheetDesc.Text = FormatPhoneNumber.FormatToPhoneUILabel(GlobalSettings.Instance.CallManager);
                        m_bottomSheetPhone.IsVisible = true;
                        m_bottomSheetText.IsVisible = false;
                        m_bottomSheetEmail.IsVisible = false;
                    }
                }
                else
                {
                    // Same shape again for email; the address is shown as stored, without phone
                    // formatting.
                    if (GlobalSettings.Instance.TeamName.Equals(""))
                    {
                        if (GlobalSettings.Instance.TeamEmailAddress.Equals(""))
                        {
                            m_bottomSheetTitle.Text = "No email contacts";
                            m_bottomSheetDesc.Text = "Please verify that you are connected and\n that your team has email contacts.";
                            m_bottomSheetPhone.IsVisible = false;
                            m_bottomSheetText.IsVisible = false;
                            m_bottomSheetEmail.IsVisible = false;
                        }
                        else
                        {
                            m_bottomSheetTitle.Text = GlobalSettings.Instance.DefaultTeamName;
                            m_bottomSheetDesc.Text = GlobalSettings.Instance.TeamEmailAddress;
                            m_bottomSheetPhone.IsVisible = false;
                            m_bottomSheetText.IsVisible = false;
                            m_bottomSheetEmail.IsVisible = true;
                        }
                    }
                    else
                    {
                        m_bottomSheetTitle.Text = GlobalSettings.Instance.TeamName;
                        m_bottomSheetDesc.Text = GlobalSettings.Instance.TeamEmailAddress;
                        m_bottomSheetPhone.IsVisible = false;
                        m_bottomSheetText.IsVisible = false;
                        m_bottomSheetEmail.IsVisible = true;
                    }
                }

                // The sheet is made visible before the popup starts; because the method awaits
                // PopupAsync, it finishes only when that task completes.
                m_bottomSheet.IsVisible = true;
                await m_bottomSheet.PopupAsync(new Models.ContactActionControl(m_bottomSheet, m_contactAction_InfoShowing,
                    m_StatsButton, m_NotificationsButton, m_GridSelector, m_NotificationsListView, m_ProfileMainBackground,
                    m_RefreshLayout, m_StackLayout, m_pullDownRefreshLabel, m_bottomSheetTitle,
                    m_bottomSheetDesc, m_bottomSheetPhone, m_bottomSheetText, m_bottomSheetEmail));
            }
        }
    }  
} 
