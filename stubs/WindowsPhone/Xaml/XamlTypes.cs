// Part of the phone runtime stand-in (Silverlight for Windows Phone 7.1): maps XAML tags to types.
// The presentation xmlns maps to the System.Windows.* namespaces; "clr-namespace:N;assembly=A" to N in
// assembly A (the stand-ins hold Microsoft.Phone.* and the toolkit in this assembly, so every loaded
// assembly is searched when A has no such type), or in the component's assembly when no assembly is named.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace WindowsPhone.Xaml
{
    internal static class XamlTypes
    {
        internal const string PresentationNs = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        internal const string XamlNs = "http://schemas.microsoft.com/winfx/2006/xaml";

        static readonly string[] PresentationClrNamespaces =
        {
            "System.Windows", "System.Windows.Controls", "System.Windows.Controls.Primitives", "System.Windows.Shapes",
            "System.Windows.Documents", "System.Windows.Media", "System.Windows.Media.Animation",
            "System.Windows.Media.Imaging", "System.Windows.Media.Effects", "System.Windows.Media.Media3D",
            "System.Windows.Navigation", "System.Windows.Input", "System.Windows.Data", "System.Windows.Ink",
            "System.Windows.Automation",
        };

        static readonly Dictionary<string, Type> XamlLanguageTypes = new Dictionary<string, Type>
        {
            { "String", typeof(string) }, { "Double", typeof(double) }, { "Int32", typeof(int) },
            { "Boolean", typeof(bool) }, { "Object", typeof(object) }, { "Char", typeof(char) },
            { "Single", typeof(float) }, { "Int64", typeof(long) }, { "Decimal", typeof(decimal) },
            { "TimeSpan", typeof(TimeSpan) }, { "Uri", typeof(Uri) }, { "Byte", typeof(byte) },
        };

        static readonly Dictionary<string, Type> cache = new Dictionary<string, Type>();

        /// <summary>The type a tag names, or null.</summary>
        internal static Type Resolve(string xmlns, string localName, Assembly localAssembly)
        {
            string key = xmlns + "|" + localName + "|" + (localAssembly != null ? localAssembly.FullName : "");
            lock (cache)
            {
                Type cached;
                if (cache.TryGetValue(key, out cached)) return cached;
            }
            Type t = ResolveUncached(xmlns, localName, localAssembly);
            lock (cache) cache[key] = t;
            return t;
        }

        static Type ResolveUncached(string xmlns, string localName, Assembly localAssembly)
        {
            if (xmlns == XamlNs)
            {
                Type x;
                return XamlLanguageTypes.TryGetValue(localName, out x) ? x : null;
            }
            if (xmlns == PresentationNs || xmlns.Length == 0)
            {
                foreach (var asm in Assemblies(localAssembly))
                    foreach (var ns in PresentationClrNamespaces)
                    {
                        var t = asm.GetType(ns + "." + localName, false);
                        if (t != null && t.IsPublic) return t;
                    }
                return null;
            }
            if (xmlns.StartsWith("clr-namespace:", StringComparison.Ordinal))
            {
                string clrNs = null, asmName = null;
                foreach (var part in xmlns.Substring("clr-namespace:".Length).Split(';'))
                {
                    var p = part.Trim();
                    if (p.StartsWith("assembly=", StringComparison.Ordinal)) asmName = p.Substring("assembly=".Length).Trim();
                    else if (clrNs == null) clrNs = p;
                }
                string full = string.IsNullOrEmpty(clrNs) ? localName : clrNs + "." + localName;
                if (string.IsNullOrEmpty(asmName) && localAssembly != null)
                {
                    var t = localAssembly.GetType(full, false);
                    if (t != null) return t;
                }
                if (!string.IsNullOrEmpty(asmName))
                {
                    var named = LoadAssembly(asmName);
                    var t = named != null ? named.GetType(full, false) : null;
                    if (t != null) return t;
                }
                foreach (var asm in Assemblies(localAssembly))
                {
                    var t = asm.GetType(full, false);
                    if (t != null) return t;
                }
            }
            return null;
        }

        /// <summary>A type by its simple name ("Grid", "CompositeTransform"), for property paths.</summary>
        internal static Type FindByShortName(string name)
        {
            int colon = name.IndexOf(':');
            if (colon >= 0) name = name.Substring(colon + 1);
            lock (cache)
            {
                Type cached;
                if (cache.TryGetValue("short|" + name, out cached)) return cached;
            }
            var t = Resolve(PresentationNs, name, null);
            if (t == null)
                foreach (var asm in Assemblies(null))
                {
                    Type[] types;
                    try { types = asm.GetExportedTypes(); }
                    catch (Exception) { continue; }
                    t = types.FirstOrDefault(c => c.Name == name);
                    if (t != null) break;
                }
            lock (cache) cache["short|" + name] = t;
            return t;
        }

        internal static Assembly LoadAssembly(string name)
        {
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                if (string.Equals(a.GetName().Name, name, StringComparison.OrdinalIgnoreCase)) return a;
            try { return Assembly.Load(new AssemblyName(name)); }
            catch (Exception) { return null; }
        }

        /// <summary>This assembly, the component's, what it references, then every loaded assembly.</summary>
        static IEnumerable<Assembly> Assemblies(Assembly localAssembly)
        {
            var seen = new HashSet<Assembly>();
            var first = new List<Assembly> { typeof(XamlTypes).Assembly };
            if (localAssembly != null)
            {
                first.Add(localAssembly);
                foreach (var r in localAssembly.GetReferencedAssemblies())
                {
                    try { first.Add(Assembly.Load(r)); }
                    catch (Exception) { }
                }
            }
            foreach (var a in first.Concat(AppDomain.CurrentDomain.GetAssemblies()))
                if (!a.IsDynamic && seen.Add(a)) yield return a;
        }
    }
}
