/*
 * Checks runtime permissions through the Permissions plugin and asks the user only when the
 * platform says no rationale is needed. When a rationale is due, it posts an alert through
 * MessagingService with the given message and reports not granted for that call. Any exception is
 * logged through the IErrorHandler resolved from AppContainer and yields false.
 * HasCriticalPermissions applies this to storage alone.
 */
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using FormsToolkit;
using ZennoRel.Portable.Interfaces;
using ZennoRel.Portable.Setup;
using ZennoRel.Localization;
using MobileApps.Core.Interfaces;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace ZennoRel.Portable.Helpers
{
    public class PermissionsHelper : IPermissionsHelper
    {
        public const string ShowRationalMessageKey = "show_rationale_message";

        public async Task<bool> HasCriticalPermissions()
        {
            return await HasPermission(Permission.Storage, Strings.storage_permission_rationale);
        }

        public async Task<bool> HasPermission(Permission permission, string permissionMessage)
        {
            try
            {
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(permission);

                if (status == PermissionStatus.Granted)
                    return true;

                // Example: a denied permission with a rationale due sends the alert and returns
                // false, since status keeps its checked value; otherwise the platform request's
                // result decides.
                if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(permission))
                {
                    MessagingService.Current.SendMessage("message", new MessagingServiceAlert
                    {
                        Title = Strings.permission_needed.ToUpper(),
                        Message = permissionMessage,
                        Cancel = Strings.ok,
                    });
                }
                else
                {
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { permission });

                    // The indexer throws if the results lack this key; the catch below turns that
                    // into false.
                    status = results[permission];
                }

                return status == PermissionStatus.Granted;
            }
            catch (System.Exception exception)
            {
                AppContainer.Current.Resolve<IErrorHandler>().LogException(exception);

                return false;
            }
        }

        public async Task<bool> HasPermissions(string permissionMessage, params Permission[] permissions)
        {
            try
            {
                // Add throws on a permission listed twice, which the catch turns into false; an
                // empty list makes All true, so the method returns true.
                var statuses = new System.Collections.Generic.Dictionary<Permission, PermissionStatus>();

                foreach (var permission in permissions)
                {
                    var status = await CrossPermissions.Current.CheckPermissionStatusAsync(permission);

                    statuses.Add(permission, status);
                }

                if (statuses.All(s => s.Value == PermissionStatus.Granted))
                    return true;

                var deniedPermissions = statuses.Where(s => s.Value != PermissionStatus.Granted);

                // Only the first non-granted permission decides whether the rationale is shown.
                if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(deniedPermissions.First().Key))
                {
                    MessagingService.Current.SendMessage("message", new MessagingServiceAlert
                    {
                        Title = Strings.permission_needed.ToUpper(),
                        Message = permissionMessage,
                        Cancel = Strings.ok,
                    });
                }
                else
                {
                    // Requests the full list, already granted ones included, and replaces the
                    // checked statuses with the returned results.
                    statuses = await CrossPermissions.Current.RequestPermissionsAsync(permissions);
                }

                // After the rationale alert, statuses still hold the checked values, so the result
                // is false.
                return statuses.All(r => r.Value == PermissionStatus.Granted);
            }
            catch (System.Exception exception)
            {
                AppContainer.Current.Resolve<IErrorHandler>().LogException(exception);

                return false;
            }
        }
    }
}
