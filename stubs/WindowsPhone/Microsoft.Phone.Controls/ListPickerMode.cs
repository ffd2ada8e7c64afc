// Stands in for the phone toolkit (Windows Phone 7.1 toolkit): Microsoft.Phone.Controls.ListPickerMode.
namespace Microsoft.Phone.Controls
{
    public enum ListPickerMode
    {
        Normal = 0,
        Expanded = 1,
        Full = 2,
    }
}
