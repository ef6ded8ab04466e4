/*
 * Picks the list cell template for each filter item: parent filters use ParentFilterViewCell and
 * the rest use CategoryFilterViewCell. Both templates are built once in the constructor and shared
 * by every item.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ZennoRel.Portable.ViewModels;
using ZennoRel.UI.ViewCells;

namespace ZennoRel.UI.Controls
{
	[Preserve( AllMembers = true )]
	public class FilterViewSelector : DataTemplateSelector
	{
		readonly DataTemplate m_CategoryTemplate;
		readonly DataTemplate m_ParentTemplate;

		public FilterViewSelector()
		{
			m_ParentTemplate = new DataTemplate( typeof( ParentFilterViewCell ) );
			m_CategoryTemplate = new DataTemplate( typeof( CategoryFilterViewCell ) );
		}

		protected override DataTemplate OnSelectTemplate( object item, BindableObject container )
		{
			var itemAsFilterDisplayViewModel = item as FilterDisplayViewModel;

			// Items that are not a FilterDisplayViewModel, including null, get no template.
			if( itemAsFilterDisplayViewModel == null )
			{
				return null;
			}

			return itemAsFilterDisplayViewModel.IsParent ? m_ParentTemplate : m_CategoryTemplate;
		}
	}
}
