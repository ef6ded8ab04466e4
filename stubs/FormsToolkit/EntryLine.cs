// Stand-in for FormsToolkit.Controls' EntryLine: an Entry whose underline colour is bindable.
using Xamarin.Forms;

namespace FormsToolkit
{
	public class EntryLine : Entry
	{
		public static readonly BindableProperty BorderColorProperty =
			BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(EntryLine), Color.Default);

		public Color BorderColor
		{
			get => (Color)GetValue(BorderColorProperty);
			set => SetValue(BorderColorProperty, value);
		}
	}
}
