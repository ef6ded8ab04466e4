/*
 * Navigation on a given INavigation stack: push a page normally or modally, animated by default,
 * and pop a modal page.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ZennoRel.Portable.Interfaces
{
    [Preserve(AllMembers = true)]
    public interface INavigationService
    {
        Task PopModalAsync(INavigation navigation);

        Task PushAsync(INavigation navigation, Page page, bool animate = true);

        Task PushModalAsync(INavigation navigation, Page page, bool animate = true);
    }
}
