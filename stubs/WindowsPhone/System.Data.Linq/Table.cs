// Stands in for the phone runtime (Windows Phone 7.1 LINQ to SQL): a table of a DataContext, kept in
// memory as a list and queried with LINQ; inserts and deletes take effect on SubmitChanges.
using System.Collections;
using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.Json.Nodes;

namespace System.Data.Linq
{
    public sealed partial class Table<TEntity> : IOrderedQueryable<TEntity>, IEntityTable where TEntity : class
    {
        private readonly List<TEntity> rows = new List<TEntity>();
        private readonly List<TEntity> toInsert = new List<TEntity>();
        private readonly List<TEntity> toDelete = new List<TEntity>();
        private long nextIdentity = 1;

        internal Table(DataContext context)
        {
            Context = context;
        }

        public DataContext Context { get; private set; }

        string IEntityTable.Name
        {
            get
            {
                var attr = typeof(TEntity).GetCustomAttribute<TableAttribute>();
                return attr != null && !string.IsNullOrEmpty(attr.Name) ? attr.Name : typeof(TEntity).Name;
            }
        }

        public void InsertOnSubmit(TEntity entity)
        {
            if (entity == null) throw new ArgumentNullException("entity");
            lock (rows)
            {
                toDelete.Remove(entity);
                if (!rows.Contains(entity) && !toInsert.Contains(entity))
                    toInsert.Add(entity);
            }
        }

        public void InsertAllOnSubmit<TSubEntity>(IEnumerable<TSubEntity> entities) where TSubEntity : TEntity
        {
            if (entities == null) throw new ArgumentNullException("entities");
            foreach (TSubEntity e in entities.ToList()) InsertOnSubmit(e);
        }

        public void DeleteOnSubmit(TEntity entity)
        {
            if (entity == null) throw new ArgumentNullException("entity");
            lock (rows)
            {
                if (toInsert.Remove(entity))
                    return;
                if (!rows.Contains(entity))
                    throw new InvalidOperationException("Cannot remove an entity that has not been attached.");
                if (!toDelete.Contains(entity))
                    toDelete.Add(entity);
            }
        }

        public void DeleteAllOnSubmit<TSubEntity>(IEnumerable<TSubEntity> entities) where TSubEntity : TEntity
        {
            if (entities == null) throw new ArgumentNullException("entities");
            foreach (TSubEntity e in entities.ToList()) DeleteOnSubmit(e);
        }

        /// <summary>
        /// An attached entity joins the rows and is written on the next submit even if the database
        /// never held it; LINQ to SQL only tracks it.
        /// </summary>
        public void Attach(TEntity entity)
        {
            if (entity == null) throw new ArgumentNullException("entity");
            lock (rows)
            {
                if (!rows.Contains(entity))
                    rows.Add(entity);
            }
        }

        void IEntityTable.Clear()
        {
            lock (rows)
            {
                rows.Clear();
                toInsert.Clear();
                toDelete.Clear();
                nextIdentity = 1;
            }
        }

        /// <summary>A new row whose (not generated) primary key is already in use fails the whole submit.</summary>
        void IEntityTable.CheckPending()
        {
            lock (rows)
            {
                List<EntityColumn> keys = EntityColumns.Of(typeof(TEntity)).FindAll(c => c.Attribute.IsPrimaryKey && !c.Attribute.IsDbGenerated);
                if (keys.Count == 0) return;
                var used = new HashSet<string>();
                foreach (TEntity e in rows)
                    if (!toDelete.Contains(e)) used.Add(KeyOf(e, keys));
                foreach (TEntity e in toInsert)
                    if (!used.Add(KeyOf(e, keys))) throw new DuplicateKeyException(e);
            }
        }

        private static string KeyOf(TEntity e, List<EntityColumn> keys)
        {
            var parts = new List<string>();
            foreach (EntityColumn c in keys) parts.Add(EntityColumns.ToText(c.Get(e)) ?? "\0");
            return string.Join("\u0001", parts);
        }

        void IEntityTable.ApplyPending()
        {
            lock (rows)
            {
                foreach (TEntity e in toDelete) rows.Remove(e);
                toDelete.Clear();
                List<EntityColumn> columns = EntityColumns.Of(typeof(TEntity));
                foreach (TEntity e in toInsert)
                {
                    foreach (EntityColumn c in columns)
                    {
                        // Every IsDbGenerated column, key or not, takes the next counter value;
                        // the database gives such a column its own IDENTITY or default value.
                        if (c.Attribute.IsDbGenerated)
                        {
                            // identity keys count up and are not reused after a delete
                            c.Set(e, EntityColumns.FromText(nextIdentity.ToString(CultureInfo.InvariantCulture), c.Type));
                            nextIdentity++;
                        }
                    }
                    rows.Add(e);
                }
                toInsert.Clear();
            }
        }

        JsonObject IEntityTable.Save()
        {
            var list = new JsonArray();
            lock (rows)
            {
                List<EntityColumn> columns = EntityColumns.Of(typeof(TEntity));
                foreach (TEntity e in rows)
                {
                    var row = new JsonObject();
                    foreach (EntityColumn c in columns)
                        row[c.Name] = EntityColumns.ToText(c.Get(e));
                    list.Add(row);
                }
                return new JsonObject { ["next"] = nextIdentity, ["rows"] = list };
            }
        }

        void IEntityTable.Load(JsonObject node)
        {
            lock (rows)
            {
                rows.Clear();
                nextIdentity = node["next"] != null ? node["next"].GetValue<long>() : 1;
                List<EntityColumn> columns = EntityColumns.Of(typeof(TEntity));
                if (node["rows"] is JsonArray list)
                {
                    foreach (JsonNode r in list)
                    {
                        var row = (JsonObject)r;
                        var e = (TEntity)Activator.CreateInstance(typeof(TEntity), true);
                        foreach (EntityColumn c in columns)
                        {
                            JsonNode v;
                            if (row.TryGetPropertyValue(c.Name, out v))
                                c.Set(e, EntityColumns.FromText(v == null ? null : v.GetValue<string>(), c.Type));
                        }
                        rows.Add(e);
                    }
                }
            }
        }

        IQueryable IEntityTable.Snapshot()
        {
            lock (rows) return rows.ToList().AsQueryable();
        }

        public IEnumerator<TEntity> GetEnumerator()
        {
            List<TEntity> snapshot;
            lock (rows) snapshot = rows.ToList();
            return snapshot.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        Type IQueryable.ElementType { get { return typeof(TEntity); } }

        Expression IQueryable.Expression { get { return Expression.Constant(this); } }

        IQueryProvider IQueryable.Provider { get { return TableQueryProvider.Instance; } }
    }
}
