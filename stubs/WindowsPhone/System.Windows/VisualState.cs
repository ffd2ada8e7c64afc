// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.VisualState.
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace System.Windows
{
    [ContentProperty("Storyboard")]
    public sealed partial class VisualState : DependencyObject
    {
        public string Name { get; set; }
        public Storyboard Storyboard { get; set; }
    }
}
