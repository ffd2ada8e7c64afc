/*
 * Wraps the phone's pinned-tile list to check, create, remove and count tiles by navigation URI,
 * matching either an exact Uri or any tile whose URI text contains a given string.
 */
using System;
using System.Linq;
using Microsoft.Phone.Shell;
using Utils;

namespace CyneRel.Helper
{
    public static class ShellTileHelper
    {
        public static bool IsPinned(Uri uri)
        {
            var matches = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri == uri);
            return matches != null;
        }

        /// <summary>
        /// Substring match: any tile whose URI contains uniqueId counts. Exceptions during the scan
        /// are logged and reported as not pinned.
        /// </summary>
        public static bool IsPinned(string uniqueId)
        {

            try
            {
                var matches = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().Contains(uniqueId));
                return matches != null;
            }
            catch (Exception ex)
            {
                Logger.Warn(ex.Message);
            }
            return false;
        }

        public static void Pin(Uri uri, ShellTileData initialData)
        {
            ShellTile.Create(uri, initialData);
        }

        /// <summary>
        /// Deletes only the first tile whose URI contains id.
        /// </summary>
        public static void UnPin(string id)
        {
            var matches = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().Contains(id));
            if (matches != null)
            {
                matches.Delete();
            }
        }

        public static void UnPin(Uri uri)
        {
            var matches = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri == uri);
            if (matches != null)
            {
                matches.Delete();
            }
        }

        /// <summary>
        /// Counts tiles whose URI contains /View/, minus the send-only tile, which also matches.
        /// For example, three such tiles including it give 2.
        /// </summary>
        public static int PinedCount()
        {

            var ret = ShellTile.ActiveTiles.Count(x => x.NavigationUri.ToString().Contains(@"/View/"));
            var isPined = IsPinned(new Uri(@"/View/SendWeiboView.xaml?IsSendWeiboOnly=true", UriKind.Relative));
            if (isPined)
            {
                return ret - 1;
            }
            return ret;
        }
    }
}
