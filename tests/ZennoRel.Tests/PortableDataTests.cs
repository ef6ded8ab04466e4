/*
 * Runs ZennoRelSqLiteManager against a real database file. xUnit builds a new instance for each
 * test, so each test gets its own temp folder. FolderFiles resolves every file name inside that
 * folder, and Dispose deletes the folder afterwards, ignoring an IOException if a file is still
 * held.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using ZennoRel.Portable.Data;
using ZennoRel.Portable.Interfaces;
using ZennoRel.Portable.Messaging;

namespace ZennoRel.Tests
{
	/// <summary>
	/// ZennoRelSqLiteManager on a real SQLite file in a temp folder of its own.
	/// </summary>
	public class PortableDataTests : IDisposable
	{
		/// <summary>
		/// Keeps the database in the test's folder, as the platform keeps it in the app's folder.
		/// </summary>
		sealed class FolderFiles : IFileHelper
		{
			readonly string m_Folder;

			public FolderFiles(string folder) { m_Folder = folder; }

			/// <summary>
			/// Gives false when the file is absent and true once it has been deleted.
			/// </summary>
			public Task<bool> DeleteFileAsync(string fileName)
			{
				var path = GetLocalFilePath(fileName);
				if (!File.Exists(path)) return Task.FromResult(false);
				File.Delete(path);
				return Task.FromResult(true);
			}

			public string GetImageFilePath(string fileName) => GetLocalFilePath(fileName);

			public string GetLocalFilePath(string fileName) => Path.Combine(m_Folder, fileName);

			public Task SaveImageAsync(byte[] bytes, string fileName)
			{
				File.WriteAllBytes(GetLocalFilePath(fileName), bytes);
				return Task.CompletedTask;
			}
		}

		readonly string m_Folder = Directory.CreateTempSubdirectory("zennorel-data-").FullName;
		readonly ZennoRelSqLiteManager m_Manager;

		public PortableDataTests()
		{
			m_Manager = new ZennoRelSqLiteManager(new FolderFiles(m_Folder));
		}

		public void Dispose()
		{
			try { Directory.Delete(m_Folder, true); } catch (IOException) { }
		}

		static MemberNotificationMessage Message(long messageId, string text) =>
			new MemberNotificationMessage { MemberNotificationMessageId = messageId, Text = text, UpdatedDate = DateTime.UtcNow };

		[Fact]
		public async Task ABatchOfNewRows_KeepsEveryRowWithItsOwnId_AndAKnownIdIsReplaced()
		{
			// Three new rows go in one call, none of them with an Id set yet.
			Assert.True(await m_Manager.AddOrUpdateItemsAsync(new[] { Message(1, "a"), Message(2, "b"), Message(3, "c") }));

			var stored = await m_Manager.GetItemsAsync<MemberNotificationMessage>();
			Assert.Equal(new long[] { 1, 2, 3 }, stored.Select(m => m.MemberNotificationMessageId).OrderBy(i => i));
			// Three distinct Ids show that each row got its own key rather than sharing one.
			Assert.Equal(3, stored.Select(m => m.Id).Distinct().Count());

			var second = stored.Single(m => m.MemberNotificationMessageId == 2);
			second.IsDeleted = true;
			// second carries its stored Id, so this call replaces that row: the count stays 3 and
			// the row read back has IsDeleted set.
			Assert.True(await m_Manager.AddOrUpdateItemAsync(second));

			Assert.Equal(3, (await m_Manager.GetItemsAsync<MemberNotificationMessage>()).Count);
			Assert.True((await m_Manager.GetItemAsync<MemberNotificationMessage>(second.Id)).IsDeleted);
		}

		[Fact]
		public async Task DeletingAnUnknownRow_GivesFalse()
		{
			await m_Manager.AddOrUpdateItemAsync(Message(1, "a"));

			// Id 999 was never stored, so the delete gives false and the one stored row is still
			// there.
			Assert.False(await m_Manager.DeleteItemAsync(new MemberNotificationMessage { Id = 999 }));
			Assert.Single(await m_Manager.GetItemsAsync<MemberNotificationMessage>());
		}
	}
}
