/*
 * Header view for a settings section: InitializeComponent builds its XAML-defined content, and it
 * exposes one bindable Text string.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ZennoRel.UI.Controls
{

    [Preserve(AllMembers = true)]
    public partial class SettingsSectionHeader : ContentView
    {
        public SettingsSectionHeader()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Defaults to an empty string; bindings that set no mode of their own write changes back
        /// to the source two-way.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(SettingsSectionHeader), string.Empty, BindingMode.TwoWay);
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
    }
}
