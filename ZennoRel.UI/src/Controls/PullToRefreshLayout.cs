using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ZennoRel.UI.Controls
{
    /// <summary>
    /// Holds one scrolling child; pulling it down (IsRefreshing becoming true) runs RefreshCommand
    /// with CommandParameter once, and the spinner stops at once because the command shows
    /// its own progress.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class PullToRefreshLayout : ContentView
    {
        public static readonly BindableProperty IsRefreshingProperty = BindableProperty.Create(nameof(IsRefreshing), typeof(bool), typeof(PullToRefreshLayout), false, BindingMode.TwoWay, propertyChanged: OnIsRefreshingChanged);

        public static readonly BindableProperty RefreshCommandProperty = BindableProperty.Create(nameof(RefreshCommand), typeof(ICommand), typeof(PullToRefreshLayout));

        /// <summary>
        /// The refresh command's parameter; the pages' XAML names it CommandParameter.
        /// </summary>
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(PullToRefreshLayout));

        public static readonly BindableProperty RefreshColorProperty = BindableProperty.Create(nameof(RefreshColor), typeof(Color), typeof(PullToRefreshLayout), Color.Default);

        public bool IsRefreshing
        {
            get { return (bool)GetValue(IsRefreshingProperty); }
            set { SetValue(IsRefreshingProperty, value); }
        }

        public ICommand RefreshCommand
        {
            get { return (ICommand)GetValue(RefreshCommandProperty); }
            set { SetValue(RefreshCommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public Color RefreshColor
        {
            get { return (Color)GetValue(RefreshColorProperty); }
            set { SetValue(RefreshColorProperty, value); }
        }

        private static void OnIsRefreshingChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var layout = (PullToRefreshLayout)bindable;
            if (!(bool)newValue)
            {
                return;
            }

            // A pull on a disabled layout (e.g. under an open sheet) only springs back.
            var command = layout.RefreshCommand;
            var parameter = layout.CommandParameter;
            if (layout.IsEnabled && command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }

            layout.IsRefreshing = false;
        }
    }
}
