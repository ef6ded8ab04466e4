/*
 * Gives a parent filter cell an automation id built from its category name, once its binding
 * context is a FilterDisplayViewModel.
 */
using FFImageLoading.Forms;
using FFImageLoading.Transformations;

using Autofac;

using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

using MobileApps.Core.Extensions;
using MobileApps.UI.Core.Controls;

using ZennoRel.Portable.Interfaces;
using ZennoRel.Portable.Setup;
using ZennoRel.Localization;
using ZennoRel.Portable.ViewModels;

namespace ZennoRel.UI.ViewCells
{
    [Preserve(AllMembers = true)]
    public partial class ParentFilterViewCell : ViewCell
    {
        public ParentFilterViewCell()
        {
            InitializeComponent();
        }

        public INotificationsViewModel Model
        {
            get
            {
                // Resolved from the app container on each read; the cell keeps no reference of its
                // own.
                return AppContainer.Current.Resolve<INotificationsViewModel>();
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var m = BindingContext as FilterDisplayViewModel;
            // Any other binding context, including null, leaves the cell unchanged.
            if (m.IsNull()) { return; }

            // An id that is already set is kept, so rebinding to another category leaves the first
            // id in place.
            if (AutomationId.IsBlank())
            {
                AutomationId = $"ParentFilter_{m.CategoryName}";
            }
        }
    }
}
