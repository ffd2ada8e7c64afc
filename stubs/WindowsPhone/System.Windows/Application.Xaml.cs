// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): Application.LoadComponent, which
// builds the element tree of a page's or control's .xaml (an embedded resource) into the component.
using WindowsPhone.Xaml;

namespace System.Windows
{
    public partial class Application
    {
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            if (component == null) throw new ArgumentNullException("component");
            if (resourceLocator == null) throw new ArgumentNullException("resourceLocator");
            string xaml = XamlLoader.ReadResource(resourceLocator);
            if (xaml == null)
                throw new Markup.XamlParseException("XAML resource not found: " + resourceLocator.OriginalString);
            XamlLoader.Load(xaml, component, component.GetType().Assembly);
        }
    }
}
