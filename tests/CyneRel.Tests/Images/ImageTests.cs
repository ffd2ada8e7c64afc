using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using GarraRio;
using ImageDefine;
using ImageTools;
using Utils;
using Xunit;

namespace CyneRel.Tests.Images
{
    // One class: EmotionsMgr and ImageDLoader keep static state and share the isolated store.
    [Collection("IsolatedStorageSettings")]
    public class ImageTests
    {
        // 2x3 animated GIF: a red frame shown 100 ms, then a blue one shown 250 ms.
        const string AnimatedGif = "R0lGODlhAgADAJEAAAAA//8AAAAAAAAAACH/C05FVFNDQVBFMi4wAwEAAAAh+QQECgACACwAAAAAAgADAAACAoxfACH5BAUZAAIALAAAAAACAAMAAAIChF8AOw==";

        /// <summary>
        /// Removes any downloaded list and clears the stored flag, so the bundled list is imported
        /// again whatever earlier tests left behind.
        /// </summary>
        static void ImportBundledList()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (store.FileExists(EmotionsMgr.EmotionXMLFilePath))
                    store.DeleteFile(EmotionsMgr.EmotionXMLFilePath);
            }
            PersistData.AddOrUpdateValue("isEmotionStoredToDB", false);
            EmotionsMgr.CheckAndUpdateEmotion();
        }

        [Fact]
        public void EmoticonListLoadsFromTheResourceAndFromAnUpdatedList()
        {
            ImportBundledList();
            Assert.EndsWith("/smile.gif", EmotionsMgr.GetEmotionInDB("[smile]").Url);

            // A random phrase, so an entry left from an earlier run cannot make the check pass.
            string phrase = "[n" + Guid.NewGuid().ToString("N").Substring(0, 8) + "]";
            string xml = "<emotions><emotion><phrase>" + phrase + "</phrase><url>http://127.0.0.1/f/new.gif</url>"
                + "<is_hot>false</is_hot><category>new</category></emotion></emotions>";
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                using (var file = store.OpenFile(EmotionsMgr.EmotionXMLFilePath, FileMode.Create))
                using (var writer = new StreamWriter(file))
                    writer.Write(xml);
                // The updated list is read while the file exists, then deleted so later imports
                // fall back to the bundled list.
                EmotionsMgr.CheckAndUpdateEmotion();
                store.DeleteFile(EmotionsMgr.EmotionXMLFilePath);
            }
            Assert.Equal("http://127.0.0.1/f/new.gif", EmotionsMgr.GetEmotionInDB(phrase).Url);
        }

        [Fact]
        public void TextWithEmoticonCodesMapsToTheirImages()
        {
            ImportBundledList();
            var found = new Dictionary<string, ExtendedImage>();
            // as the status text view does, on the UI thread
            Deployment.Current.Dispatcher.Invoke(() =>
            {
                // The pattern takes bracketed text without nested brackets, so "[unknown]" is
                // looked up too and must map to null. The asserts expect every callback to have
                // run by the time Invoke returns.
                foreach (Match code in Regex.Matches("so [smile] then [cry] and [unknown]", @"\[[^\[\]]+\]"))
                    EmotionsMgr.GetEmotionByPhraseInDB(code.Value, (ok, phrase, image) => found[phrase] = ok ? image : null);
            });

            Assert.Equal(1, found["[smile]"].PixelWidth);
            Assert.Single(found["[cry]"].Frames);
            Assert.Null(found["[unknown]"]);
        }

        [Fact]
        public void DownloadedGifDecodesAllFramesIsCachedAndServedFromTheCache()
        {
            int port;
            // Takes a free port from the OS and releases it so the HttpListener can bind it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            int hits = 0;
            byte[] gif = Convert.FromBase64String(AnimatedGif);
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
                Task.Run(() =>
                {
                    while (listener.IsListening)
                    {
                        HttpListenerContext context;
                        // GetContext throws once the listener stops at the end of the using block,
                        // and that ends the loop.
                        try { context = listener.GetContext(); } catch (Exception) { return; }
                        // Counts downloads. The second load must not add one.
                        Interlocked.Increment(ref hits);
                        context.Response.ContentType = "image/gif";
                        context.Response.OutputStream.Write(gif, 0, gif.Length);
                        context.Response.Close();
                    }
                });

                string url = "http://127.0.0.1:" + port + "/pic/a.gif";
                var first = Load(url);
                var image = Assert.IsType<ExtendedImage>(first.image);
                Assert.Equal(new[] { 100, 250 }, image.Frames.Select(f => f.DelayTime));
                // Pixels are RGBA bytes: the first pixel is opaque red in frame one and opaque
                // blue in frame two.
                Assert.Equal(new byte[] { 255, 0, 0, 255 }, image.Frames[0].Pixels.Take(4));
                Assert.Equal(new byte[] { 0, 0, 255, 255 }, image.Frames[1].Pixels.Take(4));

                // The cache path is the image-type directory plus the task's fileName plus the
                // downloaded extension.
                string cached = ImagePather.GetAppImgTypeDir(DImageType.Image) + first.task.fileName + ".gif";
                Assert.Equal(cached, first.path);
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                    Assert.True(SpinWait.SpinUntil(() => store.FileExists(cached), 5000));

                var second = Load(url);
                Assert.True(second.task.IsInCache);
                Assert.Equal(cached, second.path);
                // An image served from the cache still decodes every frame.
                Assert.Equal(2, ((ExtendedImage)second.image).Frames.Count);
                Assert.Equal(1, hits);
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                    store.DeleteFile(cached);
            }
        }

        static (ImageDLoader.ImageTask task, string path, object image) Load(string url)
        {
            var done = new ManualResetEventSlim();
            string loadedPath = null;
            object loaded = null;
            var task = new ImageDLoader.ImageTask { url = url, type = DImageType.Image };
            task.loadCompleted = (id, path, image, stream) =>
            {
                loadedPath = path;
                loaded = image;
                done.Set();
            };
            ImageDLoader.InserToPool(task);
            // Fails after 10 s if the loader never calls back.
            Assert.True(done.Wait(10000));
            return (task, loadedPath, loaded);
        }
    }
}
