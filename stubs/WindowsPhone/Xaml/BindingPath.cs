// Part of the phone runtime stand-in (Silverlight for Windows Phone 7.1): the property path walker behind
// Binding. Parses "a.b.c", "a[0].b", "(Grid.Row)", "(UIElement.RenderTransform).(CompositeTransform.ScaleX)"
// and reads, writes and watches each step (INotifyPropertyChanged, dependency property changes,
// INotifyCollectionChanged for indexers).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows;

namespace WindowsPhone.Xaml
{
    internal sealed class BindingPath
    {
        internal sealed class Step
        {
            public string Name;          // property name ("Item" for an indexer)
            public string OwnerTypeName; // for "(Owner.Name)"
            public string[] IndexArgs;   // for "[0]" / "[key]"
        }

        public readonly List<Step> Steps = new List<Step>();

        public BindingPath(string path)
        {
            path = (path ?? "").Trim();
            int i = 0;
            while (i < path.Length)
            {
                char c = path[i];
                if (c == '.' || char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '(')
                {
                    int end = path.IndexOf(')', i);
                    if (end < 0) throw new ArgumentException("Bad property path: " + path);
                    string inner = path.Substring(i + 1, end - i - 1).Trim();
                    int colon = inner.IndexOf(':');
                    // The xmlns prefix is dropped, so the owner is found by its short type name
                    // alone. Silverlight resolves the prefix through the XAML namespaces.
                    if (colon >= 0) inner = inner.Substring(colon + 1);
                    int dot = inner.LastIndexOf('.');
                    Steps.Add(dot < 0 ? new Step { Name = inner } : new Step { OwnerTypeName = inner.Substring(0, dot), Name = inner.Substring(dot + 1) });
                    i = end + 1;
                }
                else if (c == '[')
                {
                    int end = path.IndexOf(']', i);
                    if (end < 0) throw new ArgumentException("Bad property path: " + path);
                    var args = path.Substring(i + 1, end - i - 1).Split(',');
                    for (int a = 0; a < args.Length; a++) args[a] = args[a].Trim();
                    Steps.Add(new Step { Name = "Item", IndexArgs = args });
                    i = end + 1;
                }
                else
                {
                    int start = i;
                    while (i < path.Length && path[i] != '.' && path[i] != '[' && path[i] != '(') i++;
                    Steps.Add(new Step { Name = path.Substring(start, i - start).Trim() });
                }
            }
        }

        /// <summary>The dependency property a step names on an object, if any.</summary>
        internal static DependencyProperty FindDependencyProperty(object obj, Step step)
        {
            if (!(obj is DependencyObject) || step.IndexArgs != null) return null;
            if (step.OwnerTypeName != null)
            {
                var owner = XamlTypes.FindByShortName(step.OwnerTypeName);
                if (owner != null)
                {
                    var dp = DependencyProperty.Find(owner, step.Name);
                    if (dp != null) return dp;
                }
            }
            return DependencyProperty.Find(obj.GetType(), step.Name);
        }

        internal static PropertyInfo FindClrProperty(Type type, string name, int indexCount)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                foreach (var p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly))
                    if (p.Name == name && p.GetIndexParameters().Length == indexCount) return p;
            }
            if (type.IsInterface || indexCount > 0)
            {
                foreach (var itf in type.GetInterfaces())
                    foreach (var p in itf.GetProperties())
                        if (p.Name == name && p.GetIndexParameters().Length == indexCount) return p;
            }
            return null;
        }

        static object[] IndexValues(PropertyInfo p, string[] args)
        {
            var ps = p.GetIndexParameters();
            var values = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
                values[i] = XamlValues.ConvertString(args[i], ps[i].ParameterType, null);
            return values;
        }

        /// <summary>Reads one step; false when the object has no such member or the index is out of range.</summary>
        internal static bool TryGet(object obj, Step step, out object value)
        {
            value = null;
            if (obj == null) return false;
            try
            {
                var dp = FindDependencyProperty(obj, step);
                if (dp != null && step.OwnerTypeName != null)
                {
                    value = ((DependencyObject)obj).GetValue(dp);
                    return true;
                }
                if (step.IndexArgs != null)
                {
                    if (obj is Array arr)
                    {
                        var idx = new int[step.IndexArgs.Length];
                        for (int i = 0; i < idx.Length; i++) idx[i] = int.Parse(step.IndexArgs[i], CultureInfo.InvariantCulture);
                        value = arr.GetValue(idx);
                        return true;
                    }
                    var ip = FindClrProperty(obj.GetType(), "Item", step.IndexArgs.Length);
                    if (ip == null) return false;
                    value = ip.GetValue(obj, IndexValues(ip, step.IndexArgs));
                    return true;
                }
                var p = FindClrProperty(obj.GetType(), step.Name, 0);
                if (p != null && p.CanRead)
                {
                    value = p.GetValue(obj, null);
                    return true;
                }
                if (dp != null)
                {
                    value = ((DependencyObject)obj).GetValue(dp);
                    return true;
                }
            }
            catch (TargetInvocationException) { }
            catch (ArgumentException) { }
            catch (IndexOutOfRangeException) { }
            catch (FormatException) { }
            return false;
        }

        /// <summary>Writes one step (TwoWay write-back), converting the value to the member's type.</summary>
        internal static void Set(object obj, Step step, object value)
        {
            var dp = FindDependencyProperty(obj, step);
            if (step.IndexArgs != null)
            {
                var ip = FindClrProperty(obj.GetType(), "Item", step.IndexArgs.Length);
                if (ip != null && ip.CanWrite) ip.SetValue(obj, XamlValues.Fit(value, ip.PropertyType), IndexValues(ip, step.IndexArgs));
                return;
            }
            var p = step.OwnerTypeName == null ? FindClrProperty(obj.GetType(), step.Name, 0) : null;
            if (p != null && p.CanWrite && p.GetSetMethod() != null)
                p.SetValue(obj, XamlValues.Fit(value, p.PropertyType), null);
            else if (dp != null)
                ((DependencyObject)obj).SetValue(dp, XamlValues.Fit(value, dp.PropertyType));
        }

        /// <summary>The type a step's value has (for ConvertBack).</summary>
        internal static Type MemberType(object obj, Step step)
        {
            if (obj == null) return typeof(object);
            var dp = FindDependencyProperty(obj, step);
            if (dp != null) return dp.PropertyType;
            var p = FindClrProperty(obj.GetType(), step.Name, step.IndexArgs == null ? 0 : step.IndexArgs.Length);
            return p != null ? p.PropertyType : typeof(object);
        }

        /// <summary>Calls onChange whenever the step's value on obj may have changed; returns the unsubscriber.</summary>
        internal static Action Watch(object obj, Step step, Action onChange)
        {
            Action undo = null;
            if (obj is INotifyPropertyChanged npc)
            {
                string name = step.IndexArgs != null ? "Item[]" : step.Name;
                PropertyChangedEventHandler h = (s, e) =>
                {
                    if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name) onChange();
                };
                npc.PropertyChanged += h;
                undo += () => npc.PropertyChanged -= h;
            }
            if (step.IndexArgs != null && obj is INotifyCollectionChanged ncc)
            {
                NotifyCollectionChangedEventHandler h = (s, e) => onChange();
                ncc.CollectionChanged += h;
                undo += () => ncc.CollectionChanged -= h;
            }
            var dp = FindDependencyProperty(obj, step);
            if (dp != null)
            {
                var d = (DependencyObject)obj;
                Action<DependencyProperty, object, object> h = (p, o, n) => { if (p == dp) onChange(); };
                d.ValueChanged += h;
                undo += () => d.ValueChanged -= h;
            }
            return undo;
        }
    }
}
