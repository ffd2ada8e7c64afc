/*
 * Backs a page that lists either hot statuses or random content, chosen by IsHotWeibo, in the
 * bound Timeline collection. On construction it queues a dispatcher step that fills Timeline from
 * the JSON cache and, if that leaves it empty, requests the first page from the network. LoadWeibo
 * sends one paged request at a time through NetEngine. NetCallback routes the reply to an
 * AppendList overload, which queues every change to Timeline on the UI dispatcher, so a first page
 * replaces the list and later pages extend it. The refresh and get-more commands drive paging, and
 * the other commands open profile, image or detail views.
 */
using JalvabexUI.Command;
using JalvabexUI.Sevices;
using JalvabexUI.ViewModel;
using CyneRel.Common;
using CyneRel.Helper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using TalbeVo.Model.JObjectDefine;
using TalbeVo;
using NetDefine;
using CyneRel.Model;

namespace CyneRel.ViewModel
{
    public class HotWeiboViewModel : ViewModelBase
    {
        bool _isBusy;
        /// <summary>
        /// Setting IsBusy also swaps LoadMoreContent between the loading and load-more texts, so
        /// the footer text follows the request state without a separate update.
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
                if (value)
                    LoadMoreContent = Constants.Loading;
                else
                    LoadMoreContent = Constants.LoadMore;
                RaisePropertyChanged("IsBusy");
            }
        }
        public ObservableCollection<JStatus> Timeline { get; set; }

		/// <summary>
		/// 是否是热门微博
		/// </summary>
		public bool IsHotWeibo { get; set; }

        /// <summary>
        /// The text depends on IsHotWeibo, and neither property raises a change notification, so
        /// IsHotWeibo has to be set before the view reads Title.
        /// </summary>
        public string Title {
			get
			{
				if (IsHotWeibo) 
					return Languages.TalnenexLanguages.HotTalnenex;
				else
					return Languages.TalnenexLanguages.RandomContent;
			}
        }
        public string PageTitle {
            get
            {
                return Languages.TalnenexLanguages.TalnenexSquare.ToUpper();
            }
        }
        public string RefreshLoadingTitle {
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
        string _loadMoreContent;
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
        public HotWeiboViewModel(INavigationService nav)
            : base(nav)
        {
            if (Timeline == null)
                Timeline = new ObservableCollection<JStatus>();


            // The cache is read once the caller's initializer has set IsHotWeibo; items reach the
            // bound collection through the dispatcher.
            System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                lock (Timeline)
                {
                    if (Timeline.Count == 0)
                    {
                        if (IsHotWeibo)
                            LoadCache(Timeline, ServiceType.HOT_WEIBO);
                        else
                            LoadCache(Timeline, ServiceType.RANDOM_CONETNT);

                        // LoadCache only queues its adds on the dispatcher, so Timeline is still
                        // empty at this point. This nested step is queued behind those adds, sees
                        // the real count, and falls back to a network refresh only when the cache
                        // produced nothing.
                        System.Windows.Deployment.Current.Dispatcher.BeginInvoke(delegate 
                        {
                            if (Timeline.Count == 0)
                                LoadWeibo(true);
                        });
                    }
                }
            });


        }
        private int _currentPage = 1;
        bool isRequesting = false;
        private string _refreshLoadingTitle = Languages.TalnenexLanguages.loading;
        /// <summary>
        /// Returns at once while a request is in flight. A refresh resets to page 1; otherwise the
        /// page advances, for example from 2 to 3. The page size is 20 when nobody is signed in,
        /// and otherwise the DataCount setting. The service type follows IsHotWeibo, and the reply
        /// arrives in NetCallback.
        /// </summary>
        void LoadWeibo(bool isRefresh = true)
        {
            if (isRequesting)
                return;
            isRequesting = true;
            IsBusy = true;
            if (isRefresh)
                _currentPage = 1;
            else
                _currentPage++;

            NetEngine netEngine = new NetEngine();
            CoutParam cp = new CoutParam
            {
                _count = UserAccount.CurrentUser == null ? "20" : ViewModelLocator.Instance.SettingVM.DataCount.ToString(),
                _page = _currentPage.ToString(),
            };
            netEngine.insideCallBack += new NetEngine.NetCallback(NetCallback);
			if (IsHotWeibo)
				netEngine.NetRequest(ServiceType.HOT_WEIBO, cp, DataType.JSON, null);
			else
				netEngine.NetRequest(ServiceType.RANDOM_CONETNT, cp, DataType.JSON, null);
        }
        private void NetCallback(ServiceType type, bool isSucess, object response, TalbeVo.ResState state)
        {
            // Cleared first, so a later refresh or get-more can start whether this reply succeeded
            // or not.
            isRequesting = false;
            if (isSucess)
            {
                // Hot statuses arrive as a bare array, while random content arrives wrapped in a
                // JStatuesList whose Entities are appended.
                if (response is JStatus[])
                {
                    JStatus[] list = response as JStatus[];
                    if (type == ServiceType.HOT_WEIBO)
                        AppendList(Timeline, list);
                }
				if (type == ServiceType.RANDOM_CONETNT)
				{
					JStatuesList liststatus = response as JStatuesList;
					AppendList(Timeline, liststatus.Entities);
				}
            }
			else ErrorHandler.DisplayError(response, type);

            // Queued on the dispatcher after AppendList's own queued steps, so the busy state ends
            // only once the new items have been added.
            System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                IsBusy = false;
            });
        }
        /// <summary>
        /// Applies one page on the UI dispatcher, in queue order. The current last item loses
        /// IsMore, the list is cleared when this is page 1, each status is added, and the new last
        /// item gets IsMore, so only the final entry carries the flag. A null array changes nothing
        /// except clearing the flag on the old last item.
        /// </summary>
        private void AppendList(ObservableCollection<JStatus> origList, JStatus[] status)
        {

            System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    if (Timeline.Count > 0)
                        Timeline.Last().IsMore = false;
                    if (status != null && Timeline != null)
                    {
                        // Evaluated when the queued step runs, using _currentPage as it stands at
                        // that moment.
                        if (_currentPage == 1)
                            Timeline.Clear();
                    }
                });
            if (status != null)
            {
                var strIds = new string[status.Length];
               
                for (int i = 0; i < status.Length; i++ )
                {
                    JStatus jstatus = status[i];
                    // Each status is held in its own loop-body local, so every queued add inserts
                    // its own item instead of sharing one captured variable.
                    System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        origList.Add(jstatus);
                    });
                    strIds[i] = jstatus.Id;
                }
                System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    if (Timeline.Count > 0)
                        Timeline.Last().IsMore = true;
                });
            }
        }
        /// <summary>
        /// Same queued steps as the array overload, for statuses delivered as a list.
        /// </summary>
        private void AppendList(ObservableCollection<JStatus> origList, List<JStatus> status)
        {

            System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                if (Timeline.Count > 0)
                    Timeline.Last().IsMore = false;
                if (status != null && Timeline != null)
                {
                    if (_currentPage == 1)
                        Timeline.Clear();
                }
            });
            if (status != null)
            {
                for (int i = 0; i < status.Count; i++)
                {
                    JStatus jstatus = status[i];
                    System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        origList.Add(jstatus);
                    });
                }
                System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    if (Timeline.Count > 0)
                        Timeline.Last().IsMore = true;
                });
            }
        }

        private DelegateCommand _refreshCommand;
        public DelegateCommand RefreshCommand
        {
            get
            {
                // Created once and cached. It shows the status-loading title and reloads from page
                // 1.
                return _refreshCommand ?? (_refreshCommand = new DelegateCommand(() =>
                {
                    RefreshLoadingTitle = Languages.TalnenexLanguages.StatusLoading;
                    LoadWeibo(true);
                }));
            }
        }

        private DelegateCommand _getMoreCommand;
        public DelegateCommand GetMoreCommand
        {
            get
            {
                // Loads the next page. Because LoadWeibo returns early while a request is in
                // flight, repeated taps do not advance the page more than once per request.
                return _getMoreCommand ?? (_getMoreCommand = new DelegateCommand(() =>
                {
                    RefreshLoadingTitle = Languages.TalnenexLanguages.loading;
                    LoadWeibo(false);
                }));
            }
        }

        #region 操作 (5)
        private DelegateCommand<JUser> _viewProfileCommand;
        public DelegateCommand<JUser> ViewProfileCommand
        {
            get
            {
                // Navigates to the profile view with the user id in the query string, and hands
                // the selected user to a new UserProfileViewModel through the factory delegate.
                return _viewProfileCommand ?? (_viewProfileCommand = new DelegateCommand<JUser>(p =>
                {
                    string url = string.Format("/View/UserProfileView.xaml?uid={0}", p.Id);
                    NavigationService.Navigate(new Uri(url, UriKind.Relative), () => new UserProfileViewModel(NavigationService,url) { SelectUser = p });
                }));
            }
        }


        private DelegateCommand<JStatus> _viewImageCommand;
        public DelegateCommand<JStatus> ViewImageCommand
        {
            get
            {
                // Opens the shared middle-image view model for the tapped status.
                return _viewImageCommand = new DelegateCommand<JStatus>(p =>
                {
                    ViewModelLocator.Instance.MiddleImageVM.Open(p);
                });
            }
        }


        private DelegateCommand<JStatus> _lookDetailCommand;
        public DelegateCommand<JStatus> LookDetailCommand
        {
            get
            {
                // Follows the same pattern as profile navigation, passing the status id in the
                // query and the status itself as SelectStatus.
                return _lookDetailCommand ?? (_lookDetailCommand = new DelegateCommand<JStatus>(p =>
                {
                    string url = string.Format("/View/WeiboDetailsView.xaml?id={0}", p.Id);
                    NavigationService.Navigate(new Uri(url, UriKind.Relative), () => new WeiboDetailsViewModel(NavigationService, url) { SelectStatus = p });
                }));
            }
        }
        #endregion

        /// <summary>
        /// Reads the cached JSON result for the given service type. When it is a List of JStatus,
        /// each item is queued onto origList through the dispatcher; a null or differently typed
        /// cache adds nothing.
        /// </summary>
        private void LoadCache(ObservableCollection<JStatus> origList, ServiceType type)
        {
           
            var status = DataMgr.Instance.GetJsonCacheData(type, "", "", "") as List<JStatus>;
            if (status != null)
            {
                var strIds = new string[status.Count];

                for (int i = 0; i < status.Count; i++)
                {
                    JStatus jstatus = status[i];
                    System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        origList.Add(jstatus);
                    });
                    strIds[i] = jstatus.Id;
                }
            }
        }
    }
}
