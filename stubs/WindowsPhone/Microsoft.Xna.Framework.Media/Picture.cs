// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Xna.Framework.Media.Picture: a file of the media library in isolated storage.
using System;
using System.IO;
using System.IO.IsolatedStorage;

namespace Microsoft.Xna.Framework.Media
{
    public sealed partial class Picture : IDisposable
    {
        internal Picture(PictureAlbum album, string name)
        {
            Album = album;
            Name = name;
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                Date = store.GetLastWriteTime(Path).LocalDateTime;
        }

        private string Path { get { return MediaLibrary.Root + "/" + Album.Name + "/" + Name; } }

        public string Name { get; private set; }
        public PictureAlbum Album { get; private set; }
        public DateTime Date { get; private set; }

        public Stream GetImage()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var file = store.OpenFile(Path, FileMode.Open, FileAccess.Read))
            {
                var ms = new MemoryStream();
                file.CopyTo(ms);
                ms.Position = 0;
                return ms;
            }
        }

        /// <summary>The stand-in keeps no separate thumbnail: the image itself.</summary>
        public Stream GetThumbnail() { return GetImage(); }

        public void Dispose() { }
    }
}
