/*
 * Creates and clears the app's local tables through an IDataManager, and creates them only when
 * the permission helper allows it. CreateTablesAsync runs when this singleton is first activated
 * (see AppInitializer), DeleteTablesAsync backs Teardown, and DropDatabaseAsync passes straight
 * through to the manager. Every table call is awaited in turn, so the calls never overlap.
 */
using FormsToolkit;
using ZennoRel.Localization;
using ZennoRel.Portable.Device;
using ZennoRel.Portable.Interfaces;
using ZennoRel.Portable.Membership;
using ZennoRel.Portable.Messaging;
using ZennoRel.Portable.Notification;
using ZennoRel.Portable.Settings;
using System.Threading.Tasks;

namespace ZennoRel.Portable.Helpers
{
	public class DataManagerHelper : IDataManagerHelper
	{
		readonly IDataManager m_Manager;
		readonly IPermissionsHelper m_PermissionsHelper;

		public DataManagerHelper(IDataManager manager, IPermissionsHelper permissionsHelper)
		{
			m_PermissionsHelper = permissionsHelper;
			m_Manager = manager;
        }

		public async Task<bool> CreateTablesAsync()
		{
			// Without critical permissions no table is created: the error-page message is sent
			// with the localized text and false is returned.
			if (!await m_PermissionsHelper.HasCriticalPermissions())
			{
			    MessagingService.Current.SendMessage("navigate_to_error_page", Strings.permissions_denied_error);
				return false;
			}
			// Each call finishes before the next one starts, and a false result does not stop the
			// later calls; the && below only combines the results afterward.
			var cache = await m_Manager.CreateTableAsync<CategoryCacheInfo>();
			var device = await m_Manager.CreateTableAsync<DeviceRegistration>();
			var feature = await m_Manager.CreateTableAsync<FeaturedTileCacheInfo>();
			var settings = await m_Manager.CreateTableAsync<FidoMemberSetting>();
			var message = await m_Manager.CreateTableAsync<MemberNotificationMessage>();
			var actions = await m_Manager.CreateTableAsync<NotificationAction>();
			var parents = await m_Manager.CreateTableAsync<ParentCategoryCacheInfo>();
            
            return cache && device && feature && settings && message && actions && parents;
		}

		public async Task<bool> DeleteTablesAsync()
		{
			// Also covers FidoBelsatorMember and FidoMemberContactInfo, so nine types are handled.
			// As above, every call runs before the results are combined, so true means each call
			// returned true.
			var cache = await m_Manager.DeleteAllAsync<CategoryCacheInfo>();
			var device = await m_Manager.DeleteAllAsync<DeviceRegistration>();
			var feature = await m_Manager.DeleteAllAsync<FeaturedTileCacheInfo>();
			var member = await m_Manager.DeleteAllAsync<FidoBelsatorMember>();
			var contact = await m_Manager.DeleteAllAsync<FidoMemberContactInfo>();
			var settings = await m_Manager.DeleteAllAsync<FidoMemberSetting>();
			var message = await m_Manager.DeleteAllAsync<MemberNotificationMessage>();
			var actions = await m_Manager.DeleteAllAsync<NotificationAction>();
			var parents = await m_Manager.DeleteAllAsync<ParentCategoryCacheInfo>();

			return cache && device && feature && member && contact && settings && message && actions && parents;
		}

		public async Task<bool> DropDatabaseAsync()
		{
			return await m_Manager.DropDatabaseAsync();
		}

		/// <summary>
		/// async void: the caller gets control back before the deletes finish, and the boolean
		/// result is discarded.
		/// </summary>
		public async void Teardown()
		{
			await DeleteTablesAsync();
		}
	}
}
