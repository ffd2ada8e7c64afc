// Part of the phone runtime stand-in (Silverlight for Windows Phone 7.1): the XAML loader behind
// Application.LoadComponent and XamlReader.Load. Builds the object tree of a .xaml: elements by xmlns,
// attributes with type conversion, attached properties, property elements, content properties and
// collections, events wired to the code-behind, x:Name in the namescope, x:Key resources, merged
// dictionaries by Source, StaticResource, {Binding}, templates (kept as XML, built anew each time),
// styles and setters. Design-time (d:, mc:) attributes are ignored. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Xml;
using System.Xml.Linq;

namespace WindowsPhone.Xaml
{
    internal sealed class XamlLoader
    {
        const string BlendNs = "http://schemas.microsoft.com/expression/blend/2008";
        const string CompatibilityNs = "http://schemas.openxmlformats.org/markup-compatibility/2006";

        /// <summary>Check hook (not phone API): when set, a tag or member without a stand-in is reported
        /// here and skipped instead of failing the load.</summary>
        internal static Action<string> ReportMissing;

        /// <summary>Marks a value that sets nothing.</summary>
        static readonly object NoValue = new object();

        readonly object component;
        readonly Assembly localAssembly;
        readonly Dictionary<string, object> names = new Dictionary<string, object>();
        readonly List<object> building = new List<object>();     // objects being built, outermost first
        readonly List<object> outerScopes;                        // a template's defining scopes
        readonly HashSet<string> ignorable = new HashSet<string> { BlendNs, CompatibilityNs };
        readonly List<KeyValuePair<object, string>> storyboardTargets = new List<KeyValuePair<object, string>>();
        readonly List<BindingExpression> bindings = new List<BindingExpression>();
        readonly List<Storyboard> storyboards = new List<Storyboard>();

        XamlLoader(object component, Assembly localAssembly, List<object> outerScopes)
        {
            this.component = component;
            this.localAssembly = localAssembly;
            this.outerScopes = outerScopes ?? new List<object>();
        }

        /// <summary>The text of a XAML resource ("/Asm;component/path.xaml" or a relative path), or null.</summary>
        internal static string ReadResource(Uri uri)
        {
            var info = Application.GetResourceStream(uri);
            if (info == null || info.Stream == null) return null;
            using (var reader = new StreamReader(info.Stream))
                return reader.ReadToEnd();
        }

        /// <summary>Builds the XAML; with a component, the root element's attributes and content go onto it.</summary>
        internal static object Load(string xaml, object component, Assembly localAssembly)
        {
            XDocument doc;
            try
            {
                doc = XDocument.Parse(xaml, LoadOptions.SetLineInfo);
            }
            catch (XmlException e)
            {
                throw new XamlParseException(e.Message);
            }
            var loader = new XamlLoader(component, localAssembly, null);
            loader.ReadIgnorable(doc.Root);
            object root = loader.Build(doc.Root, component);
            loader.Finish(root);
            return root;
        }

        void ReadIgnorable(XElement root)
        {
            var attr = root.Attribute(XName.Get("Ignorable", CompatibilityNs));
            if (attr == null) return;
            foreach (var prefix in attr.Value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var ns = root.GetNamespaceOfPrefix(prefix);
                if (ns != null) ignorable.Add(ns.NamespaceName);
            }
        }

        /// <summary>Registers the namescope on the root, points storyboards at their targets, retries bindings
        /// whose ElementName was written before the element.</summary>
        void Finish(object root)
        {
            var fe = root as FrameworkElement;
            if (fe != null)
                foreach (var n in names) fe.RegisterName(n.Key, n.Value);
            foreach (var sb in storyboards) sb.Owner = fe;
            foreach (var st in storyboardTargets)
            {
                object target;
                if (names.TryGetValue(st.Value, out target) && st.Key is Timeline timeline && target is DependencyObject d)
                    Storyboard.SetTarget(timeline, d);
            }
            foreach (var b in bindings)
                if (b.ParentBinding.ElementName != null) b.Refresh();
        }

        object FindName(string name)
        {
            object o;
            return names.TryGetValue(name, out o) ? o : null;
        }

        void Missing(string what, XObject at)
        {
            var li = (IXmlLineInfo)at;
            string where = li != null && li.HasLineInfo() ? " (line " + li.LineNumber + ")" : "";
            if (ReportMissing != null) ReportMissing(what);
            else throw new XamlParseException(what + where);
        }

        // ---------------------------------------------------------------- elements

        Type ResolveType(XName tag, XObject at)
        {
            var t = XamlTypes.Resolve(tag.NamespaceName, tag.LocalName, localAssembly);
            if (t == null) Missing("type " + tag.LocalName + " (" + tag.NamespaceName + ")", at);
            return t;
        }

        /// <summary>Creates (or fills the given) object of an element.</summary>
        object Build(XElement el, object instance)
        {
            Type type = instance != null ? instance.GetType() : ResolveType(el.Name, el);
            if (type == null) return null;
            if (instance == null)
            {
                if (typeof(FrameworkTemplate).IsAssignableFrom(type)) return BuildTemplate(el, type);
                if (type == typeof(Setter)) return BuildSetter(el);
                if (type.IsPrimitive || type == typeof(string) || type.IsEnum || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null && !type.IsValueType)
                    return XamlValues.ConvertString(el.Value, type, el);
                instance = Activator.CreateInstance(type, true);
            }
            if (instance is ResourceDictionary rd)
            {
                var source = el.Attribute("Source");
                if (source != null) LoadDictionary(rd, source.Value);
            }
            RegisterName(el, instance);
            if (instance is Storyboard storyboard) storyboards.Add(storyboard);
            building.Add(instance);
            try
            {
                foreach (var a in el.Attributes())
                    SetAttribute(instance, type, a, el);
                foreach (var node in el.Nodes())
                {
                    if (node is XElement child)
                    {
                        if (ignorable.Contains(child.Name.NamespaceName)) continue;
                        if (child.Name.LocalName.IndexOf('.') >= 0) SetPropertyElement(instance, type, child);
                        else
                        {
                            object obj = Build(child, null);
                            if (obj != null) AddContent(instance, type, obj, child);
                        }
                    }
                    else if (node is XText text && text.Value.Trim().Length > 0)
                    {
                        // XAML whitespace: runs collapse to one space, trimmed at the element's start and end
                        string value = System.Text.RegularExpressions.Regex.Replace(text.Value, @"\s+", " ");
                        if (node.PreviousNode == null) value = value.TrimStart();
                        if (node.NextNode == null) value = value.TrimEnd();
                        AddContentText(instance, type, value, el);
                    }
                }
            }
            finally
            {
                building.RemoveAt(building.Count - 1);
            }
            return instance;
        }

        void RegisterName(XElement el, object instance)
        {
            string name = (string)el.Attribute(XName.Get("Name", XamlTypes.XamlNs))
                ?? (instance is FrameworkElement ? (string)el.Attribute("Name") : null);
            if (string.IsNullOrEmpty(name)) return;
            names[name] = instance;
            if (instance is FrameworkElement fe && fe.Name != name) fe.Name = name;
        }

        object BuildTemplate(XElement el, Type type)
        {
            var template = (FrameworkTemplate)Activator.CreateInstance(type, true);
            RegisterName(el, template);
            foreach (var a in el.Attributes())
                SetAttribute(template, type, a, el);
            var content = el.Elements().FirstOrDefault(e => e.Name.LocalName.IndexOf('.') < 0 && !ignorable.Contains(e.Name.NamespaceName));
            if (content != null)
            {
                var scopes = outerScopes.Concat(building).ToList();
                var owner = component;
                var asm = localAssembly;
                var ign = ignorable;
                template.ContentFactory = () =>
                {
                    var loader = new XamlLoader(owner, asm, scopes);
                    loader.ignorable.UnionWith(ign);
                    var root = loader.Build(content, null);
                    loader.Finish(root);
                    return root as DependencyObject;
                };
            }
            return template;
        }

        /// <summary>A Setter's Property names a property of the enclosing Style's TargetType.</summary>
        Setter BuildSetter(XElement el)
        {
            var setter = new Setter();
            string propName = (string)el.Attribute("Property");
            var style = building.OfType<Style>().LastOrDefault();
            Type target = style != null && style.TargetType != null ? style.TargetType : typeof(FrameworkElement);
            if (propName != null)
            {
                int dot = propName.LastIndexOf('.');
                Type owner = target;
                if (dot >= 0)
                {
                    owner = XamlValues.ResolveTypeName(propName.Substring(0, dot), el);
                    propName = propName.Substring(dot + 1);
                }
                setter.Property = DependencyProperty.Find(owner, propName);
                if (setter.Property == null) Missing("property " + owner.Name + "." + propName + " (Setter)", el);
            }
            Type valueType = setter.Property != null ? setter.Property.PropertyType : typeof(object);
            var value = el.Attribute("Value");
            if (value != null) setter.Value = Fit(ValueOf(value.Value, valueType, el), valueType);
            var valueElement = el.Elements().FirstOrDefault(e => e.Name.LocalName.EndsWith(".Value", StringComparison.Ordinal));
            if (valueElement != null)
            {
                var child = valueElement.Elements().FirstOrDefault();
                setter.Value = child != null ? Build(child, null) : XamlValues.ConvertString(valueElement.Value.Trim(), valueType, el);
            }
            return setter;
        }

        /// <summary>A dictionary whose Source is set from code: relative sources are read from the app's assembly.</summary>
        internal static void LoadDictionary(ResourceDictionary rd, Uri uri)
        {
            var app = Application.Current;
            new XamlLoader(null, app != null ? app.GetType().Assembly : null, null).LoadDictionary(rd, uri.OriginalString);
        }

        void LoadDictionary(ResourceDictionary rd, string source)
        {
            var uri = new Uri(source, UriKind.RelativeOrAbsolute);
            string xaml = ReadResource(uri);
            if (xaml == null) { Missing("resource " + source, null); return; }
            Assembly asm = localAssembly;
            string path = source.TrimStart('/');
            int mark = path.IndexOf(";component/", StringComparison.OrdinalIgnoreCase);
            if (mark > 0) asm = XamlTypes.LoadAssembly(path.Substring(0, mark)) ?? asm;
            var doc = XDocument.Parse(xaml, LoadOptions.SetLineInfo);
            var loader = new XamlLoader(null, asm, null);
            loader.ReadIgnorable(doc.Root);
            foreach (var child in doc.Root.Elements())
            {
                if (child.Name.LocalName.IndexOf('.') >= 0) loader.SetPropertyElement(rd, rd.GetType(), child);
                else
                {
                    loader.building.Add(rd);
                    var obj = loader.Build(child, null);
                    loader.building.RemoveAt(loader.building.Count - 1);
                    if (obj != null) loader.AddToCollection(rd, obj, child);
                }
            }
            rd.source = uri;
        }

        // ---------------------------------------------------------------- attributes

        void SetAttribute(object instance, Type type, XAttribute a, XElement el)
        {
            if (a.IsNamespaceDeclaration) return;
            string ns = a.Name.NamespaceName, local = a.Name.LocalName;
            if (ns == XamlTypes.XamlNs || ignorable.Contains(ns)) return;
            if (instance is ResourceDictionary && local == "Source" && ns.Length == 0) return;
            if (local.IndexOf('.') >= 0)
            {
                int dot = local.LastIndexOf('.');
                string ownerName = local.Substring(0, dot), prop = local.Substring(dot + 1);
                var ownerType = ResolveType(XName.Get(ownerName, ns.Length == 0 ? el.GetDefaultNamespace().NamespaceName : ns), a);
                if (ownerType == null) return;
                SetAttached(instance, type, ownerType, prop, a.Value, a);
                return;
            }
            var evt = type.GetEvent(local, BindingFlags.Public | BindingFlags.Instance);
            if (evt != null)
            {
                WireEvent(instance, evt, a.Value, a);
                return;
            }
            var member = Member.Find(type, local);
            if (member == null)
            {
                Missing("member " + type.Name + "." + local, a);
                return;
            }
            Assign(instance, member, ValueOf(a.Value, member.ValueType, el), a);
        }

        void SetAttached(object instance, Type type, Type ownerType, string prop, string text, XObject at)
        {
            var setter = ownerType.GetMethod("Set" + prop, BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            var dp = DependencyProperty.Find(ownerType, prop);
            if (setter == null && dp == null)
            {
                // "Type.Property" naming an ordinary member of the element itself
                var member = ownerType.IsInstanceOfType(instance) ? Member.Find(type, prop) : null;
                if (member != null) Assign(instance, member, ValueOf(text, member.ValueType, Scope(at)), at);
                else Missing("attached property " + ownerType.Name + "." + prop, at);
                return;
            }
            Type valueType = setter != null ? setter.GetParameters()[1].ParameterType : dp.PropertyType;
            object value = ValueOf(text, valueType, Scope(at));
            if (value == NoValue) return;
            if (value is Binding binding)
            {
                if (dp == null || !(instance is DependencyObject)) { Missing("binding on " + ownerType.Name + "." + prop, at); return; }
                AddBinding((DependencyObject)instance, dp, binding);
                return;
            }
            if (ownerType.Name == "Storyboard" && prop == "TargetName" && value is string targetName)
                storyboardTargets.Add(new KeyValuePair<object, string>(instance, targetName));
            value = Fit(value, valueType);
            if (setter != null) setter.Invoke(null, new[] { instance, value });
            else ((DependencyObject)instance).SetValue(dp, value);
        }

        static XElement Scope(XObject at)
        {
            return at as XElement ?? at.Parent;
        }

        void WireEvent(object instance, EventInfo evt, string methodName, XObject at)
        {
            if (component == null) { Missing("event " + evt.Name + " without code-behind", at); return; }
            for (var t = component.GetType(); t != null; t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != methodName) continue;
                    var d = Delegate.CreateDelegate(evt.EventHandlerType, component, m, false);
                    if (d == null) continue;
                    evt.AddEventHandler(instance, d);
                    return;
                }
            }
            Missing("handler " + methodName + " for " + evt.Name + " in " + component.GetType().Name, at);
        }

        // ---------------------------------------------------------------- values

        /// <summary>The value of attribute text: a markup extension's result or the converted text.</summary>
        object ValueOf(string text, Type valueType, XElement scope)
        {
            if (MarkupNode.IsMarkup(text)) return Evaluate(MarkupNode.Parse(text), valueType, scope);
            text = MarkupNode.Unescape(text);
            try
            {
                return XamlValues.ConvertString(text, valueType, scope);
            }
            catch (Exception e) when (!(e is XamlParseException))
            {
                Missing("value \"" + text + "\" as " + valueType.Name + ": " + e.Message, scope);
                return NoValue;
            }
        }

        object Evaluate(MarkupNode node, Type valueType, XElement scope)
        {
            string name = node.Name;
            int colon = name.IndexOf(':');
            string prefix = colon >= 0 ? name.Substring(0, colon) : "";
            string local = colon >= 0 ? name.Substring(colon + 1) : name;
            if (local.EndsWith("Extension", StringComparison.Ordinal)) local = local.Substring(0, local.Length - "Extension".Length);
            string first = node.Positional.Count > 0 ? node.Positional[0] : null;
            switch (local)
            {
                case "Null":
                    return null;
                case "StaticResource":
                    return FindResource(first ?? Named(node, "ResourceKey"), scope);
                case "TemplateBinding":
                    return new Binding(first) { RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent) };
                case "RelativeSource":
                    return new RelativeSource((RelativeSourceMode)Enum.Parse(typeof(RelativeSourceMode), first ?? Named(node, "Mode"), true));
                case "Type":
                    return XamlValues.ResolveTypeName(first ?? Named(node, "TypeName"), scope);
                // Windows Phone XAML has no x:Static markup extension and fails to load it. This
                // stub reads the named static property or field instead.
                case "Static":
                {
                    string member = first ?? Named(node, "Member");
                    int dot = member.LastIndexOf('.');
                    var t = XamlValues.ResolveTypeName(member.Substring(0, dot), scope);
                    string m = member.Substring(dot + 1);
                    var p = t.GetProperty(m, BindingFlags.Public | BindingFlags.Static);
                    if (p != null) return p.GetValue(null, null);
                    var f = t.GetField(m, BindingFlags.Public | BindingFlags.Static);
                    if (f != null) return f.GetValue(null);
                    Missing("static member " + member, scope);
                    return NoValue;
                }
                case "Binding":
                {
                    var binding = new Binding();
                    if (first != null) binding.Path = new PropertyPath(first);
                    foreach (var kv in node.Named)
                    {
                        var member = Member.Find(typeof(Binding), kv.Key);
                        if (member == null) { Missing("member Binding." + kv.Key, scope); continue; }
                        object v = MarkupNode.IsMarkup(kv.Value) ? Evaluate(MarkupNode.Parse(kv.Value), member.ValueType, scope)
                            : XamlValues.ConvertString(kv.Value, member.ValueType, scope);
                        if (v != NoValue) member.Set(binding, Fit(v, member.ValueType));
                    }
                    return binding;
                }
            }
            Missing("markup extension {" + name + "}", scope);
            return NoValue;
        }

        static string Named(MarkupNode node, string key)
        {
            foreach (var kv in node.Named)
                if (kv.Key == key) return kv.Value;
            return null;
        }

        /// <summary>StaticResource: the resources of the elements being built (innermost first), the
        /// template's defining scopes, the component's parents, the application, then the phone theme.</summary>
        object FindResource(string key, XElement scope)
        {
            object v;
            var scopes = outerScopes.Concat(building).ToList();
            for (int i = scopes.Count - 1; i >= 0; i--)
            {
                if (scopes[i] is ResourceDictionary rd && rd.TryGetValue(key, out v)) return v;
                if (scopes[i] is FrameworkElement fe && fe.Resources.TryGetValue(key, out v)) return v;
            }
            for (var el = (component as FrameworkElement)?.Parent as FrameworkElement; el != null; el = el.Parent as FrameworkElement)
                if (el.Resources.TryGetValue(key, out v)) return v;
            var app = Application.Current;
            if (app != null && app.Resources.TryGetValue(key, out v)) return v;
            if (ThemeResources.TryGet(key, out v)) return v;
            Missing("resource " + key, scope);
            return NoValue;
        }

        object Fit(object value, Type type)
        {
            if (value == NoValue || value is Binding) return value;
            return XamlValues.Fit(value, type);
        }

        void Assign(object instance, Member member, object value, XObject at)
        {
            if (value == NoValue) return;
            if (value is Binding binding)
            {
                if (member.Property == null || !(instance is DependencyObject)) { Missing("binding on " + member.Name + " (no dependency property)", at); return; }
                AddBinding((DependencyObject)instance, member.Property, binding);
                return;
            }
            try
            {
                member.Set(instance, Fit(value, member.ValueType));
            }
            catch (Exception e) when (e is InvalidCastException || e is FormatException)
            {
                Missing("value for " + member.Name + ": " + e.Message, at);
            }
        }

        void AddBinding(DependencyObject target, DependencyProperty dp, Binding binding)
        {
            var expr = BindingOperations.SetBinding(target, dp, binding);
            expr.NameResolver = FindName;
            bindings.Add(expr);
        }

        // ---------------------------------------------------------------- content

        void SetPropertyElement(object instance, Type type, XElement pe)
        {
            string local = pe.Name.LocalName;
            int dot = local.LastIndexOf('.');
            string ownerName = local.Substring(0, dot), prop = local.Substring(dot + 1);
            var ownerType = ResolveType(XName.Get(ownerName, pe.Name.NamespaceName), pe);
            if (ownerType == null) return;
            var children = pe.Elements().Where(e => !ignorable.Contains(e.Name.NamespaceName)).ToList();
            if (!ownerType.IsInstanceOfType(instance))
            {
                // attached property element (<toolkit:GestureService.GestureListener>)
                if (children.Count == 0) { SetAttached(instance, type, ownerType, prop, pe.Value.Trim(), pe); return; }
                var setter = ownerType.GetMethod("Set" + prop, BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
                var getter = ownerType.GetMethod("Get" + prop, BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
                foreach (var child in children)
                {
                    var obj = Build(child, null);
                    if (obj == null) continue;
                    if (setter != null && setter.GetParameters()[1].ParameterType.IsInstanceOfType(obj))
                        setter.Invoke(null, new[] { instance, obj });
                    else if (getter != null && IsCollection(getter.Invoke(null, new[] { instance })))
                        AddToCollection(getter.Invoke(null, new[] { instance }), obj, child);
                    else if (getter != null && getter.ReturnType.IsInstanceOfType(obj))
                        CopyInto(getter.Invoke(null, new[] { instance }), obj, child);
                    else Missing("attached property " + ownerType.Name + "." + prop, child);
                }
                return;
            }
            var member = Member.Find(type, prop);
            if (member == null) { Missing("member " + type.Name + "." + prop, pe); return; }
            if (children.Count == 0)
            {
                Assign(instance, member, ValueOf(pe.Value.Trim(), member.ValueType, pe), pe);
                return;
            }
            foreach (var child in children)
            {
                var obj = Build(child, null);
                if (obj == null) continue;
                PutIntoMember(instance, member, obj, child);
            }
        }

        /// <summary>Sets the member to the object, or adds the object to the member's collection.</summary>
        void PutIntoMember(object instance, Member member, object obj, XElement child)
        {
            object current = member.CanGet ? member.Get(instance) : null;
            if (IsCollection(current) && !(member.ValueType.IsInstanceOfType(obj) && member.CanSet))
            {
                if (IsCollection(obj) && current.GetType().IsInstanceOfType(obj)) CopyInto(current, obj, child);
                else AddToCollection(current, obj, child);
                return;
            }
            if (current == null && !member.ValueType.IsInstanceOfType(obj) && member.CanSet && IsCollectionType(member.ValueType)
                && member.ValueType.GetConstructor(Type.EmptyTypes) != null)
            {
                current = Activator.CreateInstance(member.ValueType);
                member.Set(instance, current);
                AddToCollection(current, obj, child);
                return;
            }
            Assign(instance, member, obj, child);
        }

        void AddContent(object instance, Type type, object obj, XElement child)
        {
            if (instance is ResourceDictionary || instance is IDictionary)
            {
                AddToCollection(instance, obj, child);
                return;
            }
            string contentName = ContentPropertyName(type);
            if (contentName == null)
            {
                if (IsCollection(instance)) AddToCollection(instance, obj, child);
                else Missing("content of " + type.Name, child);
                return;
            }
            var member = Member.Find(type, contentName);
            if (member == null) { Missing("member " + type.Name + "." + contentName, child); return; }
            PutIntoMember(instance, member, obj, child);
        }

        void AddContentText(object instance, Type type, string text, XElement el)
        {
            string contentName = ContentPropertyName(type);
            var member = contentName != null ? Member.Find(type, contentName) : null;
            if (member == null) { Missing("text content of " + type.Name, el); return; }
            object current = member.CanGet ? member.Get(instance) : null;
            if (IsCollection(current) && member.ValueType != typeof(string) && member.ValueType != typeof(object))
            {
                var runType = typeof(FrameworkElement).Assembly.GetType("System.Windows.Documents.Run");
                if (runType == null) { Missing("type Run", el); return; }
                var run = Activator.CreateInstance(runType);
                runType.GetProperty("Text").SetValue(run, text);
                AddToCollection(current, run, el);
                return;
            }
            Assign(instance, member, ValueOf(text, member.ValueType, el), el);
        }

        static readonly Dictionary<string, string> ContentProperties = new Dictionary<string, string>
        {
            { "Panel", "Children" }, { "ContentControl", "Content" }, { "ContentPresenter", "Content" },
            { "UserControl", "Content" }, { "ItemsControl", "Items" }, { "TextBlock", "Inlines" },
            { "Border", "Child" }, { "Popup", "Child" }, { "Viewbox", "Child" }, { "InlineUIContainer", "Child" },
            { "Storyboard", "Children" }, { "TransformGroup", "Children" }, { "GeometryGroup", "Children" },
            { "Paragraph", "Inlines" }, { "Span", "Inlines" }, { "RichTextBox", "Blocks" }, { "Section", "Blocks" },
            { "Run", "Text" }, { "Style", "Setters" }, { "GradientBrush", "GradientStops" }, { "PathGeometry", "Figures" },
            { "DoubleAnimationUsingKeyFrames", "KeyFrames" }, { "ColorAnimationUsingKeyFrames", "KeyFrames" },
            { "ObjectAnimationUsingKeyFrames", "KeyFrames" }, { "PointAnimationUsingKeyFrames", "KeyFrames" },
            { "ApplicationBar", "Buttons" },
        };

        static string ContentPropertyName(Type type)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var attr = t.GetCustomAttributes(false).FirstOrDefault(a => a.GetType().Name == "ContentPropertyAttribute");
                if (attr != null) return (string)attr.GetType().GetProperty("Name").GetValue(attr, null);
                string name;
                if (ContentProperties.TryGetValue(t.Name, out name)) return name;
            }
            return null;
        }

        static bool IsCollectionType(Type t)
        {
            return typeof(IList).IsAssignableFrom(t) || typeof(IDictionary).IsAssignableFrom(t)
                || t.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ICollection<>));
        }

        static bool IsCollection(object o)
        {
            return o != null && !(o is string) && IsCollectionType(o.GetType());
        }

        /// <summary>Adds to a list, or to a dictionary under x:Key (else x:Name, else a Style's TargetType).</summary>
        void AddToCollection(object collection, object obj, XElement child)
        {
            if (collection is IDictionary dict)
            {
                object key = (string)child.Attribute(XName.Get("Key", XamlTypes.XamlNs))
                    ?? (string)child.Attribute(XName.Get("Name", XamlTypes.XamlNs));
                if (key == null && obj is Style style && style.TargetType != null) key = style.TargetType;
                if (key == null) { Missing("x:Key of a resource " + obj.GetType().Name, child); return; }
                dict[key] = obj;
                return;
            }
            if (collection is IList list && !collection.GetType().IsArray)
            {
                list.Add(obj);
                return;
            }
            var add = collection.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name == "Add" && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(obj));
            if (add != null) add.Invoke(collection, new[] { obj });
            else Missing("adding " + obj.GetType().Name + " to " + collection.GetType().Name, child);
        }

        /// <summary>A collection object written inside a read-only collection property: copy its items.</summary>
        void CopyInto(object target, object source, XElement child)
        {
            if (target == null || ReferenceEquals(target, source)) return;
            if (source is ResourceDictionary srd && target is ResourceDictionary trd)
            {
                foreach (var kv in srd) trd[kv.Key] = kv.Value;
                foreach (var m in srd.MergedDictionaries) trd.MergedDictionaries.Add(m);
                return;
            }
            if (source is IEnumerable items && IsCollection(target))
            {
                foreach (var item in items.Cast<object>().ToList()) AddToCollection(target, item, child);
                return;
            }
            Missing("content " + source.GetType().Name + " for " + target.GetType().Name, child);
        }
    }
}
