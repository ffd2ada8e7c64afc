// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Style.
namespace System.Windows
{
    /// <summary>Setters are applied as values where the element has no value of its own.</summary>
    public partial class Style : DependencyObject
    {
        public Style() { Setters = new SetterBaseCollection(); }
        public Style(Type targetType) : this() { TargetType = targetType; }
        public Type TargetType { get; set; }
        public Style BasedOn { get; set; }
        public SetterBaseCollection Setters { get; private set; }
        public bool IsSealed { get; private set; }
        public void Seal() { IsSealed = true; }

        internal void ApplyTo(FrameworkElement element)
        {
            foreach (var setter in Setters)
            {
                var s = setter as Setter;
                if (s != null && s.Property != null && !element.HasLocalValue(s.Property))
                    element.SetValue(s.Property, s.Value);
            }
            if (BasedOn != null) BasedOn.ApplyTo(element);
        }
    }
}
