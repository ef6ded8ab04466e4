/*
 * Adds to the FFImageLoading cached image a bindable Command and CommandParameter, which a tap
 * gesture added in the constructor runs.
 */
using System.Windows.Input;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ZennoRel.UI.Controls
{
    /// <summary>
    /// A cached image that runs Command with CommandParameter when tapped.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class CachedImageWithCommand : CachedImage
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(CachedImageWithCommand));

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(CachedImageWithCommand));

        public CachedImageWithCommand()
        {
            var tap = new TapGestureRecognizer();
            // Both bindings use the image itself as their source, so the tap follows the current
            // Command and CommandParameter whatever the image's binding context is.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(Command), source: this));
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(nameof(CommandParameter), source: this));
            // With no Command set, the recognizer has no command and a tap on the image does
            // nothing.
            GestureRecognizers.Add(tap);
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }
    }
}
