using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ZennoRel.UI.Controls
{
    /// <summary>
    /// Holds one scrolling child; pulling it down (IsRefreshing becoming true) runs RefreshCommand
    /// with RefreshCommandParameter once, and the spinner stops at once because the command shows
    /// its own progress.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class PullToRefreshLayout : ContentView
    {
        public static readonly BindableProperty IsPullToRefreshEnabledProperty = BindableProperty.Create(nameof(IsPullToRefreshEnabled), typeof(bool), typeof(PullToRefreshLayout), true);

        public static readonly BindableProperty IsRefreshingProperty = BindableProperty.Create(nameof(IsRefreshing), typeof(bool), typeof(PullToRefreshLayout), false, BindingMode.TwoWay, propertyChanged: OnIsRefreshingChanged);

        public static readonly BindableProperty RefreshCommandProperty = BindableProperty.Create(nameof(RefreshCommand), typeof(ICommand), typeof(PullToRefreshLayout));

        public static readonly BindableProperty RefreshCommandParameterProperty = BindableProperty.Create(nameof(RefreshCommandParameter), typeof(object), typeof(PullToRefreshLayout));

        /// <summary>
        /// The pages' XAML names the refresh command's parameter CommandParameter; it is the same
        /// property as RefreshCommandParameter.
        /// </summary>
        public static readonly BindableProperty CommandParameterProperty = RefreshCommandParameterProperty;

        public static readonly BindableProperty RefreshColorProperty = BindableProperty.Create(nameof(RefreshColor), typeof(Color), typeof(PullToRefreshLayout), Color.Default);

        public bool IsPullToRefreshEnabled
        {
            get { return (bool)GetValue(IsPullToRefreshEnabledProperty); }
            set { SetValue(IsPullToRefreshEnabledProperty, value); }
        }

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

        public object RefreshCommandParameter
        {
            get { return GetValue(RefreshCommandParameterProperty); }
            set { SetValue(RefreshCommandParameterProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(RefreshCommandParameterProperty); }
            set { SetValue(RefreshCommandParameterProperty, value); }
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
            var parameter = layout.RefreshCommandParameter;
            if (layout.IsPullToRefreshEnabled && layout.IsEnabled && command != null && command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }

            layout.IsRefreshing = false;
        }
    }
}
