// Shared by the tests that run the app in this process: each gets a fresh data folder on DeviceHost (a fresh install)
// and gives the old one back; their "DeviceHost" collection keeps them from running at the same time.
using System;
using System.IO;
using Android.App;

namespace ZennoRel.Tests
{
	public abstract class DataFolderTests : IDisposable
	{
		readonly string m_OldDataFolder = DeviceHost.DataFolder;
		readonly string m_Folder = Directory.CreateTempSubdirectory("zennorel-tests-").FullName;

		protected DataFolderTests()
		{
			DeviceHost.DataFolder = m_Folder;
		}

		public virtual void Dispose()
		{
			DeviceHost.DataFolder = m_OldDataFolder;
			try { Directory.Delete(m_Folder, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
		}
	}
}
