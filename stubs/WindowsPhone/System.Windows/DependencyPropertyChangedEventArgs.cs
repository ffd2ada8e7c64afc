// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.DependencyPropertyChangedEventArgs.
namespace System.Windows
{
    public struct DependencyPropertyChangedEventArgs
    {
        public DependencyPropertyChangedEventArgs(DependencyProperty property, object oldValue, object newValue)
        {
            Property = property;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public DependencyProperty Property { get; private set; }
        public object OldValue { get; private set; }
        public object NewValue { get; private set; }
    }
}
