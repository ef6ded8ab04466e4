// Stand-in for FFImageLoading's ImageService: loads image bytes (HTTP through the configured
// HttpClient, or a file) and keeps them in a memory and a disk cache record, keyed by the source,
// that the app can invalidate.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using FFImageLoading.Cache;
using FFImageLoading.Config;

namespace FFImageLoading
{
	public sealed class ImageService
	{
		static readonly Lazy<ImageService> s_Instance = new Lazy<ImageService>(() => new ImageService());

		public static ImageService Instance => s_Instance.Value;

		sealed class DiskEntry
		{
			public byte[] Data;
			public DateTime Expires;
		}

		readonly object m_Lock = new object();
		readonly Dictionary<string, byte[]> m_Memory = new Dictionary<string, byte[]>();
		readonly Dictionary<string, DiskEntry> m_Disk = new Dictionary<string, DiskEntry>();
		Configuration m_Config;
		HttpClient m_OwnClient;

		ImageService() { }

		Configuration Config
		{
			get
			{
				lock (m_Lock)
					return m_Config ?? (m_Config = new Configuration());
			}
		}

		/// <summary>
		/// Replaces the settings; the caches are kept, and so are the HttpClient and the logger set
		/// before where the new settings leave them empty, as in FFImageLoading.
		/// </summary>
		public void Initialize(Configuration configuration)
		{
			if (configuration == null) throw new ArgumentNullException(nameof(configuration));
			lock (m_Lock)
			{
				configuration.HttpClient = configuration.HttpClient ?? m_Config?.HttpClient;
				configuration.Logger = configuration.Logger ?? m_Config?.Logger;
				m_Config = configuration;
			}
		}

		public Task InvalidateCacheEntryAsync(string key, CacheType cacheType)
		{
			if (key == null) throw new ArgumentNullException(nameof(key));
			lock (m_Lock)
			{
				if (cacheType == CacheType.Memory || cacheType == CacheType.All) m_Memory.Remove(key);
				if (cacheType == CacheType.Disk || cacheType == CacheType.All) m_Disk.Remove(key);
			}
			return Task.CompletedTask;
		}

		public Task InvalidateCacheAsync(CacheType cacheType)
		{
			lock (m_Lock)
			{
				if (cacheType == CacheType.Memory || cacheType == CacheType.All) m_Memory.Clear();
				if (cacheType == CacheType.Disk || cacheType == CacheType.All) m_Disk.Clear();
			}
			return Task.CompletedTask;
		}

		/// <summary>
		/// The image's bytes: from memory, else from the disk cache, else loaded (an http(s) URL with
		/// the configured HttpClient, anything else as a file path) and kept in the caches that
		/// cacheType names. A failed load is logged and throws.
		/// </summary>
		public async Task<byte[]> LoadAsync(string source, CacheType cacheType = CacheType.All, CancellationToken cancellationToken = default(CancellationToken))
		{
			if (string.IsNullOrEmpty(source)) throw new ArgumentNullException(nameof(source));
			var useMemory = cacheType == CacheType.Memory || cacheType == CacheType.All;
			var useDisk = cacheType == CacheType.Disk || cacheType == CacheType.All;
			var config = Config;

			lock (m_Lock)
			{
				if (useMemory && m_Memory.TryGetValue(source, out var data))
					return data;
				if (useDisk && m_Disk.TryGetValue(source, out var entry))
				{
					if (entry.Expires > DateTime.UtcNow)
					{
						if (useMemory) m_Memory[source] = entry.Data;
						return entry.Data;
					}
					m_Disk.Remove(source);
				}
			}

			byte[] loaded;
			try
			{
				if (source.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || source.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
				{
					using (var timeout = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
					{
						timeout.CancelAfter(TimeSpan.FromSeconds(config.HttpHeadersTimeout + config.HttpReadTimeout));
						using (var response = await Client(config).GetAsync(source, timeout.Token).ConfigureAwait(false))
						{
							response.EnsureSuccessStatusCode();
							loaded = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
						}
					}
				}
				else
				{
					loaded = File.ReadAllBytes(source);
				}
			}
			catch (Exception ex)
			{
				config.Logger?.Error("Image loading failed: " + source, ex);
				throw;
			}

			lock (m_Lock)
			{
				if (useMemory) m_Memory[source] = loaded;
				if (useDisk) m_Disk[source] = new DiskEntry { Data = loaded, Expires = DateTime.UtcNow + config.DiskCacheDuration };
			}
			if (config.VerboseLogging) config.Logger?.Debug("Image loaded: " + source);
			return loaded;
		}

		HttpClient Client(Configuration config)
		{
			if (config.HttpClient != null) return config.HttpClient;
			lock (m_Lock)
				return m_OwnClient ?? (m_OwnClient = new HttpClient());
		}
	}
}
