/*
 * Resolves an attachment, identified by its fid, to a local file in the attachment directory of
 * isolated storage, and downloads it when no local copy exists. ExcuteAttachTask first probes
 * isolated storage through IfExist, and a hit is served from disk, through ImageDLoader for images
 * or straight to loadCompleted for other types. On a miss it asks the network engine for a
 * download URL, then hands images to ImageDLoader's pool and other attachments to TaskDownLoad.
 * TaskDownLoad buffers the HTTP response in memory and then writes it to isolated storage. File
 * lookups and writes are serialized on syncIsolate, and for non-image downloads an empty file name
 * passed to loadCompleted signals failure.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ImageTools;
using System.IO.IsolatedStorage;
using System.IO;
using System.Windows;
using TalbeVo;
using Microsoft.Phone.Net.NetworkInformation;
using NetDefine;
using TalbeVo.Model.JObjectDefine;
using System.Net;
using GarraRio;
using Utils;

namespace CyneRel.Service
{
    public static class AttachDLoader
    {


        /// <summary>
        /// Shared lock held by both IfExist and MemStreamToIsolate, so a lookup waits while a
        /// downloaded file is being written.
        /// </summary>
        static object syncIsolate = new object();
        /// <summary>
        /// Returns the full path of the first file in the attachment directory named fid plus any
        /// extension, or an empty string when fid is empty or nothing matches. The wildcard lets
        /// callers find the file without knowing its extension, e.g. fid "abc" matches "abc.jpg"
        /// and yields Dir + "abc.jpg".
        /// </summary>
        static public string IfExist(String fid) 
        {
            if (String.IsNullOrEmpty(fid))
            {
                return "";
            }
            lock (syncIsolate)
            {
                using (IsolatedStorageFile iso =
                    IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // A temporary task is built only to read Dir, which falls back to the shared
                    // attachment directory because no directory is set on it.
                    AttachTask task = new AttachTask() { Fid = fid };
                    string path = task.Dir + fid + ".*";
                    var filenameList = iso.GetFileNames(path);
                    if (filenameList != null && filenameList.Length > 0)
                    {
                        // GetFileNames returns bare names, so the directory is prefixed again to
                        // form a usable path.
                        return task.Dir + filenameList[0];
                    }
                    else
                    {
                        return "";
                    }
                }
            }
        }

        
        /// <summary>
        /// Results reach the caller only through the task's loadCompleted and DloadProgress
        /// callbacks, and a null task is ignored.
        /// </summary>
        static public void ExcuteAttachTask(AttachTask task)
        {
            if (task == null)
            {
                return;
            }
            // A local copy short-circuits the network request entirely.
            var existPath = IfExist(task.Fid);
            if (!String.IsNullOrEmpty(existPath))
            {
                if (task.type==DAttachType.IMAGE)
                {
                    // Cached images still go through ImageDLoader, so the caller receives a
                    // decoded image object as well as the path, and progress is reported under the
                    // fid.
                    var imgTask = new GarraRio.ImageDLoader.ImageTask() { type = ImageDefine.DImageType.ThumbNail, fileName = task.Fid, Dir = task.Dir };
                    imgTask.DloadProgressNotify = (id, url, receivedSize, totalSize) =>
                    {
                        if (task.DloadProgress != null)
                        {
                            task.DloadProgress(task.Fid, receivedSize, totalSize);
                        }
                    };
                    imgTask.loadCompleted = (id, path, image, stream) =>
                    {
                        if (task.loadCompleted != null)
                        {
                            task.loadCompleted(task.Fid, image, path);
                        }
                    };
                   
                    ImageDLoader.LoadByFileName(imgTask, existPath);
                    return;
                }
                else  // 大附件
                {
                    // Cached non-image attachments complete at once on the calling thread with a
                    // null image, whereas the download path posts its completion through the
                    // dispatcher.
                    if (task.loadCompleted != null)
                    {
                        task.loadCompleted(task.Fid, null, existPath);
                    }
                    return;
                }
            }

            //直接去下载
            {
                // First stage of a download: ask the service for the attachment's storage URL, and
                // continue in the engine callback once it answers.
                WeiPanGetUrl cmd = new WeiPanGetUrl()
                {
                    fID = task.Fid
                };
                NetEngine engine = new NetEngine() { insideCallBack = (type, isOk, resData, resState) =>
                    {
                        // When the request fails, loadCompleted is called with an empty file name.
                        if (isOk)
                        {
                            var json = resData as TalbeVo.Model.JObjectDefine.GetAttanchmentInfo;
                            if (resData != null)
                            {
                                // Setting url also determines Extension, which later names the
                                // saved file.
                                task.url = json.S3Url;

                                if (task.type == DAttachType.IMAGE)
                                {
                                    var imgTask = new GarraRio.ImageDLoader.ImageTask() { type = ImageDefine.DImageType.ThumbNail, url = task.url, fileName = task.Fid, Dir = task.Dir };
                                    imgTask.DloadProgressNotify = (id, url, receivedSize, totalSize) =>
                                    {
                                        if (task.DloadProgress != null)
                                        {
                                            task.DloadProgress(url, receivedSize, totalSize);
                                        }
                                    };
                                    imgTask.loadCompleted = (id, path, image, stream) =>
                                    {
                                        if (task.loadCompleted != null)
                                        {
                                            task.loadCompleted(task.Fid, image, path);
                                        }
                                    };
                                    // Kept on the task so that Abort can stop the image download.
                                    task.imageTask = imgTask;
                                    ImageDLoader.InserToPool(imgTask);
                                    return;
                                }
                                else  // 大附件
                                {
                                    // Non-image attachments are fetched with HttpWebRequest and
                                    // saved under Dir + Fid + Extension.
                                    TaskDownLoad(task);
                                }
                            }
                        }
                        else if (task.loadCompleted != null)
                        {
                            Deployment.Current.Dispatcher.BeginInvoke(() => task.loadCompleted(task.Fid, null, ""));
                        }
                    } };

                engine.NetRequest(ServiceType.GET_WEIPAN_URL, cmd, DataType.Json);
            }
        }

        /// <summary>
        /// Starts an asynchronous GET for task.url and passes the task as the async state, so
        /// WebResponseBack can recover it. The request is stored on the task before
        /// BeginGetResponse so that Abort can cancel it.
        /// </summary>
        static public void TaskDownLoad(AttachTask task)
        {
            try
            {
                HttpWebRequest request =
                                   System.Net.WebRequest.CreateHttp(task.url);
                // With read buffering off, the response callback can run before the whole body has
                // arrived, so the body is read incrementally and progress updates as data comes
                // in.
                request.AllowReadStreamBuffering = false;
                task.webRequest = request;

                request.BeginGetResponse(
                               new AsyncCallback(WebResponseBack),
                               task);

            }
            catch (Exception ex)
            {
                // Errors while creating or starting the request go to HandleException.
                HandleException(ex, task);

            }
        }

        /// <summary>
        /// Completes the response on a background thread, records ContentLength as totalSize for
        /// progress reports, and reads and saves the body synchronously on that same thread through
        /// LoadFromTask.
        /// </summary>
        static void WebResponseBack(IAsyncResult result)
        {
            try
            {
                AttachTask task = ((AttachTask)result.AsyncState);
                WebRequest request = task.webRequest;
                WebResponse response = request.EndGetResponse(result);
                
                Stream respseam = response.GetResponseStream();
                task.totalSize = response.ContentLength;
                LoadFromTask(respseam, task);
            }
            catch (Exception ex)
            {

                HandleException(ex);
                // The caller hears of a failure through an empty file name, but only while the
                // task is still effective, so an aborted task gets no callback.
                AttachTask failedTask = result.AsyncState as AttachTask;
                if (failedTask != null && failedTask.isEffective && failedTask.loadCompleted != null)
                {
                    Deployment.Current.Dispatcher.BeginInvoke(() => failedTask.loadCompleted(failedTask.Fid, null, ""));
                }
            }

        }

        /// <summary>
        /// Saves the body as Dir + Fid + Extension, e.g. Dir + "abc" + ".pdf", by buffering it in
        /// memory and then writing it, and reports either that path or an empty string.
        /// </summary>
        static void LoadFromTask(Stream _stream, AttachTask task)
        {
            var fileName =task.Dir + task.Fid + task.Extension;

            // Both outcome actions post to the dispatcher, so loadCompleted runs on the UI thread
            // for downloaded attachments.
            Action DoLoadCompleteWithError = () =>
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    if (task.loadCompleted != null)
                    {
                        task.loadCompleted(task.Fid, null,"");
                    }
                });
            };

            Action DoloadCompleteWithFileName = () =>
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    if (task.loadCompleted != null)
                    {

                        task.loadCompleted(task.Fid, null, fileName);
                    }
                });
            };

            if(task==null||_stream==null)
            {
                Logger.Warn("Task Should`t null.");
                DoLoadCompleteWithError();
            }

            var memStream=NetStreamToMemory(_stream,task);
            var writeRet = MemStreamToIsolate(memStream, fileName);
            if(writeRet)
            {
                DoloadCompleteWithFileName();
            }
            else
            {
                DoLoadCompleteWithError();
            }
        }

        /// <summary>
        /// Copies the network stream into a MemoryStream rewound to position 0. With a progress
        /// callback it reads 1 KB chunks while isEffective stays true and posts the cumulative byte
        /// count with totalSize after each read. Assuming full reads, a 2500-byte body posts 1024,
        /// 2048, 2500 and 2500, because the final zero-length read also posts. Without a callback
        /// it copies in one call. Returns null when the task was aborted or an exception occurred.
        /// </summary>
        static Stream NetStreamToMemory(Stream _stream, AttachTask task)
        {
            if (_stream == null)
            {
                return null;
            }
            try
            {
                MemoryStream ms = new MemoryStream();
                if (task.DloadProgress != null)
                {
                    var copy = true;
                    long sita = 0;
                    while (copy && task.isEffective)
                    {
                        var buffer=new byte[1024];
                        var count = _stream.Read(buffer, 0, 1024);
                        ms.Write(buffer, 0, count);
                        if (count <= 0)
                        {
                            copy = false;
                        }
                        sita += count;
                        // Copied into a local so each dispatched lambda sees the count at that
                        // moment, since sita keeps growing before the lambda runs.
                        var received = sita;
                        Deployment.Current.Dispatcher.BeginInvoke(() => task.DloadProgress(task.Fid, received, task.totalSize));
                    }
                }
                else
                {
                      _stream.CopyTo(ms);
                }

                 _stream.Close();

                // Abort clears isEffective, which ends the loop early; the partial data is dropped
                // here so no truncated file is written.
                if (!task.isEffective)
                {
                    ms.Close();
                    return null;
                }

                ms.Position = 0;
                return ms;
            }
            catch (Exception ex)
            {
                HandleException(ex,task);
                _stream.Close();
                return null;
            }
        }

        //读到内存后，再写入到独立存储
        static bool MemStreamToIsolate(Stream _stream, string fileName)
        {
            if (_stream == null || String.IsNullOrEmpty(fileName))
            {
                return false;
            }

            try
            {
                {
                    // Writes the buffered data from its start into fileName, replacing any
                    // existing file, while holding syncIsolate.
                    _stream.Position = 0;
                    lock (syncIsolate)
                    {

                        {

                            using (IsolatedStorageFile iso = IsolatedStorageFile.GetUserStoreForApplication())
                            {
                                using (IsolatedStorageFileStream fileWrite = iso.OpenFile(fileName, FileMode.Create))
                                {

                                    {

                                        var copy = true;
                                        while (copy)
                                        {
                                            var buffer = new byte[1024];
                                            var count = _stream.Read(buffer, 0, 1024);
                                            fileWrite.Write(buffer, 0, count);
                                            // A read shorter than 1024 bytes is taken as the end.
                                            // A MemoryStream returns full chunks until its last
                                            // one, e.g. 2500 bytes are written as 1024, 1024 and
                                            // 452, and 2048 bytes end with a zero-length read.
                                            if (count < 1024)
                                            {
                                                copy = false;
                                            }
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
                _stream.Close();
                return true;
            }
            catch (Exception ex)
            {
                HandleException(ex);
                return false;
            }
        }

        /// <summary>
        /// Logs the exception. A cancelled web request, which is what Abort triggers for non-image
        /// tasks, is dropped without logging, and other web errors also record the current network
        /// interface type.
        /// </summary>
        static private void HandleException(Exception e,AttachTask  task=null)
        {
            WebException webex = e as WebException;
            if (webex != null)
            {
                if (webex.Status == WebExceptionStatus.RequestCanceled)
                {
                    return;
                }

                string netType = NetworkInterface.NetworkInterfaceType.ToString();

                Logger.Warn("Web excetpion,message," + e.Message + "NetType:" + netType);
            }
            else
            {
                Logger.Warn("Other Excetpion,message," + e.Message);
            }


            Logger.LogException(e);
        }

        /// <summary>
        /// Moves a file that has just been uploaded into the download cache under the name the
        /// downloader uses, Dir + Fid + the extension of the uploaded path, so later IfExist
        /// lookups find it locally. It then points the upload record's filePath at the new location
        /// and returns that path.
        /// </summary>
        public static string MoveUploadingToDownloadPath(MsgSend uploadAttachment, JAttachment downloadAttachment)
        {
            using (IsolatedStorageFile iso =
                IsolatedStorageFile.GetUserStoreForApplication())
            {
                AttachTask task = new AttachTask() { url = uploadAttachment.filePath, Fid = downloadAttachment.Fid };
                var point = uploadAttachment.fileName.LastIndexOf(".");
                var extension = System.IO.Path.GetExtension(uploadAttachment.filePath);
                var newPath =task.Dir +task.Fid+task.Extension;
                iso.MoveFile(uploadAttachment.filePath, newPath);

                uploadAttachment.filePath = newPath;
                return newPath;
            }
        }

        /// <summary>
        /// Per-request state shared between the caller and the loader's stages. The caller sets
        /// Fid, type and the callbacks, and the loader fills url, webRequest or imageTask, and
        /// totalSize.
        /// </summary>
        public class AttachTask
        {
            /// <summary>
            /// Taken from url each time it is read, including the dot, e.g. ".pdf" for a URL ending
            /// in "file.pdf", and empty while url is empty.
            /// </summary>
            public String Extension
            {
                get
                {
                    if (String.IsNullOrEmpty(url))
                    {
                        return "";
                    }
                    return System.IO.Path.GetExtension(url);
                }
                private set
                {
                    _extension = value;
                }
            }

            /// <summary>
            /// Falls back to DataMgr.GetAttachDir when no directory has been set.
            /// </summary>
            public String Dir
            {
                get
                {
                    if (String.IsNullOrEmpty(_Dir))
                    {
                        return TalbeVo.DataMgr.GetAttachDir();
                    }
                    return _Dir;
                }
                private set
                {
                    _Dir = value;
                }
            }

            public DAttachType type;
            public String Fid = "";
            public String url = "";
            /// <summary>
            /// Cleared by Abort for non-image tasks; the copy loop and the failure callback both
            /// check it.
            /// </summary>
            public Boolean isEffective = true;
            private String _extension = "";
            private String _Dir = "";
            public WebRequest webRequest;
            public ImageDLoader.ImageTask imageTask;
            public Int64 totalSize = 0;
            public Attachloaded loadCompleted;
            public ProgressNotify DloadProgress;
           
            /// <summary>
            /// Cancels on a thread-pool thread. Images stop their ImageDLoader task. Other types
            /// first clear isEffective, so the copy loop exits and the failure callback is
            /// suppressed, and then abort the HTTP request, whose RequestCanceled error
            /// HandleException ignores.
            /// </summary>
            public void Abort()
            {
                ThreadPool.QueueUserWorkItem((e) =>
                {
                    if (this.type == DAttachType.IMAGE)
                    {
                        if (imageTask != null)
                        {
                            imageTask.Stop();
                        }
                    }
                    else  //大附件
                    {
                        isEffective = false;
                        if (webRequest != null)
                        {
                            webRequest.Abort();
                        }
                    }
                });
            }

        }
        /// <summary>
        /// image is null for non-image attachments, and an empty fileName means the load failed.
        /// </summary>
        public delegate void Attachloaded(String fid, object image, String fileName);
        public delegate void ProgressNotify(String fid, Int64 receivedSize, Int64 totalSize);
    }
}
