// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Data.UpdateSourceTrigger.
namespace System.Windows.Data
{
    public enum UpdateSourceTrigger
    {
        /// <summary>A TwoWay binding writes the target's value back on each change.</summary>
        Default = 0,
        /// <summary>Only BindingExpression.UpdateSource() writes back.</summary>
        Explicit = 3,
    }
}
