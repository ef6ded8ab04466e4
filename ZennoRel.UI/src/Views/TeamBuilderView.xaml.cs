/*
 * A Xamarin.Forms view that keeps its member view model and marks it busy while
 * InitializeComponent runs.
 */
using ZennoRel.Portable.ViewModels;
using Xamarin.Forms;

namespace ZennoRel.UI.Views
{
    public partial class TeamBuilderView : ContentView
    {
        public TeamBuilderView(MemberDisplayViewModel model)
        {
            // Model is assigned first because the following steps set IsBusy on it.
            Model = model;
            Model.IsBusy = true;
            InitializeComponent();
            Model.IsBusy = false;
        }

        public MemberDisplayViewModel Model { get; }
    }
}
