/*
 * Holds the figures for one cycle's progress display and animates a fill fraction toward CurrentBv
 * divided by BvRequired. Bound properties raise change notifications so the view redraws.
 * RunAnimation resets IndicatorPercentage to zero and then raises it in small timed steps, so
 * CurrentBv and BvRequired must be set before the command runs.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmHelpers;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ZennoRel.Portable.ViewModels
{
    [Preserve(AllMembers = true)]
    public class CycleDisplayViewModel : BaseViewModel
    {
        private decimal m_BvRequired;
        private decimal m_CurrentBv;
        private float m_IndicatorPercentage;
        private FormattedString m_RemainingBvDisplay;

        private ICommand m_RunAnimation;


        public decimal BvRequired
        {
            get => m_BvRequired;
            set
            {
                m_BvRequired = value;
                OnPropertyChanged(nameof(BvRequired));
            }
        }

        public decimal CurrentBv
        {
            get => m_CurrentBv;
            set
            {
                m_CurrentBv = value;
                OnPropertyChanged(nameof(CurrentBv));
            }
        }

        public float IndicatorPercentage
        {
            get => m_IndicatorPercentage;
            set
            {
                m_IndicatorPercentage = value;
                OnPropertyChanged(nameof(IndicatorPercentage));
            }
        }

        /// <summary>
        /// IsLeft and IsDownline raise no change notification, so a bound view sees only the value
        /// present when it reads them.
        /// </summary>
        public bool IsLeft { get; set; }

        public bool IsDownline { get; set; }

        public FormattedString RemainingBvDisplay
        {
            get => m_RemainingBvDisplay;
            set
            {
                m_RemainingBvDisplay = value;
                OnPropertyChanged(nameof(RemainingBvDisplay));
            }
        }

        /// <summary>
        /// Created on first read and then cached, so the view binds the same command instance every
        /// time.
        /// </summary>
        public ICommand RunAnimation => m_RunAnimation ?? (m_RunAnimation = new Command(async () => await RunAnimationAsync()));

        private async Task RunAnimationAsync()
        {
            IndicatorPercentage = 0f;
            // Target fraction of the bar, for example 300 of 1000 gives 0.3. BvRequired must be
            // nonzero, because decimal division by zero throws.
            var maxPercentage = Convert.ToSingle(CurrentBv / BvRequired);

            var stepPerTick = 0.05f;

            // At most 20 ticks of 0.05 each, so a target above 1.0 stops near 1.0 and never
            // reaches it. For a 0.3 target the bar climbs 0.05, 0.10 and so on, and is set to
            // exactly 0.3 once the next step would reach or pass it.
            for( var x = 0; x <= 19; x++)
            {
                if(IndicatorPercentage + stepPerTick >= maxPercentage)
                {
                    IndicatorPercentage = maxPercentage;
                    break;
                }
                IndicatorPercentage += stepPerTick;
                // A full 20-tick run takes about 600 ms on iOS and about 300 ms elsewhere.
                var millisecondsDelay = Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS ? 30 : 15;
                await Task.Delay(millisecondsDelay);
            }
        }
    }
}
