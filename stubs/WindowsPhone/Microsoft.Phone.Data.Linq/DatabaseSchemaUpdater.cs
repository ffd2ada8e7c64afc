// Stands in for the phone runtime (Microsoft.Phone.Data.Linq): reads and sets the schema version kept
// in a DataContext's database file.
using System.Data.Linq;

namespace Microsoft.Phone.Data.Linq
{
    public sealed partial class DatabaseSchemaUpdater
    {
        private readonly DataContext context;

        internal DatabaseSchemaUpdater(DataContext context)
        {
            this.context = context;
            DatabaseSchemaVersion = context.SchemaVersion;
        }

        public int DatabaseSchemaVersion { get; set; }

        public void Execute()
        {
            context.SchemaVersion = DatabaseSchemaVersion;
            context.Save();
        }
    }
}
