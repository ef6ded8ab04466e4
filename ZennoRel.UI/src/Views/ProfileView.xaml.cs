/*
 * Displays one member's profile from a loaded-member message: the message's view model becomes the
 * binding context, the grid gets an extra auto-height row, and downline members get brown
 * placeholder images and highlighted labels instead of blue placeholders.
 */
using FFImageLoading.Forms;

using ZennoRel.Portable.Messaging;
using ZennoRel.Portable.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZennoRel.UI.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileSectionView : ContentView
    {
        /// <summary>
        /// Gets the model.
        /// </summary>
        public MemberDisplayViewModel Model => m_Model ?? (m_Model = BindingContext as MemberDisplayViewModel);
        /// <summary>
        /// Cached model; once non-null, Model keeps returning it even if BindingContext changes.
        /// </summary>
        private MemberDisplayViewModel m_Model;

        public ProfileSectionView(MemberLoadedMessageArg arg)
        {
            IsDownline = arg.IsDownline;
            BindingContext = m_Model = arg.Model;
            // Must run before the m_ fields below are used, since they come from the XAML markup.
            InitializeComponent();
            m_profileGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            if(IsDownline)
            {
                m_image.ErrorPlaceholder = "a280_generic_user_image_brown";
                m_image.LoadingPlaceholder = "a280_generic_user_loading";

                // The cast throws if the resource is missing or isn't a Color.
                m_RecongitionNamelbl.TextColor = (Color)Application.Current.Resources["FocusText280"];
                m_RecongitionRanklbl.TextColor = (Color)Application.Current.Resources["FocusText280"];
                m_EnrollingSponsorlbl.TextColor = (Color)Application.Current.Resources["FocusText280"];
                m_JoinDatelbl.TextColor = (Color)Application.Current.Resources["FocusText280"];
            }
            else
            {
                m_image.ErrorPlaceholder = "a280_generic_user_image_blue";
                m_image.LoadingPlaceholder = "a280_generic_user_loading";
            }
        }

        /// <summary>
        /// Fixed at construction; it selects the styling above.
        /// </summary>
        public bool IsDownline { get; }
    }
}
