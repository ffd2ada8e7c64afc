using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GarraRio;
using NetDefine;
using TalbeVo.Model.JObjectDefine;
using Utils;

namespace TalbeVo
{
    /// <summary>
    /// 数据管理：保存的账号与当前账号、列表缓存、草稿、最近话题与@用户、退出方式、自动获取未读数
    /// </summary>
    public class DataMgr
    {
        public delegate void MsgsNotify(JUnreadCount unread);

        /// <summary>
        /// 自动获取未读数的回调
        /// </summary>
        public MsgsNotify notify;

        const string APP_DATA_DIR = "AppData/";
        const string APP_TEMP_DIR = "AppTemp/";
        const string ATTACH_DIR = "Attach/";
        const string CACHE_DIR = APP_DATA_DIR + "Cache/";
        const string DRAFT_DIR = APP_DATA_DIR + "Draft/";
        const string ACCOUNTS_FILE = APP_DATA_DIR + "accounts.json";
        const string RECENT_TOPICS_FILE = APP_DATA_DIR + "recent_topics.json";
        const string RECENT_AT_USERS_FILE = APP_DATA_DIR + "recent_at_users.json";
        const string CURRENT_USER_KEY = "current_lid";
        const string EXIT_CASE_KEY = "exit_case";
        const string IMAGE_QUALITY_KEY = "image_quality";
        const int MAX_RECENT_AT_USERS = 10;

        /// <summary>
        /// Created eagerly; all account, cache and draft state goes through this one instance.
        /// </summary>
        private static readonly DataMgr _instance = new DataMgr();
        public static DataMgr Instance
        {
            get { return _instance; }
        }

        private readonly object _sync = new object();
        private JAccount _accounts;
        private Timer _msgTimer;

        private DataMgr()
        {
        }

        #region 账号

        /// <summary>
        /// Loaded on first use. When LoadJson returns null, an empty set is used and written only
        /// at the next SaveAccounts. Writers hold _sync around it.
        /// </summary>
        private JAccount Accounts
        {
            get
            {
                if (_accounts == null)
                    _accounts = WeiboTool.LoadJson<JAccount>(ACCOUNTS_FILE) ?? new JAccount();
                return _accounts;
            }
        }

        private void SaveAccounts()
        {
            EnsureDir(APP_DATA_DIR);
            WeiboTool.SaveJson(Accounts, ACCOUNTS_FILE);
        }

        private JInnerUser CurrentInnerUser
        {
            get
            {
                // The record is looked up again on every read, so a change to CURRENT_USER_KEY
                // takes effect at the next property read.
                var info = GetJsonUserInfo(CurrentUsername);
                return info == null ? null : info.InnerUser;
            }
        }

        /// <summary>
        /// 当前账号的登录名（即保存记录的LID）
        /// </summary>
        public string CurrentUsername
        {
            get { return PersistData.GetValueOrDefault<string>(CURRENT_USER_KEY, ""); }
        }

        public string CurrentUserID
        {
            get
            {
                var user = CurrentInnerUser;
                // Both "no current account" and "no uid" give "", never null.
                return user == null ? "" : user.Uid ?? "";
            }
        }

        public string CurrentGSID
        {
            get
            {
                var user = CurrentInnerUser;
                return user == null ? "" : user.Gsid ?? "";
            }
        }

        public void GetCurrentTokenInfo(out string accessToken, out string accessTokenSecret)
        {
            var user = CurrentInnerUser;
            accessToken = user == null ? "" : user.OauthToken ?? "";
            accessTokenSecret = user == null ? "" : user.OauthTokenSecrect ?? "";
        }

        public bool IsExistLoginedAccount()
        {
            var user = CurrentInnerUser;
            return user != null && !string.IsNullOrEmpty(user.Gsid);
        }

        /// <summary>
        /// 所有保存的账号，没有时返回null
        /// </summary>
        public JAccount GetJsonAccounts()
        {
            lock (_sync)
            {
                // This is the shared object itself; changes made through it are written with the
                // next SaveAccounts.
                return Accounts.Users.Count == 0 ? null : Accounts;
            }
        }

        public JUserInfor GetJsonUserInfo(string username)
        {
            if (string.IsNullOrEmpty(username))
                return null;
            lock (_sync)
            {
                return Accounts.Users.FirstOrDefault(u => u.InnerUser != null && u.InnerUser.LID == username);
            }
        }

        /// <summary>
        /// 保存登录用户。onlyUpdate为false时（登录）该用户成为当前账号；为true时只更新已保存的记录
        /// </summary>
        public void SaveJsonLoginUser(JInnerUser user, bool onlyUpdate)
        {
            if (user == null || string.IsNullOrEmpty(user.LID))
                return;
            lock (_sync)
            {
                // There is one record per LID. Logging in again with the same LID replaces its
                // InnerUser instead of adding a record.
                var info = Accounts.Users.FirstOrDefault(u => u.InnerUser != null && u.InnerUser.LID == user.LID);
                if (info == null)
                {
                    if (onlyUpdate)
                        return;
                    info = new JUserInfor();
                    Accounts.Users.Add(info);
                }
                info.InnerUser = user;
                if (user.User != null)
                {
                    info.HeadImage = user.User.ProfileImageUrl;
                    // Only the size segment changes: ".../50/x.jpg" becomes ".../180/x.jpg". Every
                    // "/50/" in the URL is replaced.
                    info.BigHeadImage = string.IsNullOrEmpty(user.User.ProfileImageUrl) ? null : user.User.ProfileImageUrl.Replace("/50/", "/180/");
                }
                // The record is saved before it becomes current, so the current LID names a stored
                // account.
                SaveAccounts();
                if (!onlyUpdate)
                    PersistData.AddOrUpdateValue(CURRENT_USER_KEY, user.LID);
            }
        }

        public void DeleteJsonUser(string lid)
        {
            lock (_sync)
            {
                // Records without an InnerUser are dropped as well as the one with this LID.
                Accounts.Users.RemoveAll(u => u.InnerUser == null || u.InnerUser.LID == lid);
                SaveAccounts();
                if (CurrentUsername == lid)
                    PersistData.AddOrUpdateValue(CURRENT_USER_KEY, "");
            }
        }

        /// <summary>
        /// 切换到另一个已保存的账号，之后由调用者重新读取当前用户
        /// </summary>
        public void SwitchUser(string lid)
        {
            lock (_sync)
            {
                // GetJsonUserInfo takes _sync again on this thread, which Monitor allows. An
                // unknown LID leaves the current account as it is.
                if (GetJsonUserInfo(lid) == null)
                    return;
                PersistData.AddOrUpdateValue(CURRENT_USER_KEY, lid);
            }
        }

        /// <summary>
        /// 删除未选择自动保存的账号；clearCurrent为true时若当前账号被删除则不再有当前账号
        /// </summary>
        public void ClearTempUsers(bool clearCurrent)
        {
            lock (_sync)
            {
                // Records without an InnerUser count as temporary.
                var temp = Accounts.Users.Where(u => u.InnerUser == null || !u.InnerUser.AutoSave).ToList();
                if (temp.Count == 0)
                    return;
                temp.ForEach(u => Accounts.Users.Remove(u));
                SaveAccounts();
                // With clearCurrent false, CURRENT_USER_KEY may still name a deleted LID.
                // CurrentInnerUser is then null and IsExistLoginedAccount returns false.
                if (clearCurrent && GetJsonUserInfo(CurrentUsername) == null)
                    PersistData.AddOrUpdateValue(CURRENT_USER_KEY, "");
            }
        }

        #endregion

        #region 目录

        public string GetAppDataDir()
        {
            EnsureDir(APP_DATA_DIR);
            return APP_DATA_DIR;
        }

        public string GetAppTemDir()
        {
            EnsureDir(APP_TEMP_DIR);
            return APP_TEMP_DIR;
        }

        public static string GetAttachDir()
        {
            EnsureDir(ATTACH_DIR);
            return ATTACH_DIR;
        }

        private static void EnsureDir(string dir)
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.DirectoryExists(dir))
                    store.CreateDirectory(dir);
            }
        }

        private static void DeleteFiles(IsolatedStorageFile store, string dir, string pattern)
        {
            if (!store.DirectoryExists(dir))
                return;
            // GetFileNames returns bare names, so the directory is put back in front before
            // deleting.
            foreach (var name in store.GetFileNames(dir + pattern))
                store.DeleteFile(dir + name);
        }

        #endregion

        #region 列表缓存

        private string GetCacheDir()
        {
            // Each account's caches sit in a folder named after its uid, for example
            // "AppData/Cache/123/". "0" is used while there is no current uid.
            string dir = CACHE_DIR + (string.IsNullOrEmpty(CurrentUserID) ? "0" : CurrentUserID) + "/";
            EnsureDir(dir);
            return dir;
        }

        /// <summary>
        /// 列表缓存文件：每个当前账号、请求类型、列表所属用户和feature一个
        /// </summary>
        public string GetCacheFileName(ServiceType type, string userId, string feature)
        {
            // For a type numbered 5, user "42" and feature "home", this gives "5_42_home.json".
            // Because the enum's number is used, renumbering ServiceType leaves older files
            // unmatched.
            return GetCacheDir() + string.Format("{0}_{1}_{2}.json", (int)type, userId, feature);
        }

        /// <summary>
        /// 读取缓存的列表（JSON数组），按请求类型还原成相应的List
        /// </summary>
        public object GetJsonCacheData(ServiceType type, string userId, string p3, string feature)
        {
            Type itemType = GetCacheItemType(type);
            try
            {
                var list = WeiboTool.LoadJson<JArray>(GetCacheFileName(type, userId, feature));
                // An empty cached array is reported as no cache (null).
                if (list == null || list.Count == 0)
                    return null;
                // The List<T> is built at run time; callers cast the result to the list type that
                // matches the request.
                return list.ToObject(typeof(List<>).MakeGenericType(itemType));
            }
            catch (Exception e)
            {
                Logger.Warn("GetJsonCacheData failed:" + e.Message);
                return null;
            }
        }

        private static Type GetCacheItemType(ServiceType type)
        {
            switch (type)
            {
                case ServiceType.COMMENTS_TIMELINE:
                case ServiceType.COMMENTS_BYME:
                case ServiceType.COMMENTS_TOME:
                case ServiceType.COMMENTS_BYID:
                case ServiceType.COMMENTS_BYID_ORG:
                case ServiceType.COMMENTS_MENTION:
                    return typeof(JComment);
                case ServiceType.GET_FRIENDS:
                case ServiceType.GET_FANS:
                    return typeof(JUser);
                case ServiceType.GET_FAVORITES:
                    return typeof(JFavorite);
                case ServiceType.GET_BLACKLIST:
                    return typeof(JBlacklistUser);
                case ServiceType.GET_NOTIFICATIONS_APPLIST:
                case ServiceType.GET_NOTIFICATIONS_BYAPP:
                    return typeof(AppNotice);
                default:
                    // Any type not listed above is read as JStatus, so a list of other items needs
                    // its own case here.
                    return typeof(JStatus);
            }
        }

        public void DeleteCaches(ServiceType type, string userId)
        {
            lock (WeiboTool.syncIsolate)
            {
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // All features of this type and user are removed.
                    DeleteFiles(store, GetCacheDir(), string.Format("{0}_{1}_*.json", (int)type, userId));
                }
            }
        }

        /// <summary>
        /// 从列表缓存中删除一项（微博或评论）；parentId是列表所属的用户或微博
        /// </summary>
        public void DeleteSpecificDataIDFormJsonCache(ServiceType type, string id, string parentId)
        {
            // parentId takes the user slot of the file name, so every feature cached for that
            // parent is edited.
            foreach (var file in GetCacheFiles(string.Format("{0}_{1}_*.json", (int)type, parentId)))
            {
                EditCache(file, list =>
                {
                    // Items are matched on their "idstr" string. An item without it yields null
                    // and never matches.
                    var found = list.Where(item => (string)item["idstr"] == id).ToList();
                    // The matches are copied first, because removing items from the array while
                    // enumerating it would fail.
                    found.ForEach(item => item.Remove());
                    // A file is rewritten only when something was removed.
                    return found.Count > 0;
                });
            }
        }

        private List<string> GetCacheFiles(string pattern)
        {
            string dir = GetCacheDir();
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                return store.GetFileNames(dir + pattern).Select(name => dir + name).ToList();
            }
        }

        /// <summary>
        /// A failure on one file is logged and skipped, so the remaining files are still processed.
        /// </summary>
        private static void EditCache(string file, Func<JArray, bool> edit)
        {
            try
            {
                var list = WeiboTool.LoadJson<JArray>(file);
                if (list != null && edit(list))
                    WeiboTool.SaveJson(list, file);
            }
            catch (Exception e)
            {
                Logger.Warn("EditCache failed:" + e.Message);
            }
        }

        /// <summary>
        /// 每个列表缓存只保留最新的keepCount项
        /// </summary>
        private void TrimCaches(int keepCount)
        {
            // Only the current account's cache folder is trimmed.
            foreach (var file in GetCacheFiles("*.json"))
            {
                EditCache(file, list =>
                {
                    if (list.Count <= keepCount)
                        return false;
                    // Items are dropped from the end, keeping the newest first ones. For example,
                    // 30 items with keepCount 20 lose items 20 to 29.
                    while (list.Count > keepCount)
                        list.RemoveAt(list.Count - 1);
                    return true;
                });
            }
        }

        public bool ClearAllCaches(int keepCount)
        {
            try
            {
                TrimCaches(keepCount);
                ClearTempData();
                return true;
            }
            catch (Exception e)
            {
                Logger.Warn("ClearAllCaches failed:" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// 退出时整理数据：缓存只留keepCount项；clearTempUsers为true时删除未自动保存的账号
        /// </summary>
        public void ClearMgrData(int keepCount, bool clearTempUsers)
        {
            try
            {
                // Trimming runs before the temporary accounts are removed. If the current account
                // went first, GetCacheDir would point at the "0" folder and its own caches would
                // be left untouched.
                TrimCaches(keepCount);
                if (clearTempUsers)
                    ClearTempUsers(true);
            }
            catch (Exception e)
            {
                Logger.Warn("ClearMgrData failed:" + e.Message);
            }
        }

        public void ClearTempData()
        {
            lock (WeiboTool.syncIsolate)
            {
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    DeleteFiles(store, APP_TEMP_DIR, "*");
                }
            }
        }

        #endregion

        #region 草稿

        private static string GetDraftDir(fileState state)
        {
            // Each fileState has its own folder, named by its number.
            string dir = DRAFT_DIR + (int)state + "/";
            EnsureDir(dir);
            return dir;
        }

        /// <summary>
        /// 保存草稿；failed为true时存为发送失败的
        /// </summary>
        public void SaveInDraft(CmdBase draft, bool failed)
        {
            if (draft == null)
                return;
            fileState state = failed ? fileState.faild : fileState.draft;
            // Any earlier file of this queue id in the same state is removed first, so an item has
            // one file per state.
            DeleteDraftByQueueID(draft._queueId, state);
            // The name is queueId + "#" + the full type name. GetDraftList reads the type back
            // from after the first '#', so a queue id must not contain '#'.
            draft.Serialize(GetDraftDir(state) + draft._queueId + "#" + draft.GetType().FullName + ".xml");
        }

        public List<DraftItem> GetDraftList(fileState state)
        {
            string dir = GetDraftDir(state);
            var drafts = new List<DraftItem>();
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                foreach (var name in store.GetFileNames(dir + "*.xml"))
                {
                    string typeName = Path.GetFileNameWithoutExtension(name);
                    typeName = typeName.Substring(typeName.IndexOf('#') + 1);
                    // Only types in CmdBase's assembly are found. Files naming any other type are
                    // skipped.
                    Type type = typeof(CmdBase).Assembly.GetType(typeName);
                    if (type == null)
                        continue;
                    // Each draft type needs a public parameterless constructor for this call.
                    var data = ((CmdBase)Activator.CreateInstance(type)).Deserialize(dir + name);
                    if (data == null)
                        continue;
                    drafts.Add(new DraftItem
                    {
                        data = data,
                        text = GetDraftText(data),
                        creatTime = store.GetLastWriteTime(dir + name).LocalDateTime.ToString()
                    });
                }
            }
            // Times are stored as local strings in the current culture and parsed back with it for
            // sorting, newest first.
            return drafts.OrderByDescending(d => DateTime.Parse(d.creatTime)).ToList();
        }

        private static string GetDraftText(CmdBase data)
        {
            if (data is cmdSendTalnenex) return ((cmdSendTalnenex)data)._content;
            if (data is cmdRepost) return ((cmdRepost)data)._content;
            if (data is UploadMessage) return ((UploadMessage)data)._status;
            if (data is UploadPic) return ((UploadPic)data)._messageText;
            if (data is Reply_Comment) return ((Reply_Comment)data)._commentText;
            if (data is RepostMessage) return ((RepostMessage)data)._messageText;
            if (data is SendDirectMessage) return ((SendDirectMessage)data)._messageText;
            return "";
        }

        public int GetDraftCount(fileState state)
        {
            string dir = GetDraftDir(state);
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                return store.GetFileNames(dir + "*.xml").Length;
            }
        }

        public void DeleteDraftByQueueID(string queueId, fileState state)
        {
            if (string.IsNullOrEmpty(queueId))
                return;
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                DeleteFiles(store, GetDraftDir(state), queueId + "#*.xml");
            }
        }

        public bool DeleteAllDraft(fileState state)
        {
            try
            {
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    DeleteFiles(store, GetDraftDir(state), "*.xml");
                }
                return true;
            }
            catch (Exception e)
            {
                Logger.Warn("DeleteAllDraft failed:" + e.Message);
                return false;
            }
        }

        #endregion

        #region 最近话题、@用户、通讯录、表情

        public HotTrends GetRecentTopics()
        {
            return WeiboTool.LoadJson<HotTrends>(RECENT_TOPICS_FILE) ?? new HotTrends();
        }

        public void SaveRecentTopic(HotTrends topics)
        {
            EnsureDir(APP_DATA_DIR);
            WeiboTool.SaveJson(topics, RECENT_TOPICS_FILE);
        }

        public List<RecentAtUser> GetRecentAtUsers()
        {
            return WeiboTool.LoadJson<List<RecentAtUser>>(RECENT_AT_USERS_FILE) ?? new List<RecentAtUser>();
        }

        /// <summary>
        /// 最近@的用户排在最前，同名的只留一个
        /// </summary>
        public void SaveUserToRecentAtUser(string screenName, string remark)
        {
            if (string.IsNullOrEmpty(screenName))
                return;
            var users = GetRecentAtUsers();
            users.RemoveAll(u => u.ScreenName == screenName);
            users.Insert(0, new RecentAtUser { ScreenName = screenName, Remark = remark });
            // The latest name goes to the front, and the list is cut to MAX_RECENT_AT_USERS. An
            // 11th entry falls off the end.
            if (users.Count > MAX_RECENT_AT_USERS)
                users.RemoveRange(MAX_RECENT_AT_USERS, users.Count - MAX_RECENT_AT_USERS);
            EnsureDir(APP_DATA_DIR);
            WeiboTool.SaveJson(users, RECENT_AT_USERS_FILE);
        }

        /// <summary>
        /// 关注后把用户加入本地通讯录，取消关注后移除
        /// </summary>
        public void UpdateAddressbookUser(JUser user, bool isFollowing)
        {
            if (user == null || string.IsNullOrEmpty(CurrentUserID))
                return;
            try
            {
                // Each account has its own database file, named by its uid followed by DBName.
                using (var db = new AddessBookDataContext("Data Source=isostore:/" + CurrentUserID + AddessBookDataContext.DBName))
                {
                    // The database is not created here; without one, nothing changes.
                    if (!db.DatabaseExists())
                        return;
                    var existing = db.GroupUsers.Where(u => u.Id == user.Id).ToList();
                    // Following someone already present adds nothing. Unfollowing removes every
                    // copy.
                    if (isFollowing && existing.Count == 0)
                        db.GroupUsers.InsertOnSubmit(user);
                    else if (!isFollowing)
                        db.GroupUsers.DeleteAllOnSubmit(existing);
                    db.SubmitChanges();
                }
            }
            catch (Exception e)
            {
                Logger.Warn("UpdateAddressbookUser failed:" + e.Message);
            }
        }

        /// <summary>
        /// 保存下载的表情列表，EmotionsMgr从这里读取
        /// </summary>
        public void SaveEmotionXml(string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return;
            EnsureDir(EmotionsMgr.EmotionDir);
            lock (WeiboTool.syncIsolate)
            {
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                using (var writer = new StreamWriter(store.CreateFile(EmotionsMgr.EmotionXMLFilePath)))
                {
                    writer.Write(xml);
                }
            }
        }

        #endregion

        #region 设置

        public ImageQuality imageQuality
        {
            // Stored as an int; MID is used until a value is set.
            get { return (ImageQuality)PersistData.GetValueOrDefault<int>(IMAGE_QUALITY_KEY, (int)ImageQuality.MID); }
            set { PersistData.AddOrUpdateValue(IMAGE_QUALITY_KEY, (int)value); }
        }

        public ExitCase GetExitCase(ExitCase defaultValue)
        {
            return (ExitCase)PersistData.GetValueOrDefault<int>(EXIT_CASE_KEY, (int)defaultValue);
        }

        public void SetExitCase(ExitCase exitCase)
        {
            PersistData.AddOrUpdateValue(EXIT_CASE_KEY, (int)exitCase);
        }

        /// <summary>
        /// 在浏览器中打开的网址带上当前账号的gsid
        /// </summary>
        public string GenerateUrl(string url)
        {
            string gsid = CurrentGSID;
            if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(gsid))
                return url;
            // For example, "page?b=1" becomes "page?b=1&gsid=<escaped gsid>", and "page" becomes
            // "page?gsid=<escaped gsid>".
            return url + (url.Contains("?") ? "&" : "?") + "gsid=" + Uri.EscapeDataString(gsid);
        }

        public string LogEmail
        {
            get { return "YOUR_LOG_EMAIL"; }
        }

        /// <summary>
        /// 日志中最后的错误条目（Fatal、LogException所写），共不超过maxChars个字符
        /// </summary>
        public string ReadUploadLog(int maxChars)
        {
            return Logger.ReadErrorLog(maxChars);
        }

        #endregion

        #region 自动获取未读数

        /// <summary>
        /// 每隔interval获取一次当前账号的未读数，immediately为true时立即获取一次
        /// </summary>
        public void StartMsgAuto(TimeSpan interval, bool immediately)
        {
            lock (_sync)
            {
                // The previous timer is disposed first, so only one is ever polling. StopMsgAuto
                // takes _sync again on this thread, which Monitor allows.
                StopMsgAuto();
                // With immediately set, the first run is due at once; later runs follow every
                // interval. The timer calls back on a thread-pool thread.
                _msgTimer = new Timer(p => GetUnreadCount(), null, immediately ? TimeSpan.Zero : interval, interval);
            }
        }

        public void StopMsgAuto()
        {
            lock (_sync)
            {
                if (_msgTimer != null)
                {
                    _msgTimer.Dispose();
                    _msgTimer = null;
                }
            }
        }

        private void GetUnreadCount()
        {
            try
            {
                // An exception escaping a timer callback would end the process, so it is logged
                // here instead.
                RequestUnreadCount();
            }
            catch (Exception e)
            {
                Logger.Warn("GetUnreadCount failed:" + e.Message);
            }
        }

        private void RequestUnreadCount()
        {
            var account = GetJsonUserInfo(CurrentUsername);
            // InnerUser is not null here, because GetJsonUserInfo only matches records that have
            // one.
            if (account == null || string.IsNullOrEmpty(account.InnerUser.Uid))
                return;
            NetEngine engine = new NetEngine();
            engine.insideCallBack = (type, success, response, state) =>
            {
                var unread = response as JUnreadCount;
                // The answer is dropped if the current account changed while the request was out,
                // so one account's count is never reported for another.
                if (!success || unread == null || account.InnerUser.LID != CurrentUsername)
                    return;
                // The count is kept on the in-memory record only; it is not written to the
                // accounts file here.
                account.Unread = unread;
                // Reading the field once means a notify cleared between the test and the call
                // cannot throw. The handler runs on whatever thread NetEngine calls back on.
                var handler = notify;
                if (handler != null)
                    handler(unread);
            };
            engine.NetRequest(ServiceType.GET_UNREAD_MESSAGE,
                new GetUnreadMessage { Uid = account.InnerUser.Uid, Gsid = account.InnerUser.Gsid }, DataType.JSON);
        }

        #endregion
    }
}
