// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Markup.XamlReader.
using WindowsPhone.Xaml;

namespace System.Windows.Markup
{
    public static partial class XamlReader
    {
        /// <summary>Builds the object tree of a XAML string (with its xmlns declarations) and returns its root.</summary>
        public static object Load(string xaml)
        {
            if (xaml == null) throw new ArgumentNullException("xaml");
            return XamlLoader.Load(xaml, null, null);
        }
    }
}
