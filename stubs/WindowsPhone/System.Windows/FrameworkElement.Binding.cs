// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): FrameworkElement.SetBinding and
// GetBindingExpression (the binding engine's part of FrameworkElement).
using System.Windows.Data;

namespace System.Windows
{
    public partial class FrameworkElement
    {
        public BindingExpression SetBinding(DependencyProperty dp, Binding binding)
        {
            return BindingOperations.SetBinding(this, dp, binding);
        }

        public BindingExpression GetBindingExpression(DependencyProperty dp)
        {
            return BindingOperations.GetBindingExpression(this, dp);
        }
    }
}
