// Part of the phone runtime stand-in (LINQ to SQL): what a DataContext asks of each of its tables.
using System.Text.Json.Nodes;

namespace System.Data.Linq
{
    internal interface IEntityTable
    {
        string Name { get; }
        void Clear();
        void CheckPending();
        void ApplyPending();
        JsonObject Save();
        void Load(JsonObject node);
        System.Linq.IQueryable Snapshot();
    }
}
