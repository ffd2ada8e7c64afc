using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using Newtonsoft.Json.Linq;
using Utils;
using TalbeVo;
using TalbeVo.Model.JObjectDefine;

namespace CyneRel.UIAdapter
{
    /// <summary>
    /// 列表适配器的返回处理：把服务器返回的列表合并进 m_SourceList，更新翻页状态并写缓存
    /// </summary>
    public partial class UIListAdapter<T, R>
        where T : JItemBase
        where R : JResponseBase<T>
    {
        /// <summary>
        /// The reply of ListAction. Items are merged on the UI dispatcher (a refresh at the top, a
        /// load-more at the end), then the list is written to the cache that FillListCache reads,
        /// and m_AdapterCallBack is told on a pool thread once the items are in.
        /// </summary>
        private void JsonBackToList(NetDefine.ServiceType type, bool success, object response, ResState resState,
            ListState listState, ListAct act)
        {
            AdapterState adaState = new AdapterState() { act = act, ifHasMore = m_ifHasMore };
            R res = response as R;
            if (!success || res == null)
            {
                if (null != m_AdapterCallBack)
                {
                    m_AdapterCallBack(type, false, adaState, response);
                }
                return;
            }

            // A reply for a user the list was reset away from is dropped.
            if (resState != null && resState.requestID != m_UserId)
            {
                Logger.Info("JsonBackToList drops a reply for " + resState.requestID);
                adaState.newCount = 0;
                if (null != m_AdapterCallBack)
                {
                    m_AdapterCallBack(type, true, adaState, null);
                }
                return;
            }

            T[] resItems = res.GetEntities() ?? new T[0];
            GetEntity(type, resItems);
            List<T> newItems = resItems.Where(item => item != null && item.IsDeleted == 0).ToList();
            foreach (T item in newItems)
            {
                item.IsNewFlag = ListAct.LIST_UP == act;
                JUser user = item.GetUser();
                if (user != null)
                {
                    LoadProfileImage(user);
                }
            }

            RefleshType refType = GetRefleshType(type);
            bool lastPage = res.NextCursor == "0";
            if (RefleshType.BY_CURSOR == refType)
            {
                m_nexCuros = string.IsNullOrEmpty(res.NextCursor) ? "0" : res.NextCursor;
                m_ifHasMore = m_nexCuros != "0";
            }
            else if (RefleshType.BY_PAGE == refType)
            {
                if (ListAct.LIST_UP == act)
                    m_Page = 1;
                else if (newItems.Count > 0)
                    m_Page = m_Page + 1;
                m_ifHasMore = !lastPage && newItems.Count > 0;
            }
            else if (ListAct.LIST_DOWN == act)
            {
                m_ifHasMore = !lastPage && newItems.Count > 0;
            }

            else if (RefleshType.BY_SINCEID == refType && m_SourceList.Count == 0)
            {
                // The first page of a since-id list.
                m_ifHasMore = !lastPage && newItems.Count > 0;
            }
            else if (RefleshType.BY_SINCEID == refType && m_SourceList.Count + newItems.Count >= listState.count)
            {
                // A full page (as from the cache) has more below it, whatever list came before.
                m_ifHasMore = true;
            }

            // A full page of newer statuses may leave a gap below it, so the older ones go.
            bool ifDelete = ListAct.LIST_UP == act && IfStatusType(type) && newItems.Count >= listState.count;
            if (ifDelete)
            {
                m_ifHasMore = !lastPage;
            }

            adaState.newCount = newItems.Count;
            adaState.ifHasMore = m_ifHasMore;
            bool hasMore = m_ifHasMore;
            int page = m_Page;
            string cursor = m_nexCuros;
            string fileName = DataMgr.Instance.GetCacheFileName(type, m_UserId, Feature);

            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                if (ifDelete)
                {
                    removeAll();
                }
                HashSet<string> ids = new HashSet<string>(m_SourceList.Select(item => item.Id));
                List<T> added = newItems.Where(item => item.Id == null || ids.Add(item.Id)).ToList();
                if (m_SourceList.Count > 0)
                {
                    if (ListAct.LIST_UP == act)
                    {
                        if (added.Count > 0)
                            removeFirst();
                    }
                    else
                    {
                        m_SourceList[m_SourceList.Count - 1].IsMore = false;
                    }
                }

                int index = ListAct.LIST_UP == act ? 0 : m_SourceList.Count;
                foreach (T item in added)
                {
                    m_SourceList.Insert(index++, item);
                }

                if (m_SourceList.Count > 0)
                {
                    T first = m_SourceList[0];
                    first.IsFirst = true;
                    first.CurPage = page;
                    first.NextCursor = cursor;
                    m_SourceList[m_SourceList.Count - 1].IsMore = hasMore;
                }
                SaveListCache(fileName);
                if (null != m_AdapterCallBack)
                {
                    ThreadPool.QueueUserWorkItem(p => m_AdapterCallBack(type, true, adaState, null));
                }
            });
        }

        /// <summary>
        /// Writes the shown list as a JSON array for DataMgr.GetJsonCacheData. The parsed
        /// Entities are left out: their type is abstract and the text blocks parse them again.
        /// </summary>
        private void SaveListCache(string fileName)
        {
            try
            {
                JArray list = JArray.FromObject(m_SourceList.ToList());
                list.Descendants().OfType<JProperty>().Where(p => p.Name == "Entities").ToList().ForEach(p => p.Remove());
                WeiboTool.SaveJson(list, fileName);
            }
            catch (System.Exception e)
            {
                Logger.Warn("SaveListCache failed:" + e.Message);
            }
        }
    }
}
