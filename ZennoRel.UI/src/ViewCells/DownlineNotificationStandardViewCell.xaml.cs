/*
 * Displays one downline notification row in a list. Each time the cell's binding context changes,
 * it fills the user image, name label, category icon, message text, "more" icon and a Delete
 * context action from a SingleNotificationViewModel. Taps go to commands on a notifications view
 * model resolved from the app container. If the cell's parent is a scroll-detecting list, the cell
 * tracks scrolling: the user image shows a placeholder while the list scrolls and switches to the
 * real URL when scrolling stops.
 */
using System;
using System.Threading.Tasks;
using Autofac;
using FFImageLoading.Forms;
using ZennoRel.Portable;
using ZennoRel.Portable.Helpers;
using ZennoRel.Portable.Interfaces;
using ZennoRel.Portable.Setup;
using ZennoRel.Portable.ViewModels;
using ZennoRel.UI.Controls;
using MobileApps.Core.Extensions;
using Xamarin.Forms;

namespace ZennoRel.UI.ViewCells
{
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public partial class DownlineNotificationStandardViewCell : ViewCell
    {
        /// <summary>
        /// Placeholder shown in place of the user image while the list is scrolling.
        /// </summary>
        private const string DefaultImagePath = "a280_generic_user_image_brown.png";

        /// <summary>
        /// Last scroll state reported by the parent list; it stays false if no Scrolled handler was
        /// attached.
        /// </summary>
        private bool m_IsScrolling;
        /// <summary>
        /// Real user image URL from the last bound model, applied once scrolling stops.
        /// </summary>
        private string m_UserImageSource;

        public DownlineNotificationStandardViewCell()
        {
            InitializeCell();

            // Rebinding runs SetupCell, so the same cell instance can be refilled with a different
            // model.
            BindingContextChanged += OnBindingContextChanged;
        }

        /// <summary>
        /// Resolved from the container on every access rather than being stored in the cell.
        /// </summary>
        public INotificationsViewModel Model => AppContainer.Current.Resolve<INotificationsViewModel>();

        protected void InitializeCell()
        {
            InitializeComponent();

            if (Device.RuntimePlatform == Device.iOS)
            {
                m_FrameStack.BackgroundColor = Color.Transparent;
                m_FrameStack.Padding = 0;
            }
            else
            {
                m_FrameStack.BackgroundColor = (Color) Application.Current.Resources["OutlineColor"];
                m_FrameStack.Padding = 1;
            }

            // The Scrolled handler is attached only if Parent is already a ScrollDetectingListView
            // when this runs; otherwise scroll tracking stays off and images load directly.
            var scrollDetectingListView = Parent as ScrollDetectingListView;

            if (scrollDetectingListView.IsNull())
            {
                return;
            }

            scrollDetectingListView.Scrolled += OnScrollStateChanged;
        }

        private void OnBindingContextChanged(object sender, EventArgs eventArgs)
        {
            SetupCell();
        }

        private void OnScrollStateChanged(object sender, ScrollEventArgs e)
        {
            // Once scrolling ends, the stored URL replaces the placeholder. For example, a row
            // bound while scrolling shows the brown default image until IsScrolling becomes false.
            m_IsScrolling = e.IsScrolling;

            if (m_IsScrolling)
            {
                return;
            }

            m_UserImage.Source = m_UserImageSource;
        }

        private void SetupCategoryImage(SingleNotificationViewModel model)
        {
            m_CategoryImage.CacheDuration = model.CategoryCacheDuration;
            m_CategoryImage.Source = MessageIconsHelper.GetEmbeddedIconsFilename(model.CategoryImageUrl);
            m_CategoryImage.Command = Model.ShowMenu;
            m_CategoryImage.CommandParameter = model;

            // AutomationIds are set only while blank, so a reused cell keeps the id built from the
            // first model bound to it.
            if (m_CategoryImage.AutomationId.IsBlank())
            {
                m_CategoryImage.AutomationId = "CategoryImage" + model.TestingId;
            }
        }

        private void SetupCell()
        {
            // The as-cast yields null for any other context type, and the cell is then left
            // unchanged.
            var model = BindingContext as SingleNotificationViewModel;

            if (model.IsNull())
            {
                return;
            }

            SetupUserImage(model);
            SetupNameLabel(model);
            SetupCategoryImage(model);
            SetupMainLabel(model);
            SetupMoreImage(model);
            SetupContextMenu(model);

            if (m_Indicator.AutomationId.IsBlank())
            {
                m_Indicator.AutomationId = "Indicator" + model.TestingId;
            }
        }

        private void SetupContextMenu(SingleNotificationViewModel model)
        {
            var deleteItem = new MenuItem
            {
                Text = "Delete",
                IsDestructive = true,
            };
            // This binds to the menu item's own binding context. The click handler below ignores
            // it and passes the captured model instead.
            deleteItem.SetBinding(MenuItem.CommandParameterProperty, ".");

            // The command runs on a thread-pool thread through Task.Run, after CanExecute(null) is
            // checked.
            deleteItem.Clicked += async (sender, e) => await Task.Run(() =>
                       {
                           if (Model.DeleteNotification.CanExecute(null))
                           {
                               Model.DeleteNotification.Execute(model);
                           }
                       });

            // Clearing first stops repeated rebinding from piling up extra Delete items.
            ContextActions.Clear();
            ContextActions.Add(deleteItem);
        }

        private void SetupMainLabel(SingleNotificationViewModel model)
        {
            m_MainLabel.FormattedText = model.FormattedNotificationText;

            if (m_MainLabel.AutomationId.IsBlank())
            {
                m_MainLabel.AutomationId = "MessageLabel" + model.TestingId;
            }
        }

        private void SetupNameLabel(SingleNotificationViewModel model)
        {
            m_NameLabel.Text = model.MemberName;
            // The name is tappable only when the model is flagged for the notifications tab; the
            // user image and "more" icon follow the same flag.
            m_NameLabel.IsEnabled = model.IsForNotificationsTab;
            m_NameLabel.Command = Model.MoveToMemberProfile;
            m_NameLabel.CommandParameter = model;

            if (m_NameLabel.AutomationId.IsBlank())
            {
                m_NameLabel.AutomationId = "NameLabel" + model.TestingId;
            }
        }

        private void SetupUserImage(SingleNotificationViewModel model)
        {
            m_UserImage.CacheDuration = model.CacheDuration;
            // The URL is stored even when the placeholder is shown, so OnScrollStateChanged can
            // apply it later.
            m_UserImage.Source = m_IsScrolling ? DefaultImagePath : model.UserImageUrl;
            m_UserImageSource = model.UserImageUrl;
            m_UserImage.IsEnabled = model.IsForNotificationsTab;
            m_UserImage.Command = Model.MoveToMemberProfile;
            m_UserImage.CommandParameter = model;

            if (m_UserImage.AutomationId.IsBlank())
            {
                m_UserImage.AutomationId = "UserImage" + model.TestingId;
            }
        }

        private void SetupMoreImage(SingleNotificationViewModel model)
        {
            m_DownlineMemberMore.CacheDuration = model.CacheDuration;
            m_DownlineMemberMore.IsEnabled = model.IsForNotificationsTab;
            m_DownlineMemberMore.Command = Model.MoveToMemberProfile;
            m_DownlineMemberMore.CommandParameter = model;

            if (m_DownlineMemberMore.AutomationId.IsBlank())
            {
                m_DownlineMemberMore.AutomationId = "MoreImage" + model.TestingId;
            }
        }
    }
}
