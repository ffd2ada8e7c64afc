// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Controls.ControlTemplate.
namespace System.Windows.Controls
{
    public sealed partial class ControlTemplate : FrameworkTemplate
    {
        public Type TargetType { get; set; }
    }
}
