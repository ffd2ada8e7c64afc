/*
 * Keeps attachment records of type MsgDBItem in a local LINQ to SQL database in isolated storage
 * and mirrors them in an observable in-memory collection. The static constructor copies a bundled
 * seed database on first run, creates the schema if it is still missing, and loads every row
 * ordered by Id into XAttachItems. Mutators take syncAttachDB, change the collection, and submit
 * through the single shared data context. Lookups filter the in-memory collection rather than
 * querying the database.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;
using Utils;
using CyneRel.DataBase;
using TalbeVo;


namespace CyneRel.Service
{
    public static class AttachmentsMgr
    {

        public static object syncAttachDB = new object();
       
        /// <summary>
        /// Runs once, before the class is first used. A failed seed copy is only logged, and the
        /// database is then created empty below.
        /// </summary>
        static AttachmentsMgr()
        {          
            try
            {
                using (IsolatedStorageFile iso =
                        IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (!iso.FileExists("\\" + AttachmentDataContext.DBName))
                    {
                        var dbStream = App.GetResourceStream(new Uri("/CyneRel;component/DataBase/DBFile/Attachment.sdf", UriKind.Relative));
                        if (dbStream != null && dbStream.Stream != null)
                        {
                            using (IsolatedStorageFileStream isoFile =
                                      iso.CreateFile("\\" + AttachmentDataContext.DBName))
                            {
                                Stream s = dbStream.Stream;
                                s.CopyTo(isoFile);
                            }
                        }
                    }               
                }
            }
            catch (Exception ex)
            {
                Logger.Warn("Exception!!" + ex.Message);
            }
    
            // The isostore: prefix in the connection string points LINQ to SQL at the
            // application's isolated storage.
            var db=new AttachmentDataContext("Data Source=isostore:/" + AttachmentDataContext.DBName);
            if (!db.DatabaseExists())
            {
                db.CreateDatabase();   
                db.SubmitChanges();
            }
            m_AttachDB = db;
            {
                IEnumerable<MsgDBItem> dbitems = null;
                var q = from MsgDBItem todo in db.AttachTable
                        orderby todo.Id
                        select todo;

                var cnt = q.Count();
                dbitems = q;
                // The table is loaded once, and afterwards this class mirrors each insert and
                // delete into the collection by hand.
                XAttachItems = new ObservableCollection<MsgDBItem>(dbitems);
            }
        }

        public static AttachmentDataContext m_AttachDB = null;
        public static ObservableCollection<MsgDBItem> XAttachItems = null;

        /// <summary>
        /// The Contains check keeps the collection from holding the same item twice, while the
        /// insert into the table is queued and submitted in either case.
        /// </summary>
        public static void Insert(MsgDBItem item)
        {
            if (XAttachItems == null)
            {
                return;
            }

            lock (syncAttachDB)
            {
                if (!XAttachItems.Contains(item))
                {
                    XAttachItems.Add(item);
                }

                m_AttachDB.AttachTable.InsertOnSubmit(item);
                m_AttachDB.SubmitChanges();
            }
        }

        /// <summary>
        /// Updates the first record with this Id. Its Date change is persisted by SubmitChanges
        /// because the item is tracked by the shared context. An unknown Id does nothing.
        /// </summary>
        public static void UpdateTime(String Id, DateTime newValue)
        {
            if (XAttachItems == null)
            {
                return;
            }
            lock (syncAttachDB)
            {
                var dbItem = XAttachItems.FirstOrDefault(p => p.Id == Id);
                if (dbItem != null)
                {
                    dbItem.Date = newValue;
                    m_AttachDB.SubmitChanges();
                }
            }
        }

        public static void UpdateFilePath(String Id, String newPath)
        {
            if (XAttachItems == null)
            {
                return;
            }
            lock (syncAttachDB)
            {
                var dbItem = XAttachItems.FirstOrDefault(p => p.Id == Id);
                if (dbItem != null)
                {
                    dbItem.FilePath = newPath;            
                    m_AttachDB.SubmitChanges();
                }
            }
        }

        /// <summary>
        /// Only items present in the collection are deleted from the table.
        /// </summary>
        public static void RemoveItem(MsgDBItem item)
        {
            if (XAttachItems == null)
            {
                return;
            }
            lock (syncAttachDB)
            {
                if (XAttachItems.Contains(item))
                {
                    XAttachItems.Remove(item);
                    m_AttachDB.AttachTable.DeleteOnSubmit(item);
                    m_AttachDB.SubmitChanges();
                }
            }
        }

        public static void RemoveItem(String dbId)
        {
            if (XAttachItems == null)
            {
                return;
            }
            lock (syncAttachDB)
            {
                var dbItem= XAttachItems.FirstOrDefault(p => p.Id == dbId);
                if (dbItem != null)
                {
                    XAttachItems.Remove(dbItem);
                    m_AttachDB.AttachTable.DeleteOnSubmit(dbItem);
                    m_AttachDB.SubmitChanges();
                }
            }
        }

        /// <summary>
        /// Returns the last matching record in collection order: rows loaded at startup sorted by
        /// Id, followed by later inserts in the order they were added. Returns null when nothing
        /// matches.
        /// </summary>
        public static MsgDBItem GetSpecificUserDbItem(String fromUserId, String toUserId)
        {
            if (XAttachItems == null)
            {
                return null;
            }
            lock (syncAttachDB)
            {
                var dbItems =
                    from todo in XAttachItems
                    where (todo.ToUserId == toUserId && todo.FromUserId == fromUserId)
                    select todo;
                return dbItems.LastOrDefault();
            }

        }

        /// <summary>
        /// Returns null for an empty id or an empty collection; otherwise the last record with that
        /// Id in collection order.
        /// </summary>
        public static MsgDBItem GetSpeccificDbItem(String dbId)
        {
            if (XAttachItems == null||String.IsNullOrEmpty(dbId))
            {
                return null;
            }
            lock (syncAttachDB)
            {
                if(XAttachItems.Count==0)
                {
                    return null;
                }
                var dbItems =
                    from todo in XAttachItems
                    where (todo.Id == dbId)
                    select todo;
                return dbItems.LastOrDefault();
            }
        }


        /// <summary>
        /// Collects records dated strictly between minDate and maxDate that the current user sent
        /// to userId and whose SendStep is not STATE_SUCCESS. Returns null if the query throws,
        /// e.g. when the collection was never loaded.
        /// </summary>
        public static List<MsgDBItem> GetAttachItems(DateTime minDate, DateTime maxDate,String userId)
        {
            List<MsgDBItem> msgItems = null;;
            lock (syncAttachDB)
            {
                  try
                  {
                      msgItems = XAttachItems.Cast<MsgDBItem>().Where<MsgDBItem>(p =>
                          p.Date < maxDate
                         && p.Date > minDate 
                         && p.ToUserId == userId
                         && p.FromUserId == DataMgr.Instance.CurrentUserID
                         && p.SendStep != EUpStep.STATE_SUCCESS).ToList<MsgDBItem>();

                  }
                  catch (Exception)
                  {
                  }
               
            }
            return msgItems;
        }

        /// <summary>
        /// Collects every record the current user sent to userId, regardless of date or send state,
        /// or returns null if the query throws.
        /// </summary>
        public static List<MsgDBItem> GetUserAllAttachItems(String userId)
        {
            List<MsgDBItem> msgItems = null; ;
            lock (syncAttachDB)
            {
                try
                {
                    msgItems = XAttachItems.Cast<MsgDBItem>().Where<MsgDBItem>(p =>
                        p.ToUserId == userId
                        && p.FromUserId == DataMgr.Instance.CurrentUserID).ToList<MsgDBItem>();

                }
                catch (Exception)
                {
                }

            }
            return msgItems;
        }
    }

}
