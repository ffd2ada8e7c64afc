using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using System.Xml.Serialization;
using CyneRel.DataBase;
using CyneRel.Model;
using NetDefine;
using TalbeVo;
using Utils;

namespace CyneRel.Service
{
    /// <summary>
    /// 后台发送队列：发微博、评论、转发先存入 SendQueue.sdf，再逐条在后台发送。
    /// Every change runs on the UI dispatcher, so the rows of XRequestItems (bound by the sending
    /// queue page) and the database change on one thread. One item is sent at a time.
    /// </summary>
    public static class RequestQueue
    {
        public delegate void QueueCallback(ServiceType type, bool success, int sendedCount, int totalCount, object response);

        /// <summary>
        /// Told after each queued send finishes.
        /// </summary>
        public static QueueCallback callBack;

        public static ObservableCollection<QueueItem> XRequestItems { get; private set; }

        /// <summary>
        /// Items left unsent (stopped or failed) by earlier runs.
        /// </summary>
        public static int UnsendedContextCount { get; private set; }

        /// <summary>
        /// Items waiting to be sent or being sent.
        /// </summary>
        public static int SendingTotal
        {
            get { return XRequestItems.Count(x => x.State == SendState.Waitting || x.State == SendState.Sending); }
        }

        private static WeiboDataContext queueDB;
        private static QueueItem sendingItem;
        private static int sendedCount;
        private static bool isStopped;

        /// <summary>
        /// Opens the queue database on first use. An item that was being sent when the app ended
        /// waits again, so sending resumes.
        /// </summary>
        static RequestQueue()
        {
            queueDB = new WeiboDataContext("Data Source=isostore:/" + WeiboDataContext.DBName);
            if (!queueDB.DatabaseExists())
            {
                queueDB.CreateDatabase();
                queueDB.SubmitChanges();
            }
            XRequestItems = new ObservableCollection<QueueItem>(from QueueItem item in queueDB.QueueReqTable orderby item.Id select item);
            foreach (QueueItem item in XRequestItems.Where(x => x.State == SendState.Sending))
            {
                item.State = SendState.Waitting;
            }
            queueDB.SubmitChanges();
            UnsendedContextCount = XRequestItems.Count(x => x.State == SendState.Stop || x.State == SendState.Faild);
            Deployment.Current.Dispatcher.BeginInvoke(() => SendNext());
        }

        /// <summary>
        /// queueId -1 adds a new item; an existing id replaces that item's request. saveOnly keeps
        /// the item as failed for a later resend instead of sending it now.
        /// </summary>
        public static void InserNetRequest(ServiceType type, CmdBase data, string prefix, int queueId, bool saveOnly)
        {
            if (data == null)
                return;
            string userName = UserAccount.CurrentUser != null ? UserAccount.CurrentUser.ScreenName : "";
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                QueueItem item = XRequestItems.FirstOrDefault(x => x.Id == queueId);
                if (item == null)
                {
                    item = new QueueItem() { UserName = userName };
                    queueDB.QueueReqTable.InsertOnSubmit(item);
                    XRequestItems.Add(item);
                }
                item.Prefix = prefix;
                item.CmdType = type;
                item.DataContent = SerializeCmd(data);
                item.Content = GetText(data);
                item.Date = DateTime.Now;
                SetState(item, saveOnly ? SendState.Faild : SendState.Waitting);
                queueDB.SubmitChanges();
                SendNext();
            });
        }

        /// <summary>
        /// Waitting queues an item again, Stop pauses it (an item being sent is cancelled), Deleted
        /// and Draft take it out of the queue.
        /// </summary>
        public static void ChangeState(int id, SendState state)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                QueueItem item = XRequestItems.FirstOrDefault(x => x.Id == id);
                if (item != null)
                {
                    SetState(item, state);
                    queueDB.SubmitChanges();
                }
                SendNext();
            });
        }

        /// <summary>
        /// Puts every item still in the queue into state; Waitting resends them all.
        /// </summary>
        public static void DealAllQueue(SendState state)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                foreach (QueueItem item in XRequestItems.ToList())
                {
                    if (item.State != SendState.Sending || state != SendState.Waitting)
                        SetState(item, state);
                }
                queueDB.SubmitChanges();
                SendNext();
            });
        }

        /// <summary>
        /// The request stored in the item, as the command type it was queued with.
        /// </summary>
        public static CmdBase GetCmdBase(QueueItem item)
        {
            if (item == null || string.IsNullOrEmpty(item.DataContent))
                return null;
            try
            {
                // XmlSerializer names the root element after the command class.
                string typeName = typeof(CmdBase).Namespace + "." + XElement.Parse(item.DataContent).Name.LocalName;
                Type type = typeof(CmdBase).Assembly.GetType(typeName);
                if (type == null || !type.IsSubclassOf(typeof(CmdBase)))
                    return null;
                using (StringReader reader = new StringReader(item.DataContent))
                {
                    return (CmdBase)new XmlSerializer(type).Deserialize(reader);
                }
            }
            catch (Exception e)
            {
                Logger.Warn("GetCmdBase failed:" + e.Message);
                return null;
            }
        }

        /// <summary>
        /// Stops sending when the app quits. The item being sent stays queued in the database and
        /// is sent on the next start.
        /// </summary>
        public static void RequestQueueStop()
        {
            isStopped = true;
            QueueItem item = sendingItem;
            if (item != null && item.net != null)
            {
                item.net.NetStopRequest();
            }
        }

        private static void SetState(QueueItem item, SendState state)
        {
            if (item == sendingItem && state != SendState.Sending)
            {
                // The reply of a cancelled send is ignored.
                sendingItem = null;
                if (item.net != null)
                    item.net.NetStopRequest();
            }
            item.State = state;
            if (state == SendState.Deleted || state == SendState.Draft || state == SendState.Finished)
            {
                queueDB.QueueReqTable.DeleteOnSubmit(item);
                XRequestItems.Remove(item);
            }
        }

        /// <summary>
        /// Starts the oldest waiting item unless one is being sent.
        /// </summary>
        private static void SendNext()
        {
            if (isStopped || sendingItem != null)
                return;
            QueueItem item = XRequestItems.FirstOrDefault(x => x.State == SendState.Waitting);
            if (item == null)
            {
                sendedCount = 0;
                return;
            }
            CmdBase data = GetCmdBase(item);
            if (data == null)
            {
                SetState(item, SendState.Faild);
                queueDB.SubmitChanges();
                SendNext();
                return;
            }
            sendingItem = item;
            item.State = SendState.Sending;
            item.ProgessString = "";
            queueDB.SubmitChanges();

            NetEngine net = new NetEngine();
            item.net = net;
            net.FileProgress += item.FileProgressNotify;
            net.insideCallBack = (type, success, response, state) =>
                Deployment.Current.Dispatcher.BeginInvoke(() => { if (item.net == net) SendCompleted(item, type, success, response); });
            net.NetRequest(item.CmdType, data, DataType.JSON);
        }

        private static void SendCompleted(QueueItem item, ServiceType type, bool success, object response)
        {
            if (item != sendingItem)
                return;
            sendingItem = null;
            item.net = null;
            if (success)
            {
                sendedCount++;
                SetState(item, SendState.Finished);
            }
            else
            {
                Logger.Warn("RequestQueue send failed, type:" + type);
                item.State = SendState.Faild;
            }
            queueDB.SubmitChanges();
            if (callBack != null)
            {
                callBack(type, success, sendedCount, sendedCount + SendingTotal, response);
            }
            SendNext();
        }

        private static string SerializeCmd(CmdBase data)
        {
            using (StringWriter writer = new StringWriter())
            {
                new XmlSerializer(data.GetType()).Serialize(writer, data);
                return writer.ToString();
            }
        }

        /// <summary>
        /// The text shown for the item in the queue.
        /// </summary>
        private static string GetText(CmdBase data)
        {
            if (data is UploadMessage) return ((UploadMessage)data)._status;
            if (data is UploadPic) return ((UploadPic)data)._messageText;
            if (data is Reply_Comment) return ((Reply_Comment)data)._commentText;
            if (data is RepostMessage) return ((RepostMessage)data)._messageText;
            if (data is cmdSendTalnenex) return ((cmdSendTalnenex)data)._content;
            if (data is cmdRepost) return ((cmdRepost)data)._content;
            return "";
        }
    }
}
