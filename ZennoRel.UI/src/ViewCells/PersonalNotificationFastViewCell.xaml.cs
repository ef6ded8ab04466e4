/*
 * Displays one notification in a list cell. InitializeCell builds the views and styles the
 * surrounding frame per platform. SetupCell, which also receives a flag for recycled cells, reads
 * a SingleNotificationViewModel from BindingContext and fills the category icon and the formatted
 * message text.
 */
using Autofac;
using ZennoRel.Portable.Helpers;
using ZennoRel.Portable.Interfaces;
using ZennoRel.Portable.Setup;
using ZennoRel.Portable.ViewModels;
using ZennoRel.UI.FastCell;
using MobileApps.Core.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ZennoRel.UI.ViewCells
{
    [Preserve(AllMembers = true)]
    public partial class PersonalNotificationFastViewCell : FastViewCell
    {
        /// <summary>
        /// Resolved from the container on every access; nothing is cached in the cell.
        /// </summary>
        public INotificationsViewModel Model => AppContainer.Current.Resolve<INotificationsViewModel>();


        protected override void InitializeCell()
        {
            InitializeComponent();
            // iOS gets a transparent frame with no padding; elsewhere the one-unit padding exposes
            // the OutlineColor resource as a thin edge. The cast throws if that resource is not a
            // Color.
            if (Device.RuntimePlatform == Device.iOS)
            {
                m_FrameStack.BackgroundColor = Color.Transparent;
                m_FrameStack.Padding = 0;
            }
            else
            {
                m_FrameStack.BackgroundColor = (Color)Xamarin.Forms.Application.Current.Resources["OutlineColor"];
                m_FrameStack.Padding = 1;
            }

        }

        protected override void SetupCell(bool isRecycled)
        {
            // Any other binding context returns without touching the views.
            if (!(BindingContext is SingleNotificationViewModel vm))
            {
                return;
            }

            SetupCategoryImage(vm);
            SetupMainLabel(vm);
        }

        private void SetupCategoryImage(SingleNotificationViewModel model)
        {
            m_CategoryImage.CacheDuration = model.CacheDuration;
            // The image URL goes through the helper, and its result is used as the image source.
            m_CategoryImage.Source = MessageIconsHelper.GetEmbeddedIconsFilename(model.CategoryImageUrl);

            // The id is assigned only while blank, so a recycled cell keeps the id from its first
            // notification.
            if (m_CategoryImage.AutomationId.IsBlank())
            {
                m_CategoryImage.AutomationId = "CategoryImage" + model.TestingId.ToString();
            }
        }

        private void SetupMainLabel(SingleNotificationViewModel model)
        {
            m_MainLabel.FormattedText = model.FormattedNotificationText;

            if (m_MainLabel.AutomationId.IsBlank())
            {
                m_MainLabel.AutomationId = "MessageLabel" + model.TestingId.ToString();
            }
        }
    }
}
