// Stand-in for the maker's MobileApps.UI.Core library: BindableSectionDivider, a line between
// sections, DividerHeight tall and filled with DividerColor.
using Xamarin.Forms;

namespace MobileApps.UI.Core.Controls
{
	public class BindableSectionDivider : BoxView
	{
		public static readonly BindableProperty DividerColorProperty =
			BindableProperty.Create(nameof(DividerColor), typeof(Color), typeof(BindableSectionDivider), Color.LightGray,
				propertyChanged: (bindable, oldValue, newValue) => ((BoxView)bindable).Color = (Color)newValue);

		public static readonly BindableProperty DividerHeightProperty =
			BindableProperty.Create(nameof(DividerHeight), typeof(double), typeof(BindableSectionDivider), 1d,
				propertyChanged: (bindable, oldValue, newValue) => ((VisualElement)bindable).HeightRequest = (double)newValue);

		public BindableSectionDivider()
		{
			Color = DividerColor;
			HeightRequest = DividerHeight;
		}

		public Color DividerColor
		{
			get => (Color)GetValue(DividerColorProperty);
			set => SetValue(DividerColorProperty, value);
		}

		public double DividerHeight
		{
			get => (double)GetValue(DividerHeightProperty);
			set => SetValue(DividerHeightProperty, value);
		}
	}
}
