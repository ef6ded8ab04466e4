/*
 * Base type for stored records: it is observable and has an auto-increment integer primary key,
 * Id.
 */
using MvvmHelpers;
using SQLite;

namespace ZennoRel.Portable.Data
{
    public class BaseDataObject : ObservableObject
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
    }
}
