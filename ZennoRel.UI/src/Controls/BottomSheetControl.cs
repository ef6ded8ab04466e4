/*
 * Shows a view in a white panel at the bottom of the page over a dimmed backdrop. PopupAsync opens
 * it for a ContactActionControl and returns a task. Close hides the sheet, lets that
 * ContactActionControl restore the page and completes the task; tapping the backdrop also calls
 * it. A later PopupAsync first completes the previous task, so no earlier caller is left waiting.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ZennoRel.Models;

namespace ZennoRel.UI.Controls
{
    /// <summary>
    /// A sheet over the bottom of the page: SheetContent on a white panel SheetHeight tall, above a
    /// backdrop that closes the sheet when tapped.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class BottomSheetControl : ContentView
    {
        public static readonly BindableProperty SheetHeightProperty = BindableProperty.Create(nameof(SheetHeight), typeof(double), typeof(BottomSheetControl), 300d,
            propertyChanged: (bindable, oldValue, newValue) => ((BottomSheetControl)bindable).m_Sheet.HeightRequest = (double)newValue);

        public static readonly BindableProperty SheetContentProperty = BindableProperty.Create(nameof(SheetContent), typeof(View), typeof(BottomSheetControl),
            propertyChanged: (bindable, oldValue, newValue) => ((BottomSheetControl)bindable).m_Sheet.Content = (View)newValue);

        private readonly Frame m_Sheet;
        private ContactActionControl m_ContactActionControl;
        private TaskCompletionSource<bool> m_Closed;

        public BottomSheetControl()
        {
            var backdrop = new BoxView
            {
                Color = Color.FromRgba(0, 0, 0, 0.3),
                AutomationId = "BottomSheetClose"
            };
            // Tapping the 30%-opaque backdrop runs Close, just as a direct call would.
            backdrop.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(Close) });

            m_Sheet = new Frame
            {
                VerticalOptions = LayoutOptions.End,
                HeightRequest = SheetHeight,
                BackgroundColor = Color.White,
                CornerRadius = 10,
                HasShadow = false,
                Padding = new Thickness(10)
            };

            var grid = new Grid();
            grid.Children.Add(backdrop);
            // Added after the backdrop, so the frame is drawn above it and takes its own taps
            // instead of closing the sheet.
            grid.Children.Add(m_Sheet);
            Content = grid;
        }

        public double SheetHeight
        {
            get { return (double)GetValue(SheetHeightProperty); }
            set { SetValue(SheetHeightProperty, value); }
        }

        public View SheetContent
        {
            get { return (View)GetValue(SheetContentProperty); }
            set { SetValue(SheetContentProperty, value); }
        }

        /// <summary>
        /// Shows the sheet over the page that the control describes; the task completes when the
        /// sheet is closed.
        /// </summary>
        public Task PopupAsync(ContactActionControl contactActionControl)
        {
            // Completes the pending task of a sheet that is still open, so its awaiting caller
            // resumes before the new opening takes over.
            m_Closed?.TrySetResult(true);
            m_Closed = new TaskCompletionSource<bool>();
            m_ContactActionControl = contactActionControl;
            m_ContactActionControl.OnOpened();
            IsVisible = true;
            return m_Closed.Task;
        }

        public void Close()
        {
            IsVisible = false;
            // Null when the sheet was never opened or is already closed. A second Close then only
            // hides the sheet again, and TrySetResult ignores a task that has already completed.
            m_ContactActionControl?.OnClosed();
            m_ContactActionControl = null;
            m_Closed?.TrySetResult(true);
        }
    }
}
