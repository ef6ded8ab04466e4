// Stand-in for the maker's MobileApps.UI.Core library: CircleProgressView, a ring that is filled
// to IndicatorPercentage (0 to 1). The values are kept for the renderer that draws the ring.
using Xamarin.Forms;

namespace MobileApps.UI.Core.Controls
{
	public class CircleProgressView : View
	{
		public static readonly BindableProperty IndicatorPercentageProperty =
			BindableProperty.Create(nameof(IndicatorPercentage), typeof(float), typeof(CircleProgressView), 0f,
				coerceValue: (bindable, value) => System.Math.Max(0f, System.Math.Min(1f, (float)value)));

		public static readonly BindableProperty RingBackgroundColorProperty =
			BindableProperty.Create(nameof(RingBackgroundColor), typeof(Color), typeof(CircleProgressView), Color.LightGray);

		public static readonly BindableProperty RingFillColorProperty =
			BindableProperty.Create(nameof(RingFillColor), typeof(Color), typeof(CircleProgressView), Color.Accent);

		public static readonly BindableProperty RingBorderColorProperty =
			BindableProperty.Create(nameof(RingBorderColor), typeof(Color), typeof(CircleProgressView), Color.Transparent);

		public static readonly BindableProperty RingBorderThicknessProperty =
			BindableProperty.Create(nameof(RingBorderThickness), typeof(double), typeof(CircleProgressView), 0d);

		public static readonly BindableProperty RingThicknessProperty =
			BindableProperty.Create(nameof(RingThickness), typeof(double), typeof(CircleProgressView), 10d);

		public float IndicatorPercentage
		{
			get => (float)GetValue(IndicatorPercentageProperty);
			set => SetValue(IndicatorPercentageProperty, value);
		}

		public Color RingBackgroundColor
		{
			get => (Color)GetValue(RingBackgroundColorProperty);
			set => SetValue(RingBackgroundColorProperty, value);
		}

		public Color RingFillColor
		{
			get => (Color)GetValue(RingFillColorProperty);
			set => SetValue(RingFillColorProperty, value);
		}

		public Color RingBorderColor
		{
			get => (Color)GetValue(RingBorderColorProperty);
			set => SetValue(RingBorderColorProperty, value);
		}

		public double RingBorderThickness
		{
			get => (double)GetValue(RingBorderThicknessProperty);
			set => SetValue(RingBorderThicknessProperty, value);
		}

		public double RingThickness
		{
			get => (double)GetValue(RingThicknessProperty);
			set => SetValue(RingThicknessProperty, value);
		}
	}
}
