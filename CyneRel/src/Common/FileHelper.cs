using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TalbeVo;
using TalbeVo.Model.JObjectDefine;
using Utils;

namespace CyneRel.Common
{
    public static class FileHelper
    {
        private const string TileDir = "/Shared/ShellContent";
        private const int TileSize = 173;

        /// <summary>
        /// Clockwise degrees (0, 90, 180 or 270) that turn the photo upright, from its EXIF
        /// orientation. The stream is left where it was.
        /// </summary>
        public static int GetAngle(Stream photo, string nameOrToken)
        {
            try
            {
                long position = photo.Position;
                photo.Position = 0;
                var bytes = new MemoryStream();
                photo.CopyTo(bytes);
                photo.Position = position;
                switch (ExifHelper.ReadOrientation(bytes.ToArray()))
                {
                    case 6:
                        return 90;
                    case 3:
                        return 180;
                    case 8:
                        return 270;
                }
            }
            catch (Exception ex)
            {
                Logger.Warn("GetAngle " + nameOrToken + ": " + ex.Message);
            }
            return 0;
        }

        /// <summary>A new JPEG stream (at position 0) of the picture turned clockwise by angle.</summary>
        public static Stream RotateStream(Stream jpeg, int angle)
        {
            jpeg.Position = 0;
            BitmapImage image = new BitmapImage { CreateOptions = BitmapCreateOptions.None };
            image.SetSource(jpeg);
            WriteableBitmap rotated = new WriteableBitmap(image).Rotate(angle);
            var output = new MemoryStream();
            rotated.SaveJpeg(output, rotated.PixelWidth, rotated.PixelHeight, 0, 100);
            output.Position = 0;
            return output;
        }

        /// <summary>Copies the JPEG into the app's data folder under fileName and returns its path.</summary>
        public static string SavePicture(Stream jpeg, string fileName)
        {
            string path = DataMgr.Instance.GetAppDataDir() + fileName;
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (IsolatedStorageFileStream file = store.CreateFile(path))
            {
                jpeg.Position = 0;
                jpeg.CopyTo(file);
            }
            jpeg.Position = 0;
            return path;
        }

        /// <summary>
        /// Saves the avatar, scaled to a Start tile, as the user's tile background in the shared
        /// tile folder and returns its "isostore:" address; null when the avatar is not a loaded
        /// bitmap or saving fails.
        /// </summary>
        public static string CreateTileBackground(ImageSource avatar, JUser user)
        {
            try
            {
                BitmapSource source = avatar as BitmapSource;
                if (source == null || user == null || source.PixelWidth == 0 || source.PixelHeight == 0)
                    return null;
                WriteableBitmap tile = new WriteableBitmap(source);
                string path = string.Format("{0}/tile_{1}.jpg", TileDir, user.Id);
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (!store.DirectoryExists(TileDir))
                        store.CreateDirectory(TileDir);
                    using (IsolatedStorageFileStream file = store.CreateFile(path))
                    {
                        tile.SaveJpeg(file, TileSize, TileSize, 0, 90);
                    }
                }
                return "isostore:" + path;
            }
            catch (Exception ex)
            {
                Logger.Warn("CreateTileBackground failed: " + ex.Message);
                return null;
            }
        }
    }
}
