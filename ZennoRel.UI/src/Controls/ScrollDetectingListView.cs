using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ZennoRel.UI.Controls
{
    /// <summary>
    /// A list that tells its cells when scrolling starts and when it has stopped, so they can put
    /// off loading pictures while the list moves.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class ScrollDetectingListView : ListView
    {
        /// <summary>
        /// Scrolling counts as stopped once no scroll has been reported for this long.
        /// </summary>
        private static readonly TimeSpan s_StopDelay = TimeSpan.FromMilliseconds(300);

        private bool m_IsScrolling;
        private DateTime m_LastScrolled;

        public ScrollDetectingListView()
        {
            base.Scrolled += OnListScrolled;
        }

        /// <summary>
        /// Raised with IsScrolling true when the list starts to scroll and false when it stops.
        /// </summary>
        public new event EventHandler<ScrollEventArgs> Scrolled;

        private void OnListScrolled(object sender, ScrolledEventArgs e)
        {
            m_LastScrolled = DateTime.UtcNow;

            if (m_IsScrolling)
            {
                return;
            }

            SetScrolling(true);
            Device.StartTimer(s_StopDelay, () =>
            {
                if (DateTime.UtcNow - m_LastScrolled < s_StopDelay)
                {
                    return true;
                }

                SetScrolling(false);
                return false;
            });
        }

        private void SetScrolling(bool isScrolling)
        {
            m_IsScrolling = isScrolling;
            Scrolled?.Invoke(this, new ScrollEventArgs(isScrolling));
        }
    }

    public class ScrollEventArgs : EventArgs
    {
        public ScrollEventArgs(bool isScrolling)
        {
            IsScrolling = isScrolling;
        }

        public bool IsScrolling { get; }
    }
}
