// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Shell.ShellTileData.
namespace Microsoft.Phone.Shell
{
    public abstract partial class ShellTileData
    {
        public string Title { get; set; }
    }
}
