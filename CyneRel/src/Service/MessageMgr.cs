/*
 * Stores direct messages in a local LINQ to SQL database in isolated storage, and keeps an
 * in-memory list, XMessageItems, that most methods read and change. The static constructor opens
 * the database or recreates it. PullConversationOfUser must fill the list first, because the
 * insert, remove, update and lookup methods return early while it is null. Writers change the
 * list, queue the matching row change and call SubmitChanges, mostly inside the syncMessageDB
 * lock. Queries filter by the current account (CurUID against DataMgr.Instance.CurrentUserID) and
 * by the other party (Uid), and the paging methods sort by parsed Time and return the newest
 * slice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalbeVo.Model.JObjectDefine;
using CyneRel.DataBase;
using Utils;
using TalbeVo;
using Microsoft.Phone.Data.Linq;

namespace CyneRel.Service
{
    //消息处理的相关操作类，包括生成（发送消息是产生）、修改（反馈时或上传成功后修改）等，采用数据库存储
    public static class MessageMgr
    {
        /// <summary>
        /// Raising this value makes the static constructor delete and recreate the whole database
        /// on next start, so stored messages are dropped, not migrated.
        /// </summary>
        private const int APP_VERSION = 1;//数据库升级标志，后续版本数据库更新需提高
        /// <summary>
        /// This one data context is shared by every method here, so pending inserts and deletes
        /// from one call are written by whichever SubmitChanges runs next.
        /// </summary>
        public static MessageDataContext weiboDB = null;
        /// <summary>
        /// Stays null until PullConversationOfUser runs, and each call replaces it with a new list.
        /// The row objects it holds are the entities the context tracks, so deleting or updating
        /// them through weiboDB changes the stored rows.
        /// </summary>
        public static List<MessageItem> XMessageItems = null;

        /// <summary>
        /// One lock guards both the cached list and the data context, since every write changes
        /// both together.
        /// </summary>
        private static object syncMessageDB = new object();//同步互斥量，避免会话框在页面跳转的时候出问题
        /// <summary>
        /// Runs once, on first use of the class. It opens the isolated-storage database and
        /// recreates it when it is missing or its stored schema version is below APP_VERSION.
        /// </summary>
        static MessageMgr()
        {
            // The isostore: prefix places the database file in the application's isolated storage.
            weiboDB = new MessageDataContext("Data Source=isostore:/" + MessageDataContext.DBName);
            if (weiboDB.DatabaseExists())
            {
                // The schema updater reads the version number stored in the existing database
                // file.
                DatabaseSchemaUpdater dbUpdater = weiboDB.CreateDatabaseSchemaUpdater();
                if (dbUpdater.DatabaseSchemaVersion < APP_VERSION)
                {
                    weiboDB.DeleteDatabase();
                    CreateDataBase(weiboDB);
                }
            }
            else
            {
                CreateDataBase(weiboDB);
            }
        }

        /// <summary>
        /// The version is written only after the tables exist. Without it, the next start would
        /// read a lower version and wipe the database again.
        /// </summary>
        private static void CreateDataBase(MessageDataContext weiboDB)
        {
            weiboDB.CreateDatabase();
            weiboDB.SubmitChanges();

            DatabaseSchemaUpdater dbUpdater = weiboDB.CreateDatabaseSchemaUpdater();
            dbUpdater.DatabaseSchemaVersion = APP_VERSION;
            dbUpdater.Execute();
        }

        // 获取和某人的会话聊天记录
        public static void PullConversationOfUser(string uid)
        {
            try
            {
                lock (syncMessageDB)
                {
                    // Only rows between this account and uid are loaded, ordered by Id as the
                    // database compares it, so the cache then holds one conversation.
                    XMessageItems = (from todo in weiboDB.MessageTable.Cast<MessageItem>() where todo.Uid == uid && todo.CurUID.Equals(DataMgr.Instance.CurrentUserID) orderby todo.Id select todo).ToList();
                }
                if (XMessageItems == null)
                {
                    XMessageItems = new List<MessageItem>();
                }
            }
            catch (Exception ex)
            {
                Logger.Warn("PullConversationOfUser" + ex.Message);
                // On failure the cache becomes an empty list, not null, so later inserts still
                // reach the database.
                XMessageItems = new List<MessageItem>();
            }

        }

        /// <summary>
        /// Reads the database, not the cache. Returns the Msgid of the row with the highest Id, or
        /// an empty string when there is none or the query fails.
        /// </summary>
        public static string GetLatestMessage(string uid)
        {
            lock (syncMessageDB)
            {
                try
                {
                    // The descending order plus Take(1) yields at most one row, the one with the
                    // highest Id.
                    List<CyneRel.DataBase.MessageItem> itemList = (from todo in weiboDB.MessageTable.Cast<CyneRel.DataBase.MessageItem>() where todo.Uid == uid && todo.CurUID.Equals(DataMgr.Instance.CurrentUserID) orderby todo.Id descending select todo).Take(1).ToList();

                    if (itemList != null && itemList.Count > 0)
                    {
                        return itemList[0].Msgid;
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Warn(ex.Message);
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// The cache add is skipped for an item it already contains, but the item is always queued
        /// for database insertion.
        /// </summary>
        public static void Insert(CyneRel.DataBase.MessageItem item)
        {
            // While no conversation is loaded, the item is not written to the database either.
            if (XMessageItems == null)
            {
                return;
            }
            lock (syncMessageDB)
            {
                if (!XMessageItems.Contains(item))
                {
                    XMessageItems.Add(item);
                }
                weiboDB.MessageTable.InsertOnSubmit(item);
                weiboDB.SubmitChanges();
            }
        }

        //插入数据库新项
        public static void InsertDbItem(CyneRel.DataBase.MessageItem newItem)
        {
            if (XMessageItems == null)
            {
                return;
            }
            lock (syncMessageDB)
            {
                // Unlike Insert, this adds to the cache without checking whether the item is
                // already there.
                XMessageItems.Add(newItem);
                weiboDB.MessageTable.InsertOnSubmit(newItem);
                weiboDB.SubmitChanges();
            }
        }
        //批量插入新消息
        public static void InsertMessageItems(List<CyneRel.DataBase.MessageItem> items)
        {
            if (items == null || items.Count == 0 || XMessageItems == null)
            {
                return;
            }
            lock (syncMessageDB)
            {
                List<CyneRel.DataBase.MessageItem> newItems = new List<CyneRel.DataBase.MessageItem>();
                for (int x = 0; x < items.Count; x++)
                {
                    // Duplicates are found by Msgid, not by reference. Items added earlier in this
                    // loop are already in the cache, so a batch holding two items with the same
                    // Msgid stores only the first.
                    if (!XMessageItems.Any(p => items[x].Msgid == p.Msgid))
                    {
                        XMessageItems.Add(items[x]);
                        newItems.Add(items[x]);
                    }
                }
                // This still runs when every item was a duplicate; an empty list queues nothing.
                weiboDB.MessageTable.InsertAllOnSubmit(newItems);
                weiboDB.SubmitChanges();
            }
        }
        //删除指定消息
        public static void RemoveItem(CyneRel.DataBase.MessageItem item)
        {
            if (XMessageItems == null)
            {
                return;
            }
            lock (syncMessageDB)
            {
                // Only an item found in the cache is deleted; one that exists only in the database
                // is left alone.
                if (XMessageItems.Contains(item))
                {
                    XMessageItems.Remove(item);
                    weiboDB.MessageTable.DeleteOnSubmit(item);
                    weiboDB.SubmitChanges();
                }
            }
        }
        //获得指定条记录
        public static CyneRel.DataBase.MessageItem GetSpeccificDbItem(string id)
        {
            if (XMessageItems == null)
            {
                return null;
            }
            CyneRel.DataBase.MessageItem item = null;

            lock (syncMessageDB)
            {
                // When several cached items share this Id, the last one in list order is returned.
                item = XMessageItems.LastOrDefault(p => p.Id == id);
            }
            return item;
        }
        //更新指定条记录
        public static void UpdataDbItem(string dbID, JDirectMessage newItem)
        {
            if (XMessageItems == null || string.IsNullOrEmpty(dbID))
            {
                return;
            }
            lock (syncMessageDB)
            {
                // The matched item is a tracked entity, so setting its properties is enough for
                // SubmitChanges to write them. The submit runs even when nothing matched.
                CyneRel.DataBase.MessageItem item = XMessageItems.LastOrDefault(p => p.Id == dbID);
                if (item != null)
                {
                    item.Msgid = newItem.Id;
                    item.Content = newItem.Text;
                    item.Time = newItem.CreateAt;
                }
                weiboDB.SubmitChanges();
            }
        }
        /// <summary>
        /// 获取当前账号下与指定用户无关的消息
        /// </summary>
        /// <returns></returns>
        public static List<CyneRel.DataBase.MessageItem> GetMessageByToUser(string userId)
        {
            if (XMessageItems == null || string.IsNullOrEmpty(userId))
            {
                return null;
            }
            List<CyneRel.DataBase.MessageItem> list = new List<CyneRel.DataBase.MessageItem>();
            lock (syncMessageDB)
            {
                for (int i = 0; i < XMessageItems.Count; i++)
                {
                    // Items that belong to another account are skipped entirely.
                    if (XMessageItems[i].CurUID != DataMgr.Instance.CurrentUserID)
                    {
                        continue;
                    }
                    if (XMessageItems[i].Uid != userId)
                    {
                        list.Add(XMessageItems[i]);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// 删除和指定人的聊天记录
        /// </summary>
        /// <param name="userId"></param>
        public static void RmoveMessageByToUser(string userId, bool ifAttach = true)
        {
            if (XMessageItems == null || string.IsNullOrEmpty(userId))
            {
                return;
            }
            lock (syncMessageDB)
            {
                // The loop walks backwards so that RemoveAt does not shift indices that are still
                // to be visited.
                for (int i = XMessageItems.Count - 1; i >= 0; i--)
                {
                    if (XMessageItems[i].Uid != userId || XMessageItems[i].CurUID != DataMgr.Instance.CurrentUserID)
                    {
                        continue;
                    }
                    //如果有附件，则删除附件数据库中的相关附件
                    if (ifAttach && "-1" != XMessageItems[i].UpDBItemId)
                    {
                        AttachmentsMgr.RemoveItem(XMessageItems[i].UpDBItemId);
                    }
                    // The row is queued for deletion before RemoveAt, because RemoveAt changes
                    // what index i refers to.
                    weiboDB.MessageTable.DeleteOnSubmit(XMessageItems[i]);
                    XMessageItems.RemoveAt(i);
                }
                // One submit writes all the queued deletions together.
                weiboDB.SubmitChanges();
            }
        }
        /// <summary>
        /// 清空全部消息
        /// </summary>
        public static void ClearAllMessage()
        {
            if (XMessageItems == null)
            {
                return;
            }
            // Every cached item is removed, with no filter by account or user. Attachment removal
            // happens outside the lock, and the lock is taken again for each item.
            for (int i = XMessageItems.Count - 1; i >= 0; i--)
            {
                MessageItem temp = XMessageItems[i];//避免lock方法内重复获取i
                //如果有附件，则删除附件数据库中的相关附件
                if ("-1" != temp.UpDBItemId)
                {
                    AttachmentsMgr.RemoveItem(temp.UpDBItemId);
                }
                lock (syncMessageDB)
                {
                    XMessageItems.RemoveAt(i);
                    weiboDB.MessageTable.DeleteOnSubmit(temp);
                }
            }
            lock (syncMessageDB)
            {
                // The deletions are only queued in the loop; this single submit writes them.
                weiboDB.SubmitChanges();
            }

        }
        /// <summary>
        /// 获取特定时间之前的指定数量消息
        /// </summary>
        /// <param name="time">特定时间</param>
        /// <param name="count">数量</param>
        /// <returns></returns>
        public static List<MessageItem> GetSomeMessages(string userId, string time, int count)
        {
            List<MessageItem> retList = null;
            try
            {
                // A null or empty time returns null. So does any exception, because retList is
                // still null when the catch block runs.
                if (XMessageItems == null || string.IsNullOrEmpty(time))
                {
                    return null;
                }
                lock (syncMessageDB)
                {
                    // The comparison is strictly less than, so a message whose Time equals the
                    // given time is left out.
                    var results = (from m in XMessageItems.Cast<MessageItem>() where m.CurUID == DataMgr.Instance.CurrentUserID && m.Uid == userId && WeiboTool.ConvertStringToDateTime(m.Time).CompareTo(WeiboTool.ConvertStringToDateTime(time)) < 0 select m).ToList<MessageItem>();
                    MakeMsgsSort(results);
                    if (results != null && results.Count > 0)
                    {
                        // With 10 matches and count 4: pos = 6, len = 4, so items 6 to 9 are
                        // returned.
                        int pos = results.Count < count ? 0 : results.Count - count;
                        // len always comes out as the smaller of count and results.Count. With 3
                        // matches and count 5: pos = 0, len = 3, so all three are returned.
                        int len = results.Count - pos < count ? results.Count - pos : count;
                        retList = results.GetRange(pos, len);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Warn("Exception:" + ex.Message);
            }

            return retList;
        }
        /// <summary>
        /// 获取最近的多少条消息
        /// </summary>
        /// <returns></returns>
        public static List<MessageItem> GetTopMessages(string userId, int count)
        {
            List<MessageItem> retList = null;
            try
            {
                if (XMessageItems == null)
                {
                    return null;
                }
                lock (syncMessageDB)
                {
                    var results = (from m in XMessageItems.Cast<MessageItem>() where m.CurUID == DataMgr.Instance.CurrentUserID && m.Uid == userId select m).ToList<MessageItem>();
                    MakeMsgsSort(results);
                    if (results != null && results.Count > 0)
                    {
                        // After the ascending sort this takes the newest count items. With count
                        // 0: pos = results.Count and len = 0, so an empty list is returned rather
                        // than null.
                        int pos = results.Count < count ? 0 : results.Count - count;
                        int len = results.Count - pos < count ? results.Count - pos : count;
                        retList = results.GetRange(pos, len);
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.Warn("Exception:" + ex.Message);
            }

            // Returns null when the cache is missing, when nothing matches or when an exception
            // occurred.
            return retList;
        }

       
        /// <summary>
        /// Sorts in place, ascending by parsed Time; equal times compare as 0 and may change order.
        /// Any exception, such as a parse failure, is swallowed, and the list is then not
        /// guaranteed sorted.
        /// </summary>
        public static void MakeMsgsSort(List<MessageItem> msgs)
        {
            try
            {
                if (msgs != null && msgs.Count > 0)
                {
                    // List.Sort takes the delegate as its comparison. Each call parses both Time
                    // strings twice.
                    msgs.Sort(delegate(MessageItem e1, MessageItem e2)
                    {
                        // The nested conditionals reduce DateTime.Compare to -1, 0 or 1.
                        return DateTime.Compare(WeiboTool.ConvertStringToDateTime(e1.Time), WeiboTool.ConvertStringToDateTime(e2.Time)) <= 0 ? DateTime.Compare(WeiboTool.ConvertStringToDateTime(e1.Time), WeiboTool.ConvertStringToDateTime(e2.Time)) >= 0 ? 0 : -1 : 1;
                    }
                    );

                }

            }
            catch (Exception ) { }
        }
    }
}
