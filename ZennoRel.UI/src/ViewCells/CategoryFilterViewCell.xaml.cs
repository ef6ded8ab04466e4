/*
 * Xamarin.Forms cell for a category filter that, once bound to a FilterDisplayViewModel, gives
 * itself an automation id built from the category name, and exposes the notifications view model
 * from the app container.
 */
using Autofac;
using MobileApps.Core.Extensions;
using ZennoRel.Portable.Interfaces;
using ZennoRel.Portable.Setup;
using ZennoRel.Portable.ViewModels;
using Xamarin.Forms;

namespace ZennoRel.UI.ViewCells
{
	[Xamarin.Forms.Internals.Preserve(AllMembers = true)]
	[Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class CategoryFilterViewCell
	{
		public CategoryFilterViewCell()
		{
            InitializeComponent();
        }

        /// <summary>
        /// Resolved from the container on every read; nothing is cached here.
        /// </summary>
        public INotificationsViewModel Model => AppContainer.Current.Resolve<INotificationsViewModel>();

        protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			// A null binding context or any other type leaves the cell unchanged.
			if (!(BindingContext is FilterDisplayViewModel cellModel)) return;

            // An id that is already set is kept; otherwise, for example, category "Sports" yields
            // "Filter_Sports".
            if (AutomationId.IsBlank())
                AutomationId = $"Filter_{cellModel.CategoryName}";
        }
	}
}
