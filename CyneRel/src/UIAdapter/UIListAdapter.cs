/*
 * Keeps a caller's observable list of items of type T in step with a paged network feed and its
 * isolated-storage cache. FillListCache restores cached items and paging state onto the UI thread.
 * ListAction handles refresh (LIST_UP) and load-more (LIST_DOWN): PackCmdBase builds the request
 * from the list's first or last item, the saved cursor or the page number, and NetEngine sends it
 * typed as R. GetRefleshType sorts each feed into since/max-id, page or cursor paging, and that
 * choice shapes both the request and the cache handling. Most changes to the shared list are
 * queued to the UI dispatcher.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using GarraRio;
using Utils;
using TalbeVo.Model;
using TalbeVo.Model.JObjectDefine;
using TalbeVo;
using CyneRel.Helper;

namespace CyneRel.UIAdapter
{
    public partial class UIListAdapter<T, R>
        where T : JItemBase
        where R : JResponseBase<T>
    {
        public bool IsPin { get; set; }
        /// <summary>
        /// Called by ListAction with success false and newCount 0 when a load-more is refused
        /// because m_ifHasMore is false.
        /// </summary>
        private AdapterDelegate m_AdapterCallBack;
        /// <summary>
        /// The caller's collection, modified in place. It is read as newest-first: a refresh takes
        /// the id of element 0 and a load-more takes the id of the last element.
        /// </summary>
        private ObservableCollection<T> m_SourceList;

        /// <summary>
        /// Forwarded to the cache lookups and, for since/max-id feeds, to the request as _feature.
        /// </summary>
        public string Feature
        {
            get { return _feature; }
            set { _feature = value; }
        }

        private string m_UserId = "";
        /// <summary>
        /// Paging state for page and cursor feeds. m_Page is the last page held, so a load-more
        /// asks for m_Page + 1. m_nexCuros is the cursor for the next batch, where "-1" is the
        /// value a refresh sends and "0" means nothing is left. m_ifHasMore gates LIST_DOWN.
        /// </summary>
        private int m_Page = 1;
        private string m_nexCuros = "-1";
        private bool m_ifHasMore = true;

        private string _feature = "0";

        /// <summary>
        /// userId defaults to empty. It is sent as every request's id and, for GetAppNotice, as the
        /// app key.
        /// </summary>
        public UIListAdapter(ObservableCollection<T> sourceList, AdapterDelegate callBack, string userId = "")
        {
            m_SourceList = sourceList;
            m_UserId = userId;
            m_AdapterCallBack = callBack;
        }

        public void ResetList(string userId)
        {
            // Compared before m_UserId is overwritten, so the list is cleared only when the user
            // actually changes; passing the same id keeps the items and paging state.
            bool resetList = m_UserId != userId;
            m_UserId = userId;
            // The clear and the m_ifHasMore reset run later on the UI thread, but m_UserId changes
            // at once, so a request started right after this call already uses the new id.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    if (resetList)
                    {
                        m_SourceList.Clear();
                        m_ifHasMore = true;
                    }
                });

        }

        public void ListAction(NetDefine.ServiceType type, ListAct act)
        {
            // Computed before anything else because a LIST_UP refresh may delete this cache file.
            string fileName = DataMgr.Instance.GetCacheFileName(type, m_UserId, Feature);
            RefleshType refType = GetRefleshType(type);
            NetDefine.CmdBase cmdParam = null;

            if (ListAct.LIST_UP == act)
            {
                // Page and cursor feeds restart from page 1 or cursor "-1" on refresh, so the old
                // cache file and items are discarded. Since-id feeds keep them because their
                // refresh only asks for items newer than the top one.
                if (RefleshType.BY_CURSOR == refType || RefleshType.BY_PAGE == refType)
                {
                    // The delete is serialized with other code that takes WeiboTool.syncIsolate.
                    lock (WeiboTool.syncIsolate)
                    {
                        using (IsolatedStorageFile islf = IsolatedStorageFile.GetUserStoreForApplication())
                        {
                            if (islf.FileExists(fileName))
                            {
                                islf.DeleteFile(fileName);
                            }
                        }

                        // Queued to the UI thread, so PackCmdBase below may still see the old
                        // items; the request is unaffected because page and cursor requests do not
                        // use sinceId.
                        Deployment.Current.Dispatcher.BeginInvoke(() => m_SourceList.Clear());
                    }
                }
            }

            // A load-more with nothing left sends no request and reports success false with
            // newCount 0.
            if (ListAct.LIST_DOWN == act && !m_ifHasMore)
            {
                AdapterState adaState = new AdapterState() { newCount = 0, act = act };
                if (null != m_AdapterCallBack)
                {
                    m_AdapterCallBack(type, false, adaState, null);
                }
                return;
            }

            // For status lists, each existing item raises its time-changed notification on the UI
            // thread before the request goes out.
            if (typeof(T) == typeof(JStatus))
            {
                foreach (T item in m_SourceList)
                {
                    JStatus status = item as JStatus;
                    Deployment.Current.Dispatcher.BeginInvoke(() => status.RaiseTimeChanged());
                }
            }

            cmdParam = PackCmdBase(type, act);
            // Null when m_SourceList is null or when PackCmdBase has no case for the type.
            if (cmdParam == null)
            {
                Logger.Fatal("ListAction cmd is null,type=" + type);
                return;
            }

            NetEngine engine = new NetEngine();
            // The batch size of 20 matches the count PackCmdBase writes into each request.
            ListState _state = new ListState() { count = 20, cmdParam = cmdParam };
            // The lambda captures this call's state and act, so the shared handler JsonBackToList
            // knows which request and direction each response belongs to.
            engine.insideCallBack = (e1, e2, e3, e4) => JsonBackToList(e1, e2, e3, e4, _state, act);
            engine.NetRequest<R>(type, cmdParam);
        }

        /// <summary>
        /// Per-request data passed to JsonBackToList: the command that was sent and the batch size.
        /// </summary>
        public class ListState
        {
            public NetDefine.CmdBase cmdParam;
            public int count = 20;
        }

        /// <summary>
        /// Fills the Entities of each item by running RichTextHelper.AnalysisLink over its text. If
        /// the array is not of the expected element type, the as-cast yields null and that branch
        /// is skipped.
        /// </summary>
        private void GetEntity(NetDefine.ServiceType type, T[] resItems)
        {
            if (type == NetDefine.ServiceType.HOME_TIMELINE || type == NetDefine.ServiceType.USER_TIMELINE)
            {
                JStatus[] items = resItems as JStatus[];
                if (items != null)
                {
                    foreach (JStatus item in items)
                    {
                        item.Entities = Helper.RichTextHelper.AnalysisLink(item.Text);
                    }
                }
            }
            else if (type == NetDefine.ServiceType.GetAppNotice)
            {
                AppNotice[] items = resItems as AppNotice[];
                if (items != null)
                {
                    foreach (AppNotice item in items)
                    {
                        item.Notice.Entities = Helper.RichTextHelper.AnalysisLink(item.Notice.Content);
                    }
                }
            }

            // Comment arrays are parsed whatever the service type is, and so is the replied-to
            // comment when there is one.
            JComment[] commentArr = resItems as JComment[];
            if (commentArr != null)
            {
                foreach (JComment item in commentArr)
                {
                    item.Entities = Helper.RichTextHelper.AnalysisLink(item.Text);
                    if (item.RelyComment != null)
                        item.RelyComment.Entities = Helper.RichTextHelper.AnalysisLink(item.RelyComment.Text);

                }
            }
        }


        /// <summary>
        /// Does nothing in NoImage reading mode. Otherwise it queues a profile-image download, and
        /// the download's completion sets the image on the user.
        /// </summary>
        private void LoadProfileImage(JUser user)
        {
            if (ViewModelLocator.Instance.SettingVM.SelectReadMode.Value != CyneRel.ViewModel.ReadingMode.NoImage)
            {
                ImageDLoader.ImageTask task = new ImageDLoader.ImageTask()
                {
                    id = user.Id,
                    url = user.ProfileImageUrl,
                    type = ImageDefine.DImageType.Profile,
                    loadCompleted = (string id, string url, object image, Stream stream) =>
                    {
                        // A result that is not a BitmapImage becomes null here.
                        user.SetProfileImageSource(image as BitmapImage);
                    }
                };
                ImageDLoader.InserToPool(task);
            }
        }

        /// <summary>
        /// Returns null when the list is null or the type has no case below. Every command built
        /// here carries count 20 and m_UserId as requestId.
        /// </summary>
        private NetDefine.CmdBase PackCmdBase(NetDefine.ServiceType type, ListAct act)
        {
            if (m_SourceList == null)
            {
                Logger.Warn("m_SourceList is null.");
                return null;
            }
            NetDefine.CmdBase cmdParam = null;
            string sinceId = "";
            string maxId = "";
            string cursor = "-1";
            int page = 1;
            if (ListAct.LIST_UP == act)
            {
                // An empty list leaves sinceId as the empty string.
                if (m_SourceList.Count > 0)
                {
                    T item = m_SourceList[0];
                    sinceId = item.Id;
                }

                cursor = "-1";
                page = 1;
            }
            else
            {
                if (m_SourceList.Count > 0)
                {
                    T item = m_SourceList[m_SourceList.Count - 1];
                    maxId = item.Id;
                }
                cursor = m_nexCuros;
                // Example: with m_Page = 2 a load-more asks for page 3, and m_nexCuros is sent
                // unchanged.
                page = m_Page + 1;
            }


            switch (type)
            {
                case NetDefine.ServiceType.HOME_TIMELINE:
                case NetDefine.ServiceType.USER_TIMELINE:
                case NetDefine.ServiceType.MentionTimeLine:
                case NetDefine.ServiceType.SearchTimeLine:
                case NetDefine.ServiceType.BilateralTimeLine:
                case NetDefine.ServiceType.CommentsByMeTimeLine:
                case NetDefine.ServiceType.CommentsToMeTimeLine:
                case NetDefine.ServiceType.RepostTimeLine:
                case NetDefine.ServiceType.NS_RETWEETED_REPOST:
                case NetDefine.ServiceType.NS_RETWEETED_COMMENT_UITOP:
                case NetDefine.ServiceType.HotStatusTimeLine:
                case NetDefine.ServiceType.GroupTimeLine:
                case NetDefine.ServiceType.UserFavorites:
                case NetDefine.ServiceType.RealBilateralTimeLine:
                case NetDefine.ServiceType.TopicTimeLine:
                    // Id-ranged feeds: a refresh sends sinceId, a load-more sends maxId, and
                    // Feature is forwarded.
                    cmdParam = new NetDefine.NormalMessages { _id = m_UserId, _sinceID = sinceId, _maxID = maxId, _count = "20", _feature = Feature };
                    break;
                case NetDefine.ServiceType.COMMENT_LIST://评论列表
                case NetDefine.ServiceType.FAVORITES://收藏
                case NetDefine.ServiceType.READ_REPOST_TIMELINE:
                case NetDefine.ServiceType.READ_COMMENTS_TIMELINE:
                case NetDefine.ServiceType.API_A_NOTICE_APP:
                case NetDefine.ServiceType.BlacklistList:
                    // Page-numbered feeds send only the page computed above.
                    cmdParam = new NetDefine.NormalMessages { _id = m_UserId, _page = page.ToString(), _count = "20" };
                    break;
                case NetDefine.ServiceType.GETUSERFOLLOWER://关注
                case NetDefine.ServiceType.GETUSERFRIEND://粉丝
                    // Follower and friend lists page by cursor.
                    cmdParam = new NetDefine.NormalMessages { _id = m_UserId, _cursor = cursor, _count = "20" };
                    break;
                case NetDefine.ServiceType.MentionCommentsTimeLine:
                    cmdParam = new NetDefine.MentionCommentArg
                    {
                        SinceId = sinceId,
                        MaxId = maxId,
                        Count = 20,
                    };
                    break;
                case NetDefine.ServiceType.GetAppNotice:
                    // For this type m_UserId is sent as the app key.
                    cmdParam = new NetDefine.GetNotificationByAppArg
                    {
                        AppKey62 = m_UserId,
                        Count = 20,
                        Page = page,
                    };
                    break;
            }

            if (cmdParam != null)
            {
                cmdParam.requestId = m_UserId;
            }
            return cmdParam;
        }
         
        /// <summary>
        /// Loads the cached list for this type, user and Feature, and appends it to m_SourceList
        /// without clearing it first. callBack reports completion.
        /// </summary>
        public void FillListCache(NetDefine.ServiceType type, CacheComplete callBack = null)
        {
            if (m_SourceList == null)
            {
                return;
            }
            // The cache is read on a thread-pool thread, and each item is added on the UI thread.
            ThreadPool.QueueUserWorkItem(p =>
            {
                object cached = DataMgr.Instance.GetJsonCacheData(type, m_UserId, "", Feature);
                if (cached != null)
                {
                    {
                        IList<T> cachedList = cached as IList<T>;
                        // Shared by every queued action and incremented inside them, so it numbers
                        // the items as the UI thread runs them. With three cached items the first
                        // action sees 0, and the last sees 2 and fires the callback.
                        int i = 0;

                        for (int index = 0; index < cachedList.Count; index++)
                        {
                            T item = cachedList[index];
                            Deployment.Current.Dispatcher.BeginInvoke(() =>
                            {
                                item.IsNewFlag = false;
                                m_SourceList.Add(item);
                                // Paging state is restored from the first cached item only; a
                                // cursor of "0" marks the end of the feed.
                                if (i == 0)
                                {
                                    item.IsFirst = true;
                                    if (RefleshType.BY_CURSOR == GetRefleshType(type))
                                    {
                                        m_nexCuros = item.NextCursor;
                                        m_ifHasMore = (m_nexCuros != "0");
                                    }
                                    if (RefleshType.BY_PAGE == GetRefleshType(type))
                                    {
                                        m_Page = item.CurPage;
                                    }
                                }
                                // The last item's IsMore mirrors the m_ifHasMore restored above.
                                // An empty cached list queues no actions, so callBack is not
                                // called in that case.
                                if (cachedList.Count - 1 == i)
                                {
                                    item.IsMore = m_ifHasMore;
                                    if (callBack != null)
                                        callBack(type, true);
                                }
                                ++i;
                            });
                        }
                    }
                }
                else
                {
                    // With no cache, the callback runs on the thread-pool thread, not the UI
                    // thread.
                    if (callBack != null)
                        callBack(type, true);
                }
            });
        }

        /// <summary>
        /// Any type not listed counts as since-id paging. ListAction uses the result to decide
        /// whether a refresh wipes the cache, and FillListCache uses it to decide which paging
        /// state to restore.
        /// </summary>
        public RefleshType GetRefleshType(NetDefine.ServiceType type)
        {
            switch (type)
            {
                case NetDefine.ServiceType.COMMENT_LIST://评论列表
                case NetDefine.ServiceType.FAVORITES://收藏
                case NetDefine.ServiceType.READ_REPOST_TIMELINE:
                case NetDefine.ServiceType.READ_COMMENTS_TIMELINE:
                case NetDefine.ServiceType.GetAppNotice:
                case NetDefine.ServiceType.API_A_NOTICE_APP:
                case NetDefine.ServiceType.BlacklistList:
                    return RefleshType.BY_PAGE;
                case NetDefine.ServiceType.HOME_TIMELINE:
                case NetDefine.ServiceType.USER_TIMELINE:
                case NetDefine.ServiceType.MentionCommentsTimeLine:
                    return RefleshType.BY_SINCEID;
                case NetDefine.ServiceType.GETUSERFOLLOWER:
                    return RefleshType.BY_CURSOR;
                case NetDefine.ServiceType.GETUSERFRIEND:
                    return RefleshType.BY_CURSOR;
                default:
                    return RefleshType.BY_SINCEID;
            }
        }
        /// <summary>
        /// Returns true only for the listed status-timeline types and false for all others.
        /// </summary>
        private static bool IfStatusType(NetDefine.ServiceType type)
        {
            bool ifDelete = false;
            switch (type)
            {
                case NetDefine.ServiceType.HUSERTIMELINE:
                case NetDefine.ServiceType.TOMETIMELINE:
                case NetDefine.ServiceType.GETMENTION:
                case NetDefine.ServiceType.PUBLIC_TIMELINE:
                case NetDefine.ServiceType.FRIENDS_TIMELINE:
                case NetDefine.ServiceType.HOT_TIMELINE:
                case NetDefine.ServiceType.MentionTimeLine:
                case NetDefine.ServiceType.SearchTimeLine:
                case NetDefine.ServiceType.BilateralTimeLine:
                case NetDefine.ServiceType.UserFavorites:
                case NetDefine.ServiceType.RealBilateralTimeLine:
                    ifDelete = true;
                    break;
                default:
                    ifDelete = false;
                    break;
            }
            return ifDelete;
        }

        /// <summary>
        /// Clears IsFirst on the top item without removing it; the list must hold at least one
        /// item.
        /// </summary>
        private void removeFirst()
        {
            T first = m_SourceList[0];
            first.IsFirst = false;
        }

        /// <summary>
        /// Clears the list on the calling thread, unlike the dispatcher-queued clears in ResetList
        /// and ListAction.
        /// </summary>
        private void removeAll()
        {
            m_SourceList.Clear();
        }

    }

}
