// Stands in for the phone runtime (Windows Phone 7.1 LINQ to SQL mapping): marks an entity class.
namespace System.Data.Linq.Mapping
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed partial class TableAttribute : Attribute
    {
        public string Name { get; set; }
    }
}
