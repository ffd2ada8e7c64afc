// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Xna.Framework.Media.PictureAlbum: a folder of the media library in isolated storage.
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;

namespace Microsoft.Xna.Framework.Media
{
    public sealed partial class PictureAlbum : IDisposable
    {
        private readonly List<PictureAlbum> albums;

        internal PictureAlbum(string name, List<PictureAlbum> albums)
        {
            Name = name;
            this.albums = albums ?? new List<PictureAlbum>();
        }

        public string Name { get; private set; }

        public PictureAlbumCollection Albums { get { return new PictureAlbumCollection(albums); } }

        public PictureCollection Pictures
        {
            get
            {
                var list = new List<Picture>();
                if (Name.Length > 0)
                {
                    string dir = MediaLibrary.Root + "/" + Name;
                    using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        if (store.DirectoryExists(dir))
                            foreach (string file in store.GetFileNames(dir + "/*"))
                                list.Add(new Picture(this, file));
                    }
                }
                return new PictureCollection(list);
            }
        }

        public void Dispose() { }
    }
}
