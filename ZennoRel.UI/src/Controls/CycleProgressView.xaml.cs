/*
 * Shows ring-shaped progress for one cycle view model, which is passed to the constructor and kept
 * as Model. The constructor sets the ring thickness by platform and takes the ring colors from
 * application resources, using the brown set when IsDownline is true. When the binding context
 * changes, it tags automation ids Left or Right from Model.IsLeft.
 */
using ZennoRel.Portable.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace ZennoRel.UI.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile), Preserve( AllMembers = true )]
	public partial class CycleProgressView
	{
        public CycleProgressView( CycleDisplayViewModel model )
        {
            Model = model;

            InitializeComponent();

            // iOS gets a thicker ring (11) than every other platform (9).
            if( Device.RuntimePlatform == Device.iOS )
            {
                m_Circle.RingThickness = 11;
            }
            else
            {
                m_Circle.RingThickness = 9;
            }

            if( Model.IsDownline )
            {
                // Background and border use the same resource, so the border matches the unfilled
                // ring. Each lookup is cast to Color.
                m_Circle.RingBackgroundColor = (Color)Application.Current.Resources[ "CircleBackgroundBrown280" ];
                m_Circle.RingFillColor = (Color)Application.Current.Resources[ "CircleColorBrown280" ];
                m_Circle.RingBorderColor = (Color)Application.Current.Resources[ "CircleBackgroundBrown280" ];
            }
            else
            {
                m_Circle.RingBackgroundColor = (Color)Application.Current.Resources[ "CircleBackground280" ];
                m_Circle.RingFillColor = (Color)Application.Current.Resources[ "CircleColor280" ];
                m_Circle.RingBorderColor = (Color)Application.Current.Resources[ "CircleBackground280" ];
            }
        }


	    public CycleDisplayViewModel Model { get; }

		protected override void OnBindingContextChanged()
		{
            base.OnBindingContextChanged();

            // The ids come from Model, not the new binding context. For example, when IsLeft is
            // false they become CircleProgressRight and BVRight.
            string autoId = Model.IsLeft ? "Left" : "Right";
            m_Circle.AutomationId = "CircleProgress" + autoId;
            m_RemainingBv.AutomationId = "BV" + autoId;
		}

	}
}
