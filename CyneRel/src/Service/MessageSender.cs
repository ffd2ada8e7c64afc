/*
 * Sends one direct message, first uploading its optional attachment from isolated storage, and
 * keeps a database record that lets a later Send call resume where an earlier one stopped. Send
 * loads the file into a shared MemoryStream, looks up the record for the given id and either
 * starts fresh or picks a step from the record's SendStep. The steps form a chain of asynchronous
 * calls: each request method sets net.insideCallBack to its matching handler, and each handler on
 * success saves progress under AttachmentsMgr.syncAttachDB and calls the next step. The chain ends
 * in SendMessage and SendMessageBack, or in a failure that sets the UI item's state and reports
 * through callBack. Files up to MAX_PACKAGE go in one request; larger ones go through init,
 * numbered chunks and a merge.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Collections.Generic;
using TalbeVo.Model.JObjectDefine;
using TalbeVo;
using CyneRel;
using System.Windows.Threading;
using Utils;
using CyneRel.DataBase;

namespace CyneRel.Service
{
    /// <summary>
    /// 300K 为拆分的最大文件包
    /// </summary>
    public class MessageSender
    {
        /// <summary>
        /// Split size in bytes (307200). A file of exactly this length is still sent whole; one
        /// byte more switches to the chunked path.
        /// </summary>
        public const int MAX_PACKAGE = 300 * 1024;
        /// <summary>
        /// Holds the whole attachment in memory for the current Send. It is reused across calls,
        /// cleared and refilled when a file path is given, and read by the MD5, chunking and size
        /// code.
        /// </summary>
        private MemoryStream m_FileStream = new MemoryStream();
        /// <summary>
        /// Receives the outcome: a success flag, the response on success, an error code, an error
        /// text and an inner error object used only by SendMessageBack.
        /// </summary>
        public SenderCallBack callBack;
        private MsgDBItem m_DBItem;
        private MsgSend m_UIItem;
        /// <summary>
        /// Id of the database record for the current message, used when a step has to create that
        /// record.
        /// </summary>
        private string m_DBID = "-1";

        /// <summary>
        /// A single engine carries every upload request. Each request replaces its insideCallBack,
        /// so only one request at a time can be routed to the right handler.
        /// </summary>
        private TalbeVo.NetEngine net = new TalbeVo.NetEngine();

        /// <summary>
        /// Progress events from the engine feed the UI byte count. Both subscriptions made here are
        /// removed again in HandleApplicationExit.
        /// </summary>
        public MessageSender()
        {
            net.FileProgress += new EventHandler<Hammock.FileProgressEventArgs>(ProgressCalculate);
            System.Windows.Application.Current.Exit += HandleApplicationExit;
        }
        bool isCancled;
        /// <summary>
        /// Stops the request in flight and sets a flag that every step method checks on entry, so
        /// the chain halts at its next step. The flag stays set until the next Send.
        /// </summary>
        public void Cancel()
        {
            isCancled = true;
            if (net != null)
            {
                net.NetStopRequest();
            }
        }
        /// <summary>
        /// 消息发送
        /// </summary>
        /// <param name="attach">待发送的消息，文件为空则为文本消息</param>
        /// <param name="dbId">数据库记录id</param>
        public void Send(MsgSend attach, string dbId)
        {
            // Clears any earlier Cancel, so a resent message is not stopped at once by the old
            // flag.
            isCancled = false;
            if (attach == null)
            {
                return;
            }
            // These fields stay shared by all later steps and callbacks until the next Send
            // replaces them.
            m_DBID = dbId;
            m_UIItem = attach;
            // Properties of the UI item are changed through the dispatcher, here and in the
            // callbacks, so that they are set on the UI thread.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                m_UIItem.UpState = NetDefine.UploadState.isReady;
            });

            long attachSize = 0;
            // 文件流拷贝
            if (!string.IsNullOrEmpty(m_UIItem.filePath))
            {
                // A missing file reports failure through callBack and stops without touching the
                // database. An exception while reading marks the item failed but does not call
                // callBack.
                try
                {
                    // using语句：退出后自动回收资源
                    using (IsolatedStorageFile myIsolatedStorage = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        // FileExists is checked before OpenFile, so a missing file gets its own
                        // error text instead of landing in the catch block.
                        if (!myIsolatedStorage.FileExists(m_UIItem.filePath))
                        {
                            if (callBack != null) callBack(false, null, "", "无此文件", null);
                            Logger.Warn("Attachment File is not exist!");
                            return;
                        }
                        using (IsolatedStorageFileStream isfs = myIsolatedStorage.OpenFile(m_UIItem.filePath, System.IO.FileMode.Open, FileAccess.Read))
                        {
                            // Truncating first matters because the stream is shared with the
                            // previous Send; without it CopyTo would append to the old contents.
                            m_FileStream.SetLength(0);
                            isfs.CopyTo(m_FileStream);
                        }
                        // attachSize stays 0 for a text-only message. That zero becomes TotalSize,
                        // and it makes the empty-stream check below pick SendMessage.
                        attachSize = m_FileStream.Length;
                    }
                }
                catch (Exception e)
                {
                    // Only the message of the exception is logged. Send returns before the
                    // database lookup, so the stored record is left as it was.
                    Logger.Fatal("Exception in open attachfile,message:" + e.Message);
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        m_UIItem.UpState = NetDefine.UploadState.isFailed;
                    });
                    return;
                }
            }

            // 数据库状态判断
            m_DBItem = AttachmentsMgr.GetSpeccificDbItem(m_DBID);

            // 1.第一次尝试发送
            if (m_DBItem == null)
            {
                // A first attempt has no record yet. The chosen step creates the record with the
                // fields it needs: UploadWhole, UpLoadInit or SendMessage.
                m_UIItem.SendedSize = 0;
                m_UIItem.TotalSize = attachSize;
                // The choice is made by stream length: 0 bytes sends text only, 1 to 307200 bytes
                // is sent in one request, and anything larger is chunked.
                if (m_FileStream == null || m_FileStream.Length == 0)
                {
                    SendMessage();
                    return;
                }
                else
                {
                    // With the boundary inclusive, a 307200-byte file still goes through
                    // UploadWhole with TotalNum 1 rather than through a one-part chunked upload.
                    if (m_FileStream.Length <= MAX_PACKAGE)
                    {
                        UploadWhole();
                        return;
                    }
                    else
                    {
                        UpLoadInit();
                        return;
                    }
                }
            }
            else
            {
                // On resume the progress bar starts from the chunks already stored. For example,
                // SendedNum 2 gives 2 × 307200 = 614400 bytes, and progress events then add on top
                // of that.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
               {
                   m_UIItem.SendedSize = m_DBItem.SendedNum * MAX_PACKAGE;
                   m_UIItem.TotalSize = attachSize;
               });
            }
            // 2.根据数据库状态发送
            if (string.IsNullOrEmpty(m_DBItem.FileName))
            {
                SendMessage();
                return;
            }
            // A TotalNum of 1 comes only from UploadWhole's record, so a whole upload is always
            // redone from the start rather than resumed.
            if (m_DBItem.TotalNum == 1)
            {
                UploadWhole();
                return;
            }
            else
            {
                // For a chunked record, SendStep picks where to continue. STATE_ZERO means init
                // never succeeded, and STATE_UP_OK means the file is already on the server, so
                // only the message is sent.
                switch (m_DBItem.SendStep)
                {
                    case EUpStep.STATE_ZERO:
                        UpLoadInit();
                        break;
                    case EUpStep.STATE_INIT:
                    case EUpStep.STATE_CHUNK:
                        // A record whose Date is more than 47 hours older than now restarts from
                        // UpLoadInit, which gets a new UploadKey and sets SendedNum back to 0,
                        // instead of continuing with the stored key.
                        TimeSpan age = DateTime.UtcNow - m_DBItem.Date;
                        if (age.TotalHours > 47)
                        {
                            UpLoadInit();
                            break;
                        }
                        UpLoadChunk();
                        break;
                    // A record that got error 711 on its last chunk only repeats the merge with
                    // the stored Parts list, unless it passed the same 47-hour limit.
                    case EUpStep.STATE_NEED_MERGE:
                        TimeSpan msg = DateTime.UtcNow - m_DBItem.Date;
                        if (msg.TotalHours > 47)
                        {
                            UpLoadInit();
                            break;
                        }
                        ReMerge();
                        break;
                    // No case matches STATE_SUCCESS, so Send does nothing for a record that was
                    // already delivered.
                    case EUpStep.STATE_UP_OK:

                        SendMessage();
                        break;
                }
            }
        }

        /// <summary>
        /// 上传一个www包
        /// </summary>
        private void UploadWhole()
        {
            // The cancel check comes before the record is created, so a cancelled send leaves no
            // new database row.
            if (isCancled) return;
            NetDefine.WeiPanUpload data = new NetDefine.WeiPanUpload
            {
                _fileName = m_UIItem.fileName,
                _fileMd5 = MD5.GetMd5String(m_FileStream),
                _stream = m_FileStream,
                _receiver_uid = m_UIItem.ToUserId
            };
            // A new record starts at STATE_ZERO with TotalNum 1. If this request fails, the next
            // Send finds the record and, because TotalNum is 1, calls UploadWhole again.
            if (m_DBItem == null)
            {
                m_DBItem = new MsgDBItem()
                {
                    Id = m_DBID,
                    Date = m_UIItem.curDate,
                    FileName = m_UIItem.fileName,
                    FilePath = m_UIItem.filePath,
                    ToUserId = m_UIItem.ToUserId,
                    FromUserId = TalbeVo.DataMgr.Instance.CurrentUserID,
                    Content = m_UIItem.content,
                    TotalNum = 1,
                    SendedNum = 0,
                    SendStep = EUpStep.STATE_ZERO
                };
                AttachmentsMgr.Insert(m_DBItem);
            }
            // The callback is replaced before each request because net is shared. The handler for
            // the previous step must not receive this response.
            net.insideCallBack = (type, success, response, state) => UpLoadWholeBack(type, success, response, state);
            net.NetRequest(NetDefine.ServiceType.DirEnroll, data, NetDefine.DataType.isJson, null);
        }
        /// <summary>
        /// 进度条计数
        /// </summary>
        void ProgressCalculate(object sender, Hammock.FileProgressEventArgs e)
        {
            // TemBytes is added on every event. SendedSize therefore grows by the bytes each event
            // reports, starting from whatever Send or the resume math set.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                m_UIItem.SendedSize += e.TemBytes;
            });
        }

        /// <summary>
        /// UpLoadWholeBack
        /// </summary>
        void UpLoadWholeBack(NetDefine.ServiceType type, bool success, object response, ResState state)
        {
            // success reports on the transport. The file counts as stored only when the response
            // is an UploadInitRes with ErrCode 0 and non-null Data.
            if (success)
            {
                Utils.Logger.Info("UpLoadWhole Sucess,file:" + m_DBItem.FilePath);
                // The server returns two file ids here. Both are saved, and SendMessage later
                // joins them as "AFId,BFId" into the message's fid.
                UploadInitRes uploadRes = response as UploadInitRes;
                if (uploadRes != null && uploadRes.ErrCode == 0 && uploadRes.Data != null)
                {
                    // The record is changed and submitted under the shared database lock, so other
                    // users of m_AttachDB cannot submit halfway through.
                    lock (AttachmentsMgr.syncAttachDB)
                    {
                        m_DBItem.AFId = uploadRes.Data.FidId;
                        m_DBItem.BFId = uploadRes.Data.RecvFid;
                        m_DBItem.SendStep = EUpStep.STATE_UP_OK;
                        m_DBItem.SendedNum = 1;
                        AttachmentsMgr.m_AttachDB.SubmitChanges();
                    }
                    SendMessage();
                    return;
                }
                // A reply with a non-zero code or no Data keeps the record at STATE_ZERO, so a
                // later Send tries the whole upload again.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    m_UIItem.UpState = NetDefine.UploadState.isFailed;
                });
                Utils.Logger.Info("UpLoadWholeBack failed,file:" + m_DBItem.FilePath);
                Utils.Logger.Info("errCode:" + (uploadRes != null ? uploadRes.ErrCode.ToString() : ""));
                if (callBack != null) callBack(false, null, uploadRes != null ? uploadRes.ErrCode.ToString() : "", uploadRes != null ? uploadRes.ErrMsg : "", null);
            }
            else
            {
                // On a transport failure the error code and text come from an ErrorRes response if
                // there is one, and are empty otherwise.
                Utils.Logger.Warn("Bad UpLoadWholeBack,file" + m_DBItem.FilePath);
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    m_UIItem.UpState = NetDefine.UploadState.isFailed;
                });
                var pr = response as NetDefine.ErrorRes;
                if (callBack != null) callBack(false, null, pr != null ? pr.ErrCode : "", pr != null ? pr.ErrInfo : "", null);
            }
        }

        /// <summary>
        /// 初始化文件上传
        /// </summary>
        private void UpLoadInit()
        {
            // Only the file name, the size as a decimal string and the receiver are sent. No data
            // leaves the device until UpLoadChunk runs.
            if (isCancled) return;
            NetDefine.WeiPanUpload data = new NetDefine.WeiPanUpload
            {
                _fileName = m_UIItem.fileName,
                _size = m_FileStream.Length.ToString(),
                _receiver_uid = m_UIItem.ToUserId
            };
            // The new record has no TotalNum, SendStep or UploadKey yet. UpLoadInitBack fills them
            // in once the server accepts the init.
            if (m_DBItem == null)
            {
                m_DBItem = new MsgDBItem()
                {
                    Id = m_DBID,
                    Date = m_UIItem.curDate,
                    FileName = m_UIItem.fileName,
                    FilePath = m_UIItem.filePath,
                    ToUserId = m_UIItem.ToUserId,
                    FromUserId = TalbeVo.DataMgr.Instance.CurrentUserID,
                    Content = m_UIItem.content
                };
                AttachmentsMgr.Insert(m_DBItem);
            }
            // Any init response goes to UpLoadInitBack, which on success starts the first chunk
            // straight away.
            net.insideCallBack = (type, success, response, state) => UpLoadInitBack(type, success, response, state);
            net.NetRequest(NetDefine.ServiceType.ChunkInit, data, NetDefine.DataType.isJson, null);
        }

        /// <summary>
        /// UpLoadInit回调
        /// </summary>
        void UpLoadInitBack(NetDefine.ServiceType type, bool success, object response, ResState state)
        {

            // On success the UploadKey is kept with the record, so chunks sent in a later Send
            // within the 47-hour limit reuse it.
            if (success)
            {
                UploadInitRes rsp = response as UploadInitRes;
                if (rsp != null && rsp.ErrCode == 0 && rsp.Data != null)
                {
                    lock (AttachmentsMgr.syncAttachDB)
                    {
                        m_DBItem.SendStep = EUpStep.STATE_INIT;
                        m_DBItem.UploadKey = rsp.Data.UploadKey;

                        // 计算send num
                        int partCount = (int)m_FileStream.Length / MAX_PACKAGE;
                        // Rounds up so the last short part gets its own chunk. For example, 400000
                        // bytes gives 400000 / 307200 = 1, remainder 92800, so TotalNum is 2.
                        if (m_FileStream.Length % MAX_PACKAGE > 0) partCount++;
                        m_DBItem.SendedNum = 0;
                        m_DBItem.TotalNum = partCount;
                        AttachmentsMgr.m_AttachDB.SubmitChanges();
                    }
                    Utils.Logger.Info("UploadInit Sucess,file:" + m_DBItem.FilePath);
                    // Chunk 1 is requested at once, after the new state has been submitted.
                    UpLoadChunk();
                }
                else
                {
                    Utils.Logger.Info("UploadInit Failed,file:" + m_DBItem.FilePath);
                    if (callBack != null) callBack(false, null, rsp != null ? rsp.ErrCode.ToString() : "", rsp != null ? rsp.ErrMsg : "", null);
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        m_UIItem.UpState = NetDefine.UploadState.isFailed;
                    });
                }
            }
            else
            {
                Utils.Logger.Warn("Bad UpLoadInitBack.file:" + m_DBItem.FilePath);
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    m_UIItem.UpState = NetDefine.UploadState.isFailed;
                });
                var pr = response as NetDefine.ErrorRes;
                if (callBack != null) callBack(false, null, pr != null ? pr.ErrCode : "", pr != null ? pr.ErrInfo : "", null);
            }
        }
        /// <summary>
        /// 上传第n个chunk包
        /// </summary>
        private void UpLoadChunk()
        {
            // The next part number follows from the saved count, so the same method serves the
            // first chunk, later chunks and resumed uploads.
            if (isCancled) return;
            // Parts are numbered from 1. After a restart with SendedNum 2 stored, part 3 is the
            // one sent.
            int n = m_DBItem.SendedNum + 1;
            //读出流
            MemoryStream stream = GetStream(n);
            string md5 = MD5.GetMd5String(stream);
            NetDefine.WeiPanUpload data = new NetDefine.WeiPanUpload
            {
                _uploadKey = m_DBItem.UploadKey,
                _fileName = m_DBItem.FileName,
                _stream = stream,
                _partNum = n,
                _md5 = md5
            };
            //传merge标志
            if (m_DBItem.TotalNum == n)
            {
                // The last part carries the merge request. The parts list joins the stored
                // checksums with this part's checksum: after "m1,m2", part 3 sends "m1,m2,m3".
                data._ifMerge = true;
                data._parts = m_DBItem.Parts + "," + md5;
                // The MD5 of the whole file goes only with the last part and is computed from the
                // full shared stream.
                data._fileMd5 = MD5.GetMd5String(m_FileStream);
            }
            // data is captured in the closure so that the handler can append this part's checksum
            // to Parts once the server accepts it.
            net.insideCallBack = (type, success, response, state) => UpLoadChunkBack(type, success, response, state, data);
            net.NetRequest(NetDefine.ServiceType.UploadChunk, data, NetDefine.DataType.isJson, null);
        }

        /// <summary>
        /// 上传分包回调
        /// </summary>
        void UpLoadChunkBack(NetDefine.ServiceType type, bool success, object response, ResState state, NetDefine.WeiPanUpload data)
        {

            // Chunks are sent strictly one after another: each success starts the next request
            // from inside this handler, so there is never more than one chunk in flight.
            if (success)
            {
                UploadInitRes uploadRes = response as UploadInitRes;
                // UconFileSlice 失败时返回空
                if (uploadRes != null && uploadRes.ErrCode == 0)
                {
                    // The count and the Parts list change first. Both branches below submit them,
                    // together with the new SendStep.
                    lock (AttachmentsMgr.syncAttachDB)
                    {
                        m_DBItem.SendedNum = m_DBItem.SendedNum + 1;  //sendNum++,且保证顺序
                        if (string.IsNullOrEmpty(m_DBItem.Parts))
                        {
                            m_DBItem.Parts = data._md5;
                        }
                        else
                        {
                            m_DBItem.Parts = m_DBItem.Parts + "," + data._md5;
                        }
                    }
                    // The lambda reads SendedNum when it runs on the UI thread, which is why the
                    // check is repeated here. When all parts are in, the bar is set to the total
                    // so that rounding in the progress counts does not leave it short.
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        if(m_DBItem.SendedNum==m_DBItem.TotalNum)
                        m_UIItem.SendedSize = m_UIItem.TotalSize;
                    });
                    // Only the final chunk's response is read for the file ids, so uploadRes.Data
                    // is used only after the last part has been accepted.
                    if (m_DBItem.SendedNum == m_DBItem.TotalNum)
                    {
                        lock (AttachmentsMgr.syncAttachDB)
                        {
                            m_DBItem.SendStep = EUpStep.STATE_UP_OK;
                            m_DBItem.AFId = uploadRes.Data.FidId;
                            m_DBItem.BFId = uploadRes.Data.RecvFid;
                            AttachmentsMgr.m_AttachDB.SubmitChanges();
                        }
                        SendMessage();
                    }
                    else
                    {
                        // STATE_CHUNK is saved after every middle chunk, so a later Send resumes
                        // through the chunk case of the switch.
                        lock (AttachmentsMgr.syncAttachDB)
                        {
                            m_DBItem.SendStep = EUpStep.STATE_CHUNK;
                            AttachmentsMgr.m_AttachDB.SubmitChanges();
                        }

                        // Recursion through the network callback continues the upload until
                        // SendedNum reaches TotalNum or a step fails.
                        UpLoadChunk();
                    }
                    Utils.Logger.Info("UpLoadChunk Sucess.");
                    Utils.Logger.Info(string.Format("file{0},sendedNum{1},totalNum{2}", m_DBItem.FilePath, m_DBItem.SendedNum, m_DBItem.TotalNum));
                }
                else
                {
                    // Every server-side error marks the UI item failed and calls callBack, whether
                    // or not the record is kept.
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        m_UIItem.UpState = NetDefine.UploadState.isFailed;
                    });
                    // For code 711 the part still counts as sent and its checksum is appended. The
                    // record moves to STATE_NEED_MERGE, so a later Send calls ReMerge with the
                    // full Parts list.
                    if (uploadRes != null && 711 == uploadRes.ErrCode)
                    {
                        lock (AttachmentsMgr.syncAttachDB)
                        {
                            m_DBItem.SendedNum = m_DBItem.SendedNum + 1;  //sendNum++,且保证顺序
                            if (string.IsNullOrEmpty(m_DBItem.Parts))
                            {
                                m_DBItem.Parts = data._md5;
                            }
                            else
                            {
                                m_DBItem.Parts = m_DBItem.Parts + "," + data._md5;
                            }
                            m_DBItem.SendStep = EUpStep.STATE_NEED_MERGE;
                            AttachmentsMgr.m_AttachDB.SubmitChanges();
                        }
                        Utils.Logger.Warn("Need Emerge,711,file" + m_DBItem.FilePath);
                    }
                    else
                    {
                        // Any other error code, or a reply that is not an UploadInitRes, hands the
                        // record to AttachmentsMgr.RemoveItem instead of keeping chunk progress.
                        AttachmentsMgr.RemoveItem(m_DBItem);
                        Utils.Logger.Warn("UplodChunck Faied.");
                        Utils.Logger.Warn(string.Format("file{0},sendedNum{1},totalNum{2}", m_DBItem.FilePath, m_DBItem.SendedNum, m_DBItem.TotalNum));
                    }
                    // A null or wrongly typed response gives an empty error code and text.
                    if (callBack != null) callBack(false, null, uploadRes != null ? uploadRes.ErrCode.ToString() : "", uploadRes != null ? uploadRes.ErrMsg : "", null);
                }
            }
            else
            {
                // A transport failure changes nothing in the record. SendedNum and SendStep stay
                // as they were, so a later Send retries the same part.
                Utils.Logger.Warn("Bad UpLoadChunkBack.file:" + m_DBItem.FilePath);
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    m_UIItem.UpState = NetDefine.UploadState.isFailed;
                });
                var pr = response as NetDefine.ErrorRes;
                if (callBack != null) callBack(false, null, pr != null ? pr.ErrCode : "", pr != null ? pr.ErrInfo : "", null);
            }
        }

        /// <summary>
        ///  上传出错，一般为重新merge导致,重新merge
        /// </summary>
        private void ReMerge()
        {
            // Only the stored UploadKey, the Parts list and the whole-file MD5 are sent. No chunk
            // data is uploaded again.
            if (isCancled) return;
            NetDefine.WeiPanUpload data = new NetDefine.WeiPanUpload
            {
                _uploadKey = m_DBItem.UploadKey,
                _parts = m_DBItem.Parts,
                _fileMd5 = MD5.GetMd5String(m_FileStream)
            };
            // MergeBack either finishes the upload and sends the message, or drops the record.
            net.insideCallBack = (type, success, response, state) => MergeBack(type, success, response, state);
            net.NetRequest(NetDefine.ServiceType.CnkFinsh, data, NetDefine.DataType.isJson, null);
        }
        void MergeBack(NetDefine.ServiceType type, bool success, object response, ResState state)
        {
            
            if (success)
            {
                UploadInitRes uploadRes = response as UploadInitRes;
                // As in the other upload handlers, success needs ErrCode 0 and non-null Data,
                // because the file ids are read from Data.
                if (uploadRes != null && uploadRes.Data != null && uploadRes.ErrCode == 0)
                {
                    lock (AttachmentsMgr.syncAttachDB)
                    {
                        m_DBItem.AFId = uploadRes.Data.FidId;
                        m_DBItem.BFId = uploadRes.Data.RecvFid;
                        m_DBItem.SendStep = EUpStep.STATE_UP_OK;
                        AttachmentsMgr.m_AttachDB.SubmitChanges();
                    }
                    
                    Utils.Logger.Warn("ReMerge sucess.file:" + m_DBItem.FilePath);
                    SendMessage();
                }
                else
                {
                    // A rejected merge removes the record. callBack is called only when the reply
                    // is an UploadInitRes, so a reply of another type reports nothing.
                    Utils.Logger.Warn("ReMerge failed:" + m_DBItem.FilePath);
                    AttachmentsMgr.RemoveItem(m_DBItem);
                    if (callBack != null && uploadRes != null) callBack(false, null, uploadRes.ErrCode.ToString(), uploadRes.ErrMsg, null);
                }
            }
            else
            {
                Utils.Logger.Warn("bad ReMerge" + m_DBItem.FilePath);
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    m_UIItem.UpState = NetDefine.UploadState.isFailed;
                });
                var pr = response as NetDefine.ErrorRes;
                if (callBack != null) callBack(false, null, pr != null ? pr.ErrCode : "", pr != null ? pr.ErrInfo : "", null);
            }
        }

        /// <summary>
        /// 发送消息
        /// </summary>
        private void SendMessage()
        {
            // This is the last step for every path: text only, whole upload, last chunk or merge.
            // It is also where Send ends for a record already at STATE_UP_OK.
            if (isCancled) return;
            // Only a text-only first attempt gets here without a record. Its empty FileName sends
            // a later Send for the same id straight back to SendMessage.
            if (m_DBItem == null)
            {
                m_DBItem = new MsgDBItem()
                {
                    Id = m_DBID,
                    Date = m_UIItem.curDate,
                    FileName = "",
                    FilePath = "",
                    ToUserId = m_UIItem.ToUserId,
                    FromUserId = TalbeVo.DataMgr.Instance.CurrentUserID,
                    Content = m_UIItem.content,
                    TotalNum = 0,
                    SendedNum = 0,
                    SendStep = EUpStep.STATE_ZERO
                };
                AttachmentsMgr.Insert(m_DBItem);
            }
            // The message fields come from the stored record, not from the UI item, so a resumed
            // send uses what was saved. The fid is empty unless both file ids are present.
            NetDefine.SendMsg sendMsg = new NetDefine.SendMsg
            {
                uid = m_DBItem.ToUserId,
                _content = m_DBItem.Content,
                _fid = string.IsNullOrEmpty(m_DBItem.AFId) || string.IsNullOrEmpty(m_DBItem.BFId) ?
                                "" : m_DBItem.AFId + "," + m_DBItem.BFId
            };
            // This request goes through VerifyRequestService instead of the shared net engine, so
            // it does not replace net.insideCallBack.
            VerifyRequestService.Request(new RequestData()
            {
                RequestType = NetDefine.ServiceType.SendMsg,
                RequestArg = sendMsg,
                RequestDataType = NetDefine.DataType.isJson,
                CallBack = (type, success, response, state) => SendMessageBack(type, success, response, state)

            });

        }

        /// <summary>
        /// 发送消息回调
        /// </summary>
        void SendMessageBack(NetDefine.ServiceType type, bool success, object response, ResState state)
        {
            
            if (success)
            {
                // Only a JDirectMessage counts as delivered. Any other response type is reported
                // as "发送失败" with an empty code.
                JDirectMessage rsp = response as JDirectMessage;
                if (rsp != null)
                {
                    lock (AttachmentsMgr.syncAttachDB)
                    {
                        m_DBItem.MsgID = rsp.Id;
                        m_DBItem.SendStep = EUpStep.STATE_SUCCESS;
                        AttachmentsMgr.m_AttachDB.SubmitChanges();
                    }
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        m_UIItem.UpState = NetDefine.UploadState.isSuccess;
                        m_UIItem.SendedSize = m_UIItem.TotalSize;
                    });
                    // On success the code passed is "0" and the response is the sent message.
                    if (callBack != null) callBack(true, rsp, "0", "成功", null);
                    Utils.Logger.Info("SendMessage Sucess");
                }
                else
                {
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        m_UIItem.UpState = NetDefine.UploadState.isFailed;
                    });
                    if (callBack != null) callBack(false, null, "", "发送失败", null);
                }
            }
            else
            {
                Utils.Logger.Warn("Bad SendMessageBack.");
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    m_UIItem.UpState = NetDefine.UploadState.isFailed;
                });
                string errCode = "";
                string errInfo = "";
                // An InnErrorRes is passed on whole in the fifth argument, with empty code and
                // text. An ErrorRes fills in the code and text instead.
                NetDefine.InnErrorRes innErr = response as NetDefine.InnErrorRes;
                if (innErr != null)
                {
                    if (callBack != null) callBack(false, null, "", "", innErr);
                }
                else
                {
                    NetDefine.ErrorRes err = response as NetDefine.ErrorRes;
                    if (err != null)
                    {
                        errCode = err.ErrCode;
                        errInfo = err.ErrInfo;
                    }
                    if (callBack != null) callBack(false, null, errCode, errInfo, null);
                }

            }
        }

        /// <summary>
        /// 利用stream流cope需要k的stream
        /// </summary>
        MemoryStream GetStream(int partNumber)
        {
            // Copies one part of the shared file stream into a new stream that the chunk request
            // can carry.
            MemoryStream streamNeed = new MemoryStream();
            // Parts are numbered from 1. For the 716800-byte file, part 3 starts at 614400 and
            // partLength becomes 716800 - 614400 = 102400.
            long start = MAX_PACKAGE * (partNumber - 1);
            // Returns null when there is no file stream, or when the part would start past the end
            // of the file.
            if (m_FileStream == null) return null;
            if (m_FileStream.Length < start) return null;//开始位置大于流的长度
            // Moving Position on the shared stream is a side effect: after this call the stream
            // points just past the part that was read.
            m_FileStream.Position = start;
            int partLength = 0;
            // Every part is MAX_PACKAGE bytes long except the last, which takes what remains.
            if (m_FileStream.Position + MAX_PACKAGE > m_FileStream.Length)
            {
                partLength = (int)(m_FileStream.Length - m_FileStream.Position);
            }
            else
            {
                partLength = MAX_PACKAGE;
            }

            // The bytes go into a fresh array and then into the new stream, so each chunk is a
            // copy and the shared stream's contents are not changed.
            byte[] partBytes = new byte[partLength];
            m_FileStream.Read(partBytes, 0, partLength);
            streamNeed.Write(partBytes, 0, partLength);
            return streamNeed;
        }
        /// <summary>
        /// Removes the two handlers added in the constructor, so the engine and the application no
        /// longer refer to this sender after exit.
        /// </summary>
        void HandleApplicationExit(object sender, EventArgs e)
        {
            net.FileProgress -= new EventHandler<Hammock.FileProgressEventArgs>(ProgressCalculate);
            System.Windows.Application.Current.Exit -= HandleApplicationExit;
        }

    }


}
