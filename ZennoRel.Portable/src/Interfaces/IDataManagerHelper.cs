/*
 * Creates or deletes all tables, drops the database, and releases state through Teardown.
 */
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace ZennoRel.Portable.Interfaces
{
    [Preserve(AllMembers = true)]
    public interface IDataManagerHelper
    {
        Task<bool> CreateTablesAsync();

        Task<bool> DeleteTablesAsync();

        Task<bool> DropDatabaseAsync();

        void Teardown();
    }
}
