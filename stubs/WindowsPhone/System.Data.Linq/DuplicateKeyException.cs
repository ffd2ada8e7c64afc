// Stands in for the phone runtime (Windows Phone 7.1 LINQ to SQL): a row with a primary key already in use.
namespace System.Data.Linq
{
    public partial class DuplicateKeyException : InvalidOperationException
    {
        public DuplicateKeyException(object duplicate) : base("Cannot add an entity with a key that is already in use.")
        {
            Object = duplicate;
        }

        public object Object { get; private set; }
    }
}
