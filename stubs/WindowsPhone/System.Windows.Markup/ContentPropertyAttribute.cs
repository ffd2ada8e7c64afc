// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Markup.ContentPropertyAttribute.
namespace System.Windows.Markup
{
    /// <summary>Names the property that a XAML element's child content goes into.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; private set; }
    }
}
