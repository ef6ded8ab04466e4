/*
 * Guards Xamarin.Forms navigation calls with one static flag shared by every instance and all
 * three methods. A push or modal pop requested while another is still being awaited is dropped
 * rather than queued. Each method sets the flag, awaits the navigation, and clears it in a finally
 * block.
 */
using System.Threading.Tasks;
using ZennoRel.Portable.Interfaces;
using Xamarin.Forms;

namespace ZennoRel.Portable.Helpers
{
    public class NavigationService : INavigationService
    {
        static bool s_Navigating;

        public async Task PopModalAsync(INavigation navigation)
        {
            // Returns a completed task without navigating, so callers cannot tell the call was
            // skipped.
            if (s_Navigating)
                return;

            s_Navigating = true;

            // Cleared in finally, so a navigation that throws does not block every later one.
            try
            {
                await navigation.PopModalAsync();
            }
            finally
            {
                s_Navigating = false;
            }
        }

        public async Task PushAsync(INavigation navigation, Page page, bool animate = true)
        {
            if (s_Navigating)
                return;

            s_Navigating = true;

            try
            {
                await navigation.PushAsync(page, animate);
            }
            finally
            {
                s_Navigating = false;
            }
        }

        public async Task PushModalAsync(INavigation navigation, Page page, bool animate = true)
        {
            if (s_Navigating)
                return;

            s_Navigating = true;

            try
            {
                await navigation.PushModalAsync(page, animate);
            }
            finally
            {
                s_Navigating = false;
            }
        }
    }
}
