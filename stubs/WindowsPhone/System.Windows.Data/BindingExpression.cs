// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Data.BindingExpression.
// A live binding: finds the source (Source, ElementName, RelativeSource Self or TemplatedParent, or the target's DataContext),
// follows the property path with change notifications on each step, pushes the value into the target
// property, and for TwoWay writes the target's changes back.
using System.Collections.Generic;
using System.Globalization;
using WindowsPhone.Xaml;

namespace System.Windows.Data
{
    public partial class BindingExpression
    {
        readonly BindingPath path;
        readonly List<Action> unwatch = new List<Action>();
        object leafObject;          // the object holding the last step, when the path resolved
        bool resolved;
        bool updatingTarget, updatingSource, attached;

        internal BindingExpression(Binding binding, DependencyObject target, DependencyProperty dp)
        {
            ParentBinding = binding;
            Target = target;
            TargetProperty = dp;
            path = new BindingPath(binding.Path != null ? binding.Path.Path : null);
        }

        public Binding ParentBinding { get; private set; }

        /// <summary>The source object the path starts from.</summary>
        public object DataItem { get; private set; }

        internal DependencyObject Target { get; private set; }
        internal DependencyProperty TargetProperty { get; private set; }

        /// <summary>Set by the XAML loader: resolves ElementName in the namescope the binding was written in.</summary>
        internal Func<string, object> NameResolver { get; set; }

        internal void Attach()
        {
            attached = true;
            Target.ValueChanged += OnTargetValueChanged;
            var fe = Target as FrameworkElement;
            if (fe != null)
            {
                fe.DataContextChangedInternal += OnContextChanged;
                if (ParentBinding.ElementName != null || ParentBinding.RelativeSource != null || ReadsParentContext) fe.Loaded += OnTargetLoaded;
            }
            Refresh();
        }

        internal void Detach()
        {
            attached = false;
            Target.ValueChanged -= OnTargetValueChanged;
            var fe = Target as FrameworkElement;
            if (fe != null)
            {
                fe.DataContextChangedInternal -= OnContextChanged;
                fe.Loaded -= OnTargetLoaded;
            }
            Unwatch();
        }

        void OnContextChanged(object sender, EventArgs e) { Refresh(); }

        void OnTargetLoaded(object sender, RoutedEventArgs e) { if (!resolved || ReadsParentContext) Refresh(); }

        /// <summary>A binding on DataContext itself with no source of its own reads the parent's DataContext.</summary>
        bool ReadsParentContext
        {
            get
            {
                var b = ParentBinding;
                return TargetProperty == FrameworkElement.DataContextProperty && b.Source == null && b.ElementName == null && b.RelativeSource == null;
            }
        }

        void Unwatch()
        {
            foreach (var u in unwatch) if (u != null) u();
            unwatch.Clear();
        }

        object FindSource(out bool found)
        {
            found = true;
            var b = ParentBinding;
            if (b.Source != null) return b.Source;
            if (b.ElementName != null)
            {
                object e = NameResolver != null ? NameResolver(b.ElementName) : null;
                if (e == null && Target is FrameworkElement fe) e = fe.FindName(b.ElementName);
                found = e != null;
                return e;
            }
            if (b.RelativeSource != null)
            {
                object r = b.RelativeSource.Mode == RelativeSourceMode.Self ? Target : Target is FrameworkElement t ? t.TemplatedParent : null;
                found = r != null;
                return r;
            }
            var el = Target as FrameworkElement;
            if (el == null) { found = false; return null; }
            if (ReadsParentContext)
            {
                var parent = el.Parent as FrameworkElement;
                if (parent == null) { found = false; return null; }
                EventHandler h = (s, e) => Refresh();
                parent.DataContextChangedInternal += h;
                unwatch.Add(() => parent.DataContextChangedInternal -= h);
                return parent.DataContext;
            }
            return el.DataContext;
        }

        /// <summary>Re-resolves the source and the path and pushes the value into the target.</summary>
        internal void Refresh()
        {
            if (!attached || updatingSource) return;
            Unwatch();
            bool found;
            object current = FindSource(out found);
            DataItem = current;
            resolved = false;
            leafObject = null;
            bool oneTime = ParentBinding.Mode == BindingMode.OneTime;
            if (found && current != null)
            {
                resolved = true;
                for (int i = 0; i < path.Steps.Count; i++)
                {
                    var step = path.Steps[i];
                    if (!oneTime) unwatch.Add(BindingPath.Watch(current, step, Refresh));
                    if (i == path.Steps.Count - 1) leafObject = current;
                    object next;
                    if (!BindingPath.TryGet(current, step, out next)) { resolved = false; break; }
                    current = next;
                    if (current == null && i < path.Steps.Count - 1) { resolved = false; break; }
                }
            }
            if (!resolved && ReadsParentContext && ParentBinding.FallbackValue == null)
            {
                // no value yet: leave DataContext inherited, so a later parent change re-runs the binding
                updatingTarget = true;
                try { Target.ClearValue(TargetProperty); }
                finally { updatingTarget = false; }
                return;
            }
            object value = resolved ? ConvertToTarget(current) : Fallback();
            SetTarget(value);
        }

        /// <summary>
        /// Without ConverterCulture this uses CurrentCulture; the phone runtime uses the target's
        /// Language, which defaults to en-US.
        /// </summary>
        CultureInfo Culture { get { return ParentBinding.ConverterCulture ?? CultureInfo.CurrentCulture; } }

        object Fallback()
        {
            if (ParentBinding.FallbackValue != null) return Fit(ParentBinding.FallbackValue);
            return TargetProperty.GetDefaultValue();
        }

        object ConvertToTarget(object value)
        {
            var b = ParentBinding;
            if (b.Converter != null)
                value = b.Converter.Convert(value, TargetProperty.PropertyType, b.ConverterParameter, Culture);
            if (value == DependencyProperty.UnsetValue) return Fallback();
            if (value == null && b.TargetNullValue != null) return Fit(b.TargetNullValue);
            if (value != null && !string.IsNullOrEmpty(b.StringFormat))
            {
                string format = b.StringFormat.IndexOf('{') >= 0 ? b.StringFormat : "{0:" + b.StringFormat + "}";
                value = string.Format(Culture, format, value);
            }
            return Fit(value);
        }

        object Fit(object value)
        {
            try
            {
                return XamlValues.Fit(value, TargetProperty.PropertyType);
            }
            catch (Exception)
            {
                return TargetProperty.GetDefaultValue();
            }
        }

        void SetTarget(object value)
        {
            updatingTarget = true;
            try
            {
                Target.SetValue(TargetProperty, value);
            }
            finally
            {
                updatingTarget = false;
            }
        }

        void OnTargetValueChanged(DependencyProperty dp, object oldValue, object newValue)
        {
            if (dp != TargetProperty || updatingTarget || updatingSource) return;
            if (ParentBinding.Mode == BindingMode.TwoWay)
            {
                // Any trigger but Explicit writes back at once here; on the phone, a TextBox.Text
                // binding with the default trigger waits until focus is lost.
                if (ParentBinding.UpdateSourceTrigger != UpdateSourceTrigger.Explicit) UpdateSource();
            }
            else if (Target.ReadLocalValue(dp) != DependencyProperty.UnsetValue && Equals(Target.ReadLocalValue(dp), newValue))
            {
                // a local value set on a OneWay/OneTime target replaces the binding
                BindingOperations.Remove(this);
            }
        }

        /// <summary>Writes the target property's current value to the source (TwoWay).</summary>
        public void UpdateSource()
        {
            if (!resolved || leafObject == null || path.Steps.Count == 0) return;
            var step = path.Steps[path.Steps.Count - 1];
            object value = Target.GetValue(TargetProperty);
            updatingSource = true;
            try
            {
                if (ParentBinding.Converter != null)
                    value = ParentBinding.Converter.ConvertBack(value, BindingPath.MemberType(leafObject, step), ParentBinding.ConverterParameter, Culture);
                BindingPath.Set(leafObject, step, value);
            }
            catch (Exception e)
            {
                // the phone runtime swallows a failed write-back (no ValidatesOnExceptions here)
                Diagnostics.Debug.WriteLine("Binding write-back failed: " + e.Message);
            }
            finally
            {
                updatingSource = false;
            }
        }
    }
}
