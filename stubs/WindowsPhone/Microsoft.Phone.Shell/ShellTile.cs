// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Shell.ShellTile: the application tile and pinned tiles are kept in memory; a host reads the tiles created, updated or deleted in Changed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Phone.Shell
{
    public sealed partial class ShellTile
    {
        private static readonly List<ShellTile> tiles = new List<ShellTile> { new ShellTile(new Uri("/", UriKind.Relative), new StandardTileData()) };
        private static readonly List<ShellTile> changed = new List<ShellTile>();

        private ShellTile(Uri navigationUri, ShellTileData data)
        {
            NavigationUri = navigationUri;
            Data = data;
        }

        public Uri NavigationUri { get; private set; }

        /// <summary>Stand-in only: the data the tile shows now.</summary>
        public ShellTileData Data { get; private set; }

        /// <summary>The application tile first, then the pinned tiles in the order they were made.</summary>
        public static IEnumerable<ShellTile> ActiveTiles
        {
            get { lock (tiles) return tiles.ToList(); }
        }

        /// <summary>Host hook (not phone API): the tiles created, updated or deleted since ClearChanged, each once (a copy).</summary>
        public static List<ShellTile> Changed
        {
            get { lock (tiles) return changed.ToList(); }
        }

        public static void ClearChanged() { lock (tiles) changed.Clear(); }

        private static void Record(ShellTile tile)
        {
            if (!changed.Contains(tile)) changed.Add(tile);
        }

        public static void Create(Uri navigationUri, ShellTileData initialData)
        {
            if (navigationUri == null) throw new ArgumentNullException("navigationUri");
            if (initialData == null) throw new ArgumentNullException("initialData");
            lock (tiles)
            {
                if (tiles.Skip(1).Any(t => t.NavigationUri.OriginalString == navigationUri.OriginalString))
                    throw new InvalidOperationException("Tiles can only be created when the application is in the foreground, and only once per URI.");
                var tile = new ShellTile(navigationUri, Copy(null, initialData));
                tiles.Add(tile);
                Record(tile);
            }
        }

        public void Update(ShellTileData data)
        {
            if (data == null) throw new ArgumentNullException("data");
            lock (tiles)
            {
                var old = Data;
                Data = Copy(Data, data);
                if (!Same(old, Data)) Record(this);
            }
        }

        public void Delete()
        {
            lock (tiles)
            {
                if (tiles.IndexOf(this) == 0)
                    throw new InvalidOperationException("The application tile cannot be deleted.");
                tiles.Remove(this);
                Record(this);
            }
        }

        // The tile looks the same (no count shows as a count of 0).
        private static bool Same(ShellTileData a, ShellTileData b)
        {
            var x = (StandardTileData)a;
            var y = (StandardTileData)b;
            return x.Title == y.Title && (x.Count ?? 0) == (y.Count ?? 0) && x.BackgroundImage == y.BackgroundImage && x.BackTitle == y.BackTitle
                && x.BackContent == y.BackContent && x.BackBackgroundImage == y.BackBackgroundImage;
        }

        // Update changes only the values that are set, as on the phone.
        private static ShellTileData Copy(ShellTileData old, ShellTileData data)
        {
            var o = old as StandardTileData ?? new StandardTileData();
            var n = data as StandardTileData;
            var r = new StandardTileData
            {
                Title = data.Title ?? o.Title,
                Count = n != null && n.Count.HasValue ? n.Count : o.Count,
                BackgroundImage = n != null && n.BackgroundImage != null ? n.BackgroundImage : o.BackgroundImage,
                BackTitle = n != null && n.BackTitle != null ? n.BackTitle : o.BackTitle,
                BackContent = n != null && n.BackContent != null ? n.BackContent : o.BackContent,
                BackBackgroundImage = n != null && n.BackBackgroundImage != null ? n.BackBackgroundImage : o.BackBackgroundImage,
            };
            return r;
        }
    }
}
