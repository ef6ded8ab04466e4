/*
 * Builds the settings screen entirely in code and refreshes it each time it appears.
 * InitializeComponent stacks two layers in one grid cell: the settings list is shown when the view
 * model's IsNotBusy is true, and a spinner with a loading message when IsBusy is true. The list's
 * header holds the profile row and the option rows, and its items come from MemberPreferences.
 * Every binding uses the page as its source with a path starting at "Model", so each one resolves
 * the view model through the container. OnAppearing runs the load command and reloads the profile
 * image when the view model asks for it. Colours and styles are looked up by FindResource.
 */
using System.Collections.Generic;
using Autofac;
using FFImageLoading.Cache;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using ZennoRel.Portable.Interfaces;
using ZennoRel.Portable.Setup;
using ZennoRel.UI.Controls;
using ZennoRel.UI.ViewCells;
using MobileApps.UI.Core.Controls;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace ZennoRel.UI.Pages
{
    public partial class SettingsPage : ContentPage
    {
        #region Fields

        /// <summary>
        /// Points back at the page itself. InitializeComponent sets it, and also gives the page the
        /// StyleId "m_Page" when none is set.
        /// </summary>
        private SettingsPage m_Page;

        /// <summary>
        /// The profile picture built by CreateProfileRow. OnAppearing calls ReloadImage on it, so
        /// the layout must be built before the page first appears.
        /// </summary>
        private CachedImage m_Image;

        #endregion

        #region Constructor

        /// <summary>
        /// The InitializeComponent called here is the private method below, which builds the whole
        /// visual tree in code.
        /// </summary>
        public SettingsPage()
        {
            InitializeComponent();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Resolved from the container on every read; every binding on the page goes through it.
        /// </summary>
        public IZennoRelUserPreferencesViewModel Model => AppContainer.Current.Resolve<IZennoRelUserPreferencesViewModel>();

        /// <summary>
        /// The cast throws InvalidCastException if the running application is not an App.
        /// </summary>
        App BellatroApp => (App)Xamarin.Forms.Application.Current;

        #endregion

        #region Method Overrides

        /// <summary>
        /// Loads the member's settings each time the page shows (the view model keeps them for 30
        /// minutes), and reloads the profile picture once after it was changed.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs the load only when the command allows it. Null is passed as the parameter to
            // both calls.
            if (Model.LoadSettings.CanExecute(null))
            {
                Model.LoadSettings.Execute(null);
            }

            // The flag is cleared right after the reload, so later appearances skip the reload
            // until the view model sets the flag again.
            if (Model.SettingsPageNeedsToUpdateImage)
            {
                m_Image.ReloadImage();
                Model.SettingsPageNeedsToUpdateImage = false;
            }

            // Reports the screen name "Settings" to analytics on every appearance, including
            // returns to the page.
            BellatroApp.Analytics.TrackScreen("Settings");
        }

        #endregion

        #region Layout

        /// <summary>
        /// One row of the settings list: a member setting (FidoMemberSetting).
        /// </summary>
        private object LoadDataTemplate()
        {
            // The DataTemplate calls this for each cell it creates, so every row gets its own
            // SettingViewCell instance.
            return new SettingViewCell();
        }

        /// <summary>
        /// The root grid has a single star row and column, so contentStack and busyStack share one
        /// cell and overlap, and their visibility bindings decide which one shows. Resources is
        /// replaced with a new dictionary holding only "TrueValue", so every other key FindResource
        /// asks for falls through to the application resources. "TrueValue" has to be added before
        /// the first FindResource("TrueValue") call.
        /// </summary>
        private void InitializeComponent()
        {
            m_Page = this;
            if (StyleId == null)
            {
                StyleId = "m_Page";
            }

            Resources = new ResourceDictionary();
            Resources.Add("TrueValue", true);

            SetBinding(TitleProperty, new Binding("Model.Title", source: this));
            On<iOS>().SetUseSafeArea(true);
            BackgroundColor = Color.FromHex("#B3D4D6");

            var rootGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            var contentStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0),
                Spacing = 0,
                BackgroundColor = (Color)FindResource("BelsatorLightGray")
            };
            contentStack.SetBinding(StackLayout.IsVisibleProperty, new Binding("Model.IsNotBusy", source: this));

            var settingsList = new Xamarin.Forms.ListView
            {
                HasUnevenRows = true,
                IsPullToRefreshEnabled = false,
                BackgroundColor = Color.Transparent,
                SeparatorVisibility = SeparatorVisibility.Default,
                SeparatorColor = (Color)FindResource("OutlineColor")
            };
            settingsList.SetBinding(Xamarin.Forms.ListView.ItemsSourceProperty, new Binding("Model.MemberPreferences", source: this));

            var headerStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                BackgroundColor = Color.FromHex("#D4E7E8")
            };

            var profileHeader = new SettingsSectionHeader { AutomationId = "ProfileHeader" };
            profileHeader.SetBinding(SettingsSectionHeader.TextProperty, new Binding("Model.ProfileSettingsHeader", source: this));
            headerStack.Children.Add(profileHeader);
            headerStack.Children.Add(CreateDivider(Color.FromHex("#D4E7E8")));
            headerStack.Children.Add(CreateDivider((Color)FindResource("BelsatorLightGray")));

            headerStack.Children.Add(CreateProfileRow());
            headerStack.Children.Add(CreateDivider((Color)FindResource("BelsatorLightGray")));

            var signOutLabel = CreateOptionLabel("SignoutLabel");
            signOutLabel.SetBinding(Label.TextProperty, new Binding("Model.SignOutOptionText", source: this));
            var signOutRow = CreateOptionRow("Signout", "Model.SignOut", signOutLabel, new Thickness(15, 10, 0, 10));
            signOutRow.SetValue(StackLayoutWithCommand.CommandParameterProperty, FindResource("TrueValue"));
            headerStack.Children.Add(signOutRow);
            headerStack.Children.Add(CreateDivider((Color)FindResource("BelsatorLightGray")));

            var aboutLabel = CreateOptionLabel("AboutLabel");
            aboutLabel.SetBinding(Label.TextProperty, new Binding("Model.AboutOptionText", source: this));
            headerStack.Children.Add(CreateOptionRow("About", "Model.NavigateToAbout", aboutLabel, new Thickness(15, 10, 0, 10)));
            headerStack.Children.Add(CreateDivider((Color)FindResource("BelsatorLightGray")));

            var privacyLabel = CreateOptionLabel("PrivacyPolicyLabel");
            privacyLabel.SetBinding(Label.TextProperty, new Binding("Model.PrivacyAndCookiesPolicyText", source: this));
            headerStack.Children.Add(CreateOptionRow("PrivacyPolicy", "Model.NavigateToPrivacyPolicy", privacyLabel, new Thickness(15, 10, 0, 10)));
            headerStack.Children.Add(CreateDivider((Color)FindResource("BelsatorLightGray")));

            var termsLabel = CreateOptionLabel("TermsLabel");
            termsLabel.Text = "Terms of Use";
            headerStack.Children.Add(CreateOptionRow("Terms", "Model.NavigateToTerms", termsLabel, new Thickness(15, 10, 0, 15)));

            var notificationHeader = new SettingsSectionHeader
            {
                Margin = new Thickness(0, 5, 0, 0),
                AutomationId = "NotificationHeader"
            };
            notificationHeader.SetBinding(SettingsSectionHeader.TextProperty, new Binding("Model.NotificationSettingsHeader", source: this));
            headerStack.Children.Add(notificationHeader);
            headerStack.Children.Add(CreateDivider((Color)FindResource("OutlineColor")));

            settingsList.Header = headerStack;
            settingsList.ItemTemplate = new DataTemplate(LoadDataTemplate);
            contentStack.Children.Add(settingsList);
            rootGrid.Children.Add(contentStack);

            var busyStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent,
                Orientation = StackOrientation.Vertical
            };
            busyStack.SetBinding(StackLayout.IsVisibleProperty, new Binding("Model.IsBusy", source: this));

            var indicatorColor = default(Color);
            if (Device.RuntimePlatform == Device.Android)
            {
                indicatorColor = (Color)FindResource("Accent");
            }
            else if (Device.RuntimePlatform == Device.iOS)
            {
                indicatorColor = Color.Black;
            }

            var indicator = new ActivityIndicator
            {
                AutomationId = "Indicator",
                Color = indicatorColor
            };
            indicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("Model.IsBusy", source: this));
            busyStack.Children.Add(indicator);

            var loadingLabel = new Label { HorizontalOptions = LayoutOptions.Center };
            loadingLabel.SetBinding(Label.TextProperty, new Binding("Model.LoadingMessage", source: this));
            busyStack.Children.Add(loadingLabel);

            rootGrid.Children.Add(busyStack);
            Content = rootGrid;
        }

        /// <summary>
        /// Tapping the row runs ChangeProfileImageCommand with the parameter true. The grid shows
        /// the circular picture first, then the "change profile" label and an arrow.
        /// </summary>
        private StackLayoutWithCommand CreateProfileRow()
        {
            var profileRow = new StackLayoutWithCommand
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start,
                BackgroundColor = Color.White,
                AutomationId = "ChangeProfile",
                Margin = new Thickness(0),
                Padding = new Thickness(15, 15, 0, 15)
            };
            profileRow.SetBinding(StackLayoutWithCommand.CommandProperty, new Binding("Model.ChangeProfileImageCommand", source: this));
            // Passes the boxed true stored in the page resources, the same value the sign-out row
            // uses.
            profileRow.SetValue(StackLayoutWithCommand.CommandParameterProperty, FindResource("TrueValue"));

            var profileGrid = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
            profileGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            profileGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            profileGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var imageStack = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(0, 0, 10, 0),
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetColumn(imageStack, 1);

            // The picture is cached under every cache type for the duration bound from
            // Model.CacheDuration. If loading fails, the generic user image is shown instead.
            var profileImage = new CachedImage
            {
                CacheType = CacheType.All,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0),
                WidthRequest = 90,
                HeightRequest = 90,
                FadeAnimationEnabled = false,
                DownsampleToViewSize = false,
                ErrorPlaceholder = ImageSource.FromFile("a280_generic_user_image_blue.png")
            };
            // Gives the image the StyleId "m_Image" unless one is already set.
            if (profileImage.StyleId == null)
            {
                profileImage.StyleId = "m_Image";
            }
            Grid.SetColumn(profileImage, 0);
            Grid.SetRow(profileImage, 0);
            profileImage.SetBinding(CachedImage.CacheDurationProperty, new Binding("Model.CacheDuration", source: this));
            profileImage.SetBinding(CachedImage.SourceProperty, new Binding("Model.MemberImagePath", source: this));
            // Crops the 90 by 90 picture to a circle.
            profileImage.Transformations.Add(new CircleTransformation());
            // Keeps the image so OnAppearing can force a reload after the picture changes.
            m_Image = profileImage;
            imageStack.Children.Add(profileImage);
            profileGrid.Children.Add(imageStack);

            var labelStack = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetColumn(labelStack, 2);

            var changeProfileLabel = new Label
            {
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HeightRequest = 30,
                AutomationId = "ChangeProfileLabel",
                VerticalTextAlignment = TextAlignment.Center,
                Style = (Style)FindResource("BellatroSettingsListItemStyle280")
            };
            changeProfileLabel.SetBinding(Label.TextProperty, new Binding("Model.ChangeProfile", source: this));
            labelStack.Children.Add(changeProfileLabel);
            profileGrid.Children.Add(labelStack);

            var arrowStack = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(0, 0, 20, 0),
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            Grid.SetColumn(arrowStack, 3);
            arrowStack.Children.Add(CreateArrowImage());
            profileGrid.Children.Add(arrowStack);

            profileRow.Children.Add(profileGrid);
            return profileRow;
        }

        /// <summary>
        /// Builds a tappable white row whose Command binds to commandPath on this page. For
        /// example, "Model.NavigateToAbout" resolves Model and then reads its NavigateToAbout
        /// property. Callers pass a different padding per row: Terms, the last row, uses a bottom
        /// of 15 and the others use 10.
        /// </summary>
        private StackLayoutWithCommand CreateOptionRow(string automationId, string commandPath, Label label, Thickness padding)
        {
            var row = new StackLayoutWithCommand
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start,
                BackgroundColor = Color.White,
                AutomationId = automationId,
                Margin = new Thickness(0),
                Padding = padding
            };
            row.SetBinding(StackLayoutWithCommand.CommandProperty, new Binding(commandPath, source: this));

            var grid = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var labelStack = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetColumn(labelStack, 1);
            labelStack.Children.Add(label);
            grid.Children.Add(labelStack);

            var arrowStack = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(0, 0, 20, 0),
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            Grid.SetColumn(arrowStack, 1);
            arrowStack.Children.Add(CreateArrowImage());
            grid.Children.Add(arrowStack);

            row.Children.Add(grid);
            return row;
        }

        /// <summary>
        /// Gives every option label a height of 30, vertically centred text and the shared
        /// list-item style. Each caller then sets the text, either through a binding or as a
        /// literal.
        /// </summary>
        private Label CreateOptionLabel(string automationId)
        {
            return new Label
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Fill,
                HeightRequest = 30,
                AutomationId = automationId,
                VerticalTextAlignment = TextAlignment.Center,
                Style = (Style)FindResource("BellatroSettingsListItemStyle280")
            };
        }

        /// <summary>
        /// Builds a new arrow image on each call, since one view can have only one parent. The
        /// AbsoluteLayout bounds and flags only take effect if the arrow is placed inside an
        /// AbsoluteLayout.
        /// </summary>
        private static CachedImage CreateArrowImage()
        {
            var arrow = new CachedImage
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Aspect = Aspect.AspectFit,
                HeightRequest = 20,
                BackgroundColor = Color.Transparent,
                Source = ImageSource.FromFile("a280_arrowLeft.png")
            };
            AbsoluteLayout.SetLayoutBounds(arrow, new Rectangle(0, 0, 0, 0));
            AbsoluteLayout.SetLayoutFlags(arrow, AbsoluteLayoutFlags.All);
            return arrow;
        }

        private static BindableSectionDivider CreateDivider(Color color)
        {
            var divider = new BindableSectionDivider
            {
                DividerColor = color,
                Margin = new Thickness(0)
            };
            // Sets each divider to a height of 1 through its bindable property.
            divider.SetValue(BindableSectionDivider.DividerHeightProperty, 1d);
            return divider;
        }

        /// <summary>
        /// Looks in the page resources first and then in the application resources. Since the page
        /// dictionary holds only "TrueValue", colours and styles come from the application. An
        /// unknown key throws, and during InitializeComponent that stops the page from being built.
        /// </summary>
        private object FindResource(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
            {
                return value;
            }

            var application = Xamarin.Forms.Application.Current;
            if (application != null && application.Resources != null && application.Resources.TryGetValue(key, out value))
            {
                return value;
            }

            throw new KeyNotFoundException("Resource not found: " + key);
        }

        #endregion
    }
}
