/*
 * Fills a recycled notification list row from a SingleNotificationViewModel with a user avatar,
 * member name, category icon, formatted text, a "more" image and a Delete context action. Tap
 * commands come from the INotificationsViewModel resolved from the app container, and each one
 * receives the row's model as its parameter. While the parent ScrollDetectingListView reports
 * scrolling, the avatar shows a placeholder and the real URL is kept in m_UserImageSource.
 * OnScrollStateChanged puts that URL back once scrolling stops.
 */
using System;
using System.Threading.Tasks;
using Autofac;
using ZennoRel.Portable.Interfaces;
using ZennoRel.Portable.ViewModels;
using ZennoRel.UI.Controls;
using ZennoRel.UI.FastCell;
using MobileApps.Core.Extensions;
using Xamarin.Forms;

namespace ZennoRel.UI.ViewCells
{
	public partial class DownlineNotificationFastViewCell : FastViewCell
	{
		/// <summary>
		/// Latest avatar URL from SetupUserImage, which OnScrollStateChanged applies when scrolling
		/// ends.
		/// </summary>
		string m_UserImageSource;

		/// <summary>
		/// Stays false unless the cell has subscribed to a ScrollDetectingListView, in which case
		/// avatars load directly.
		/// </summary>
		bool m_IsScrolling;

		public INotificationsViewModel Model
		{
			get
			{
				// Resolved from the container on each access, so every Setup method asks the
				// container again.
				return Portable.Setup.AppContainer.Current.Resolve<INotificationsViewModel>();				
			}
		}

		protected override void InitializeCell()
		{
			InitializeComponent();

			if (Device.RuntimePlatform == Device.iOS)
			{
				m_FrameStack.BackgroundColor = Color.Transparent;
				m_FrameStack.Padding = 0;                
			}
			else
			{
				m_FrameStack.BackgroundColor = ((Color)(Application.Current.Resources["OutlineColor"]));
				m_FrameStack.Padding = 1;
			}
			// A null Parent, or any other parent type, gives null here, and the cell then skips
			// the scroll subscription.
			ScrollDetectingListView list = this.Parent as ScrollDetectingListView;

			if (list.IsNull())
			{
				return;
			}

			list.Scrolled += OnScrollStateChanged;
		}

		void OnScrollStateChanged(object sender, ScrollEventArgs e)
		{
			m_IsScrolling = e.IsScrolling;
			if (m_IsScrolling == false)
			{
				m_UserImage.Source = m_UserImageSource;
			}
		}

		protected override void SetupCell(bool isRecycled)
		{
			var model = BindingContext as SingleNotificationViewModel;


			// Any other binding context, including null, leaves the cell's previous content
			// untouched.
			if (model == null)
			{
				return;
			}

			SetupUserImage(model);
			SetupNameLabel(model);

			SetupCategoryImage(model);

			SetupMainLabel(model);

			SetupMoreImage(model);

			SetupContextMenu(model);

			// Only set while blank, so a recycled cell keeps the TestingId of the first model it
			// showed.
			if (m_Indicator.AutomationId.IsBlank())
			{
				m_Indicator.AutomationId = "Indicator" + model.TestingId;
			}
		}

		void SetupCategoryImage(SingleNotificationViewModel model)
		{
			m_CategoryImage.CacheDuration = model.CategoryCacheDuration;
			m_CategoryImage.Source = Portable.Helpers.MessageIconsHelper.GetEmbeddedIconsFilename(model.CategoryImageUrl);
			m_CategoryImage.Command = Model.ShowMenu;
			m_CategoryImage.CommandParameter = model;

			if (m_CategoryImage.AutomationId.IsBlank())
			{
				m_CategoryImage.AutomationId = "CategoryImage" + model.TestingId;
			}
		}

		void SetupContextMenu(SingleNotificationViewModel model)
		{
			// SetupCell runs on every binding change, recycled cells included; clearing first keeps
			// one Delete item.
			var delete = new MenuItem { Text = "Delete", IsDestructive = true }; // red background
			delete.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));
			// The handler uses the model captured in this call. CanExecute is checked with null,
			// Execute gets the model, and both run on a thread-pool thread.
			delete.Clicked +=async delegate 
			{
				await Task.Run(() =>
				{
					if (Model.DeleteNotification.CanExecute(null))
					{
						Model.DeleteNotification.Execute(model);
					}

				});

			};

			ContextActions.Clear();
			ContextActions.Add(delete);
		}

		void SetupMainLabel(SingleNotificationViewModel model)
		{
			m_MainLabel.FormattedText = model.FormattedNotificationText;
			if (m_MainLabel.AutomationId.IsBlank())
			{
				m_MainLabel.AutomationId = "MessageLabel" + model.TestingId;
			}
		}

		void SetupNameLabel(SingleNotificationViewModel model)
		{
			m_NameLabel.Text = model.MemberName;
			// Outside the notifications tab the name is still shown but disabled.
			m_NameLabel.IsEnabled = model.IsForNotificationsTab;
			m_NameLabel.Command = Model.MoveToMemberProfile;
			m_NameLabel.CommandParameter = model;

			if (m_NameLabel.AutomationId.IsBlank())
			{
				m_NameLabel.AutomationId = "NameLabel" + model.TestingId;
			}
		}

		void SetupUserImage(SingleNotificationViewModel model)
		{
			m_UserImage.CacheDuration = model.CacheDuration;
			// Example: during a scroll the placeholder file is shown and the URL waits in
			// m_UserImageSource. When Scrolled reports IsScrolling false, OnScrollStateChanged
			// assigns that URL.
			m_UserImage.Source = m_IsScrolling == false ? model.UserImageUrl : "a280_generic_user_image_brown.png";
			m_UserImageSource = model.UserImageUrl;
			m_UserImage.IsEnabled = model.IsForNotificationsTab;
			m_UserImage.Command = Model.MoveToMemberProfile;
			m_UserImage.CommandParameter = model;

			if (m_UserImage.AutomationId.IsBlank())
			{
				m_UserImage.AutomationId = "UserImage" + model.TestingId;
			}

		}

		void SetupMoreImage(SingleNotificationViewModel model)
		{
			m_DownlineMemberMore.CacheDuration = model.CacheDuration;
			m_DownlineMemberMore.IsEnabled = model.IsForNotificationsTab;
			m_DownlineMemberMore.Command = Model.MoveToMemberProfile;
			m_DownlineMemberMore.CommandParameter = model;

			if (m_DownlineMemberMore.AutomationId.IsBlank())
			{
				m_DownlineMemberMore.AutomationId = "MoreImage" + model.TestingId;
			}
		}
	}
}
