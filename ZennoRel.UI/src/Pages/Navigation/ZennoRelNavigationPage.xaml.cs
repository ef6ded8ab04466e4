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
        }

        /// <summary>
        /// The pages the tabs open (settings, about, filters, a downline profile) are pushed on
        /// this stack, through App.Navigation, once it is the app's main page: a stack built and
        /// then dropped (the app keeps a main tabs page already shown) must not take it over.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (Parent is Application && RootPage is MainTabsPage)
            {
                BellatroApp.Navigation = Navigation;
            }
        }

        App BellatroApp => (App)Application.Current;
    }
}
