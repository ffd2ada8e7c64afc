// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Xna.Framework.Media.PictureCollection.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Media
{
    public sealed partial class PictureCollection : IEnumerable<Picture>, IDisposable
    {
        private readonly List<Picture> items;

        internal PictureCollection(List<Picture> items) { this.items = items; }

        public int Count { get { return items.Count; } }
        public Picture this[int index] { get { return items[index]; } }

        public IEnumerator<Picture> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        public void Dispose() { }
    }
}
