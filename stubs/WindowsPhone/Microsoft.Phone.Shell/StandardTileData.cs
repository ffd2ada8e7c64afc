// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Shell.StandardTileData.
using System;

namespace Microsoft.Phone.Shell
{
    public partial class StandardTileData : ShellTileData
    {
        public int? Count { get; set; }
        public Uri BackgroundImage { get; set; }
        public string BackTitle { get; set; }
        public string BackContent { get; set; }
        public Uri BackBackgroundImage { get; set; }
    }
}
