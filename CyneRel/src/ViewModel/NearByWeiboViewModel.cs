/*
 * Shows statuses posted near the device's current location, fetched page by page. The constructor
 * queues a load onto the UI dispatcher. The load asks permission, starts a location service and,
 * once coordinates arrive, sends a NearByUser request for the current page. NetCallback clears the
 * in-flight flag and hands a successful list to AppendList, which makes every collection change
 * through queued dispatcher calls. Refresh resets the page to 1 so results replace the list;
 * get-more reuses the page that AppendList last advanced.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Languages;
using NetDefine;
using CyneRel.Common;
using CyneRel.Helper;
using CyneRel.Model;
using CyneRel.Service;
using JalvabexUI.Command;
using JalvabexUI.PromptControl;
using JalvabexUI.Sevices;
using JalvabexUI.ViewModel;
using TalbeVo;
using TalbeVo.Model.JObjectDefine;

namespace CyneRel.ViewModel
{
    public class NearByWeiboViewModel : ViewModelBase
    {
        /// <summary>
        /// Coordinates are kept as strings and stay empty until the location service first reports;
        /// RequestNearByWeibo does nothing while either one is empty.
        /// </summary>
        private string _lat = "";
        private string _long = "";
        /// <summary>
        /// One-based page for the next request. Page 1 makes AppendList clear the list, and the
        /// page only advances when a full page comes back.
        /// </summary>
        private int _currentPage = 1;
        private string _refreshLoadingTitle = TalnenexLanguages.loading;

        public ObservableCollection<JStatus> NearByWeibo { get; set; }

        #region property

        private bool _isBusy;
        /// <summary>
        /// Besides raising IsBusy, the setter switches LoadMoreContent between Constants.Loading
        /// and Constants.LoadMore, so the footer text follows the busy state.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                if (value)
                {
                    LoadMoreContent = Constants.Loading;
                }
                else
                {
                    LoadMoreContent = Constants.LoadMore;
                }
                RaisePropertyChanged("IsBusy");
            }
        }

        public string PageTitle
        {
            get { return TalnenexLanguages.TalnenexSquare.ToUpper(); }
        }

        public string RefreshLoadingTitle
        {
            get { return _refreshLoadingTitle; }
            set
            {
                _refreshLoadingTitle = value;
                RaisePropertyChanged("RefreshLoadingTitle");
            }
        }

        private string _loadMoreContent;
        public string LoadMoreContent
        {
            get { return _loadMoreContent; }
            set
            {
                _loadMoreContent = value;
                RaisePropertyChanged(() => LoadMoreContent);
            }
        }

        #endregion

        #region Constructor

        public NearByWeiboViewModel(INavigationService nav)
            : base(nav)
        {
            if (NearByWeibo == null)
            {
                NearByWeibo = new ObservableCollection<JStatus>();
            }
            // The work item only queues LoadNearByWeibo back onto the dispatcher. The lock on
            // NearByWeibo is held just while BeginInvoke queues the call, not while the load runs.
            System.Threading.ThreadPool.QueueUserWorkItem((p) =>
            {
                lock (NearByWeibo)
                {
                    Deployment.Current.Dispatcher.BeginInvoke(() => LoadNearByWeibo());
                }
            });
        }


        #endregion

        #region Internal Method

        private CyneRel.Service.LocationService locationService;
        /// <summary>
        /// Returns at once if location access is not allowed (the prompt text is passed to the
        /// check). The location service is created on the first call and reused by later refresh
        /// and get-more calls.
        /// </summary>
        private void LoadNearByWeibo()
        {
            if (!SettingHelper.IsAllowAccessLocation(TalnenexLanguages.UseLocation + " ?"))
            {
                return;
            }

            if (locationService == null)
            {
                locationService = new CyneRel.Service.LocationService();
            }
            IsBusy = true;
            // The first callback receives the coordinates, stores them and issues the request; the
            // second callback is left empty.
            locationService.Start((lat, longit) =>
            {
                _long = longit;
                _lat = lat;
               RequestNearByWeibo();
            }, () =>
            {
            });
        }

        private bool _isRequestingNearByWeibo;
        private void RequestNearByWeibo()
        {
            if (string.IsNullOrEmpty(_lat) || string.IsNullOrEmpty(_long))
            {
                return;
            }

            // Prevents overlapping requests. NetCallback clears the flag first, on success and
            // failure alike.
            if (!_isRequestingNearByWeibo)
            {
                _isRequestingNearByWeibo = true;
                NetEngine engine = new NetEngine();
                // Page size is "20" when no user is signed in and the DataCount setting otherwise.
                // AppendList uses the same rule to decide whether a page was full.
                NearByUserArg arg = new NearByUserArg()
                {
                    Lat = _lat,
                    Long = _long,
                    Count = UserAccount.CurrentUser == null ? "20" : ViewModelLocator.Instance.SettingVM.DataCount.ToString(),
                    Page = _currentPage.ToString()
                };

                // A new engine is made for each request, and this handler is attached to that
                // engine only.
                engine.insideCallBack += new NetEngine.NetCallback(NetCallback);
                engine.NetRequest(ServiceType.NearByUser, arg, DataType.Json, null);

            }
        }

        /// <summary>
        /// Only a List&lt;JStatus&gt; answering NearByUser is appended; other successful responses
        /// are ignored, and failures go to ErrorHandler. IsBusy is reset through the dispatcher in
        /// every case.
        /// </summary>
        private void NetCallback(ServiceType type, bool isSucess, object response, ResState state)
        {
            _isRequestingNearByWeibo = false;
            if (isSucess)
            {
                if (response is System.Collections.Generic.List<JStatus> && type == ServiceType.NearByUser)
                {
                    AppendList(NearByWeibo, response as System.Collections.Generic.List<JStatus>);
                }
            }
            else
            {
                ErrorHandler.DisplayError(response,type);
            }
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                IsBusy = false;
            });
        }

        /// <summary>
        /// Each step is a separate BeginInvoke, and the dispatcher runs them in queue order: the
        /// clear runs before the adds, and the final marker runs after them. origList is
        /// NearByWeibo in the only call. For example, with DataCount 20 and page 1 returning 20
        /// items, the list is cleared, 20 items are added, the last gets IsMore true and
        /// _currentPage becomes 2. If 12 come back, no marker is set and the page stays put.
        /// </summary>
        private void AppendList(ObservableCollection<JStatus> origList,System.Collections.Generic.List<JStatus> status)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                if (NearByWeibo.Count > 0)
                {
                    //除去上次加载的更多项
                    NearByWeibo.Last().IsMore = false;
                }

                if (status != null && NearByWeibo != null && _currentPage == 1)
                {
                    NearByWeibo.Clear();
                }
            });

            if (status != null)
            {
                for (int i = 0; i < status.Count; i++)
                {
                    // Copying into a local gives each queued lambda its own item rather than a
                    // shared loop variable.
                    JStatus item = status[i];
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        // Skips items whose Id is already in the list and items with IsDeleted
                        // equal to 1.
                        JStatus result = NearByWeibo.FirstOrDefault(x => x.Id == item.Id);
                        if (result == null && item.IsDeleted!=1)
                        {
                            origList.Add(item);
                        }
                    });
                }
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    int dataCount = UserAccount.CurrentUser == null ? 20 : ViewModelLocator.Instance.SettingVM.DataCount;
                    // Compares the raw count returned, including any items skipped above, against
                    // the requested page size.
                    if (status.Count == dataCount)
                    {
                        NearByWeibo.Last().IsMore = true;
                        _currentPage++;
                    }
                });
            }
        }
        #endregion

        #region Command

        private DelegateCommand _refreshCommand;
        public DelegateCommand RefreshCommand
        {
            get
            {
                return _refreshCommand ?? (_refreshCommand = new DelegateCommand(() =>
                {
                    // Resetting to page 1 makes the next result replace the list instead of
                    // extending it.
                    _currentPage = 1;
                    RefreshLoadingTitle = TalnenexLanguages.StatusLoading;
                    LoadNearByWeibo();
                }));
            }
        }

        private DelegateCommand _getMoreCommand;
        public DelegateCommand GetMoreCommand
        {
            get
            {
                return _getMoreCommand ?? (_getMoreCommand = new DelegateCommand(() =>
                {
                    RefreshLoadingTitle =TalnenexLanguages.loading;
                    LoadNearByWeibo();
                }));
            }
        }

        private DelegateCommand<JUser> _viewProfileCommand;
        public DelegateCommand<JUser> ViewProfileCommand
        {
            get
            {
                return _viewProfileCommand ?? (_viewProfileCommand = new DelegateCommand<JUser>((p) =>
                {
                    // The factory builds the profile view model with the tapped user already set,
                    // and the uid is also put in the query string.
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
                // Unlike the other commands, a new command is built on every read of this
                // property.
                return _viewImageCommand = new DelegateCommand<JStatus>(p =>
                               {
                                   ViewModelLocator.Instance.MiddleImageVM.Open(p);

                               });
            }
        }

        DelegateCommand<JStatus> _lookDetailCommand;
        public DelegateCommand<JStatus> LookDetailCommand
        {
            get
            {
                return _lookDetailCommand ?? (_lookDetailCommand = new DelegateCommand<JStatus>((p) =>
                {
                    string url = string.Format("/View/WeiboDetailsView.xaml?id={0}", p.Id);
                    NavigationService.Navigate(new Uri(url, UriKind.Relative), () => new WeiboDetailsViewModel(NavigationService, url) { SelectStatus = p });
                }));
            }
        }

        #endregion
    }
}
