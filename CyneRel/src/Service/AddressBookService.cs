/*
 * Keeps a per-account local database of contact groups and followed users, downloading both from
 * the network when the tables are empty or an update is forced, and loading them from storage
 * otherwise. The static lists ContactGroups and GroupUsers mirror the database in memory, and
 * GenerateGroup rebuilds GroupUsers as one bucket per character of Letters. Most writes take the
 * shared lock _obj before committing. The static constructor calls InitDB, which returns early
 * without a current user and leaves the data context null until IsAddressBookExist or Clear runs
 * it again. Membership fetched per group is stored as a comma-joined list in each user's GroupId.
 */
using Microsoft.Phone.Data.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using TalbeVo.Model.JObjectDefine;
using TalbeVo;
using CyneRel.Model;
using CyneRel.Common;
using System.Collections;

namespace CyneRel.Service
{
    /// <summary>
    /// Observable collection tagged with a Key, used here as one letter bucket of users.
    /// </summary>
    public class Group<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Adds the items one by one in enumeration order; HasItems stays false until the caller
        /// sets it.
        /// </summary>
        public Group(string name, IEnumerable<T> items)
        {
            this.Key = name;
            foreach (T item in items)
            {
                base.Add(item);
            }
        }

        public Group(string name)
        {
            this.Key = name;
        }

        /// <summary>
        /// Equality compares Key only, ignoring contents and HasItems; anything that is not a
        /// Group&lt;T&gt; of the same T is unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            Group<T> that = obj as Group<T>;

            return (that != null) && (this.Key.Equals(that.Key));
        }

        public string Key
        {
            get;
            set;
        }

        /// <summary>
        /// Set explicitly rather than computed from Count; GenerateGroup sets it to true only for
        /// non-empty buckets.
        /// </summary>
        public bool HasItems
        {
            get;
            set;
        }
    }

    /// <summary>
    /// 通讯录服务
    /// </summary>
    public class AddressBookService
    {
        /// <summary>
        /// Stamped on creation; a stored schema version lower than this makes InitDB delete and
        /// recreate the database, discarding all local data.
        /// </summary>
        private const int APP_VERSION = 1;

        /// <summary>
        /// Null until InitDB runs with a logged-in user; Clear disposes it and opens a new one.
        /// </summary>
        private static NetDefine.AddessBookDataContext attachDB = null;
        public static List<JGroup> ContactGroups = null;

        public static List<Group<JUser>> GroupUsers = null;
        /// <summary>
        /// Bucket order is the 26 letters and then '#', so the '#' bucket is always last.
        /// </summary>
        private static string Letters = "abcdefghijklmnopqrstuvwxyz#";
        /// <summary>
        /// IsGroupExceed returns true once the stored group count reaches this value.
        /// </summary>
        private static int GroupMaxCount = 20;
        static object _obj = new object();
        static AddressBookService()
        {
            InitDB();
        }


        private static void InitDB()
        {
            lock (_obj)
            {
                if (UserAccount.CurrentUser == null)
                    return;
                // The file name joins the user's Uid with DBName, so each account gets its own
                // database in isolated storage.
                attachDB = new NetDefine.AddessBookDataContext("Data Source=isostore:/" + UserAccount.CurrentUser.Uid + NetDefine.AddessBookDataContext.DBName);

                // Create the database if it does not exist.
                if (attachDB.DatabaseExists() == false)
                {
                    CreateDB();
                }
                else
                {
                    DatabaseSchemaUpdater dbUpdater = attachDB.CreateDatabaseSchemaUpdater();
                    // Check if a database upgrade is needed.
                    if (dbUpdater.DatabaseSchemaVersion < APP_VERSION)
                    {
                        attachDB.DeleteDatabase();
                        CreateDB();
                    }
                }

                // Both lists are replaced by new empty instances, so callers holding the old
                // references do not see later loads.
                ContactGroups = new List<JGroup>();

                GroupUsers = new List<Group<JUser>>();
            }
        }

        private static void CreateDB()
        {
            // Creates the tables and then stamps APP_VERSION; without the stamp the new database
            // would report a version below APP_VERSION and be recreated by the next InitDB.
            attachDB.CreateDatabase();
            attachDB.SubmitChanges();
            DatabaseSchemaUpdater db = attachDB.CreateDatabaseSchemaUpdater();
            db.DatabaseSchemaVersion = APP_VERSION;
            db.Execute();
        }


        /// <summary>
        /// Fetches from the network when isUpdate is set or both tables are empty; otherwise loads
        /// locally. Assumes attachDB has already been created. On the network path, action runs
        /// later from the request callback.
        /// </summary>
        public static void InitAddressBook(Action<bool> action = null, bool isUpdate = false)
        {
            lock (_obj)
            {
                if (isUpdate || ((attachDB.GroupUsers.Count() == 0) && (attachDB.GroupItems.Count() == 0)))
                {
                    GetAddressBook(action, isUpdate);
                }
                else
                {
                    try
                    {
                        LoadLocal();
                        if (action != null) action(true);
                    }
                    catch (Exception e)
                    {
                        // On a load failure the database is deleted, recreated empty and reloaded,
                        // so action(false) is reported with empty lists. InitDB takes _obj again,
                        // which works because C# locks are reentrant on the same thread.
                        attachDB.DeleteDatabase();
                        InitDB();
                        LoadLocal();
                        Utils.Logger.Fatal(e.Message);
                        if (action != null) action(false);
                    }
                }
            }
        }

        public static bool IsAddressBookExist()
        {
            bool ret;
            lock (_obj)
            {
                // Opens the database lazily in case InitDB returned early because no user was
                // logged in.
                if (attachDB == null)
                    InitDB();

                if (attachDB.GroupUsers.Count() == 0 && attachDB.GroupItems.Count() == 0)
                {
                    ret = false;
                }
                else
                    ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Fills ContactGroups from the stored groups, then rebuilds the letter buckets from the
        /// stored users.
        /// </summary>
        private static void LoadLocal()
        {
            if (attachDB == null)
                return;
            ContactGroups = attachDB.GroupItems.ToList<JGroup>();

            GenerateGroup();

        }

        /// <summary>
        /// Always produces 27 groups, including empty ones with HasItems false, and runs one query
        /// per letter. A user tagged "z" lands in the 26th group and one tagged "#" in the 27th; a
        /// tag outside Letters appears in no bucket.
        /// </summary>
        private static void GenerateGroup()
        {
            GroupUsers.Clear();
            //因为带分组名的 "zh" > "#"， 需求却要排到最后，所以不能直接用sql Order By 了
            foreach (char item in Letters)
            {
                Group<JUser> group = new Group<JUser>(item.ToString());
                List<JUser> users = attachDB.GroupUsers.Where(al => al.GroupTag == item.ToString()).ToList<JUser>();
                if (users != null && users.Count > 0)
                {
                    group.HasItems = true;
                    foreach (JUser user in users)
                    {
                        group.Add(user);
                    }
                }
                GroupUsers.Add(group);
            }
        }


        /// <summary>
        /// Returns a snapshot list taken under the lock, so later database changes do not alter it.
        /// </summary>
        public static List<JUser> GetAllUsers()
        {
            List<JUser> users;
            lock (_obj)
            {
                users = attachDB.GroupUsers.ToList<JUser>();
            }
            return users;
        }

        /// <summary>
        /// curNet is shared by GetAddressBook and GetGroupUsers, so this stops whichever request
        /// was started last.
        /// </summary>
        public static void StopSync(){
            if(curNet!=null)
                curNet.NetStopRequest();
        }
        /// <summary>
        /// Guards against overlapping full downloads; a second call made while one is pending
        /// returns without ever calling its action.
        /// </summary>
        private static bool isRequesting = false;
        private static TalbeVo.NetEngine curNet = null;
        private static void GetAddressBook(Action<bool> action, bool isUpdate = false)
        {
            if (isRequesting)
                return;
            isRequesting = true;
            curNet = new NetEngine();
            // isRequesting is cleared first, on every outcome. A successful reply of another type
            // or shape leaves action uncalled.
            curNet.insideCallBack = (type, isSucess, response, state) =>
            {
                isRequesting = false;
                if (isSucess)
                {
                    if (type == NetDefine.ServiceType.GET_ADDRESS && response is GroupAndFriends)
                    {
                        lock (_obj)
                        {
                            // On update, all existing rows are deleted and committed before the
                            // new ones are inserted, and the in-memory lists are emptied, so the
                            // data is fully replaced.
                            if (isUpdate)
                            {
                                attachDB.GroupUsers.DeleteAllOnSubmit<JUser>(attachDB.GroupUsers);
                                attachDB.GroupItems.DeleteAllOnSubmit<JGroup>(attachDB.GroupItems);
                                attachDB.SubmitChanges();
                                //为线程安全 人工合并list
                                ContactGroups.Clear();
                                GroupUsers.Clear();
                            }

                            GroupAndFriends result = response as GroupAndFriends;
                            if (result.Groups != null && result.Groups.Groups != null)
                            {
                                foreach (JGroup group in result.Groups.Groups)
                                {
                                    attachDB.GroupItems.InsertOnSubmit(group);
                                }
                                attachDB.SubmitChanges();
                            }

                            if (result.UserList != null && result.UserList.Entities != null)
                            {
                                foreach (JUser user in result.UserList.Entities)
                                {
                                    // GroupTag is GetGroupKey's lowercased first character (or
                                    // "#") passed through GetCharSpellCode. Only tags equal to a
                                    // Letters character are bucketed by GenerateGroup. Spelling is
                                    // built from ScreenName and Remark concatenated.
                                    user.GroupTag = GB2312.GB2312Encoding.GetCharSpellCode(GetGroupKey(user.ScreenName));
                                    user.Spelling = GB2312.GB2312Encoding.GetPinyin(user.ScreenName + user.Remark);
                                    attachDB.GroupUsers.InsertOnSubmit(user);
                                }

                                attachDB.SubmitChanges();
                            }

                            // ContactGroups is filled from the committed table rather than from
                            // the response.
                            foreach (JGroup group in attachDB.GroupItems)
                            {
                                ContactGroups.Add(group);
                            }

                            GenerateGroup();
                        }
                        // Runs after the lock is released.
                        if (action != null) action(true);
                    }
                }
                else
                {
                    // On failure the raw response is handed to the error display and action
                    // receives false.
                    ErrorHandler.DisplayError(response);
                    if (action != null) action(false);
                }

            };
            curNet.NetRequest(NetDefine.ServiceType.GET_ADDRESS, null, NetDefine.DataType.JSON, null);
        }

        static bool _isRequestingUsers = false;
        /// <summary>
        /// When the group is already synced, the answer comes synchronously from the database;
        /// otherwise the members are requested from the server. The group must exist in GroupItems,
        /// since FirstOrDefault returns null and IsSynced is read directly.
        /// </summary>
        public static void GetGroupUsers(string groupId, Action<bool, object> action)
        {
            JGroup group = attachDB.GroupItems.Where(x => x.Id == groupId).FirstOrDefault<JGroup>();
            if (group.IsSynced)//已经分好组了
            {
                // Matches either an exact GroupId or groupId as one element of a comma list,
                // wrapping both sides in commas so that partial ids don't match. For example,
                // GroupId "3,12" with groupId "12" becomes ",3,12," and contains ",12,", while
                // groupId "1" gives ",1,", which it does not contain.
                List<JUser> query = attachDB.GroupUsers.Cast<JUser>().Where(user => (user.GroupId == groupId) || (("," + user.GroupId + ",").Contains("," + groupId + ","))).ToList<JUser>();
                action(true, query);
            }
            else//没有分组
            {
                // A call made while a member request is pending returns without invoking action.
                if (_isRequestingUsers)
                    return;
                _isRequestingUsers = true;
                curNet = new NetEngine();
                curNet.insideCallBack = (type, isSucess, response, state) =>
                {
                    _isRequestingUsers = false;
                    if (isSucess && response is JUserList)
                    {
                        // action receives the JUserList response itself, whereas the synced branch
                        // passes a List<JUser>, so callers must handle both types. It runs before
                        // the local merge.
                        action.Invoke(true, response);
                        lock (_obj)
                        {
                            // The group is marked synced and committed before any member is
                            // merged.
                            group.IsSynced = true;
                            attachDB.SubmitChanges();
                            JUserList result = response as JUserList;
                            if (result != null && result.Entities != null && result.Entities.Length > 0)
                            {
                                foreach (JUser user in result.Entities)
                                {
                                    try
                                    {
                                        // Only users already stored locally are updated; unknown
                                        // ids are skipped. For example, GroupId "" becomes "7",
                                        // and "3" becomes "3,7". Each user commits separately, so
                                        // one failure is logged and the rest continue.
                                        JUser localUser = GetUser(user.Id);
                                        if (localUser != null)
                                        {
                                            if (string.IsNullOrEmpty(localUser.GroupId))
                                                localUser.GroupId = groupId;
                                            else
                                                localUser.GroupId = localUser.GroupId + "," + groupId;

                                            attachDB.SubmitChanges();
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Utils.Logger.LogException(ex);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        ErrorHandler.DisplayError(response);

                        action.Invoke(false, null);
                    }
                };
                curNet.NetRequest(NetDefine.ServiceType.GET_MEMBERS_OF_GROUP, new NetDefine.MemberOfGroupArg()
                {
                    ListID = groupId
                }, NetDefine.DataType.JSON, null);
            }
        }

        /// <summary>
        /// Returns the first row with that Id, or null; it takes no lock itself.
        /// </summary>
        public static JUser GetUser(string uid)
        {
            return attachDB.GroupUsers.Select(i => i).Where(i => i.Id == uid).FirstOrDefault<JUser>();
        }
        /// <summary>
        /// 添加分组
        /// </summary>
        /// <param name="group"></param>
        public static void AddGroup(JGroup group)
        {
            lock (_obj)
            {
                attachDB.GroupItems.InsertOnSubmit(group);
                attachDB.SubmitChanges();
            }
        }

        /// <summary>
        /// 更改分组名称
        /// </summary>
        /// <param name="newGroup"></param>
        public static void UpdateGroupName(JGroup newGroup)
        {
            // The lookup runs outside the lock, and only Name is copied to the stored group.
            JGroup jGroup = attachDB.GroupItems.Where(x => x.Id == newGroup.Id).FirstOrDefault<JGroup>();
            if (jGroup != null)
            {
                lock (_obj)
                {
                    jGroup.Name = newGroup.Name;

                    attachDB.SubmitChanges();
                }
            }
        }

        /// <summary>
        /// With GroupMaxCount at 20, a count of 19 gives false and a count of 20 or more gives
        /// true.
        /// </summary>
        public static bool IsGroupExceed()
        {
            if (attachDB.GroupItems.Count() < GroupMaxCount)
                return false;

            return true;
        }

        /// <summary>
        /// Replaces the whole comma-joined GroupId with the new value; no other field is copied.
        /// </summary>
        public static void UpdateUser(JUser newUser)
        {
            JUser oldUser = GetUser(newUser.Id);
            if (oldUser != null)
            {
                lock (_obj)
                {
                    oldUser.GroupId = newUser.GroupId;
                    attachDB.SubmitChanges();
                }
            }
        }

        /// <summary>
        /// Updates only Remark; Spelling, which was built from ScreenName plus Remark, is left as
        /// it was.
        /// </summary>
        public static void UpdateUser(string uid, string remarkName)
        {
            JUser oldUser = GetUser(uid);
            if (oldUser != null)
            {
                lock (_obj)
                {
                    oldUser.Remark = remarkName;
                    attachDB.SubmitChanges();
                }
            }
        }

        /// <summary>
        /// 删除关注，备注.先会取第一个
        /// </summary>
        /// <param name="uid"></param>
        public static void DeleteUser(string uid)
        {
            // Deletes only the first row matching uid.
            lock (_obj)
            {
                JUser user = GetUser(uid);
                if (user != null)
                {
                    attachDB.GroupUsers.DeleteOnSubmit(user);
                    attachDB.SubmitChanges();
                }
            }
        }

        /// <summary>
        /// 新增备注
        /// </summary>
        /// <param name="user"></param>
        public static void AddUser(JUser user)
        {
            // Skipped before the first download; a single inserted row would otherwise make
            // InitAddressBook see non-empty tables and load locally instead of fetching the full
            // book.
            if ((attachDB.GroupItems.Count() == 0) && (attachDB.GroupUsers.Count() == 0))
                return;
            lock (_obj)
            {
                // Copies selected fields into a new entity; Spelling is not set and GroupTag is
                // taken as given, not derived. The in-memory buckets are not updated.
                JUser newUser = new JUser
                {
                    Id = user.Id,
                    ScreenName = user.ScreenName,
                    GroupId = user.GroupId,
                    ProfileImageUrl = user.ProfileImageUrl,
                    AllowAllAtMsg = user.AllowAllAtMsg,
                    IsFollowMe = user.IsFollowMe,

                    GroupTag = user.GroupTag,
                    Remark = user.Remark
                };

                attachDB.GroupUsers.InsertOnSubmit(newUser);
                attachDB.SubmitChanges();
            }
        }

        /// <summary>
        /// Exact, case-sensitive match on Name, as evaluated by the query.
        /// </summary>
        public static bool IsGroupNameExits(string groupName)
        {
            JGroup group = attachDB.GroupItems.Where(x => x.Name == groupName).FirstOrDefault<JGroup>();
            if (group != null)
                return true;

            return false;
        }

        public static bool IsUserExits(string uid)
        {
            JUser user = GetUser(uid);
            if (user != null)
                return true;

            return false;
        }

        /// <summary>
        /// Reopens the database for whatever UserAccount.CurrentUser is now; InitDB also resets
        /// both in-memory lists.
        /// </summary>
        public static void Clear()
        {
            if (attachDB != null)
            {
                attachDB.Dispose();
                attachDB = null;
            }
            InitDB();
        }

        /// <summary>
        /// "Alice" gives "a", "3com" gives "#", and null or "" gives "#". A CJK first character
        /// counts as a letter and is returned unchanged, since ToLower has no effect on it.
        /// </summary>
        public static string GetGroupKey(string itemName)
        {
            //截取首字符，转为小写
            char firstChar = (string.IsNullOrEmpty(itemName) || (!char.IsLetter(itemName[0]))) ? '#' : itemName[0];
            return firstChar.ToString().ToLower();
        }
    }
}
