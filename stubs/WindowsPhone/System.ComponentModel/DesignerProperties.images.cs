// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.ComponentModel.DesignerProperties.
// Added by the images branch (ImageDLoader reads it); nothing here runs inside a designer.
namespace System.ComponentModel
{
    public static partial class DesignerProperties
    {
        public static bool IsInDesignTool
        {
            get { return false; }
        }
    }
}
