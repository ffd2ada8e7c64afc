// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.ComponentModel.DesignerProperties.
// (A Silverlight type; .NET has none of this name.) The stand-in never runs in a designer.
// IsInDesignTool is in DesignerProperties.images.cs (images branch).
using System.Windows;

namespace System.ComponentModel
{
    public static partial class DesignerProperties
    {
        public static bool IsInDesignTool { get { return false; } }

        public static bool GetIsInDesignMode(DependencyObject element) { return false; }
    }
}
