namespace ZennoRel.UI.ViewCells {
    using System;
    using Autofac;
    using MobileApps.Core.Extensions;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public partial class PersonalNotificationStandardViewCell : Xamarin.Forms.ViewCell {
        
        public PersonalNotificationStandardViewCell() {
            this.InitializeCell();
            this.BindingContextChanged += this.OnBindingContextChanged;
        }
        
        public ZennoRel.Portable.Interfaces.INotificationsViewModel Model {
            get {
                return Portable.Setup.AppContainer.Current.Resolve<Portable.Interfaces.INotificationsViewModel>();
            }
        }
        
        protected void InitializeCell() {
            this.InitializeComponent();
            if (Device.RuntimePlatform == Device.iOS)
            {
                m_FrameStack.BackgroundColor = Xamarin.Forms.Color.Transparent;
                m_FrameStack.Padding = new Thickness(0);
            }
            else
            {
                m_FrameStack.BackgroundColor = (Color)Xamarin.Forms.Application.Current.Resources["OutlineColor"];
                m_FrameStack.Padding = new Thickness(1);
            }
        }
        
        protected void SetupCell() {
            var model = BindingContext as Portable.ViewModels.SingleNotificationViewModel;
            if (model == null) return;
            SetupCategoryImage(model);
            SetupMainLabel(model);
        }
        
        private void OnBindingContextChanged(object sender, EventArgs eventArgs) {
            SetupCell();
        }
        
        private void SetupCategoryImage(Portable.ViewModels.SingleNotificationViewModel model) {
            m_CategoryImage.CacheDuration = model.CacheDuration;
            m_CategoryImage.Source = Portable.Helpers.MessageIconsHelper.GetEmbeddedIconsFilename(model.CategoryImageUrl);
            if (m_CategoryImage.AutomationId.IsBlank())
            {
                m_CategoryImage.AutomationId = $"CategoryImage{model.TestingId}";
            }
        }
        
        private void SetupMainLabel(Portable.ViewModels.SingleNotificationViewModel model) {
            m_MainLabel.FormattedText = model.FormattedNotificationText;
            if (m_MainLabel.AutomationId.IsBlank())
            {
                m_MainLabel.AutomationId = $"MessageLabel{model.TestingId}";
            }
        }
    }
}
