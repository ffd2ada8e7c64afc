/*
 * Runs a paged post search for one keyword or topic and lets the user follow, unfollow or post to
 * that topic. SearchWeibo, FollowTopic and the unfollow branch each start a NetEngine request, and
 * every reply comes back to netCallback. netCallback clears that request's in-flight flag, queues
 * the UI changes on the dispatcher and then sets IsBusy back to false. CurTopicId decides whether
 * FollowTopic follows or unfollows, and weiboStartPage picks the next page. Views hear about
 * changes through Messenger tokens "SearchIsFollowedTopic" and "WeiboResultsTextVisibility".
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Linq;
using System.Linq;
using System.Windows;
using System.Windows.Navigation;
using Languages;
using JalvabexUI.Command;
using JalvabexUI.Messaging;
using JalvabexUI.PromptControl;
using JalvabexUI.Sevices;
using JalvabexUI.ViewModel;
using CyneRel.Common;
using TalbeVo;
using TalbeVo.Model.JObjectDefine;

namespace CyneRel.ViewModel
{
    /// <summary>
    /// 话题搜索结果
    /// </summary>
    public class TopicResultViewModel : ViewModelBase
    {
        /// <summary>
        /// 是否在搜索微博列表
        /// </summary>
        private bool isSearchTimeline = false;
        /// <summary>
        /// Set while a follow request is in flight so repeated taps send nothing; netCallback
        /// clears it whether or not the request succeeds.
        /// </summary>
        private bool isFollowing;
        /// <summary>
        /// The same in-flight guard as isFollowing, used for the unfollow request.
        /// </summary>
        private bool isUnFollowing;
        private string currentPageUri;
        public int TopicFromId { get; set; }

        /// <summary>
        /// 微博搜索结果
        /// </summary>
        public ObservableCollection<JStatus> WeiboResults { get; private set; }

        /// <summary>
        /// Trend id of the followed topic, or empty when it is not followed. Search replies, follow
        /// replies and unfollow replies all rewrite it, and FollowTopic branches on it.
        /// </summary>
        public string CurTopicId = "";
        
        private bool _isBusy;
        private string _refreshLoadingTitle = TalnenexLanguages.Searching;

        /// <summary>
        /// One-based page number sent with the next search. RefreshCommand and a clearing search
        /// reset it to 1, and AppendWeiboResult raises it only after a non-empty page.
        /// </summary>
        private int weiboStartPage = 1;
        private string _loadMoreContent;
        private string _keyword;
        private bool _isStatusMore;

        public TopicResultViewModel(INavigationService nav, string pageUri)
            : base(nav)
        {
            WeiboResults = new ObservableCollection<JStatus>();
            this.currentPageUri = pageUri;
            this.IsBeingActivated();
        }


        /// <summary>
        /// When this is non-null, a successful follow or unfollow passes it to MyTrendVM.SyncTrend.
        /// </summary>
        public GetTrend MyTrend { get; set; }
        public MyTrendViewModel MyTrendVM { get; set; }
        public override void IsBeingActivated()
        {

        }

        public override void IsBeingDeactivated()
        {

        }

        /// <summary>
        /// 是否处于请求状态
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                _isBusy = value;

                // The load-more label follows the busy state, so any code that sets IsBusy also
                // switches this text.
                if (value)
                {
                    LoadMoreContent = CyneRel.Common.Constants.Loading;
                }
                else
                {
                    LoadMoreContent = CyneRel.Common.Constants.LoadMore;
                }

                RaisePropertyChanged("IsBusy");
            }
        }

        /// <summary>
        /// 加载更多文字
        /// </summary>
        public string LoadMoreContent
        {
            get
            {
                return _loadMoreContent;
            }
            set
            {
                _loadMoreContent = value;

                RaisePropertyChanged(() => LoadMoreContent);
            }
        }

        public string Keyword
        {
            get
            {
                // Used for display only. If ChineseWordHelper counts more than 10 in the keyword
                // with its '#' trimmed, this returns GetString(...,5) wrapped in '#'. Otherwise it
                // returns the stored keyword unchanged. Requests read _keyword directly, so they
                // never see the shortened form.
                if (!string.IsNullOrEmpty(_keyword))
                {
                    string temKeyWord = _keyword.Trim('#');
                    if (Utils.ChineseWordHelper.GetWordCount(temKeyWord) > 10)
                        return "#" + Utils.ChineseWordHelper.GetString(temKeyWord, 5) + "#";
                }
                return _keyword;
            }
            set
            {
                _keyword = value;

                RaisePropertyChanged(() => Keyword);
            }
        }

        /// <summary>
        /// The stored keyword as set, never shortened, unlike Keyword.
        /// </summary>
        public string Key
        {
            get
            {
                return _keyword;
            }
        }

        public bool IsStatusMore
        {
            get
            {
                return _isStatusMore;
            }
            set
            {
                _isStatusMore = value;
                // When more results can be loaded, the current last item is flagged so the list
                // shows its load-more entry there. A false value leaves the items as they are.
                if (value && WeiboResults.Count > 0)
                    WeiboResults.Last().IsMore = true;
                RaisePropertyChanged("IsStatusMore");
            }
        }

        public string RefreshLoadingTitle
        {
            get
            {
                return _refreshLoadingTitle;
            }
            set
            {
                _refreshLoadingTitle = value;
                RaisePropertyChanged("RefreshLoadingTitle");
            }
        }

        #region Command

        private DelegateCommand _getMoreCommand;
        public DelegateCommand GetMoreCommand
        {
            get
            {
                // The command is created once on first read and cached. It loads the next page
                // without clearing, because SearchWeibo is called with isClearResult false.
                return _getMoreCommand ??
                       (_getMoreCommand = new DelegateCommand(() =>
                       {
                           RefreshLoadingTitle = TalnenexLanguages.loading;
                           SearchWeibo();
                       }));
            }
        }

        private DelegateCommand _refreshCommand;

        public DelegateCommand RefreshCommand
        {
            get
            {
                return _refreshCommand ??
                       (_refreshCommand = new DelegateCommand(() =>
                       {
                           // The emptiness check uses the shortened Keyword, which is empty only
                           // when the stored keyword is. A refresh clears the list and restarts
                           // from page 1 before searching.
                           if(!string.IsNullOrEmpty(this.Keyword))
                           {
                               RefreshLoadingTitle = TalnenexLanguages.Searching;
                               weiboStartPage = 1;
                               if (WeiboResults == null)
                               {
                                   WeiboResults = new ObservableCollection<JStatus>();
                               }
                               WeiboResults.Clear();
                               SearchWeibo();
                           }
                       }));
            }
        }

        #endregion


        public void ResetTopicState()
        {
            this.CurTopicId = "";
            // Tells listeners the topic now reads as not followed. No server request is made.
            Messenger.Default.Send<bool>(false, "SearchIsFollowedTopic");
        }

        /// <summary>
        /// 参与话题
        /// </summary>
        public void AttendTopic()
        {
            ViewModelLocator.Instance.SendWeiBoViewModel.CurrentType = SendWeiboType.NewWeibo;
            // Fills the composer with the keyword wrapped in '#', for example "abc" becomes
            // "#abc#", then opens the compose page.
            ViewModelLocator.Instance.SendWeiBoViewModel.Status = GetTopic(_keyword);
            NavigationService.Navigate(new Uri("/View/SendWeiboView.xaml", UriKind.Relative));

        }
        /// <summary>
        /// 关注话题
        /// </summary>
        public void FollowTopic()
        {
            // An empty CurTopicId means the topic is not followed, so the call follows it.
            // Otherwise the call unfollows the id in CurTopicId.
            if(string.IsNullOrEmpty(this.CurTopicId))
            {
                if(this.isFollowing== false)
                {
                this.isFollowing = true;
                // The loading title is blanked so the busy indicator shows no search text while
                // following.
                this.RefreshLoadingTitle = "";
                this.IsBusy = true;
                //关注话题
                if(string.IsNullOrEmpty(this._keyword))
                {
                    // Nothing is sent here, so the guard and the busy state are undone at once; no
                    // callback would do it.
                    this.isFollowing = false;
                    this.IsBusy = false;
                    return;
                }
                TalbeVo.NetEngine netEngine = new NetEngine();
                // The trend is followed by its bare name, for example "#abc#" is sent as "abc".
                NetDefine.CmdBase command = new NetDefine.FollowTrend() { _trendName = this.GetHotword(this._keyword) };
                netEngine.insideCallBack += new NetEngine.NetCallback(this.netCallback);
                netEngine.NetRequest(NetDefine.ServiceType.JALVABEX_ATTENDTRENDS_CREATE, command, NetDefine.DataType.UnityRes, null);
            }
            }
            else
            {
                  if(this.isUnFollowing == false)
                  {
                      this.isUnFollowing = true;
                      this.IsBusy = true;
                      //取消关注话题
                      TalbeVo.NetEngine netEngine = new NetEngine();
                      // Unfollowing goes by the stored trend id, not by the keyword.
                      NetDefine.CmdBase command = new NetDefine.DestoryTrend() { _trendId = this.CurTopicId };
                      netEngine.insideCallBack += new NetEngine.NetCallback(this.netCallback);
                      netEngine.NetRequest(NetDefine.ServiceType.JALVABEX_ATTENDTRENDS_DESTORY, command, NetDefine.DataType.UnityRes, null);
                  }
               
            }
        }

        /// <summary>
        /// True when the keyword both starts and ends with '#'. A lone "#" also counts, which is
        /// why GetHotword checks the length.
        /// </summary>
        private bool IsTopic(string keyword)
        {
            if (keyword.StartsWith("#") && keyword.EndsWith("#"))
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Empty input gives an empty string. Text already in '#' form is returned as it is, and
        /// anything else is wrapped in '#'.
        /// </summary>
        private string GetTopic(string keyword)
        {
            if (string.IsNullOrEmpty(keyword))
            {
                return "";
            }
            if (this.IsTopic(keyword))
            {
                return keyword;
            }
            return "#" + keyword + "#";
        }

        private string GetHotword(string keyword)
        {
            // Removes one '#' from each end, for example "#abc#" gives "abc". A lone "#" fails the
            // length check and comes back unchanged.
            if (this.IsTopic(keyword) && keyword.Length >= 2)
            {
                return keyword.Substring(1, keyword.Length - 2);
            }
            return keyword;
        }

        /// <summary>
        /// 根据是否是点击导航栏搜索按钮对结果进行清除
        /// </summary>
        /// <param name="isClearResult"></param>

        public void DoSearch(bool isClearResult)
                {
                    // Searches only when there is a keyword. isClearResult decides whether earlier
                    // results and the page number are reset.
                    if (string.IsNullOrEmpty(this.Keyword))
                    {
                        return;
                    }
                    SearchWeibo(isClearResult);
                }


        /// <summary>
        /// 搜索微博
        /// </summary>
        /// <param name="isClearResult">是否清除之前的搜索结果</param>
        private void SearchWeibo(bool isClearResult = false)
        {
            // A call made while a search is in flight is dropped. netCallback clears this flag
            // when the reply arrives.
            if(isSearchTimeline==false)
            {
            isSearchTimeline = true;
            IsBusy = true;
            
            if (isClearResult)
            {
                WeiboResults.Clear();
                this.weiboStartPage = 1;
            }

            // The results label is shown before any data arrives. netCallback hides it again if
            // the search leaves the list empty.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                Messenger.Default.Send(Visibility.Visible, "WeiboResultsTextVisibility");
            });

            TalbeVo.NetEngine netEngine = new NetEngine();
            // The query is the stored keyword with '#' trimmed from both ends. The page size comes
            // from SettingVM.DataCount.
            NetDefine.CmdBase command = new NetDefine.SearchMessage()
                                            {
                                                _q = this._keyword.Trim('#'),
                                                _page = weiboStartPage.ToString(),
                                                _count = ViewModelLocator.Instance.SettingVM.DataCount.ToString()
                                            };
            netEngine.insideCallBack += new NetEngine.NetCallback(this.netCallback);
            netEngine.NetRequest(NetDefine.ServiceType.JALVABEX_SEARCH_MESS, command, NetDefine.DataType.UnityRes, null);
            }
        }

        #region 网络回调

        /// <summary>
        /// 网络回调
        /// </summary>
        /// <param name="type"></param>
        /// <param name="isSucess"></param>
        /// <param name="response"></param>
        /// <param name="state">响应状态</param>
        private void netCallback(NetDefine.ServiceType type, bool isSucess, object response, ResState state)
        {
            // Each in-flight guard is cleared before the success check, so a failed request also
            // allows a retry.
            switch (type)
            {
                case NetDefine.ServiceType.JALVABEX_SEARCH_MESS:
                    isSearchTimeline = false;
                    break;
                case NetDefine.ServiceType.JALVABEX_ATTENDTRENDS_CREATE:
                    this.isFollowing = false;
                    break;
                case NetDefine.ServiceType.JALVABEX_ATTENDTRENDS_DESTORY:
                    this.isUnFollowing = false;
                    break;
                default:
                    break;
            }
            
            if(isSucess)
            {
                //搜索微博回应
                if(type == NetDefine.ServiceType.JALVABEX_SEARCH_MESS && response is SearchWeiboResponse)
                {
                    SearchWeiboResponse searchResult = response as SearchWeiboResponse;

                    // More results are assumed whenever this page returned at least one status.
                    this.AppendWeiboResult(searchResult.Statues, searchResult.Statues != null && searchResult.Statues.Count>0);
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        // The server's follow state for this keyword replaces CurTopicId, so the
                        // follow control matches the server after every search.
                        if( searchResult.IsFollow)
                        {
                            this.CurTopicId = searchResult.TrendId;
                            Messenger.Default.Send(true, "SearchIsFollowedTopic");
                        }
                        else
                        {
                            this.CurTopicId = "";
                            Messenger.Default.Send(false, "SearchIsFollowedTopic");
                        }
                        // AppendWeiboResult queued its adds on the dispatcher before this lambda,
                        // so this count already includes the new page.
                        if (WeiboResults.Count > 0)
                        {
                            Messenger.Default.Send(Visibility.Visible, "WeiboResultsTextVisibility");
                        }
                        else
                        {
                            Messenger.Default.Send(Visibility.Collapsed, "WeiboResultsTextVisibility");
                        }
                    });
                }
                else if(type == NetDefine.ServiceType.JALVABEX_ATTENDTRENDS_CREATE && response is TopicId)
                {
                    // The new trend id is stored at once, off the dispatcher, so a following
                    // unfollow can use it.
                    this.CurTopicId = (response as TopicId).Value;
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        ToastPrompt.Show(TalnenexLanguages.FollowSuccess);
                        Messenger.Default.Send(true, "SearchIsFollowedTopic");
                        if (this.MyTrend != null)
                        {
                            MyTrendVM.SyncTrend(true, MyTrend);
                        }
                    });
                }
                else if(type == NetDefine.ServiceType.JALVABEX_ATTENDTRENDS_DESTORY)
                {
                    // Clearing the id makes the next FollowTopic call follow again.
                    this.CurTopicId = "";
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        ToastPrompt.Show(TalnenexLanguages.CancelFollowSuccess);
                        Messenger.Default.Send(false, "SearchIsFollowedTopic");
                        if (this.MyTrend != null)
                        {
                            MyTrendVM.SyncTrend(false, MyTrend);
                        }
                    });
                }
            }
            else
            {
                CyneRel.Common.ErrorHandler.DisplayError(response, type);
            }
            // The busy state is reset after every callback, success or failure, whatever the
            // service type.
            Deployment.Current.Dispatcher.BeginInvoke(() => { IsBusy = false; });
        }

        /// <summary>
        /// 添加JWeibo到搜索结果列表
        /// </summary>
        /// <param name="searchResult"></param>
        private void AppendWeiboResult(List<JStatus> searchResult, bool isMore)
        {
            // The old tail loses its load-more flag, so only the new last item can carry it.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                if (WeiboResults.Count > 0)
                    WeiboResults.Last().IsMore = false;
            });
            if (null != searchResult)
            {
                string[] uidArr = new string[searchResult.Count];

                for (int i = 0; i < searchResult.Count; i++)
                {
                    JStatus item = searchResult[i];

                    // Each add runs on the UI thread. Items whose IsDeleted is not 0 are left out,
                    // yet they still count toward the page having results.
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        if(item.IsDeleted==0)
                        WeiboResults.Add(item);
                    });

                    uidArr[i] = item.Id;
                }

                // This is queued after the adds, so IsStatusMore flags the item that is last once
                // the whole page is in.
                Deployment.Current.Dispatcher.BeginInvoke(() => IsStatusMore = isMore);

                // An empty page leaves the page number unchanged, so the next load-more asks for
                // the same page.
                if (searchResult.Count > 0)
                {
                    weiboStartPage += 1;
                }
            }
           }
        #endregion

    }
}
