using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ZennoRel.Portable.ViewModels;
using ZennoRel.UI.ViewCells;

namespace ZennoRel.UI.Controls
{
    /// <summary>
    /// The profile page's list is about one member, so every notification gets the personal
    /// layout (no name or photo); Android gets the fast cell, as in NotificationViewSelector.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class PersonalNotificationsSelector : DataTemplateSelector
    {
        readonly DataTemplate m_PersonalTemplate;

        public PersonalNotificationsSelector()
        {
            m_PersonalTemplate = Device.RuntimePlatform == "Android"
                ? new DataTemplate(typeof(PersonalNotificationFastViewCell))
                : new DataTemplate(typeof(PersonalNotificationStandardViewCell));
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Items that are not notification view models get no template (null).
            return item is SingleNotificationViewModel ? m_PersonalTemplate : null;
        }
    }
}
