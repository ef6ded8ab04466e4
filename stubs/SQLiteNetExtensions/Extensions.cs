// Stand-in for SQLiteNetExtensions (WriteOperations) and SQLiteNetExtensionsAsync (WriteOperations/ReadOperations) on
// sqlite-net: the app's tables declare no relationships, so "with children" is the element alone.
// As in the real library, an element whose AutoIncrement key is still 0 is inserted (and gets its
// new key); any other is inserted or replaced.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using SQLite;

namespace SQLiteNetExtensions.Extensions
{
	public static class WriteOperations
	{
		public static void InsertOrReplaceWithChildren(this SQLiteConnection conn, object element, bool recursive = false)
		{
			if (element == null) throw new ArgumentNullException(nameof(element));
			var primaryKey = conn.GetMapping(element.GetType()).PK;
			if (primaryKey != null && primaryKey.IsAutoInc && IsDefault(primaryKey.GetValue(element)))
				conn.Insert(element);
			else
				conn.InsertOrReplace(element);
		}

		static bool IsDefault(object value) =>
			value == null || value.Equals(Activator.CreateInstance(value.GetType()));
	}
}

namespace SQLiteNetExtensionsAsync.Extensions
{
	using SQLiteNetExtensions.Extensions;

	public static class WriteOperations
	{
		public static Task InsertOrReplaceWithChildrenAsync(this SQLiteAsyncConnection conn, object element, bool recursive = false)
		{
			return Locked(conn, c => { c.InsertOrReplaceWithChildren(element, recursive); return true; });
		}

		internal static Task<TResult> Locked<TResult>(SQLiteAsyncConnection conn, Func<SQLiteConnection, TResult> work)
		{
			return Task.Run(() =>
			{
				var connection = conn.GetConnection();
				using (connection.Lock())
					return work(connection);
			});
		}
	}

	public static class ReadOperations
	{
		/// <summary>Throws when no row has that primary key.</summary>
		public static Task<T> GetWithChildrenAsync<T>(this SQLiteAsyncConnection conn, object pk, bool recursive = false) where T : new()
		{
			return WriteOperations.Locked(conn, c => c.Get<T>(pk));
		}

		public static Task<List<T>> GetAllWithChildrenAsync<T>(this SQLiteAsyncConnection conn, Expression<Func<T, bool>> filter = null,
			bool recursive = false) where T : new()
		{
			return WriteOperations.Locked(conn, c => c.Table<T>().ToList());
		}
	}
}
