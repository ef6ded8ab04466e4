/*
 * Stores records derived from BaseDataObject in one SQLite file through a single async connection,
 * writing and reading related child objects recursively through SQLiteNetExtensions. Most
 * operations call CreateTableAsync first, so a type needs no setup step before use. Add, create
 * and delete-all catch exceptions and return false, while single delete and both reads let
 * exceptions propagate. Batch writes and batch deletes run inside a transaction, and
 * DropDatabaseAsync deletes the file and closes the connection.
 */
using System.Collections.Generic;
using ZennoRel.Portable.Interfaces;
using ZennoRel.Portable.ViewModels;
using MobileApps.Core.Interfaces;
using SQLite;
using SQLiteNetExtensions.Extensions;
using SQLiteNetExtensionsAsync.Extensions;
using System.Linq;
using System.Threading.Tasks;
using System;
using ZennoRel.Portable.Settings;

namespace ZennoRel.Portable.Data
{
    public class ZennoRelSqLiteManager : IDataManager
    {
        readonly SQLiteAsyncConnection m_Connection;
        readonly IFileHelper m_FileHelper;
        const string FileName = "notifications.db";

        public ZennoRelSqLiteManager(IFileHelper helper)
        {
            m_FileHelper = helper;

            // ReadWrite plus Create opens the file or creates it if it is absent; the final true
            // stores DateTime values as ticks.
            m_Connection = new SQLiteAsyncConnection(m_FileHelper.GetLocalFilePath(FileName), SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create, true);
        }

        public async Task<bool> AddOrUpdateItemAsync<T>(T item) where T : BaseDataObject, new()
        {
            try
            {
                // A failed table creation is swallowed there, so the insert still runs, and if it
                // throws the result is false.
                await CreateTableAsync<T>();
                // Replaces any row that has the same Id and writes child objects recursively.
                await m_Connection.InsertOrReplaceWithChildrenAsync(item, true);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public async Task<bool> AddOrUpdateItemsAsync<T>(IEnumerable<T> items) where T : BaseDataObject, new()
        {
            await Task.Delay(0);
            var success = false;

            await CreateTableAsync<T>();

            // Runs on the synchronous connection inside the transaction; success is captured here
            // and read after the await. If any item throws, Rollback undoes the items this batch
            // has already written and the result is false. An empty list gives true.
            Action<SQLiteConnection> action = c =>
            {
                try
                {
                    foreach (T newItem in items)
                    {
                        c.InsertOrReplaceWithChildren(newItem, true);
                    }
                    success = true;
                }
                catch (Exception)
                {
                    c.Rollback();
                    success = false;
                }
            };

            await m_Connection.RunInTransactionAsync(action);

            return success;
        }

        public async Task<bool> CreateTableAsync<T>() where T : BaseDataObject, new()
        {
            try
            {
                await m_Connection.CreateTableAsync<T>();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public async Task<bool> DeleteAllAsync<T>() where T : BaseDataObject, new()
        {
            try
            {
                // Clears the table by dropping and recreating it, so afterwards the table exists
                // and is empty.
                await m_Connection.DropTableAsync<T>();
                await m_Connection.CreateTableAsync<T>();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public async Task<bool> DeleteItemAsync<T>(T item) where T : BaseDataObject, new()
        {
            await CreateTableAsync<T>();

            // True only if a row with the item's Id was deleted; exceptions propagate to the
            // caller.
            return (await m_Connection.DeleteAsync(item)) > 0;
        }

        public async Task<bool> DeleteItemsAsync<T>(IEnumerable<T> items) where T : BaseDataObject, new()
        {
            await CreateTableAsync<T>();
            var success = false;

            Action<SQLiteConnection> action = c =>
            {
                // Any stops at the first item that deletes no row, so later items are never tried.
                // For example, with items 1, 2 and 3 where 2 is missing, 1 is deleted and then
                // rolled back, and 3 is never tried. Empty input commits and returns true.
                if (items.Any(item => c.Delete(item) <= 0))
                {
                    success = false;
                    c.Rollback();
                }
                else
                {
                    c.Commit();
                    success = true;
                }
            };

            await m_Connection.RunInTransactionAsync(action);

            return success;
        }

        public async Task<bool> DropDatabaseAsync()
        {
            // The result reflects only the file delete, not the close.
            var deleted = await m_FileHelper.DeleteFileAsync(FileName);
            // The open connection would go on using the deleted file; closed after the delete, the
            // next call opens a new one on a new file.
            await m_Connection.CloseAsync();
            return deleted;
        }

        public async Task<T> GetItemAsync<T>(int id) where T : BaseDataObject, new()
        {
            await CreateTableAsync<T>();

            return await m_Connection.GetWithChildrenAsync<T>(id, true);
        }

        public async Task<List<T>> GetItemsAsync<T>() where T : BaseDataObject, new()
        {
            await CreateTableAsync<T>();

            return await m_Connection.GetAllWithChildrenAsync<T>(recursive: true);
        }
    }
}
