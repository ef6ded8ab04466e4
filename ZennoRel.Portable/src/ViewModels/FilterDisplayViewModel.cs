/*
 * Holds display data for one filter category: its id, image path, name, parent link and blurb,
 * with list visibility and blurb text as the values that can change while shown.
 */
using MvvmHelpers;
using Xamarin.Forms.Internals;

namespace ZennoRel.Portable.ViewModels
{
    /// <summary>
    /// Preserve with AllMembers keeps every member through linking, since bindings reach these
    /// properties only by name at runtime.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class FilterDisplayViewModel : BaseViewModel
    {
        private bool m_DisplayCategoryInList;
        private string m_SubcategoryBlurb;

        public int CategoryId { get; set; }

        public string CategoryImagePath { get; set; }

        public string CategoryName { get; set; }

        /// <summary>
        /// This and SubcategoryBlurb raise change notification. The others are not observed by
        /// bindings after they are first read.
        /// </summary>
        public bool DisplayCategoryInList
        {
            get => m_DisplayCategoryInList;
            set
            {
                m_DisplayCategoryInList = value;
                OnPropertyChanged(nameof(DisplayCategoryInList));
            }
        }

        /// <summary>
        /// The explicit false matches the bool default, so a new instance starts as having no
        /// parent.
        /// </summary>
        public bool HasParent { get; set; } = false;

        public bool IsParent { get; set; }

        /// <summary>
        /// Nullable, so a category can hold no parent id at all.
        /// </summary>
        public int? ParentCategoryId { get; set; }

        public string SubcategoryBlurb
        {
            get => m_SubcategoryBlurb;
            set
            {
                m_SubcategoryBlurb = value;
                OnPropertyChanged(nameof(SubcategoryBlurb));
            }
        }

    }
}
