// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.DependencyObject.
// Keeps a table of local values; a changed callback fires when the effective value changes.
using System.Collections.Generic;
using System.Windows.Threading;

namespace System.Windows
{
    public partial class DependencyObject
    {
        readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();

        /// <summary>Raised after every effective value change (dp, old, new); used by the binding engine.</summary>
        internal event Action<DependencyProperty, object, object> ValueChanged;

        public Dispatcher Dispatcher { get { return Dispatcher.UI; } }

        public bool CheckAccess() { return Dispatcher.UI.CheckAccess(); }

        public object GetValue(DependencyProperty dp)
        {
            if (dp == null) throw new ArgumentNullException("dp");
            object v;
            lock (values)
            {
                if (values.TryGetValue(dp, out v)) return v;
            }
            if (dp.Inherits)
            {
                var p = InheritanceParent;
                if (p != null) return p.GetValue(dp);
            }
            return dp.GetDefaultValue();
        }

        public void SetValue(DependencyProperty dp, object value)
        {
            if (dp == null) throw new ArgumentNullException("dp");
            if (value == DependencyProperty.UnsetValue) { ClearValue(dp); return; }
            value = CoerceValue(dp, dp.Coerce(value));
            var old = GetValue(dp);
            lock (values) values[dp] = value;
            NotifyIfChanged(dp, old, value);
        }

        public void ClearValue(DependencyProperty dp)
        {
            var old = GetValue(dp);
            bool had;
            lock (values) had = values.Remove(dp);
            if (had) NotifyIfChanged(dp, old, GetValue(dp));
        }

        public object ReadLocalValue(DependencyProperty dp)
        {
            object v;
            lock (values)
            {
                if (values.TryGetValue(dp, out v)) return v;
            }
            return DependencyProperty.UnsetValue;
        }

        internal bool HasLocalValue(DependencyProperty dp)
        {
            lock (values) return values.ContainsKey(dp);
        }

        /// <summary>The object an inherited property (DataContext) is read from when no local value is set.</summary>
        internal virtual DependencyObject InheritanceParent { get { return null; } }

        internal void NotifyIfChanged(DependencyProperty dp, object oldValue, object newValue)
        {
            if (Equals(oldValue, newValue)) return;
            var e = new DependencyPropertyChangedEventArgs(dp, oldValue, newValue);
            OnPropertyChangedInternal(e);
            var cb = dp.Metadata.PropertyChangedCallback;
            if (cb != null) cb(this, e);
            var h = ValueChanged;
            if (h != null) h(dp, oldValue, newValue);
        }

        /// <summary>Lets a type take a set value as the phone does (a text box's null text reads as empty).</summary>
        internal virtual object CoerceValue(DependencyProperty dp, object value) { return value; }

        /// <summary>Called before the property's own callback; elements use it to pass inherited values down.</summary>
        internal virtual void OnPropertyChangedInternal(DependencyPropertyChangedEventArgs e) { }
    }
}
