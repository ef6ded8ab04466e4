using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZennoRel.UI.Pages.MainTabs;

namespace ZennoRel.UI.Pages.Navigation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ZennoRelNavigationPage : NavigationPage
    {
        public ZennoRelNavigationPage(Page root) : base(root)
        {
            InitializeComponent();

            // The pages the tabs open (settings, about, filters, a downline profile) are pushed
            // on this stack, through App.Navigation.
            if (root is MainTabsPage)
            {
                BellatroApp.Navigation = Navigation;
            }
        }

        App BellatroApp => (App)Application.Current;
    }
}
