// Part of the phone runtime stand-in (Silverlight for Windows Phone 7.1): the XAML type converters.
// Turns attribute text into property values (numbers, bools, enums, Thickness, CornerRadius, GridLength,
// Color, brushes, Uri, image sources, Duration, KeyTime, RepeatBehavior, TimeSpan, PropertyPath, FontFamily,
// FontWeight, Point, Rect, Size, Type...), and fits binding values to a target property's type.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace WindowsPhone.Xaml
{
    internal static class XamlValues
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>Converts attribute text to the given type; scope resolves "prefix:Type" names.</summary>
        internal static object ConvertString(string s, Type type, XElement scope)
        {
            if (type == null || type == typeof(object) || type == typeof(string)) return s;
            var under = Nullable.GetUnderlyingType(type);
            if (under != null)
            {
                if (s.Length == 0 || s == "null") return null;
                type = under;
            }
            s = s.Trim();
            if (type.IsEnum) return Enum.Parse(type, s, true);
            if (type == typeof(bool)) return bool.Parse(s);
            if (type == typeof(double) || type == typeof(float))
            {
                double d;
                if (s.Equals("Auto", StringComparison.OrdinalIgnoreCase) || s.Equals("NaN", StringComparison.OrdinalIgnoreCase)) d = double.NaN;
                else if (s.Equals("Infinity", StringComparison.OrdinalIgnoreCase)) d = double.PositiveInfinity;
                else if (s.Equals("-Infinity", StringComparison.OrdinalIgnoreCase)) d = double.NegativeInfinity;
                else d = double.Parse(s, NumberStyles.Float, Inv);
                return type == typeof(float) ? (object)(float)d : d;
            }
            if (type.IsPrimitive || type == typeof(decimal)) return Convert.ChangeType(s, type, Inv);
            if (type == typeof(TimeSpan)) return TimeSpan.Parse(s, Inv);
            if (type == typeof(Uri)) return new Uri(s, UriKind.RelativeOrAbsolute);
            if (type == typeof(Type)) return ResolveTypeName(s, scope);
            if (type == typeof(CultureInfo)) return CultureInfo.GetCultureInfo(s);

            switch (type.FullName)
            {
                case "System.Windows.Thickness":
                {
                    var n = Numbers(s);
                    return n.Length == 1 ? Make(type, n[0], n[0], n[0], n[0])
                        : n.Length == 2 ? Make(type, n[0], n[1], n[0], n[1]) : Make(type, n[0], n[1], n[2], n[3]);
                }
                case "System.Windows.CornerRadius":
                {
                    var n = Numbers(s);
                    return n.Length == 1 ? Make(type, n[0], n[0], n[0], n[0]) : Make(type, n[0], n[1], n[2], n[3]);
                }
                case "System.Windows.GridLength":
                {
                    var unitType = type.Assembly.GetType("System.Windows.GridUnitType");
                    if (s.Equals("Auto", StringComparison.OrdinalIgnoreCase)) return Static(type, "Auto");
                    if (s.EndsWith("*", StringComparison.Ordinal))
                    {
                        string f = s.Substring(0, s.Length - 1);
                        return Make(type, f.Length == 0 ? 1.0 : double.Parse(f, Inv), Enum.Parse(unitType, "Star"));
                    }
                    return Make(type, double.Parse(s, Inv), Enum.Parse(unitType, "Pixel"));
                }
                case "System.Windows.Media.Color":
                    return ParseColor(s, type);
                case "System.Windows.Media.Brush":
                case "System.Windows.Media.SolidColorBrush":
                {
                    var colorType = type.Assembly.GetType("System.Windows.Media.Color");
                    var brushType = type.Assembly.GetType("System.Windows.Media.SolidColorBrush");
                    return Make(brushType, ParseColor(s, colorType));
                }
                case "System.Windows.Media.ImageSource":
                case "System.Windows.Media.Imaging.BitmapSource":
                case "System.Windows.Media.Imaging.BitmapImage":
                {
                    var bitmapType = type.Assembly.GetType("System.Windows.Media.Imaging.BitmapImage");
                    return Make(bitmapType, new Uri(s, UriKind.RelativeOrAbsolute));
                }
                case "System.Windows.Duration":
                    if (s == "Automatic" || s == "Forever") return Static(type, s);
                    return Make(type, TimeSpan.Parse(s, Inv));
                case "System.Windows.Media.Animation.KeyTime":
                    if (s == "Uniform" || s == "Paced") return Static(type, s);
                    return type.GetMethod("FromTimeSpan").Invoke(null, new object[] { TimeSpan.Parse(s, Inv) });
                case "System.Windows.Media.Animation.RepeatBehavior":
                    if (s == "Forever") return Static(type, s);
                    if (s.EndsWith("x", StringComparison.Ordinal)) return Make(type, double.Parse(s.Substring(0, s.Length - 1), Inv));
                    return Make(type, TimeSpan.Parse(s, Inv));
                case "System.Windows.FontWeight":
                    return Static(type.Assembly.GetType("System.Windows.FontWeights"), s);
                case "System.Windows.FontStyle":
                    return Static(type.Assembly.GetType("System.Windows.FontStyles"), s);
                case "System.Windows.FontStretch":
                    return Static(type.Assembly.GetType("System.Windows.FontStretches"), s);
                case "System.Windows.Point":
                {
                    var n = Numbers(s);
                    return Make(type, n[0], n[1]);
                }
                case "System.Windows.Size":
                {
                    var n = Numbers(s);
                    return Make(type, n[0], n[1]);
                }
                case "System.Windows.Rect":
                {
                    var n = Numbers(s);
                    return Make(type, n[0], n[1], n[2], n[3]);
                }
                case "System.Windows.Input.InputScope":
                {
                    // "Text", "Url"...: one InputScopeName with that value
                    var nameType = type.Assembly.GetType("System.Windows.Input.InputScopeName");
                    var valueType = type.Assembly.GetType("System.Windows.Input.InputScopeNameValue");
                    var scopeObj = Activator.CreateInstance(type);
                    var name = Activator.CreateInstance(nameType);
                    nameType.GetProperty("NameValue").SetValue(name, Enum.Parse(valueType, s, true));
                    var names = type.GetProperty("Names").GetValue(scopeObj);
                    names.GetType().GetMethod("Add").Invoke(names, new[] { name });
                    return scopeObj;
                }
                case "System.Windows.Media.CacheMode":
                    return Activator.CreateInstance(type.Assembly.GetType("System.Windows.Media." + s));
            }

            // a constructor taking the text (PropertyPath, FontFamily...) or a static Parse
            var ctor = type.GetConstructor(new[] { typeof(string) });
            if (ctor != null) return ctor.Invoke(new object[] { s });
            var pathCtor = type.GetConstructor(new[] { typeof(string), typeof(object[]) });
            if (pathCtor != null) return pathCtor.Invoke(new object[] { s, new object[0] });
            var parse = type.GetMethod("Parse", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string) }, null);
            if (parse != null) return parse.Invoke(null, new object[] { s });
            throw new FormatException("No conversion from \"" + s + "\" to " + type.FullName);
        }

        /// <summary>Fits a binding or resource value to a property's type (text is converted as in XAML).</summary>
        internal static object Fit(object value, Type type)
        {
            if (type == null || value == DependencyPropertyUnset) return value;
            if (value == null)
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value)) return value;
            var under = Nullable.GetUnderlyingType(type) ?? type;
            if (under.IsInstanceOfType(value)) return value;
            if (under == typeof(string)) return Convert.ToString(value, CultureInfo.CurrentCulture);
            if (value is string s) return ConvertString(s, type, null);
            if (under.IsEnum && value is IConvertible && !(value is bool)) return Enum.ToObject(under, value);
            if (value is Uri uri && under.FullName != null && under.FullName.StartsWith("System.Windows.Media", StringComparison.Ordinal))
                return ConvertString(uri.OriginalString, under, null);
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(under))
                return Convert.ChangeType(value, under, Inv);
            throw new InvalidCastException("Cannot use a " + value.GetType().FullName + " as " + type.FullName);
        }

        static readonly object DependencyPropertyUnset = System.Windows.DependencyProperty.UnsetValue;

        internal static Type ResolveTypeName(string name, XElement scope)
        {
            string prefix = "", local = name.Trim();
            int colon = local.IndexOf(':');
            if (colon >= 0)
            {
                prefix = local.Substring(0, colon);
                local = local.Substring(colon + 1);
            }
            string ns = XamlTypes.PresentationNs;
            if (scope != null)
            {
                var x = prefix.Length == 0 ? scope.GetDefaultNamespace() : scope.GetNamespaceOfPrefix(prefix);
                if (x != null && x.NamespaceName.Length > 0) ns = x.NamespaceName;
            }
            var t = XamlTypes.Resolve(ns, local, null) ?? XamlTypes.FindByShortName(local);
            if (t == null) throw new FormatException("Unknown type " + name);
            return t;
        }

        static double[] Numbers(string s)
        {
            return s.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => double.Parse(p, NumberStyles.Float, Inv)).ToArray();
        }

        static object Make(Type type, params object[] args)
        {
            return Activator.CreateInstance(type, args);
        }

        static object Static(Type type, string name)
        {
            var p = type.GetProperty(name, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (p != null) return p.GetValue(null, null);
            var f = type.GetField(name, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (f != null) return f.GetValue(null);
            throw new FormatException("Unknown " + type.Name + " value " + name);
        }

        static object ParseColor(string s, Type colorType)
        {
            byte a = 255, r, g, b;
            if (s.StartsWith("#", StringComparison.Ordinal))
            {
                string h = s.Substring(1);
                if (h.Length == 3 || h.Length == 4) h = string.Concat(h.Select(c => new string(c, 2)));
                uint v = uint.Parse(h, NumberStyles.HexNumber, Inv);
                if (h.Length == 8) a = (byte)(v >> 24);
                r = (byte)(v >> 16);
                g = (byte)(v >> 8);
                b = (byte)v;
            }
            else
            {
                var colors = colorType.Assembly.GetType("System.Windows.Media.Colors");
                var p = colors != null ? colors.GetProperty(s, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase) : null;
                if (p != null) return p.GetValue(null, null);
                // Any name System.Drawing knows is accepted here, including its system colours
                // such as "Control" or "Window". Silverlight's XAML named colours have no such
                // entries.
                var known = System.Drawing.Color.FromName(s);
                if (!known.IsKnownColor) throw new FormatException("Unknown colour " + s);
                a = known.A; r = known.R; g = known.G; b = known.B;
            }
            return colorType.GetMethod("FromArgb", new[] { typeof(byte), typeof(byte), typeof(byte), typeof(byte) })
                .Invoke(null, new object[] { a, r, g, b });
        }
    }
}
