// Part of the phone runtime stand-in (Silverlight for Windows Phone 7.1): a settable member of a type as
// the XAML loader sees it: a CLR property, its dependency property, or both.
using System;
using System.Reflection;
using System.Windows;

namespace WindowsPhone.Xaml
{
    internal sealed class Member
    {
        public string Name;
        public PropertyInfo Clr;
        public DependencyProperty Property;

        public Type ValueType { get { return Clr != null ? Clr.PropertyType : Property.PropertyType; } }
        public bool CanGet { get { return Clr != null ? Clr.GetGetMethod() != null : Property != null; } }
        public bool CanSet { get { return Clr != null && Clr.GetSetMethod() != null || Property != null; } }

        internal static Member Find(Type type, string name)
        {
            var clr = BindingPath.FindClrProperty(type, name, 0);
            var dp = typeof(DependencyObject).IsAssignableFrom(type) ? DependencyProperty.Find(type, name) : null;
            if (clr == null && dp == null) return null;
            return new Member { Name = type.Name + "." + name, Clr = clr, Property = dp };
        }

        public object Get(object instance)
        {
            if (Clr != null && Clr.GetGetMethod() != null) return Clr.GetValue(instance, null);
            return ((DependencyObject)instance).GetValue(Property);
        }

        public void Set(object instance, object value)
        {
            if (Clr != null && Clr.GetSetMethod() != null) Clr.SetValue(instance, value, null);
            else if (Property != null) ((DependencyObject)instance).SetValue(Property, value);
            else throw new InvalidCastException(Name + " is read-only");
        }
    }
}
