/*
 * Loads images by URL from three sources in order: an in-process table of thumbnails keyed by a
 * derived file name, files in isolated storage, and finally an HTTP download that is buffered in
 * memory, decoded and saved back to storage. Each request is an ImageTask carrying the URL, image
 * type, an optional bound Image control and callbacks. InserToPool, also reached by setting the
 * UriSource attached property on an Image, runs ExcuteImageTask on the thread pool, which tries
 * LoadInMemList, then FindInIsolate with LoadByFileName, then TaskDownLoad. Downloads continue
 * through WebResponseBack and LoadFromTask, which choose GIF or JPEG handling, create bitmaps on
 * the dispatcher thread, call loadCompleted and then save to storage off that thread. Shared state
 * is the curItems download list (one entry per URL), the thumbImageList table and isolated
 * storage, each serialized by its own lock object, while StopAndClear, also run on application
 * exit, cancels and empties the download list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Threading;
using Microsoft.Phone.Net.NetworkInformation;
using ImageTools;
using ImageTools.IO.Gif;
using Utils;
using SharpGIS;
using ImageTools.IO.Jpeg;

namespace GarraRio
{
    /// <summary>
    /// 图像加载
    /// </summary>
    public static class ImageDLoader
    {
        /// <summary>
        /// Completion callback, raised through a task's loadCompleted field. On success the second
        /// argument is the local file path and image is a BitmapImage or an ImageTools
        /// ExtendedImage. HandleException passes the URL in that slot with a null image, and
        /// LoadFromTask's FailAction passes null with an empty string as image. Sm is supplied only
        /// by the non-GIF paths, and those streams are closed after the callback returns, so a
        /// receiver must read them inside it.
        /// </summary>
        public delegate void Imageloaded(
           string id,
           string url, 
            object image, 
            Stream sm = null);
        /// <summary>
        /// NetStreamToMemory reports bytes read so far against the response ContentLength after
        /// every chunk; TaskCompleted reports 100 of 100 for results delivered from memory, disk or
        /// a joined download.
        /// </summary>
        public delegate void ProgressNotify(
            string id, 
            string url, 
            long receivedSize, 
            long totalSize);
      

        /// <summary>
        /// DownLoad Manager Class
        /// </summary>
        public class ImageTask
        {
            /// <summary>
            /// Directory override; while empty, Dir falls back to the folder for the task's type.
            /// </summary>
            private string _dir = "";
            /// <summary>
            /// Cached name, derived from url on the first read of fileName unless assigned
            /// directly.
            /// </summary>
            private string _fileName = "";            
            public object image = null;
            /// <summary>
            /// Set from the response ContentLength in WebResponseBack before buffering starts, so
            /// progress reports have a total.
            /// </summary>
            public long totalSize = 0;            

            public Imageloaded loadCompleted; //任务完成后通知
            public ProgressNotify DloadProgressNotify;//下载进度通知

            /// <summary>
            /// Assigned in TaskDownLoad just before BeginGetResponse so Stop can abort the request.
            /// </summary>
            public WebRequest webRequest;

            /// <summary>
            /// When set, the non-GIF download branch and TaskCompleted assign the result to this
            /// control's Source.
            /// </summary>
            public Image bindedImage; //绑定Image控件

            /// <summary>
            /// Filled by LoadByFileName with the file actually found, or by a joined download with
            /// the pending task's path; TaskCompleted passes it as the path argument.
            /// </summary>
            public string LocalPath { get; set; } //本地保存路径
            /// <summary>
            /// Clearing isEffective first makes NetStreamToMemory's read loop and LoadFromTask drop
            /// the result; the abort makes EndGetResponse throw a RequestCanceled WebException,
            /// which HandleException ignores without notifying the task.
            /// </summary>
            public void Stop()
            {
                isEffective = false;
                if(webRequest!=null)  webRequest.Abort();
            }

            /// <summary>
            /// Recomputed from type on every read while no override is set, so changing type before
            /// the load changes where the file is looked up and saved.
            /// </summary>
            public string Dir {
                get
                {                    
                    if (string.IsNullOrEmpty(_dir) )
                    {
                        return ImagePather.GetAppImgTypeDir(type);
                    }
                    else
                    {
                        return _dir;
                    }                    
                }                
                set {
                    _dir = value;
                }
            }
            public string fileName
            {
                get
                {
                    // Without a url the name is whatever was assigned, possibly empty, in which
                    // case FindInIsolate and LoadInMemList return null.
                    if (string.IsNullOrEmpty(url))
                    {
                        return _fileName;
                    }
                    if (string.IsNullOrEmpty(_fileName))//如果没有设置保存路径，则根据Url生成
                    {                        
                        String name = url;
                        int index = -1;
                        index = name.IndexOf("//");
                        if (-1 != index) name = name.Remove(0, index + 2);
                        index = name.IndexOf('?');
                        if (-1 != index)
                        {
                            // Only URLs with a query lose these parameter names and host words, so
                            // the name is built mostly from the parameter values; for example
                            // "sensor=false" contributes just "false".
                            name = name.Replace("center=", "");
                            name = name.Replace("zoom=", "");
                            name = name.Replace("size=", "");
                            name = name.Replace("maptype=", "");
                            name = name.Replace("markers=", "");
                            name = name.Replace("sensor=", "");
                            name = name.Replace("maps", "");
                            name = name.Replace("google", "");
                            name = name.Replace("com", "");
                            name = name.Replace("api", "");
                            name = name.Replace("staticmap", "");
                        }
                        // The search only decides whether any replacement is needed; the loop then
                        // replaces every character of invalidFileChars throughout the name.
                        index = name.IndexOfAny(ImageDLoader.invalidFileChars);
                        if (-1 != index)
                        {
                            for (int i = 0; i < invalidFileChars.Length; i++)
                            {
                                name = name.Replace(ImageDLoader.invalidFileChars[i], '_');
                            }
                        }
                        // Underscores, dots, ampersands and commas are dropped last, so the stored
                        // name has no extension; LoadFromTask appends one and FindInIsolate
                        // searches with ".*".
                        name = name.Replace("_", "");
                        name = name.Replace(".", "");
                        name = name.Replace("&", "");
                        name = name.Replace(",", "");
                        _fileName = name;
                    }
                    return _fileName;
                }
                set
                {
                    _fileName = value;
                }
            }
            /// <summary>
            /// True when the result came from the memory table or isolated storage rather than from
            /// a download.
            /// </summary>
            public bool IsInCache { get; set; }

            /// <summary>
            /// Only Thumb results are added to the memory table; type also selects the default Dir.
            /// </summary>
            public ImageDefine.DImageType type = ImageDefine.DImageType.Thumb;

            /// <summary>
            /// TaskDownLoad's duplicate check compares this string exactly.
            /// </summary>
            public string url = "";//必须
            public string id = "";

            /// <summary>
            /// Cleared by Stop and StopAndClear; once false, a download still reading stops and its
            /// result is discarded.
            /// </summary>
            internal bool isEffective = true;
        }

        /// <summary>
        /// Setting UriSource on an Image starts a Head-type load whose result is assigned to that
        /// Image's Source.
        /// </summary>
        public static readonly DependencyProperty UriSourceProperty =
        DependencyProperty.RegisterAttached("UriSource",
        typeof(Uri), typeof(ImageDLoader), new PropertyMetadata(OnUriSourceChanged));
        /// <summary>
        /// Standard attached-property accessors; both reject a null Image with
        /// ArgumentNullException.
        /// </summary>
        public static Uri GetUriSource(Image obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            return (Uri)obj.GetValue(UriSourceProperty);
        }
        public static void SetUriSource(Image obj, Uri value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            obj.SetValue(UriSourceProperty, value);
        }
        private static void OnUriSourceChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var obj = (Image)o;
            var newVal = (Uri)e.NewValue;
            // Null or empty URIs are ignored, so clearing the property leaves the current Source
            // in place.
            if (newVal == null || string.IsNullOrEmpty(newVal.ToString()))
            {
                return;
            }
            // In the designer the URI is handed straight to BitmapImage, with no caching or
            // storage access.
            if (DesignerProperties.IsInDesignTool)
            {                
                obj.Source = new BitmapImage(newVal);
                return;
            }
            // Monitor.Pulse requires owning the lock on _syncBlock, so the task is queued inside
            // it.
            lock (_syncBlock)
            {
                var task = new ImageTask();
                task.url = newVal.ToString();
                // Head selects the head-image folder through Dir and keeps the result out of the
                // memory table, which stores only Thumb.
                task.type = ImageDefine.DImageType.Head;
                task.bindedImage = obj;
                ImageDLoader.InserToPool(task);
                Monitor.Pulse(_syncBlock);
            }
        }

        /// <summary>
        /// LoadFromTask joins the decimal text of the first two bytes and searches for it in this
        /// string; a match means GIF.
        /// </summary>
        private const string gifFormat = "7173";
        /// <summary>
        /// 静态构造函数
        /// </summary>
        static ImageDLoader()
        {
            // LoadFromTask passes the url to Path.GetExtension only when it contains none of
            // these, since GetExtension throws on them.
            invalidPathChars = Path.GetInvalidPathChars();
            // Dots are not in this set; fileName removes them separately.
            invalidFileChars = new char[] { '/', '\\', ':', '*', '?', '"', '<', '>', '|' }; //非法名字符中没有“.”

            // The exit handler is attached through the dispatcher so Application.Current is used
            // on the UI thread; on exit it cancels all downloads.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                Application.Current.Exit += HandleApplicationExit;
            });
            
            // 清理数据
            ThreadPool.QueueUserWorkItem((e) =>
            {
                // Runs on a worker thread so the first use of the loader does not wait for storage
                // cleanup.
                ClearOldDateImage();
            });
        }

        /// <summary>
        /// 检查文件是否存在
        /// </summary>
        /// <param name="url"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static bool IfImageExist(string url, ImageDefine.DImageType type)
        {
            if (string.IsNullOrEmpty(url))
            {
                return false;
            }
            // A throwaway task yields the same fileName and Dir a real load of this url and type
            // would use, so the check matches the name LoadFromTask saves under, with any
            // extension.
            var task = new ImageDLoader.ImageTask();
            task.url = url;
            task.type = type;
            string findPath = ImageDLoader.FindInIsolate(task);
            if (!string.IsNullOrEmpty(findPath))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 删除24小时以上图片 (目录名 是以日期结尾)
        /// </summary>
        public static void ClearOldDateImage()
        {
            // Holding syncIsolate keeps deletions from overlapping reads in LoadByFileName and
            // writes in MemStreamToIsolate.
            lock (syncIsolate)
            {
                try
                {
                    using (IsolatedStorageFile islateStorage = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        string[] dirs = islateStorage.GetDirectoryNames(ImagePather.GetAppImgDir() + "*");

                        foreach (string item in dirs)
                        {
                            string path = ImagePather.GetAppImgDir() + item;
                            // Every subfolder of the image root whose name differs from today's
                            // date formatted as yyyyMMdd is removed, except the one whose path
                            // plus "/" equals ImagePather.GetHeadImage(); the time of day is not
                            // considered.
                            if (DateTime.Now.ToString("yyyyMMdd") != item && path + "/" != ImagePather.GetHeadImage())
                            {
                                // Files are deleted first because
                                // IsolatedStorageFile.DeleteDirectory fails on a non-empty folder;
                                // nested subfolders are not walked.
                                string searchFile = path + "/*";
                                string[] files = islateStorage.GetFileNames(searchFile);
                                foreach (string file in files)
                                {
                                    string filePath = path + "/" + file;
                                    islateStorage.DeleteFile(filePath);
                                }
                                islateStorage.DeleteDirectory(path);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any exception ends the whole sweep; folders not yet reached remain until the
                    // next run.
                    Utils.Logger.Info("DeleteOldImage:" + e.Message);
                    Utils.Logger.Info(e.StackTrace);
                }
            }
        }

        /// <summary>
        /// 删除软件目录下所有图片
        /// </summary>
        public static void ClearAllImage()
        {
            lock (syncIsolate)
            {
                try
                {
                    using (IsolatedStorageFile islateStorage = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        // The first pass deletes loose files in the image root; the second empties
                        // and deletes each subfolder, including today's and the head-image folder.
                        string path = ImagePather.GetAppImgDir();
                        string searchFile = path + "*";
                        string[] files = islateStorage.GetFileNames(searchFile);
                        foreach (string file in files)
                        {
                            string filePath = path + file;
                            if (islateStorage.FileExists(filePath))
                            {
                                islateStorage.DeleteFile(filePath);
                            }
                        }
                        path = ImagePather.GetAppImgDir();
                        string[] dirs = islateStorage.GetDirectoryNames(path + "*");
                        foreach (string item in dirs)
                        {
                            string pathh = path + item;
                            if (islateStorage.DirectoryExists(pathh))
                            {
                                string searchFilee = pathh + "/*";
                                string[] filess = islateStorage.GetFileNames(searchFilee);
                                foreach (string file in filess)
                                {
                                    string filePath = pathh + "/" + file;
                                    if (islateStorage.FileExists(filePath))
                                    {
                                        islateStorage.DeleteFile(filePath);
                                    }
                                }
                                islateStorage.DeleteDirectory(pathh);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The failure is only logged, and whatever was not yet deleted stays in place.
                    Utils.Logger.Warn("Exception in ClearAllImag,message:" + ex.Message);
                }
            }
        }

        /// <summary>
        /// 停止并清空所有加载任务
        /// </summary>
        public static void StopAndClear()
        {
            //后台线程执行，防止阻塞后续绑定操作
            ThreadPool.QueueUserWorkItem((e) =>
            {
                // This first pass runs without the lock so read loops in progress see isEffective
                // false as early as possible, even while another thread holds _syncCurItems.
                for (int i = 0; i < curItems.Count; i++)
                {
                    curItems[i].isEffective = false;
                }
                lock (_syncCurItems)
                {
                    // Walking backward lets RemoveAt run without shifting entries still to be
                    // visited; a request aborted before its response arrives raises no callback,
                    // because HandleException ignores RequestCanceled.
                    for (int i = curItems.Count - 1; i >= 0; i--)
                    {
                        curItems[i].isEffective = false;
                        curItems[i].Stop();
                        curItems.RemoveAt(i);
                    }
                }
            });
        }
        /// <summary>
        /// App退出通知处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void HandleApplicationExit(object sender, EventArgs e)
        {
            // StopAndClear queues the cancellation onto the thread pool and returns immediately.
            StopAndClear();
        }

        /// <summary>
        /// Returns at once; the lookup and any download run on a thread-pool thread, and null tasks
        /// are ignored.
        /// </summary>
        public static void InserToPool(ImageTask task)
        {
            if (task == null)
            {
                return;
            }
            System.Threading.ThreadPool.QueueUserWorkItem((e) =>
            {                
                ExcuteImageTask(task);
            });            
        }
        /// <summary>
        /// Tries the cheapest source first: the memory table keyed by fileName, then a storage file
        /// matching Dir plus fileName, then the network. The first two finish through
        /// TaskCompleted, while downloads finish in LoadFromTask or HandleException.
        /// </summary>
        private static void ExcuteImageTask(ImageTask task)
        {
            //内存中获取图片资源
            var image = LoadInMemList(task.fileName);
            if (image != null)
            {
                // Memory hits complete on the dispatcher because TaskCompleted may set an Image's
                // Source; LocalPath is not filled here, so the callback's path is whatever the
                // caller set.
                task.IsInCache = true;
                Deployment.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    TaskCompleted(task, image, null);
                })); //通知调用线程任务已完成
                return;
            }

            //从保存本地磁盘获取资源
            string findPath = ImageDLoader.FindInIsolate(task);
            // FindInIsolate returns "" when nothing matches and null on an error or a missing
            // fileName; both fall through to a download.
            if (!string.IsNullOrEmpty(findPath))
            {
                ImageDLoader.LoadByFileName(task, findPath);
                return;
            }
            ImageDLoader.TaskDownLoad(task);
        }
        /// <summary>
        /// Only OnUriSourceChanged locks this object.
        /// </summary>
        static readonly object _syncBlock = new object();
        /// <summary>
        /// Guards curItems, the list of downloads in flight, in TaskDownLoad, RemovePendingTask and
        /// StopAndClear.
        /// </summary>
        static readonly object _syncCurItems = new object();
        /// <summary>
        /// 下载任务队列
        /// </summary>
        static List<ImageDLoader.ImageTask> curItems = new List<ImageDLoader.ImageTask>();
        /// <summary>
        /// 启动下载任务
        /// </summary>
        /// <param name="task"></param>
        public static void TaskDownLoad(ImageDLoader.ImageTask task)
        {
            lock (_syncCurItems)
            {
                if (curItems.Count > 0)
                {
                    // Only one task per URL is kept in the download list. A later task for the
                    // same URL is not added; it is told, under its own id, when the pending one is.
                    var pending = curItems.FirstOrDefault<ImageDLoader.ImageTask>(p => !string.IsNullOrEmpty(p.url)
                        && p.url.Equals(task.url));
                    if (pending != null)
                    {//下载队列中存在对应资源，返回等待通知即可
                        // This runs inside the pending task's callback on the dispatcher thread;
                        // if that download fails, the path arrives as null and the image as an
                        // empty string.
                        pending.loadCompleted += (id, path, image, sm) =>
                        {
                            task.LocalPath = path;
                            TaskCompleted(task, image, sm);
                        };
                        return;
                    }
                }
                // The list entry is what later tasks for the same URL join; it is removed once the
                // body is buffered or the request fails.
                curItems.Add(task);//下载列表
            }
            try
            {
                var webrequest = new SharpGIS.GZipHttpWebRequest(new Uri(task.url, UriKind.Absolute));
                // With buffering off, the response stream is available before the whole body
                // arrives, so NetStreamToMemory can report progress while reading.
                webrequest.AllowReadStreamBuffering = false;
                task.webRequest = webrequest;
                // The task travels as AsyncState so WebResponseBack can recover it and its
                // request.
                webrequest.BeginGetResponse(new AsyncCallback(WebResponseBack), task);
            }
            catch (Exception ex)
            {
                // A failure here, such as a url the Uri constructor rejects, notifies the task
                // through HandleException and frees the URL for later tasks.
                HandleException(ex, task);
                RemovePendingTask(task);
            }
        }
        /// <summary>
        /// 从下载列表移除任务
        /// </summary>
        /// <param name="task"></param>
        private static void RemovePendingTask(ImageDLoader.ImageTask task)
        { 
            // Removing a task that is not in the list does nothing; the lock keeps removal from
            // interleaving with TaskDownLoad and StopAndClear.
            if (task != null)
            {
                if (curItems.Contains(task))
                {
                    lock (_syncCurItems)
                    {
                        curItems.Remove(task);
                    }
                }
            }
        }

        /// <summary>
        /// 获取网络流输出，并交由LoadFromTask加载与保存
        /// </summary>
        /// <param name="result"></param>
        private static void WebResponseBack(IAsyncResult result)
        {
            ImageDLoader.ImageTask task = null;
            try
            {                
                // Runs on a network callback thread; EndGetResponse throws for aborted requests
                // and HTTP errors, which reach the catch.
                task = result.AsyncState as ImageDLoader.ImageTask;
                WebRequest request = task.webRequest;
                WebResponse response = request.EndGetResponse(result);
                Stream stream = response.GetResponseStream();
                task.totalSize = response.ContentLength;
                
                // The whole body is buffered and decoded on this callback thread.
                ImageDLoader.LoadFromTask(stream, task);
            }
            catch (Exception e)
            {
                // Removing before reporting lets a later task for the same URL start a fresh
                // download.
                RemovePendingTask(task);
                ImageDLoader.HandleException(e, task);
            }
        }        

        /// <summary>
        /// 从网络流加载或保存图片
        /// </summary>
        /// <param name="_stream"></param>
        /// <param name="task"></param>
        /// <remarks>
        /// 1、从网络流获取资源
        /// 2、根据fileName保存图,返回相应对象
        /// </remarks>
        private static void LoadFromTask(Stream _stream, ImageTask task)
        {
            string fileExtension;

            ImageDLoader.ImageTask mOutTask = task;

            // Reports failure on the dispatcher with a null path and an empty string as image; it
            // touches neither bindedImage nor the memory table.
            Action FailAction =()=> { 
                Deployment.Current.Dispatcher.BeginInvoke(new Action(()=>
                {
                    if (mOutTask.loadCompleted != null)
                    {
                        mOutTask.loadCompleted(mOutTask.id, null, "");
                    }
                })); //通知调用线程任务已完成
            };
            if (mOutTask == null || _stream == null)
            {
                Utils.Logger.Warn("Task Should`t null.");
                FailAction();
            }
            // Buffers the entire response; null means reading failed or the task was cancelled
            // while reading.
            Stream memStream = NetStreamToMemory(_stream, mOutTask);

            // The URL leaves the pending list as soon as its bytes are in memory; tasks that
            // joined earlier are still notified, because loadCompleted is read only when the
            // dispatched callback runs.
            RemovePendingTask(mOutTask);
            // Cancellation is checked again because Stop can run after buffering finished.
            if (memStream == null || !memStream.CanRead||!mOutTask.isEffective)
            {
                if (memStream != null) memStream.Close();
                FailAction();
                return;
            }

            object returnBitmap = null;


            try
            {                
                Action delegateAction = null, imageAction = null;

                // Dir plus the derived name, with no extension yet; each branch below appends .gif
                // or .jpg.
                string fileName = mOutTask.Dir + mOutTask.fileName;
                fileExtension = "";
                if (!string.IsNullOrEmpty(mOutTask.url) && -1 == mOutTask.url.IndexOfAny(invalidPathChars))
                {//先从url中获取扩展名，以确定图片格式

                    // Example: a url ending in "x.GIF" yields ".GIF" and takes the GIF branch,
                    // while one ending in "x.png" yields ".png" and is handled by the BitmapImage
                    // branch.
                    fileExtension = System.IO.Path.GetExtension(mOutTask.url);
                }
                if (string.IsNullOrEmpty(fileExtension))
                {//通过文件头来判定图片格式
                    // Only reached when the url gave no extension; the stream is rewound after the
                    // two-byte read so decoders and the later save start at byte zero.
                    byte[] fileHeader = new byte[2];
                    memStream.Read(fileHeader, 0, 2);
                    memStream.Position = 0L;
                    // Example: first bytes 1 and 2 give "12", which is not found in gifFormat, so
                    // the data is treated as JPEG.
                    string code = fileHeader[0].ToString() + fileHeader[1].ToString();
                    if (gifFormat.IndexOf(code, StringComparison.InvariantCultureIgnoreCase) > -1)
                    {
                        fileExtension = ".gif";
                    }
                    else
                    {
                        fileExtension = ".jpg";
                    }
                }
                // Only these two spellings select GIF handling; any other extension goes to the
                // BitmapImage branch.
                if (".gif" == fileExtension || ".GIF" == fileExtension)
                {//Gif格式
                    // Content images keep the decoded ExtendedImage and the original GIF bytes;
                    // every other type is converted to JPEG.
                    if (mOutTask.type == ImageDefine.DImageType.Content)
                    {// Content页面                        
                        fileName += ".gif";//GifFormat
                        
                        ImageTools.ExtendedImage image = new ImageTools.ExtendedImage();
                        GifDecoder gifDecoder = new GifDecoder();//采用GifImage解码
                        try
                        {
                            // Decoding and the save below both happen on this worker thread; only
                            // the callback is dispatched.
                            gifDecoder.Decode(image, memStream);
                            returnBitmap = image;
                            delegateAction = () =>
                            {
                                if (mOutTask.loadCompleted != null)//通知调用线程任务已完成
                                {
                                    mOutTask.loadCompleted(mOutTask.id, fileName, returnBitmap);
                                }
                            };

                            Deployment.Current.Dispatcher.BeginInvoke(delegateAction);
                        }
                        catch(Exception e){
                            FailAction();
                        }
                        if (mOutTask.type == ImageDefine.DImageType.Thumb)
                        {
                            AddToWeakThumbList(mOutTask.fileName, returnBitmap);
                        }
                        // The original downloaded bytes are written under the .gif name, and
                        // LoadByFileName decodes such files with GifDecoder again.
                        MemStreamToIsolate(memStream, fileName);
                    }
                    else
                    {// Thumb Image
                        // Other GIFs are re-encoded as JPEG into temStream, so both the shown
                        // bitmap and the saved file are JPEG, and later disk loads take the
                        // BitmapImage path.
                        fileName += ".jpg";
                        GifDecoder gifDecoder = new GifDecoder();
                        ImageTools.ExtendedImage image = new ImageTools.ExtendedImage();//转Jpg格式                        
                        // Decode or encode errors here escape to the outer catch, which reports
                        // through FailAction.
                        gifDecoder.Decode(image, memStream);
                        memStream.Close();
                        MemoryStream temStream = new MemoryStream();
                        var jpgEncoder = new JpegEncoder();
                        jpgEncoder.Encode(image, temStream);
                        temStream.Position = 0L;
                        // The BitmapImage is built on the dispatcher thread; caching and saving
                        // are then pushed back to the pool to keep storage I/O off the UI thread.
                        Deployment.Current.Dispatcher.BeginInvoke(() => {
                                try
                                {
                                    BitmapImage bmp_temp = new BitmapImage();
                                    bmp_temp.SetSource(temStream);
                                    returnBitmap = bmp_temp;
                                    if (mOutTask.loadCompleted != null)//通知调用线程任务已完成
                                    {
                                        mOutTask.loadCompleted(mOutTask.id, fileName, returnBitmap);
                                    }                                    
                                }
                                catch (Exception ex)
                                {
                                    Logger.Warn(ex.Message);
                                    FailAction();
                                }
                                // Runs even after a failed SetSource: returnBitmap then stays null
                                // and AddToWeakThumbList skips it, but the JPEG bytes are still
                                // saved.
                                ThreadPool.QueueUserWorkItem((e) =>
                                {
                                    if (mOutTask.type == ImageDefine.DImageType.Thumb)
                                    {
                                        AddToWeakThumbList(mOutTask.fileName, returnBitmap);
                                    }
                                    MemStreamToIsolate(temStream, fileName);
                                });
                        });                           
                    }
                }
                else
                {
                    // Every non-GIF format, PNG included, is saved with a .jpg suffix; BitmapImage
                    // decodes from the bytes, not from the name.
                    fileName += ".jpg";
                    imageAction = () =>
                    {
                        try
                        {
                            BitmapImage image = new BitmapImage() ;
                            image.CreateOptions = BitmapCreateOptions.BackgroundCreation | BitmapCreateOptions.DelayCreation;

                            image.SetSource(memStream);// For WP7             
                            returnBitmap = image;
                            // Only this branch assigns the bound Image; the GIF branches leave it
                            // untouched.
                            if (mOutTask.bindedImage != null)//绑定至界面元素
                            {
                                mOutTask.bindedImage.Source = image;
                            }
                            if (mOutTask.loadCompleted != null)//通知调用线程任务已完成
                            {
                                // memStream is handed over inside the callback; the save queued
                                // afterwards rewinds and closes it, so a receiver must read it
                                // before returning.
                                mOutTask.loadCompleted(mOutTask.id, fileName, returnBitmap, memStream);
                            }
                        }
                        catch (Exception ex)
                        {
                            FailAction();
                        }
                        // Like the JPEG-conversion branch, a failed decode leaves returnBitmap
                        // null and uncached while the bytes are still saved.
                        ThreadPool.QueueUserWorkItem((e) =>
                        {
                            if (mOutTask.type == ImageDefine.DImageType.Thumb)
                            {
                                AddToWeakThumbList(mOutTask.fileName, returnBitmap);
                            }
                            MemStreamToIsolate(memStream, fileName);
                        });
                    };
                    Deployment.Current.Dispatcher.BeginInvoke(imageAction);
                }
            }
            catch (Exception ex)
            {
                // Errors raised while choosing the format or in the GIF branches are reported here
                // through FailAction.
                Logger.Warn("Exception in LoadFromCompletion,message:" + ex.Message + "url:" + mOutTask.url);
                FailAction();
            }
        }

        /// <summary>
        /// 统一异常处理入口
        /// </summary>
        /// <param name="e"></param>
        private static void HandleException(Exception e,ImageTask task=null)
        {
            WebException we = e as WebException;
            if (we != null)
            {
                // Aborts from Stop land here and are neither logged nor reported to the task.
                if (WebExceptionStatus.RequestCanceled == we.Status)
                {//主动中断请求导致的异常，不用打印
                    return;
                }
                string netType = "";
                // The current network interface type is logged alongside web errors to help
                // separate connection problems from others.
                NetworkInterfaceType type = Microsoft.Phone.Net.NetworkInformation.NetworkInterface.NetworkInterfaceType;
                netType = type.ToString();
                Utils.Logger.Warn("Web excetpion,message," + e.Message + "NetType:" + netType);
            }
            else
            {
                Utils.Logger.Warn("Other Excetpion,message," + e.Message);
            }
            if (task != null)
            {
                // Reports failure with the url in the path slot and a null image; bindedImage
                // keeps its current Source.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    if (task.loadCompleted != null)
                    {
                        task.loadCompleted(task.id, task.url, null);
                    }
                }); //通知调用线程任务已完成
                Utils.Logger.Info(string.Format("Image Url:{0},FileName:{1}.",task.url,task.fileName));
            }
            Utils.Logger.LogException(e);
        }

        /// <summary>
        /// 从内存列表获取图片
        /// </summary>
        /// <param name="fileName"></param>
        private static object LoadInMemList(string fileName)
        {
            // Keys are fileName without Dir, so tasks of different types for the same url share
            // one entry.
            if (string.IsNullOrEmpty(fileName)) return null;
            lock (_syncImageList)
            {
                if (thumbImageList.ContainsKey(fileName))
                {
                    return thumbImageList[fileName];
                }
            }
            return null;
        }
        /// <summary>
        /// It may set Image.Source, so it is meant to run on the dispatcher thread.
        /// </summary>
        private static void TaskCompleted(ImageTask task, object resImage, Stream sm = null)
        {
            if (task.DloadProgressNotify != null)
            {
                // Reports 100 of 100 so progress displays reach full for results that needed no
                // download.
                task.DloadProgressNotify(task.id, task.url,100,100);//下载进度设为100
            }
            if (task.loadCompleted != null)
            {
                task.loadCompleted(task.id, task.LocalPath, resImage, sm);
            }
            Image bindedImg = task.bindedImage;
            if (bindedImg != null)
            {
                // Only BitmapImage results are shown; an ExtendedImage or a null result becomes
                // null through the cast and clears the Source.
                bindedImg.Source = resImage as BitmapImage;
            }  
        }
        /// <summary>
        /// 加载本地图片文件
        /// </summary>
        /// <param name="task"></param>
        /// <param name="loadPath"></param>
        public static void LoadByFileName(ImageTask task, string loadPath)
        {
            if (string.IsNullOrEmpty(loadPath)) return;
            string fileExtension = System.IO.Path.GetExtension(loadPath);
            
            // Reading, and for GIFs decoding, happen under syncIsolate on the calling thread;
            // BitmapImage creation is dispatched.
            lock (syncIsolate)
            {
                using (var islateStorage = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // If the file is gone since FindInIsolate found it, for example removed by a
                    // cleanup, the method returns without any callback.
                    if (!string.IsNullOrEmpty(loadPath) && islateStorage.FileExists(loadPath))
                    {
                        using (IsolatedStorageFileStream fs = islateStorage.OpenFile(loadPath, FileMode.Open))
                        {
                            Action delegateAction=null, imageAction = null;
                            object resImage = null;
                            task.LocalPath = loadPath;
                            task.IsInCache = true;
                            MemoryStream memStream = new MemoryStream();
                            using (fs)
                            {
                                fs.CopyTo(memStream);
                                memStream.Position = 0L;
                                fs.Close();
                            }
                            // Anything but a .gif or .GIF file, including the .jpg files
                            // LoadFromTask writes, becomes a BitmapImage.
                            if (".gif" != fileExtension && ".GIF" != fileExtension)
                            {
                                delegateAction = () =>
                                {
                                    try
                                    {
                                        BitmapImage image = new BitmapImage();
                                        image.SetSource(memStream);// For WP7                                        
                                        resImage = image;
                                        TaskCompleted(task, resImage, memStream);
                                    }
                                    catch (Exception e)
                                    {
                                        HandleException(e);
                                        // On a decode failure the task still completes, with a
                                        // null image, after the error is logged.
                                        TaskCompleted(task, resImage, memStream);
                                    }
                                    finally
                                    {
                                        // The stream passed as sm is closed as soon as
                                        // TaskCompleted returns.
                                        memStream.Close();
                                    }
                                };
                                Deployment.Current.Dispatcher.BeginInvoke(delegateAction);
                            }
                            else
                            {
                                // The GIF bytes are copied into a fresh stream and decoded to an
                                // ExtendedImage, which TaskCompleted cannot show in bindedImage.
                                var memBuffer = new byte[memStream.Length];
                                memStream.Read(memBuffer, 0, memBuffer.Length);
                                memStream.Close();
                                MemoryStream memExStream = new MemoryStream(memBuffer);
                                try
                                {
                                    ExtendedImage gifImage = new ExtendedImage();
                                    GifDecoder gifDecoder = new GifDecoder();
                                    gifDecoder.Decode(gifImage, memExStream);
                                    memExStream.Close();
                                    imageAction = () =>
                                    {
                                        TaskCompleted(task, resImage);
                                    };
                                    // The lambda captures the variable rather than its value, so
                                    // assigning it after the lambda is built but before dispatch
                                    // still gives TaskCompleted the decoded gifImage.
                                    resImage = gifImage;
                                    Deployment.Current.Dispatcher.BeginInvoke(imageAction);
                                }
                                catch (Exception e)
                                {
                                    // Failure completes the task with a null image directly on
                                    // this thread.
                                    TaskCompleted(task, resImage);
                                    HandleException(e);
                                }
                                finally
                                {
                                    if(memExStream != null) memExStream.Dispose();
                                }

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 在本地存储中查找
        /// </summary>
        /// <param name="task">用fileName生成路径</param>
        /// <returns></returns>
        public static string FindInIsolate(ImageTask task)
        {
            if (string.IsNullOrEmpty(task.fileName)) return null;
            try
            {
                var dir = task.Dir;
                using (IsolatedStorageFile islateStorage = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    string path = "";
                    // The wildcard matches any extension, so "abc.gif" and "abc.jpg" both fit a
                    // fileName of "abc"; when several exist, the first name GetFileNames returns
                    // is used.
                    string path_dir = dir + task.fileName + ".*";

                    string[] files = islateStorage.GetFileNames(path_dir);

                    if (files != null && files.Length > 0)
                    {
                        // GetFileNames returns bare names, so Dir is prefixed again to form a full
                        // store path.
                        path = dir + files[0];

                    }
                    return path;
                }
            }
            catch (Exception ex)
            {
                Utils.Logger.Warn("Exception FindInIsolate,message:" + ex.Message + ",url" + task.url);
                return null;
            }
        }

        private static Stream NetStreamToMemory(Stream _stream, ImageTask task)
        {
            if (_stream == null) return null;
            try
            {
                MemoryStream memStream = new MemoryStream();
                bool readAble = true;
                // Chunked reads are used only when a progress listener exists; otherwise a single
                // CopyTo reads everything and is not interrupted by isEffective.
                if (task.DloadProgressNotify != null)
                {
                    long popSize = 0L;
                    while (readAble && task.isEffective)
                    {
                        byte[] buf = new byte[1024];
                        // Example with full reads: a 2500-byte body reports 1024, 2048, 2500 and
                        // again 2500 for the final zero-byte read that ends the loop.
                        int readSize = _stream.Read(buf, 0, 1024);
                        memStream.Write(buf, 0, readSize);
                        if (readSize <= 0) readAble = false;
                        popSize += readSize;
                        task.DloadProgressNotify(task.id, task.url, popSize, task.totalSize);
                    }
                }
                else
                {
                    _stream.CopyTo(memStream);
                }
                _stream.Close();
                
                // A task stopped mid-read leaves the loop early, and its partial data is discarded
                // here.
                if (!task.isEffective)
                {
                    memStream.Close();
                    return null;
                }
                memStream.Position = 0L;
                return memStream;
            }
            catch (System.Exception ex)
            {
                // Read errors notify the task through HandleException, and LoadFromTask then
                // receives null.
                HandleException(ex, task);
                return null;
            }
            finally
            {
                _stream.Close();
            }
        }

        private static bool MemStreamToIsolate(Stream _stream, string fileName)
        {
            if (_stream == null || string.IsNullOrEmpty(fileName)) return false;
            try
            {                
                // The using disposes the caller's stream, so callers must not touch it after this
                // call.
                using (_stream)
                {
                    // Rewound because a decoder or BitmapImage may already have read the stream.
                    _stream.Position = 0;
                    lock (syncIsolate)
                    {
                        using (IsolatedStorageFile iso = IsolatedStorageFile.GetUserStoreForApplication())
                        {
                            // FileMode.Create overwrites any existing file of the same name.
                            using (IsolatedStorageFileStream fstream = iso.OpenFile(fileName, System.IO.FileMode.Create))
                            {
                                bool readAble = true;
                                while (readAble)
                                {
                                    byte[] buf = new byte[1024];
                                    int readSize = _stream.Read(buf, 0, 1024);
                                    fstream.Write(buf, 0, readSize);
                                    // Stops at the first short read: a 2500-byte stream writes
                                    // 1024, 1024, then 452 bytes, and an exact multiple of 1024
                                    // ends with one extra zero-byte write.
                                    if (readSize < 1024) readAble = false;
                                }
                            }
                        }
                    }
                    _stream.Close();
                }
                return true;
            }
            catch (System.Exception ex)
            {
                // Errors are logged without a task, so no callback is raised and false is
                // returned.
                HandleException(ex);
                return false;
            }
        }
        /// <summary>
        /// 弱引用保存
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="map"></param>        
        private static void AddToWeakThumbList(string fileName, object map)
        {
            try
            {
                // Null bitmaps from failed decodes and empty names are skipped.
                if (map == null ||string.IsNullOrEmpty(fileName))
                {
                    return;
                }
                
                lock (_syncImageList)
                {
                    // An existing key keeps its first value; a later result for the same name does
                    // not replace it.
                    if (!thumbImageList.ContainsKey(fileName))
                    {
                        // Above 50 entries, the first key in enumeration order is removed before
                        // adding, so the table holds at most 51 entries, each by an ordinary
                        // reference.
                        if (thumbImageList.Count > 50)
                        {
                            thumbImageList.Remove(thumbImageList.First().Key);
                        }
                        thumbImageList.Add(fileName, map);
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.Logger.Warn("Excetpion in AddToWeakThumbList,message:" + ex.Message);
            }
        }
        /// <summary>
        /// 从Isolate获取图片
        /// </summary>
        /// <param name="localPath"></param>       
        /// <param name="imgLoaded"></param>
        public static void ReadLocalImage(string localPath, Action<BitmapImage> imgLoaded)
        {
            // An empty path returns without calling imgLoaded.
            if (string.IsNullOrEmpty(localPath))
            {
                return;
            }
            // The file is read on a pool thread, and the BitmapImage is built on the dispatcher
            // before the stream is closed.
            System.Threading.ThreadPool.QueueUserWorkItem((p) =>
            {
                try
                {
                    using (var isolateStorage = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        // A missing file produces no callback at all.
                        if (isolateStorage.FileExists(localPath))
                        {
                            using (var fs = isolateStorage.OpenFile(localPath, System.IO.FileMode.Open))
                            {
                                System.IO.MemoryStream memStream = new MemoryStream();
                                fs.CopyTo(memStream);
                                memStream.Position = 0L;
                                fs.Close();
                                Deployment.Current.Dispatcher.BeginInvoke(() =>
                                {
                                    try
                                    {
                                        BitmapImage image = new BitmapImage();
                                        image.SetSource(memStream);// For WP7                   
                                        imgLoaded(image);
                                    }
                                    finally
                                    {
                                        memStream.Close();
                                    }
                                });
                            }
                        }
                    }
                }
                catch
                {
                    // Storage errors during the read report null to the caller on the dispatcher
                    // thread.
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        imgLoaded(null);
                    });
                }
            });
        }

        /// <summary>
        /// Serializes isolated-storage access among the cleanup methods, LoadByFileName and
        /// MemStreamToIsolate; FindInIsolate and ReadLocalImage do not take it.
        /// </summary>
        static readonly object syncIsolate = new object();

        /// <summary>
        /// Guards thumbImageList in LoadInMemList and AddToWeakThumbList.
        /// </summary>
        static readonly object _syncImageList = new object();
        /// <summary>
        /// 本应用弱引用表，用以程序执行周期内快速载入
        /// </summary>
        static Dictionary<string, object> thumbImageList = new Dictionary<string, object>();

        /// <summary>
        /// Both arrays are filled once in the static constructor before any task runs.
        /// </summary>
        private static char[] invalidPathChars;//无效路径字符
        private static char[] invalidFileChars;//无效文件名字符
    }
}
