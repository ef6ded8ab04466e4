// Stand-in for Plugin.Settings' CrossSettings and its Android implementation (SharedPreferences):
// key/values kept in a JSON file in the device's data folder (settings.json, or <fileName>.json), so
// they survive a restart of the app.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Android.App;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings
{
	public static class CrossSettings
	{
		static readonly Lazy<ISettings> s_Implementation = new Lazy<ISettings>(() => new SettingsImplementation());

		public static ISettings Current => s_Implementation.Value;
	}

	/// <summary>
	/// Takes the types the app stores: string, bool, long, Guid and DateTime (kept as UTC ticks,
	/// read back as UTC). Other types throw ArgumentException. Storing null removes the key.
	/// </summary>
	sealed class SettingsImplementation : ISettings
	{
		sealed class Store
		{
			public DateTime LastWrite;
			public Dictionary<string, string> Values;
		}

		readonly object m_Lock = new object();
		readonly Dictionary<string, Store> m_Stores = new Dictionary<string, Store>();

		public T GetValueOrDefault<T>(string key, T defaultValue = default(T), string fileName = null)
		{
			if (key == null) throw new ArgumentNullException(nameof(key));
			lock (m_Lock)
			{
				if (!Load(fileName).Values.TryGetValue(key, out var text))
					return defaultValue;
				return (T)FromText(text, typeof(T));
			}
		}

		public bool AddOrUpdateValue<T>(string key, T value, string fileName = null)
		{
			if (key == null) throw new ArgumentNullException(nameof(key));
			lock (m_Lock)
			{
				var store = Load(fileName);
				if (value == null)
				{
					if (!store.Values.Remove(key)) return false;
					Save(fileName, store);
					return true;
				}

				var text = ToText(value, typeof(T));
				if (store.Values.TryGetValue(key, out var old) && old == text)
					return false;
				store.Values[key] = text;
				Save(fileName, store);
				return true;
			}
		}

		public void Remove(string key, string fileName = null)
		{
			if (key == null) throw new ArgumentNullException(nameof(key));
			lock (m_Lock)
			{
				var store = Load(fileName);
				if (store.Values.Remove(key))
					Save(fileName, store);
			}
		}

		public void Clear(string fileName = null)
		{
			lock (m_Lock)
			{
				var store = Load(fileName);
				store.Values.Clear();
				Save(fileName, store);
			}
		}

		public bool Contains(string key, string fileName = null)
		{
			if (key == null) throw new ArgumentNullException(nameof(key));
			lock (m_Lock)
				return Load(fileName).Values.ContainsKey(key);
		}

		static string PathOf(string fileName) =>
			Path.Combine(DeviceHost.DataFolder, (string.IsNullOrEmpty(fileName) ? "settings" : fileName) + ".json");

		/// <summary>Reads the file again whenever it changed on disk or the data folder moved.</summary>
		Store Load(string fileName)
		{
			var path = PathOf(fileName);
			var lastWrite = File.Exists(path) ? File.GetLastWriteTimeUtc(path) : DateTime.MinValue;
			if (m_Stores.TryGetValue(path, out var store) && store.LastWrite == lastWrite)
				return store;

			var values = lastWrite == DateTime.MinValue ? null
				: JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path));
			store = new Store { LastWrite = lastWrite, Values = values ?? new Dictionary<string, string>() };
			m_Stores[path] = store;
			return store;
		}

		void Save(string fileName, Store store)
		{
			var path = PathOf(fileName);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			var temp = path + ".tmp";
			File.WriteAllText(temp, JsonConvert.SerializeObject(store.Values, Formatting.Indented));
			if (File.Exists(path)) File.Delete(path);
			File.Move(temp, path);
			store.LastWrite = File.GetLastWriteTimeUtc(path);
		}

		static string ToText(object value, Type type)
		{
			type = Nullable.GetUnderlyingType(type) ?? type;
			if (type == typeof(string)) return (string)value;
			if (type == typeof(DateTime)) return ((DateTime)value).ToUniversalTime().Ticks.ToString(CultureInfo.InvariantCulture);
			if (type == typeof(Guid)) return ((Guid)value).ToString();
			// Of the number types, only long and bool are stored here. Int, float, double and
			// decimal fall through to the ArgumentException below, whereas Plugin.Settings'
			// Android implementation stores them as well.
			if (IsLongOrBool(type)) return Convert.ToString(value, CultureInfo.InvariantCulture);
			throw new ArgumentException("Value of type " + type.Name + " is not supported.");
		}

		static object FromText(string text, Type type)
		{
			type = Nullable.GetUnderlyingType(type) ?? type;
			if (type == typeof(string)) return text;
			if (type == typeof(DateTime)) return new DateTime(long.Parse(text, CultureInfo.InvariantCulture), DateTimeKind.Utc);
			if (type == typeof(Guid)) return Guid.Parse(text);
			if (IsLongOrBool(type)) return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
			throw new ArgumentException("Value of type " + type.Name + " is not supported.");
		}

		static bool IsLongOrBool(Type type) => type == typeof(bool) || type == typeof(long);
	}
}
