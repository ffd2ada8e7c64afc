// Stands in for the phone runtime (Windows Phone 7.1 LINQ to SQL mapping).
namespace System.Data.Linq.Mapping
{
    public enum AutoSync
    {
        Default = 0,
        Always = 1,
        Never = 2,
        OnInsert = 3,
        OnUpdate = 4,
    }
}
