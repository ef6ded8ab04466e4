/*
 * Loads team notifications from the server and the local data store, merges them, and projects
 * them into three bound lists: the notifications tab, the signed-in member's profile and one
 * downline member. LoadNotificationsAsync first refreshes the category filters through
 * UpdateFiltersAsync, drops stored messages older than 31 days, adds server messages not yet
 * stored, and then hands the result to SetupNotificationCollections. That method builds the master
 * list m_AllMessages and filters it by the per-category choices kept in Settings under "filter_"
 * plus the category id. Filter commands flip those choices and rebuild the lists from the store.
 * Per-row menus go out as a "choice" message and come back through ActOnChoice; while shadowing,
 * every action is ignored.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using FormsToolkit;
using Microsoft.AppCenter.Analytics;
using MobileApps.Core.Extensions;
using MobileApps.Core.Helpers;
using MobileApps.Core.Interfaces;
using MvvmHelpers;
using Newtonsoft.Json;
using ZennoRel.Portable.Extensions;
using ZennoRel.Portable.Helpers;
using ZennoRel.Portable.Interfaces;
using ZennoRel.Portable.Messaging;
using ZennoRel.Portable.Notification;
using ZennoRel.Localization;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ZennoRel.Portable.ViewModels
{
	[Preserve(AllMembers = true)]
	public partial class NotificationsViewModel : ViewModelBase, INotificationsViewModel
	{
		/// <summary>
		/// Settings key for the time of the last server fetch; LoadNotificationsAsync writes it
		/// after each fetch and removes it again when it rebuilds the table, and Teardown removes
		/// it too.
		/// </summary>
		const string LastNotificationsSyncDateKey = "last_message_sync_date";
		/// <summary>
		/// Token name whose value ReplaceMessageTokens copies into ReferencedMemberName.
		/// </summary>
		const string Rn = "[RN]";

		readonly HttpHelper m_HttpHelper;
		readonly IDataManager m_Manager;
		readonly IMemberViewModel m_MemberViewModel;
		readonly IZennoRelUserPreferencesViewModel m_PreferencesModel;
		/// <summary>
		/// Every active category as a filter row, parents and subcategories alike; TopLevelFilters
		/// and SubcategoryFilters are subsets of it, and it decides which messages the
		/// notifications tab shows.
		/// </summary>
		readonly ObservableRangeCollection<FilterDisplayViewModel> m_AllFilters = new ObservableRangeCollection<FilterDisplayViewModel>();
		/// <summary>
		/// Master list of built view models, newest first, deleted ones included; the three public
		/// lists are filtered views of it.
		/// </summary>
		readonly ObservableRangeCollection<SingleNotificationViewModel> m_AllMessages = new ObservableRangeCollection<SingleNotificationViewModel>();

		/// <summary>
		/// Raw category list from the last successful fetch, kept so FilterSelectedAsync can
		/// recount selected subcategories, inactive ones included, exactly as GetFilters did.
		/// </summary>
		List<FidoCategory> m_Categories;
		string m_Subtitle;

		ICommand m_ClearAllFilters;
		ICommand m_DeleteNotification;
		ICommand m_FilterSelected;
		ICommand m_LoadNotifications;
		ICommand m_MoveToMemberProfile;
		ObservableRangeCollection<SingleNotificationViewModel> m_NotificationsForNotificationsTab;
		ObservableRangeCollection<SingleNotificationViewModel> m_NotificationsForProfileScreen;
		ObservableRangeCollection<SingleNotificationViewModel> m_NotificationsForDownlineMember;
		ICommand m_ReloadCategories;
		ICommand m_ReloadMainProfile;
		ICommand m_SelectAllFilters;
		ICommand m_ShowFilterMenu;
		ICommand m_ShowMenu;
		ICommand m_ShowPersonalMenu;
		ObservableRangeCollection<FilterDisplayViewModel> m_SubcategoryFilters;

		ObservableRangeCollection<FilterDisplayViewModel> m_TopLevelFilters;

		public NotificationsViewModel(
			ISettingsViewModel settings,
			IErrorHandler errorHandler,
			IHttpHelper httpWrapper,
			IDataManager manager,
			IMemberViewModel memberViewModel,
			IZennoRelUserPreferencesViewModel preferencesModel)
			: base(settings, errorHandler)
		{
			Title = Strings.team_notifications.ToUpper();

			m_Manager = manager;
			m_HttpHelper = httpWrapper as HttpHelper;
			m_MemberViewModel = memberViewModel;
			m_PreferencesModel = preferencesModel;
		}

		/// <summary>
		///     Meant to be bound per-cell
		/// </summary>
		public string ClearAll => Strings.clear_all;

		/// <summary>
		/// Every command is created on first access and cached in its backing field. The bool tells
		/// whether the subcategory page sent it, and the lists are rebuilt from the store
		/// afterwards so the new filter state shows.
		/// </summary>
		public ICommand ClearAllFilters => m_ClearAllFilters ?? (m_ClearAllFilters = new Command<bool>(async b =>
		{
			await ClearAllFiltersAsync(b);
			await SetupNotificationCollectionsAsync();
		}));

		public ICommand DeleteNotification => m_DeleteNotification ?? (m_DeleteNotification = new Command<SingleNotificationViewModel>(async m => await DeleteNotificationAsync(m)));

		/// <summary>
		/// A parent row only opens its subcategory page, while any other row flips its selection;
		/// the rebuild runs in both cases.
		/// </summary>
		public ICommand FilterSelected => m_FilterSelected ?? (m_FilterSelected = new Command<FilterDisplayViewModel>(async f =>
		{
			await FilterSelectedAsync(f);
			await SetupNotificationCollectionsAsync();
		}));

		public ICommand LoadNotifications => m_LoadNotifications ?? (m_LoadNotifications = new Command(async () => await LoadNotificationsAsync()));

		public ICommand MoveToMemberProfile => m_MoveToMemberProfile ?? (m_MoveToMemberProfile = new Command<SingleNotificationViewModel>(async m => await MoveToMemberProfileAsync(m)));

		/// <summary>
		///     Meant to be bound per-cell
		/// </summary>
		public string NotificationsFilters => Strings.filters.ToUpper();

		/// <summary>
		/// The three lists are created lazily, so a getter never returns null even after Teardown
		/// has cleared the backing field.
		/// </summary>
		public ObservableRangeCollection<SingleNotificationViewModel> NotificationsForDownlineMember => m_NotificationsForDownlineMember ?? (m_NotificationsForDownlineMember = new ObservableRangeCollection<SingleNotificationViewModel>());

		public ObservableRangeCollection<SingleNotificationViewModel> NotificationsForNotificationsTab => m_NotificationsForNotificationsTab ?? (m_NotificationsForNotificationsTab = new ObservableRangeCollection<SingleNotificationViewModel>());

		public ObservableRangeCollection<SingleNotificationViewModel> NotificationsForProfileScreen => m_NotificationsForProfileScreen ?? (m_NotificationsForProfileScreen = new ObservableRangeCollection<SingleNotificationViewModel>());

		public ICommand ReloadCategories => m_ReloadCategories ?? (m_ReloadCategories = new Command(async () => await UpdateFiltersAsync()));

		public ICommand ReloadMainProfile => m_ReloadMainProfile ?? (m_ReloadMainProfile = new Command(async () => await ReloadMainProfileAsync()));

		/// <summary>
		///     Meant to be bound per-cell
		/// </summary>
		public string SelectAll => Strings.select_all;

		public ICommand SelectAllFilters => m_SelectAllFilters ?? (m_SelectAllFilters = new Command<bool>(async b =>
		{
			await SelectAllFiltersAsync(b);
			await SetupNotificationCollectionsAsync();
		}));

		public ICommand ShowFilterMenu => m_ShowFilterMenu ?? (m_ShowFilterMenu = new Command(() => MessagingService.Current.SendMessage("navigate_filter_page")));

		public ICommand ShowMenu => m_ShowMenu ?? (m_ShowMenu = new Command<SingleNotificationViewModel>(async m => await ShowMenuAsync(m)));

		public ICommand ShowPersonalMenu => m_ShowPersonalMenu ?? (m_ShowPersonalMenu = new Command<SingleNotificationViewModel>(async m => await ShowPersonalMenuAsync(m)));

		public ObservableRangeCollection<FilterDisplayViewModel> SubcategoryFilters => m_SubcategoryFilters ?? (m_SubcategoryFilters = new ObservableRangeCollection<FilterDisplayViewModel>());

		public string Subtitle
		{
			get { return m_Subtitle; }
			set { SetProperty(ref m_Subtitle, value, "Subtitle"); }
		}

		public ObservableRangeCollection<FilterDisplayViewModel> TopLevelFilters => m_TopLevelFilters ?? (m_TopLevelFilters = new ObservableRangeCollection<FilterDisplayViewModel>());

		/// <summary>
		/// Nulling the backing fields makes the lazy getters hand out fresh empty lists, so
		/// NeedsToRefresh reports that data is missing on the next load.
		/// </summary>
		public override void Teardown()
		{
			base.Teardown();

			m_AllMessages.Clear();

			m_TopLevelFilters = null;
			m_NotificationsForNotificationsTab = null;
			m_NotificationsForProfileScreen = null;

			Settings.Remove(LastNotificationsSyncDateKey);
		}

		/// <summary>
		/// Placeholder rows count as content here, so once an empty-state row is shown the base
		/// expiry check decides instead.
		/// </summary>
		protected override bool NeedsToRefresh(TimeSpan expirationTime)
		{
			// if we don't have any data, we definitely need to refresh
			if (!NotificationsForNotificationsTab.Any() && !NotificationsForProfileScreen.Any())
			{
				return true;
			}
			
			return base.NeedsToRefresh(expirationTime);
		}

		/// <summary>
		/// Builds two spans, the message text with "&amp;amp;" turned back into "&amp;" and then
		/// the timestamp in gray. The Share action reads Spans[0], so the text span has to stay
		/// first.
		/// </summary>
		static FormattedString GetFormattedText(MemberNotificationMessage message)
		{
			var s = new FormattedString();
			s.Spans.Add(new Span
			{
				BackgroundColor = Color.Transparent,
				ForegroundColor = (Color)Application.Current.Resources["DarkTextColor"],
				FontSize = 16,
				Text = (message.TokenizedText ?? "").Replace("&amp;", "&")
			});
			s.Spans.Add(new Span
			{
				BackgroundColor = Color.Transparent,
				ForegroundColor = (Color)Application.Current.Resources["TimestampGray"],
				FontSize = 16,
				Text = message.UpdatedDate.ToNotificationDateString()
			});

			return s;
		}

		/// <summary>
		/// Uses the same 31-day window as the date sent to the server in LoadNotificationsAsync; a
		/// message updated 32 days ago counts as too old, one updated 30 days ago does not.
		/// </summary>
		static bool IsTooOld(MemberNotificationMessage message)
		{
			return message.UpdatedDate < DateTime.UtcNow - TimeSpan.FromDays(31);
		}

		/// <summary>
		/// Declared async void because it serves as the menu's OnCompleted callback. The choice is
		/// matched against the same localized strings the menu was built from, and "Share" against
		/// the literal item added in ShowMenuAsync.
		/// </summary>
		async void ActOnChoice(SingleNotificationViewModel model, string choice)
		{
			if (Settings.IsShadowing)
			{
				return;
			}

			if (choice == Strings.call)
			{
				await CallDownlineMemberAsync(model);
			}
			else if (choice == Strings.text)
			{
				await TextDownlineMemberAsync(model);
			}
			else if (choice == Strings.email)
			{
				await EmailDownlineMemberAsync(model);
			}
			else if (choice == Strings.delete)
			{
				await DeleteNotificationAsync(model);
			}
			else if (choice == "Share")
			{
				// Only the text span is shared, without the timestamp.
				var message = model.FormattedNotificationText.Spans[0].Text;

				if (!Plugin.Share.CrossShare.IsSupported)
					return;

				// When the platform has a clipboard the text is copied there before the share
				// sheet opens.
				if (Plugin.Share.CrossShare.Current.SupportsClipboard)
				{
					await Plugin.Share.CrossShare.Current.SetClipboardText(message);
				}

				await Plugin.Share.CrossShare.Current.Share(ShareMessage(message), ExludeShareOptions());
			}
		}

		Plugin.Share.Abstractions.ShareMessage ShareMessage(string message)
		{
			return new Plugin.Share.Abstractions.ShareMessage()
			{
				Text = message,
			};
		}

		/// <summary>
		/// The image type depends on whose notification it is; with Settings.MemberId 42 and
		/// ReferencedMemberId 42 the type is 3 and IsForDownlineMember is false, and with
		/// referenced id 57 the type is 2 and the flag is true.
		/// </summary>
		SingleNotificationViewModel BuildSingleNotificationViewModel(MemberNotificationMessage message)
		{
			var categoryImageType = Settings.MemberId == message.ReferencedMemberId ? 3 : 2;

			return new SingleNotificationViewModel
			{
				CategoryId = message.CategoryId,
				CategoryImageUrl = string.Format("{0}Image/GetCategoryImage?categoryId={1}&categoryImageType={2}", Settings.CurrentBaseUrl, message.CategoryId, categoryImageType),
				IsForDownlineMember = Settings.MemberId != message.ReferencedMemberId,
				FormattedNotificationText = GetFormattedText(message),
				IsDeleted = message.IsDeleted,
				Id = message.Id,
				MemberId = message.ReferencedMemberId,
				MemberName = message.ReferencedMemberName.Replace("&amp;", "&"),
				UserImageUrl = string.Format("{0}Image/GetMemberImage?memberId={1}", Settings.CurrentBaseUrl, message.ReferencedMemberId),
			};
		}

		/// <summary>
		/// Task.Delay(0) finishes at once and only gives the method an await. For the downline
		/// member already on screen that member's own command runs without an argument; for anyone
		/// else the member view model's command gets the member id.
		/// </summary>
		async Task CallDownlineMemberAsync(SingleNotificationViewModel notification)
		{
			await Task.Delay(0);
			
			if (Settings.IsShadowing)
			{
				return;
			}

			// An Id of -1 marks a placeholder row from GetMessageForEmptyList.
			if (notification.Id == -1)
			{
				return;
			}

			var memberId = notification.MemberId;
			if (memberId == m_MemberViewModel.CurrentDownlineMember.MemberId)
			{
				if (m_MemberViewModel.CurrentDownlineMember.CallMember.CanExecute(null))
					m_MemberViewModel.CurrentDownlineMember.CallMember.Execute(null);

				return;
			}

			if (m_MemberViewModel.CallDownlineMember.CanExecute(memberId))
				m_MemberViewModel.CallDownlineMember.Execute(memberId);
		}

		/// <summary>
		/// Each selected non-parent filter goes through FilterSelectedAsync, which flips it and
		/// saves the change. From the main page this walks m_AllFilters, so subcategories are
		/// cleared too; from the subpage it walks only the subcategories shown there.
		/// </summary>
		async Task ClearAllFiltersAsync(bool isFromSubcategoryPage)
		{
			if (!isFromSubcategoryPage)
			{
				foreach (var filter in m_AllFilters.Where(f => f.DisplayCategoryInList && !f.IsParent))
				{
					await FilterSelectedAsync(filter);
				}
			}
			else
			{
				foreach (var filter in SubcategoryFilters.Where(f => f.DisplayCategoryInList && !f.IsParent))
				{
					await FilterSelectedAsync(filter);
				}
			}
		}

		/// <summary>
		/// The stored record is kept with IsDeleted set instead of being removed, and every
		/// projection in SetupNotificationCollections skips deleted rows.
		/// </summary>
		async Task DeleteNotificationAsync(SingleNotificationViewModel notification)
		{
			// do nothing if this is a placeholder notification
			if (notification.Id == -1)
			{
				return;
			}

			if (Settings.IsShadowing)
			{
				return;
			}

			var baseNotification = await m_Manager.GetItemAsync<MemberNotificationMessage>(notification.Id);

			baseNotification.IsDeleted = true;

			await m_Manager.AddOrUpdateItemAsync(baseNotification);

			// The id is copied before the main-thread callback, which marks the master row and
			// removes the row from each visible list so the screen changes without a rebuild.
			var id = notification.Id;
			Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
			{
				var masterNotification = m_AllMessages.FirstOrDefault(n => n.Id == id);
				if (masterNotification != null)
					masterNotification.IsDeleted = true;

				// update the UI instantly
				var notificationForNotificationsTab = NotificationsForNotificationsTab.FirstOrDefault(i => i.Id == id);

				if (notificationForNotificationsTab != null)
				{
					NotificationsForNotificationsTab.Remove(notificationForNotificationsTab);
				}

				var notificationForProfileScreen = NotificationsForProfileScreen.FirstOrDefault(i => i.Id == id);

				if (notificationForProfileScreen != null)
				{
					NotificationsForProfileScreen.Remove(notificationForProfileScreen);
				}

				//Don't show deleted notification on downline member page.
				var notificationForDownlineMember = NotificationsForDownlineMember.FirstOrDefault(i => i.Id == id);

				if (notificationForDownlineMember != null)
				{
					NotificationsForDownlineMember.Remove(notificationForDownlineMember);
				}

			});
		}

		async Task EmailDownlineMemberAsync(SingleNotificationViewModel notification)
		{
			await Task.Delay(0);
			
			if (Settings.IsShadowing)
			{
				return;
			}

			if (notification.Id == -1)
			{
				return;
			}

			var memberId = notification.MemberId;
			if (memberId == m_MemberViewModel.CurrentDownlineMember.MemberId)
			{
				if (m_MemberViewModel.CurrentDownlineMember.SendEmail.CanExecute(null))
					m_MemberViewModel.CurrentDownlineMember.SendEmail.Execute(null);

				return;
			}

			if (m_MemberViewModel.SendEmailToDownlineMember.CanExecute(memberId))
				m_MemberViewModel.SendEmailToDownlineMember.Execute(memberId);
		}

		/// <summary>
		/// A parent filter is never toggled itself: it navigates and loads its direct children into
		/// SubcategoryFilters.
		/// </summary>
		async Task FilterSelectedAsync(FilterDisplayViewModel filter)
		{
			await Task.Delay(0);
			if (filter.IsParent)
			{
				MessagingService.Current.SendMessage("navigate_filter_subpage");

				var subcategories = m_AllFilters
					.Where(f => f.HasParent && f.ParentCategoryId == filter.CategoryId);

				SubcategoryFilters.ReplaceRange(subcategories);
				return;
			}

			var newDisplayCategoryInList = !filter.DisplayCategoryInList;

			filter.DisplayCategoryInList = newDisplayCategoryInList;

			// The key is the one GetFilters and IsSelectedSubcategory read, and there a missing
			// key means selected.
			Settings.AddOrUpdateValue("filter_" + filter.CategoryId, newDisplayCategoryInList);

			// The parent's count of selected subcategories, counted as GetFilters counts it, and
			// the subtitle follow the choice at once.
			foreach (var parent in m_AllFilters.Where(f => f.IsParent && f.CategoryId == filter.ParentCategoryId))
				parent.SubcategoryBlurb = string.Format(Strings.subcategories_selected, m_Categories.Count(c => IsSelectedSubcategory(c, parent.CategoryId)));
			UpdateSubtitle();
		}

		/// <summary>
		/// Only active categories become rows. Parents use a fixed icon name while other categories
		/// use a category image URL, and both are mapped to an embedded icon file. ToList fixes the
		/// blurbs at build time; for example, a parent 10 with subcategories 11, 12 and 13 where
		/// only 12 is unselected shows a count of 2.
		/// </summary>
		IEnumerable<FilterDisplayViewModel> GetFilters(List<FidoCategory> categories)
		{
			return
				categories.Where(c => c.IsActive)
					.Select(category => {
						var id = category.Id;
						var imageUrl = category.IsParent ? "a280_category_all" : Settings.CurrentBaseUrl + "Image/GetCategoryImage?categoryId=" + id + "&categoryImageType=1";
						var imagePath = MessageIconsHelper.GetEmbeddedIconsFilename(imageUrl);
						var name = category.Description;
						var displayViewModel = new FilterDisplayViewModel
						{
							CategoryId = id,
							CategoryImagePath = imagePath,
							CategoryName = name,
							DisplayCategoryInList = Settings.GetValueOrDefault("filter_" + id, true),
							HasParent = category.HasParent,
							IsParent = category.IsParent,
							ParentCategoryId = category.ParentCategoryId
						};

						if(displayViewModel.IsParent)
						{
							var count = categories.Count(c => IsSelectedSubcategory(c, displayViewModel.CategoryId));
							displayViewModel.SubcategoryBlurb = string.Format(Strings.subcategories_selected, count);
						}
						return displayViewModel;
					})
					.ToList();
		}

		/// <summary>
		/// A subcategory counts as selected unless its "filter_" setting holds false.
		/// </summary>
		bool IsSelectedSubcategory(FidoCategory c, int parentCategoryId)
		{
			return c.HasParent && c.ParentCategoryId == parentCategoryId && Settings.GetValueOrDefault("filter_" + c.Id, true);
		}

		/// <summary>
		/// Makes a non-interactive row: Id, MemberId and CategoryId are -1 and IsPlaceholder is
		/// true, and the icon name is stored in CategoryImageUrl. A null or empty icon becomes
		/// "no_messages". The three known icon names use the navigation text color, and any other
		/// name uses the focus color.
		/// </summary>
		SingleNotificationViewModel GetMessageForEmptyList(string message, string icon_to_use)
		{
			var color = (Color)Application.Current.Resources["FocusText280"];

			if (string.IsNullOrEmpty(icon_to_use))
				icon_to_use = "no_messages";

			if (icon_to_use == "last_message" || icon_to_use == "no_messages" || icon_to_use == "filters_applied")
				color = (Color)Application.Current.Resources["NavigationText280"];

			return new SingleNotificationViewModel
			{
				CategoryId = -1,
				FormattedNotificationText = new FormattedString
				{
					Spans = {
						new Span
						{
							BackgroundColor = Color.Transparent,
							Text = message,
							FontSize = 16,
							ForegroundColor = color
						}
					}
				},
				Id = -1,
				IsPlaceholder = true,
				MemberId = -1,
				MemberName = string.Empty,
				UserImageUrl = string.Empty,
				CategoryImageUrl = icon_to_use
			};
		}

		/// <summary>
		/// TokenString has the form "name:value|name:value", and each group is split at its first
		/// colon only, so "[RN]:Ann|[T]:a:b" gives ("[RN]", "Ann") and ("[T]", "a:b"). A group with
		/// no colon makes token[1] throw; that exception is logged and no tokens are returned.
		/// </summary>
		List<Token> GetTokens(MemberNotificationMessage message)
		{
			try
			{
				var s = message.TokenString;
				if (string.IsNullOrWhiteSpace(s))
					return new List<Token>();

				var tokenGroups = s.Split(new[] {"|"}, StringSplitOptions.None);
				return tokenGroups.Select(tokenGroup => tokenGroup.Split(new[] {':'}, 2)).Select(token => new Token(token[0], token[1])).ToList();
			}
			catch (Exception ex)
			{
				ErrorHandler.LogException(ex);
				return new List<Token>();
			}
		}

		async Task LoadNotificationsAsync()
		{
			try
			{
				// An early return still passes through finally, which clears IsBusy.
				if (!NeedsToRefresh(TimeSpan.FromSeconds(10)))
					return;

				Xamarin.Forms.Device.BeginInvokeOnMainThread(() => IsBusy = true);
				var goBackDate = DateTime.UtcNow.Subtract(TimeSpan.FromDays(31));
				// The en-us culture gives the date the US month/day layout whatever the device
				// culture is.
				var url = "Notification/GetMessages?date=" + goBackDate.ToString(new CultureInfo("en-us"));
				var finalList = new List<MemberNotificationMessage>();
				// Filters load first because SetupNotificationCollections uses m_AllFilters to
				// pick the rows for the tab.
				await UpdateFiltersAsync();
				// Old records are deleted before the store is read, so they are not merged back
				// in. The result is ignored.
				await RemoveOldNotifications();
				var messagesFromServer = await m_HttpHelper.GetAsync<List<MemberNotificationMessage>>(url, "LoadNotificationsAsync", true);
				var messagesFromData = await m_Manager.GetItemsAsync<MemberNotificationMessage>();
				Settings.AddOrUpdateValue(LastNotificationsSyncDateKey, DateTime.UtcNow);
				finalList.AddRange(messagesFromData ?? new List<MemberNotificationMessage>());
				// A server message is added only when its MemberNotificationMessageId is not
				// already stored, so the stored copy and its local IsDeleted flag win; with stored
				// ids {5, 7} and server ids {5, 8}, only 8 is added.
				var newMessages = (messagesFromServer?.Where(m => finalList.All(fm => fm.MemberNotificationMessageId != m.MemberNotificationMessageId)).ToList() ?? new List<MemberNotificationMessage>());
				// The country rule is applied only to the newly fetched messages.
				newMessages = RemoveCountryOmittedMessages(newMessages);
				finalList.AddRange(newMessages);
				var resultsAreValid = !finalList.IsEmpty();
				if (resultsAreValid)
				{
					// resultsAreValid stays true only when AddOrUpdateItemsAsync returns false. In
					// that case the table is emptied and recreated, the sync date is dropped, and
					// the lists are built from the merged list in memory; otherwise they are
					// rebuilt from the store.
					resultsAreValid = !(await m_Manager.AddOrUpdateItemsAsync(finalList));
				}
				if (resultsAreValid)
				{
					await m_Manager.DeleteAllAsync<MemberNotificationMessage>();
					await m_Manager.CreateTableAsync<MemberNotificationMessage>();
					Settings.Remove(LastNotificationsSyncDateKey);
					SetupNotificationCollections(finalList);
					return;
				}
				await SetupNotificationCollectionsAsync();
			}
			catch (Exception ex)
			{
				// Error rows go only into lists that are empty, so notifications already shown
				// stay visible.
				SetupErrorMessages();
				ErrorHandler.LogException(ex);
			}
			finally
			{
				Xamarin.Forms.Device.BeginInvokeOnMainThread(() => IsBusy = false);
			}
		}

		/// <summary>
		/// Shows the member's non-deleted messages from the master list, then asks the member view
		/// model to load that member.
		/// </summary>
		async Task MemberSelectedAsync(SingleNotificationViewModel model)
		{
			await Task.Delay(0);
			try
			{
				var messages = m_AllMessages.Where(m => m.MemberId == model.MemberId && !m.IsDeleted);
				NotificationsForDownlineMember.ReplaceRange(messages.ToList());
				if (m_MemberViewModel.LoadDownlineMemberData.CanExecute(model))
					m_MemberViewModel.LoadDownlineMemberData.Execute(model);
			}
			catch (Exception ex)
			{
				ErrorHandler.LogException(ex);
				MessagingUtils.SendAlert(Strings.error, Strings.server_error);
			}
		}

		async Task MoveToMemberProfileAsync(SingleNotificationViewModel model)
		{
			await MemberSelectedAsync(model);
		}

		/// <summary>
		/// Uses a shorter 5-second threshold. When no reload is due, the existing view models are
		/// filtered again instead of being rebuilt.
		/// </summary>
		async Task ReloadMainProfileAsync()
		{
			Title = Strings.team_notifications.ToUpper();
			if (m_MemberViewModel.LoadSignedInMemberData.CanExecute(null))
				m_MemberViewModel.LoadSignedInMemberData.Execute(null);
			if (NeedsToRefresh(TimeSpan.FromSeconds(5)))
				await LoadNotificationsAsync();
			else
				SetupNotificationCollections(null, true);
		}

		/// <summary>
		/// Removes Team Builders Club messages from the given list itself, for countries where that
		/// section is hidden, and returns the same list.
		/// </summary>
		List<MemberNotificationMessage> RemoveCountryOmittedMessages(List<MemberNotificationMessage> messages)
		{
			if (!ProfileSectionDisplayHelper.ShouldShowTeamBuildersClub(Settings.CountryCode))
			{
				messages?.RemoveAll(c => c.CategoryId == Settings?.TeamBuildersClubCategoryId);
				return messages;
			}
			else
			{
				return messages;
			}
		}

		/// <summary>
		/// Returns true when nothing is old enough to delete, and otherwise whatever
		/// DeleteItemsAsync returns.
		/// </summary>
		async Task<bool> RemoveOldNotifications()
		{
			var existing = await m_Manager.GetItemsAsync<MemberNotificationMessage>();

			var messages = existing.Where(IsTooOld).ToList();

			if (!messages.Any())
			{
				return true;
			}

			return await m_Manager.DeleteItemsAsync(messages);
		}

		/// <summary>
		/// Only messages whose TokenizedText is still blank are processed, so text built earlier is
		/// kept. Each token name is replaced literally; "[RN] joined" with token [RN]:Ann becomes
		/// "Ann joined", and ReferencedMemberName becomes "Ann", or empty when there is no [RN]
		/// token.
		/// </summary>
		void ReplaceMessageTokens(IEnumerable<MemberNotificationMessage> messages)
		{
			var validMessages = messages.Where(m => m.TokenizedText.IsBlank());

			foreach (var message in validMessages)
			{
				var replacement = message.Text ?? "";

				var tokens = GetTokens(message);
				foreach (var token in tokens)
				{
					replacement = replacement.Replace(token.Name, token.Value);
				}

				message.TokenizedText = replacement;
				message.ReferencedMemberName = tokens.FirstOrDefault(n => n.Name == Rn)?.Value ?? string.Empty;
			}
		}

		/// <summary>
		/// Mirrors ClearAllFiltersAsync for unselected rows, but from the main page it walks
		/// TopLevelFilters, so subcategories and country-hidden categories are not flipped there.
		/// </summary>
		async Task SelectAllFiltersAsync(bool isFromSubcategoryPage)
		{
			if (!isFromSubcategoryPage)
			{
				foreach (var filter in TopLevelFilters.Where(f => !f.DisplayCategoryInList && !f.IsParent))
				{
					await FilterSelectedAsync(filter);
				}
			}
			else
			{
				foreach (var filter in SubcategoryFilters.Where(f => !f.DisplayCategoryInList && !f.IsParent))
				{
					await FilterSelectedAsync(filter);
				}
			}
		}

		/// <summary>
		/// Uses Replace on the collection so the single error row is the only item.
		/// </summary>
		void SetupErrorMessages()
		{
			if (NotificationsForNotificationsTab.IsEmpty())
			{
				NotificationsForNotificationsTab.Replace(GetMessageForEmptyList(Strings.server_error, "no_messages"));
			}
			if (NotificationsForProfileScreen.IsEmpty())
			{
				NotificationsForProfileScreen.Replace(GetMessageForEmptyList(Strings.server_error, "no_messages"));
			}
		}

		void SetupNotificationCollections(List<MemberNotificationMessage> messages, bool useExisting = false)
		{
			// With useExisting the already built view models are reused, and messages may then be
			// null. A rebuild happens anyway when nothing is loaded yet; with no messages given it
			// starts from none, as the loaded list was empty.
			if (!useExisting || !m_AllMessages.Any())
			{
				messages = messages ?? new List<MemberNotificationMessage>();
				ReplaceMessageTokens(messages);

				messages =
					messages.OrderByDescending(m => m.UpdatedDate)
						.ToList();

				m_AllMessages.ReplaceRange(messages.Select(BuildSingleNotificationViewModel));

				// TestingId is the row's position in the date-sorted master list.
				for (var i = 0; i < m_AllMessages.Count; i++)
					m_AllMessages[i].TestingId = i;
			}

            // A message reaches the tab only if a selected non-parent filter has its category, so
            // a message whose category has no filter row is never shown there.
            var notificationsForNotificationsTab = m_AllMessages.Where (m => !m.IsDeleted &&
                                                                             m_AllFilters.Any (f => f.DisplayCategoryInList && 
                                                                                               !f.IsParent && 
                                                                                               f.CategoryId == m.CategoryId)
                                                                     
                                                                    ).ToList ();

			if (!notificationsForNotificationsTab.IsEmpty())
			{
				foreach (var notification in notificationsForNotificationsTab)
				{
					notification.IsForNotificationsTab = true;
				}

				NotificationsForNotificationsTab.ReplaceRange(notificationsForNotificationsTab);
				// A "filters applied" header row goes first whenever any filter is unselected, and
				// a "last message" row always closes the list.
				if (m_AllFilters.Any (f=>!f.DisplayCategoryInList))
					NotificationsForNotificationsTab.Insert(0, GetMessageForEmptyList(Strings.filters_applied, "filters_applied"));

				NotificationsForNotificationsTab.Add(GetMessageForEmptyList(Strings.last_message, "last_message"));
			}
			else
			{
				// The empty-tab text tells apart "everything is filtered out" from "there are no
				// messages at all".
				if(m_AllFilters.Any (f=>!f.DisplayCategoryInList) && m_AllMessages.Any())
					NotificationsForNotificationsTab.Replace(GetMessageForEmptyList(Strings.no_messages_due_to_filters, "no_messages"));
				else
					NotificationsForNotificationsTab.Replace(GetMessageForEmptyList(Strings.no_downline_messages, "no_messages"));
			}

			// The profile list shows notifications about the signed-in member and ignores the
			// category filters.
			var notificationsForProfileScreen =
				m_AllMessages.Where(m => m.MemberId == Settings.MemberId && !m.IsDeleted).ToList();

			if (!notificationsForProfileScreen.IsEmpty())
				NotificationsForProfileScreen.ReplaceRange(notificationsForProfileScreen);
			else
				NotificationsForProfileScreen.Replace(GetMessageForEmptyList(Strings.no_personal_messages, "no_messages"));
		}

		/// <summary>
		/// Rebuilds from the store only, with no server call; the filter commands use this after
		/// each change.
		/// </summary>
		async Task SetupNotificationCollectionsAsync()
		{
			try
			{
				var messages = await m_Manager.GetItemsAsync<MemberNotificationMessage>();

				SetupNotificationCollections(messages ?? new List<MemberNotificationMessage>());
			}
			catch (Exception ex)
			{
				SetupErrorMessages();
				ErrorHandler.LogException(ex);
			}
		}

		/// <summary>
		/// Placeholders and shadowing get no menu. The receiver of the "choice" message shows Share
		/// plus a destructive Delete option and passes the picked string back through OnCompleted.
		/// </summary>
		async Task ShowMenuAsync(SingleNotificationViewModel model)
		{
			await Task.Delay(0);
			if (Settings.IsShadowing || model.IsPlaceholder)
			{
				return;
			}

			var choice = new MessagingServiceChoice
			{
				Cancel = Strings.cancel,
				Destruction = Strings.delete,
				Items = new[] { "Share" },
				OnCompleted = s => ActOnChoice(model, s),
				Title = Strings.actions.ToUpper()
			};

			MessagingService.Current.SendMessage("choice", choice);
		}

		/// <summary>
		/// Notifications about downline members get the same menu through ShowMenuAsync; the
		/// signed-in member's own notifications build an identical choice here.
		/// </summary>
		async Task ShowPersonalMenuAsync(SingleNotificationViewModel model)
		{
			await Task.Delay(0);
			if (Settings.IsShadowing || model.IsPlaceholder)
			{
				return;
			}

			if (model.IsForDownlineMember)
			{
				await ShowMenuAsync(model);
				return;
			}

			var choice = new MessagingServiceChoice
			{
				Cancel = Strings.cancel,
				Destruction = Strings.delete,
				Items = new[] { "Share" },
				OnCompleted = s => ActOnChoice(model, s),
				Title = Strings.actions.ToUpper()
			};

			MessagingService.Current.SendMessage("choice", choice);
		}

		async Task TextDownlineMemberAsync(SingleNotificationViewModel notification)
		{
			await Task.Delay(0);
			if (Settings.IsShadowing)
			{
				return;
			}

			// Same guards and dispatch as CallDownlineMemberAsync, using the SMS commands.
			if (notification.Id == -1)
			{
				return;
			}

			var memberId = notification.MemberId;

			if (memberId == m_MemberViewModel.CurrentDownlineMember.MemberId)
			{
				if (m_MemberViewModel.CurrentDownlineMember.SendSms.CanExecute(null))
					m_MemberViewModel.CurrentDownlineMember.SendSms.Execute(null);

				return;
			}

			if (m_MemberViewModel.SendSmsToDownlineMember.CanExecute(memberId))
				m_MemberViewModel.SendSmsToDownlineMember.Execute(memberId);
		}

		async Task UpdateFiltersAsync()
		{
			// if we don't have any data for filters yet or the data is stale
			if (m_AllFilters.IsEmpty() || NeedsToRefresh(TimeSpan.FromDays(1)))
			{
				List<FidoCategory> categories;
				try
				{

					// The fixed lastUpdated value asks for the whole category list.
					categories = await m_HttpHelper.GetAsync<List<FidoCategory>>("Cache/GetCategoriesWithParents?lastUpdated=1/1/1999", "UpdateFiltersAsync", true);

				}
				catch (Exception ex)
				{
					ErrorHandler.LogException(ex);
					MessagingUtils.SendAlert(Strings.error, Strings.server_error);
					// After a failed fetch the user gets an alert and the filters stay unchanged.
					return;
				}
				
				// A null or empty reply keeps the previous filters and m_Categories.
				if (categories?.Count > 0)
				{
					m_Categories = categories;
					m_AllFilters.Clear();
					m_AllFilters.AddRange(GetFilters(categories), NotifyCollectionChangedAction.Add);
				}
			}

			UpdateSubtitle();

			// Subcategories appear only on their parent's subpage, and categories hidden for the
			// member's country are left out of the top level, though they stay in m_AllFilters.
			var topLevelCategories =
				m_AllFilters.Where(c => !c.HasParent).ToList();

			if (!ProfileSectionDisplayHelper.ShouldShowDoublePibs(Settings.CountryCode))
				topLevelCategories.RemoveAll(c => c.CategoryId == Settings.DoublePibCategoryId);

			if (!ProfileSectionDisplayHelper.ShouldShowTeamBuildersClub(Settings.CountryCode))
				topLevelCategories.RemoveAll(c => c.CategoryId == Settings.TeamBuildersClubCategoryId);

			TopLevelFilters.ReplaceRange(topLevelCategories);
		}

		void UpdateSubtitle()
		{
			// Shows Strings.all only when every row, parents included, is selected; an empty
			// filter list also counts as all.
			Subtitle = m_AllFilters.All(f => f.DisplayCategoryInList) ? Strings.all : Strings.filter_applied;
		}
	}
}
