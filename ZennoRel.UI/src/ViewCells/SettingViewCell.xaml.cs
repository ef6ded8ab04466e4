/*
 * A settings list cell that takes its bound member setting and stamps automation ids, built from
 * the setting's category description, onto its command layout and two labels.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Autofac;

using ZennoRel.Portable.Interfaces;
using MobileApps.Core.Extensions;
using ZennoRel.Portable.Setup;

namespace ZennoRel.UI.ViewCells
{
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SettingViewCell : ViewCell
    {
        public SettingViewCell()
        {
            InitializeComponent();
        }

        public IZennoRelUserPreferencesViewModel Model
        {
            get
            {
                // Resolves the view model from the application container on every get; nothing is
                // cached in the cell.
                return AppContainer.Current.Resolve<IZennoRelUserPreferencesViewModel>();
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // The as-cast yields null for a missing context or any other type, so such contexts
            // are ignored.
            var setting = this.BindingContext as Portable.Settings.FidoMemberSetting;

            if (setting.IsNull())
                return;

            // Xamarin.Forms lets an AutomationId be set only once, so a reused cell keeps the ids
            // from its first setting.
            if (!m_CategoryLabel.AutomationId.IsBlank() || !m_StackLayoutWithCommand.AutomationId.IsBlank() || !m_OptionLabel.AutomationId.IsBlank())
                return;

            // For a category description of "Privacy", the ids become "CommandPrivacy",
            // "CategoryLabelPrivacy" and "OptionLabelPrivacy".
            m_StackLayoutWithCommand.AutomationId = "Command" + setting.CategoryDescription;
            m_CategoryLabel.AutomationId = "CategoryLabel" + setting.CategoryDescription;
            m_OptionLabel.AutomationId = "OptionLabel" + setting.CategoryDescription;
        }
    }
}
