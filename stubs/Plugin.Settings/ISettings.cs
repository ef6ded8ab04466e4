// Stand-in for Plugin.Settings.Abstractions.ISettings (Plugin.Settings 2.x generic API).
namespace Plugin.Settings.Abstractions
{
	public interface ISettings
	{
		T GetValueOrDefault<T>(string key, T defaultValue = default(T), string fileName = null);
		bool AddOrUpdateValue<T>(string key, T value, string fileName = null);
		void Remove(string key, string fileName = null);
		void Clear(string fileName = null);
		bool Contains(string key, string fileName = null);
	}
}
