// Part of the phone runtime stand-in (LINQ to SQL): the [Column] members of an entity type and how
// their values are written to and read from the database file.
using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace System.Data.Linq
{
    internal sealed class EntityColumn
    {
        public string Name;
        public ColumnAttribute Attribute;
        public Type Type;
        public Func<object, object> Get;
        public Action<object, object> Set;
    }

    internal static class EntityColumns
    {
        private static readonly Dictionary<Type, List<EntityColumn>> cache = new Dictionary<Type, List<EntityColumn>>();

        public static List<EntityColumn> Of(Type type)
        {
            lock (cache)
            {
                List<EntityColumn> list;
                if (cache.TryGetValue(type, out list))
                    return list;
                list = new List<EntityColumn>();
                const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (MemberInfo m in t.GetMembers(flags | BindingFlags.DeclaredOnly))
                    {
                        var attr = m.GetCustomAttribute<ColumnAttribute>();
                        // Version columns are skipped, so they are never stored or set; in LINQ to
                        // SQL the database fills them on each submit.
                        if (attr == null || attr.IsVersion || list.Any(c => c.Name == (attr.Name ?? m.Name)))
                            continue;
                        var col = new EntityColumn { Name = attr.Name ?? m.Name, Attribute = attr };
                        MemberInfo target = m;
                        if (!string.IsNullOrEmpty(attr.Storage))
                            target = (MemberInfo)t.GetField(attr.Storage, flags) ?? t.GetProperty(attr.Storage, flags) ?? m;
                        if (target is FieldInfo f)
                        {
                            col.Type = f.FieldType;
                            col.Get = f.GetValue;
                            col.Set = f.SetValue;
                        }
                        else if (target is PropertyInfo p)
                        {
                            col.Type = p.PropertyType;
                            col.Get = o => p.GetValue(o);
                            col.Set = (o, v) => p.SetValue(o, v);
                        }
                        else
                            continue;
                        list.Add(col);
                    }
                }
                cache[type] = list;
                return list;
            }
        }

        public static string ToText(object value)
        {
            if (value == null) return null;
            switch (value)
            {
                case string s: return s;
                case DateTime d: return d.ToString("o", CultureInfo.InvariantCulture);
                case DateTimeOffset d: return d.ToString("o", CultureInfo.InvariantCulture);
                case byte[] b: return Convert.ToBase64String(b);
                case Binary b: return Convert.ToBase64String(b.ToArray());
                case Enum e: return Convert.ToInt64(e, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
                default: return value.ToString();
            }
        }

        public static object FromText(string text, Type type)
        {
            Type t = Nullable.GetUnderlyingType(type) ?? type;
            if (text == null)
                return t.IsValueType && t == type ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return text;
            if (t.IsEnum) return Enum.ToObject(t, long.Parse(text, CultureInfo.InvariantCulture));
            if (t == typeof(DateTime)) return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (t == typeof(DateTimeOffset)) return DateTimeOffset.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (t == typeof(Guid)) return Guid.Parse(text);
            if (t == typeof(byte[])) return Convert.FromBase64String(text);
            if (t == typeof(Binary)) return new Binary(Convert.FromBase64String(text));
            if (t == typeof(bool)) return bool.Parse(text);
            return Convert.ChangeType(text, t, CultureInfo.InvariantCulture);
        }
    }
}
