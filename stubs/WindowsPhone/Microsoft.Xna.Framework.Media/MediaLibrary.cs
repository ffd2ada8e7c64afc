// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Xna.Framework.Media.MediaLibrary. The library lives in isolated storage: each folder under MediaLibrary/ is an album (SavePicture writes to "Saved Pictures").
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;

namespace Microsoft.Xna.Framework.Media
{
    public sealed partial class MediaLibrary : IDisposable
    {
        internal const string Root = "MediaLibrary";
        internal const string SavedPictures = "Saved Pictures";

        public MediaLibrary() { }

        public PictureAlbum RootPictureAlbum
        {
            get
            {
                var albums = new List<PictureAlbum>();
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (store.DirectoryExists(Root))
                        foreach (string name in store.GetDirectoryNames(Root + "/*"))
                            albums.Add(new PictureAlbum(name, null));
                }
                return new PictureAlbum("", albums);
            }
        }

        public PictureCollection Pictures
        {
            get
            {
                var all = new List<Picture>();
                foreach (PictureAlbum album in RootPictureAlbum.Albums)
                    all.AddRange(album.Pictures);
                return new PictureCollection(all);
            }
        }

        public Picture SavePicture(string name, byte[] imageBuffer)
        {
            if (name == null) throw new ArgumentNullException("name");
            if (imageBuffer == null) throw new ArgumentNullException("imageBuffer");
            return SavePicture(name, new MemoryStream(imageBuffer));
        }

        public Picture SavePicture(string name, Stream source)
        {
            if (name == null) throw new ArgumentNullException("name");
            if (source == null) throw new ArgumentNullException("source");
            string dir = Root + "/" + SavedPictures;
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                store.CreateDirectory(dir);
                using (var file = store.CreateFile(dir + "/" + name))
                    source.CopyTo(file);
            }
            return new Picture(new PictureAlbum(SavedPictures, null), name);
        }

        public void Dispose() { }

        public Picture GetPictureFromToken(string token)
        {
            int slash = token.IndexOf('/');
            return new Picture(new PictureAlbum(token.Substring(0, slash), null), token.Substring(slash + 1));
        }
    }
}
