/*
 * Generic async storage for BaseDataObject records: table creation, single and batch
 * insert-or-update and delete, clearing a table, dropping the whole database, and reading one
 * record by id or all records. Most methods return a bool for success, and the new() constraint
 * lets implementations create instances of T.
 */
using ZennoRel.Portable.Data;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace ZennoRel.Portable.Interfaces
{
    [Preserve(AllMembers = true)]
    public interface IDataManager
    {
        Task<bool> AddOrUpdateItemAsync<T>(T item)
            where T : BaseDataObject, new();

        Task<bool> AddOrUpdateItemsAsync<T>(IEnumerable<T> items)
            where T : BaseDataObject, new();

        Task<bool> CreateTableAsync<T>()
            where T : BaseDataObject, new();

        Task<bool> DeleteAllAsync<T>()
            where T : BaseDataObject, new();

        Task<bool> DeleteItemAsync<T>(T item)
            where T : BaseDataObject, new();

        Task<bool> DeleteItemsAsync<T>(IEnumerable<T> items)
            where T : BaseDataObject, new();

        Task<bool> DropDatabaseAsync();

        Task<T> GetItemAsync<T>(int id)
            where T : BaseDataObject, new();

        Task<List<T>> GetItemsAsync<T>()
            where T : BaseDataObject, new();
    }
}
