/*
 * Xamarin.Forms view, built from compiled XAML, that keeps the view model passed to its
 * constructor.
 */
using ZennoRel.Portable.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZennoRel.UI.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DoublePibView : ContentView
    {
        public MemberDisplayViewModel Model { get; }

        public DoublePibView(MemberDisplayViewModel model)
        {
            // Set before InitializeComponent, so Model already holds a value while the XAML loads.
            Model = model;
            InitializeComponent();
        }
    }
}
