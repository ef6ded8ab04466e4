using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ZennoRel.UI.FastCell
{
    /// <summary>
    /// A cell that builds its views once (InitializeCell, when it is created) and afterwards only
    /// fills them from each item it is bound to (SetupCell), so a reused cell is refilled rather
    /// than rebuilt.
    /// </summary>
    [Preserve(AllMembers = true)]
    public abstract class FastViewCell : ViewCell
    {
        private bool m_HasBeenBound;

        protected FastViewCell()
        {
            InitializeCell();
        }

        protected abstract void InitializeCell();

        /// <summary>
        /// isRecycled is true when the cell showed another item before this one.
        /// </summary>
        protected abstract void SetupCell(bool isRecycled);

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            SetupCell(m_HasBeenBound);
            m_HasBeenBound |= BindingContext != null;
        }
    }
}
