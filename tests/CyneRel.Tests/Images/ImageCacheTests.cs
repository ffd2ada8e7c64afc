using System;
using System.IO.IsolatedStorage;
using GarraRio;
using Xunit;

namespace CyneRel.Tests.Images
{
    /// <summary>
    /// Shares a collection with ImageTests because both use the same isolated store and settings.
    /// </summary>
    [Collection("IsolatedStorageSettings")]
    public class ImageCacheTests
    {
        [Fact] // the start's cleaning: pictures of past days go, today's and the avatars stay
        public void OldDayFoldersAreDeletedAtTheStart()
        {
            // A folder named for a past day under the image directory. Today's folder and the
            // avatar folder must survive the cleaning.
            string old = ImagePather.GetAppImgDir() + "20200101", today = ImagePather.GetDateImageToday(), head = ImagePather.GetHeadImage();
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                store.CreateDirectory(old);
                foreach (string file in new[] { old + "/a.jpg", today + "b.jpg", head + "c.jpg" })
                    store.CreateFile(file).Dispose();
                ImageDLoader.ClearOldDateImage();
                Assert.False(store.DirectoryExists(old));
                Assert.True(store.FileExists(today + "b.jpg") && store.FileExists(head + "c.jpg"));
            }
        }
    }
}
