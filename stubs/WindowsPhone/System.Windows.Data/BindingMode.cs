// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Data.BindingMode.
namespace System.Windows.Data
{
    public enum BindingMode
    {
        OneWay = 1,
        OneTime = 2,
        TwoWay = 3,
    }
}
