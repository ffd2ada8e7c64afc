// Stands in for the phone runtime (Microsoft.Phone.Data.Linq): extension methods on DataContext.
using System.Data.Linq;

namespace Microsoft.Phone.Data.Linq
{
    public static partial class Extensions
    {
        public static DatabaseSchemaUpdater CreateDatabaseSchemaUpdater(this DataContext context)
        {
            return new DatabaseSchemaUpdater(context);
        }
    }
}
