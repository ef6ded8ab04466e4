using ZennoRel.Portable.ViewModels;
using ZennoRel.UI.ViewCells;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ZennoRel.UI.Controls
{
    [Preserve(AllMembers = true)]
    public class NotificationViewSelector : DataTemplateSelector
    {
        public NotificationViewSelector()
        {
            // Android gets the fast cells and every other platform the standard ones. Both
            // templates are built once here and reused for every item.
            if (Device.RuntimePlatform == "Android")
            {
                m_DownlineTemplate = new DataTemplate(typeof(DownlineNotificationFastViewCell));
                m_PersonalTemplate = new DataTemplate(typeof(PersonalNotificationFastViewCell));
            }
            else
            {
                m_DownlineTemplate = new DataTemplate(typeof(DownlineNotificationStandardViewCell));
                m_PersonalTemplate = new DataTemplate(typeof(PersonalNotificationStandardViewCell));
            }
        }

        /// <summary>
        /// When implemented by a derived class, returns an actual template to use for
        ///     display. This can either be a direct reference to the resource, or a new
        ///     instance, depending on the desired behavior. This method is called for each
        ///     item in the list of data.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Items that are not notification view models get no template (null).
            SingleNotificationViewModel vm = item as SingleNotificationViewModel;
            if (vm == null)
                return null;

            // Downline notifications get the team-member layout, and all others the personal one.
            return vm.IsForDownlineMember ? m_DownlineTemplate : m_PersonalTemplate;
        }

        readonly DataTemplate m_DownlineTemplate;
        readonly DataTemplate m_PersonalTemplate;
    }
}
