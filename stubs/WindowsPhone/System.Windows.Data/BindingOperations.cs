// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Data.BindingOperations.
// Keeps each target's live bindings (one per property); setting a new one replaces the old.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace System.Windows.Data
{
    public static partial class BindingOperations
    {
        static readonly ConditionalWeakTable<DependencyObject, Dictionary<DependencyProperty, BindingExpression>> expressions =
            new ConditionalWeakTable<DependencyObject, Dictionary<DependencyProperty, BindingExpression>>();

        public static BindingExpression SetBinding(DependencyObject target, DependencyProperty dp, Binding binding)
        {
            if (target == null) throw new ArgumentNullException("target");
            if (dp == null) throw new ArgumentNullException("dp");
            if (binding == null) throw new ArgumentNullException("binding");
            var table = expressions.GetOrCreateValue(target);
            BindingExpression old;
            lock (table)
            {
                table.TryGetValue(dp, out old);
                table.Remove(dp);
            }
            if (old != null) old.Detach();
            var expr = new BindingExpression(binding, target, dp);
            lock (table) table[dp] = expr;
            expr.Attach();
            return expr;
        }

        internal static BindingExpression GetBindingExpression(DependencyObject target, DependencyProperty dp)
        {
            Dictionary<DependencyProperty, BindingExpression> table;
            if (target == null || dp == null || !expressions.TryGetValue(target, out table)) return null;
            BindingExpression expr;
            lock (table) return table.TryGetValue(dp, out expr) ? expr : null;
        }

        /// <summary>Drops a binding (a local value replaced a OneWay/OneTime binding).</summary>
        internal static void Remove(BindingExpression expr)
        {
            Dictionary<DependencyProperty, BindingExpression> table;
            if (!expressions.TryGetValue(expr.Target, out table)) return;
            lock (table)
            {
                BindingExpression current;
                if (table.TryGetValue(expr.TargetProperty, out current) && current == expr) table.Remove(expr.TargetProperty);
            }
            expr.Detach();
        }
    }
}
