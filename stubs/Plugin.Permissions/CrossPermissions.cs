// Stand-in for Plugin.Permissions' CrossPermissions and the Android permission dialog behind it: the
// user on the device allows each request except those named in DeviceHost.DeniedPermissions. The
// answers are kept in the data folder (permissions.txt, "Storage=Granted"), as Android keeps them
// for an installed app.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions
{
	public static class CrossPermissions
	{
		static readonly Lazy<IPermissions> s_Implementation = new Lazy<IPermissions>(() => new DevicePermissions());

		public static IPermissions Current => s_Implementation.Value;
	}

	sealed class DevicePermissions : IPermissions
	{
		readonly object m_Lock = new object();

		static string AnswersPath => Path.Combine(DeviceHost.DataFolder, "permissions.txt");

		/// <summary>Granted when the user allowed it and has not denied it since.</summary>
		public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
		{
			lock (m_Lock)
				return Task.FromResult(Answer(permission) == PermissionStatus.Granted ? PermissionStatus.Granted : PermissionStatus.Denied);
		}

		/// <summary>As on Android: true once the user has denied the permission.</summary>
		public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission)
		{
			lock (m_Lock)
				return Task.FromResult(Answer(permission) == PermissionStatus.Denied);
		}

		public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
		{
			var results = new Dictionary<Permission, PermissionStatus>();
			lock (m_Lock)
			{
				var answers = ReadAnswers();
				foreach (var permission in permissions.Distinct())
				{
					var status = DeviceHost.DeniedPermissions.Contains(permission.ToString()) ? PermissionStatus.Denied : PermissionStatus.Granted;
					answers[permission.ToString()] = status;
					results[permission] = status;
				}
				Directory.CreateDirectory(DeviceHost.DataFolder);
				File.WriteAllLines(AnswersPath, answers.Select(a => a.Key + "=" + a.Value));
			}
			return Task.FromResult(results);
		}

		/// <summary>The user's last answer; a permission denied on the device since counts as Denied.</summary>
		static PermissionStatus Answer(Permission permission)
		{
			if (!ReadAnswers().TryGetValue(permission.ToString(), out var status)) return PermissionStatus.Unknown;
			return DeviceHost.DeniedPermissions.Contains(permission.ToString()) ? PermissionStatus.Denied : status;
		}

		static Dictionary<string, PermissionStatus> ReadAnswers()
		{
			var answers = new Dictionary<string, PermissionStatus>();
			if (!File.Exists(AnswersPath)) return answers;
			foreach (var line in File.ReadAllLines(AnswersPath))
			{
				var parts = line.Split('=');
				if (parts.Length == 2 && Enum.TryParse(parts[1], out PermissionStatus status))
					answers[parts[0]] = status;
			}
			return answers;
		}
	}
}
