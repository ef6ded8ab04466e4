/*
 * Shows two circular progress views, one for the display model's left cycle and one for its right,
 * each placed in its own XAML layout after the component is initialized.
 */
using ZennoRel.Portable.ViewModels;
using ZennoRel.UI.Controls;
using Xamarin.Forms;

namespace ZennoRel.UI.Views
{
    public partial class CycleStatusView : ContentView
    {
        private CycleProgressView m_LeftProgressView;

        private CycleProgressView m_RightProgressView;

        public CycleStatusView(MemberDisplayViewModel displayModel)
        {
            DisplayModel = displayModel;

            InitializeComponent();

            // The named layouts are assigned inside InitializeComponent, so these adds must come
            // after it.
            m_LeftCircleLayout.Children.Add(LeftProgressView);
            m_RightCircleLayout.Children.Add(RightProgressView);
        }

        public MemberDisplayViewModel DisplayModel { get; }

        /// <summary>
        /// Built on first read and cached, so later reads return the same instance.
        /// </summary>
        private CycleProgressView LeftProgressView =>
            m_LeftProgressView ?? (m_LeftProgressView = GetCircleProgressView(DisplayModel.LeftCycleModel));

        private CycleProgressView RightProgressView =>
            m_RightProgressView ?? (m_RightProgressView = GetCircleProgressView(DisplayModel.RightCycleModel));

        /// <summary>
        /// Each call creates a new transparent view requesting 120 by 120 that expands to fill its
        /// layout.
        /// </summary>
        private static CycleProgressView GetCircleProgressView(CycleDisplayViewModel model) => new CycleProgressView(model)
        {
            BackgroundColor = Color.Transparent,
            VerticalOptions = LayoutOptions.FillAndExpand,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            HeightRequest = 120,
            WidthRequest = 120
        };
    }
}
