// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Xna.Framework.Media.PictureAlbumCollection.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Media
{
    public sealed partial class PictureAlbumCollection : IEnumerable<PictureAlbum>, IDisposable
    {
        private readonly List<PictureAlbum> items;

        internal PictureAlbumCollection(List<PictureAlbum> items) { this.items = items; }

        public int Count { get { return items.Count; } }
        public PictureAlbum this[int index] { get { return items[index]; } }

        public IEnumerator<PictureAlbum> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        public void Dispose() { }
    }
}
