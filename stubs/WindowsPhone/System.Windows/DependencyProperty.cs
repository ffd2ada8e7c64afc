// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.DependencyProperty.
using System.Collections.Generic;

namespace System.Windows
{
    public partial class DependencyProperty
    {
        public static readonly object UnsetValue = new object();

        static readonly Dictionary<Type, Dictionary<string, DependencyProperty>> registry = new Dictionary<Type, Dictionary<string, DependencyProperty>>();

        internal string Name { get; private set; }
        internal Type PropertyType { get; private set; }
        internal Type OwnerType { get; private set; }
        internal PropertyMetadata Metadata { get; private set; }
        internal bool IsAttached { get; private set; }
        internal bool Inherits { get; set; }

        DependencyProperty() { }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            return Make(name, propertyType, ownerType, typeMetadata, false);
        }

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            return Make(name, propertyType, ownerType, defaultMetadata, true);
        }

        static DependencyProperty Make(string name, Type propertyType, Type ownerType, PropertyMetadata metadata, bool attached)
        {
            var dp = new DependencyProperty { Name = name, PropertyType = propertyType, OwnerType = ownerType, Metadata = metadata ?? new PropertyMetadata(null), IsAttached = attached };
            dp.Metadata.DefaultValue = dp.Coerce(dp.Metadata.DefaultValue);
            lock (registry)
            {
                Dictionary<string, DependencyProperty> byName;
                if (!registry.TryGetValue(ownerType, out byName)) registry[ownerType] = byName = new Dictionary<string, DependencyProperty>();
                byName[name] = dp;
            }
            return dp;
        }

        /// <summary>Finds a property registered by the type or one of its bases (used by the XAML loader).</summary>
        internal static DependencyProperty Find(Type ownerType, string name)
        {
            for (var t = ownerType; t != null; t = t.BaseType)
            {
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                lock (registry)
                {
                    Dictionary<string, DependencyProperty> byName;
                    DependencyProperty dp;
                    if (registry.TryGetValue(t, out byName) && byName.TryGetValue(name, out dp)) return dp;
                }
            }
            return null;
        }

        internal object GetDefaultValue()
        {
            var v = Metadata.DefaultValue;
            if (v == null && PropertyType.IsValueType && Nullable.GetUnderlyingType(PropertyType) == null)
                return Activator.CreateInstance(PropertyType);
            return v;
        }

        /// <summary>Makes a value fit the property's type where a plain conversion does it (numbers, enums, strings).</summary>
        internal object Coerce(object value)
        {
            if (value == null || value == UnsetValue || PropertyType.IsInstanceOfType(value)) return value;
            var target = Nullable.GetUnderlyingType(PropertyType) ?? PropertyType;
            try
            {
                if (target.IsEnum)
                {
                    if (value is string s) return Enum.Parse(target, s, true);
                    return Enum.ToObject(target, value);
                }
                if (target == typeof(string)) return value.ToString();
                if (target == typeof(object)) return value;
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
                    return Convert.ChangeType(value, target, Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception) { }
            return value;
        }

        public override string ToString() { return OwnerType.Name + "." + Name; }
    }
}
