/*
 * Builds isolated-storage cache folders for images and returns their paths, each relative to the
 * store root and ending in "/". GetAppImgTypeDir sends Head to a fixed Head folder and other types
 * to a folder named for the current local date. Both of those first call GetAppImgDir, which makes
 * sure the root folder named by ImageDir exists. Each method opens the application's user store,
 * checks for and creates its own folder under a separate lock, and then disposes the store.
 */
using System.IO.IsolatedStorage;
using System;

namespace GarraRio
{
    /// <summary>
    /// Returned paths start at the store root and end in a slash, so a file name can be
    /// appended directly.
    /// </summary>
    public static class ImagePather
    {
        /// <summary>
        /// Each folder has its own lock, so creating one folder never waits on another.
        /// </summary>
        private static object syncHeadDir = new object();
        private static object syncAppImgDir = new object();
      
        /// <summary>
        /// 根据文件的类型得到其缓存绝对目录
        /// </summary>
        public static string GetAppImgTypeDir(ImageDefine.DImageType type)
        {
            string result = "";
            // The enum is compared by value, so Head aliases such as Profile or BMIDDLE also land
            // here. Thumb, Content and their aliases go to the date folder.
            if (type == ImageDefine.DImageType.Head)
            {
                result = GetHeadImage();
            }
            else
            {
                result = GetDateImageToday();
            }
            return result;
        }

        /// <summary>
        /// 得到缓存头像文件的绝对路径
        /// </summary>
        public static string GetHeadImage()
        {
            // With ImageDir unset this is "Img/Head", and the method returns "Img/Head/".
            string path = GetAppImgDir() + "Head";
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                lock (syncHeadDir)
                {
                    if (!store.DirectoryExists(path + "/"))
                    {
                        store.CreateDirectory(path);
                    }
                }
            }
            return path + "/";
        }

        public static string GetAppImgDir()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                lock (syncAppImgDir)
                {
                    // ImageDir is read on every call, so setting it redirects every path built
                    // after that.
                    if (!store.DirectoryExists(string.Format("{0}/", ImageDir)))
                        store.CreateDirectory(ImageDir);
                }
            }
            return string.Format("{0}/", ImageDir);
        }

        private static string _imageDir;
        public static string ImageDir
        {
            get
            {
                // A null or empty value falls back to "Img".
                if (string.IsNullOrEmpty(_imageDir))
                    return "Img";
                else
                    return _imageDir;
            }
            set { _imageDir = value; }
        }

        private static object syncDateImg = new object();
        /// <summary>
        /// 得到当天的缓存图片的绝对路径
        /// </summary>
        public static string GetDateImageToday()
        {
            // The folder name is the local date as year, month and day digits. A call made after
            // midnight therefore gets a new folder.
            string path = GetAppImgDir() + DateTime.Now.ToString("yyyyMMdd");
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                lock (syncDateImg)
                {
                    if (!store.DirectoryExists(path + "/"))
                    {
                        store.CreateDirectory(path);
                    }
                }
            }
            return path + "/";
        }
    }
}
