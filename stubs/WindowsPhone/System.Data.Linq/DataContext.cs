// Stands in for the phone runtime (Windows Phone 7.1 LINQ to SQL): a DataContext on "isostore:/Name.sdf"
// keeps each Table<T> in memory and writes the rows' [Column] members to that file in isolated storage
// on SubmitChanges; a new DataContext on the same file reads them back.
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace System.Data.Linq
{
    public partial class DataContext : IDisposable
    {
        private static readonly Dictionary<string, object> fileLocks = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        private readonly string fileName;
        private readonly object fileLock;
        private readonly List<IEntityTable> tables = new List<IEntityTable>();

        /// <summary>Schema version kept in the file (DatabaseSchemaUpdater reads and sets it).</summary>
        internal int SchemaVersion;

        public DataContext(string fileOrConnection)
        {
            fileName = ParseFileName(fileOrConnection);
            lock (fileLocks)
            {
                if (!fileLocks.TryGetValue(fileName, out fileLock))
                {
                    fileLock = new object();
                    fileLocks[fileName] = fileLock;
                }
            }
            foreach (FieldInfo field in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                Type t = field.FieldType;
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Table<>))
                {
                    var table = (IEntityTable)Activator.CreateInstance(t, BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { this }, null);
                    tables.Add(table);
                    field.SetValue(this, table);
                }
            }
            // Rows are read only here, so rows that another DataContext submits later are not
            // seen; in LINQ to SQL each query reads the database.
            Load();
        }

        // "Data Source=isostore:/Name.sdf[;...]" or "isostore:/Name.sdf" -> "Name.sdf"
        private static string ParseFileName(string s)
        {
            string source = s ?? "";
            foreach (string part in source.Split(';'))
            {
                int eq = part.IndexOf('=');
                if (eq > 0 && part.Substring(0, eq).Trim().Equals("Data Source", StringComparison.OrdinalIgnoreCase))
                {
                    source = part.Substring(eq + 1).Trim();
                    break;
                }
            }
            if (source.StartsWith("isostore:", StringComparison.OrdinalIgnoreCase))
                source = source.Substring("isostore:".Length);
            return source.TrimStart('/', '\\');
        }

        public bool DatabaseExists()
        {
            lock (fileLock)
            {
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                    return store.FileExists(fileName);
            }
        }

        public void CreateDatabase()
        {
            lock (fileLock)
            {
                if (DatabaseExists())
                    throw new InvalidOperationException("Database already exists: " + fileName);
                SchemaVersion = 0;
                foreach (IEntityTable t in tables) t.Clear();
                Save();
            }
        }

        public void DeleteDatabase()
        {
            lock (fileLock)
            {
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (!store.FileExists(fileName))
                        throw new InvalidOperationException("Database does not exist: " + fileName);
                    store.DeleteFile(fileName);
                }
                SchemaVersion = 0;
                foreach (IEntityTable t in tables) t.Clear();
            }
        }

        public void SubmitChanges()
        {
            lock (fileLock)
            {
                // Only duplicate primary keys are checked here; the database would also reject
                // other constraint breaks, such as NULL in a NOT NULL column.
                foreach (IEntityTable t in tables) t.CheckPending();
                foreach (IEntityTable t in tables) t.ApplyPending();
                Save();
            }
        }

        internal void Save()
        {
            var root = new JsonObject { ["version"] = SchemaVersion };
            var tablesNode = new JsonObject();
            foreach (IEntityTable t in tables)
                tablesNode[t.Name] = t.Save();
            root["tables"] = tablesNode;
            lock (fileLock)
            {
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                using (var stream = store.CreateFile(fileName))
                using (var writer = new StreamWriter(stream))
                    writer.Write(root.ToJsonString());
            }
        }

        private void Load()
        {
            string text = null;
            lock (fileLock)
            {
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (!store.FileExists(fileName))
                        return;
                    using (var stream = store.OpenFile(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    using (var reader = new StreamReader(stream))
                        text = reader.ReadToEnd();
                }
            }
            JsonObject root;
            try { root = JsonNode.Parse(text) as JsonObject; }
            catch (JsonException) { root = null; }
            if (root == null)
                return; // not written by this stand-in: the tables start empty
            SchemaVersion = root["version"] != null ? root["version"].GetValue<int>() : 0;
            var tablesNode = root["tables"] as JsonObject;
            foreach (IEntityTable t in tables)
            {
                if (tablesNode != null && tablesNode[t.Name] is JsonObject node)
                    t.Load(node);
            }
        }

        public void Dispose()
        {
        }
    }
}
