/*
 * Backs a page that lists users near the device's position in NearByUsers, and lets the user stop
 * sharing that position. The constructor routes LoadNearByUsers through the thread pool onto the
 * UI dispatcher. After a location-permission check, it starts a LocationService whose position
 * callback stores the coordinates and calls RequestNearByUsers, which sends one paged NEARBYUSER
 * request at a time. HidePosition sends a SHPOISETUS request, and both kinds of reply go to
 * NetCallback. AppendList applies users on the dispatcher, skips ids already shown, and advances
 * _currentPage only after a full page, which GetMoreCommand then requests with the stored
 * coordinates.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;
using System.Threading;
using JalvabexUI.Sevices;
using JalvabexUI.ViewModel;
using JalvabexUI.PromptControl;
using TalbeVo.Model.JObjectDefine;
using CyneRel.Common;
using System.Device.Location;
using CyneRel.Helper;
using TalbeVo;
using NetDefine;
using CyneRel.Service;
using CyneRel.Model;
using JalvabexUI.Command;

namespace CyneRel.ViewModel
{
    public class NearByPersonViewModel : ViewModelBase
    {
        public ObservableCollection<JUser> NearByUsers { get; set; }
        
        bool _isBusy;
        /// <summary>
        /// As on the other list pages, IsBusy also switches LoadMoreContent between the loading and
        /// load-more texts.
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
        public string PageTitle
        {
            get
            {
                return Languages.TalnenexLanguages.TalnenexSquare.ToUpper();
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
        string _refreshLoadingTitle = Languages.TalnenexLanguages.loading;
        /// <summary>
        /// Coordinates from the last location fix, kept as strings. They stay empty until the first
        /// fix, which keeps RequestNearByUsers from sending anything.
        /// </summary>
        string _lat = "";
        string _long = "";
        /// <summary>
        /// Page number for the next NEARBYUSER request. AppendList increments it after a full page,
        /// and RefreshCommand resets it to 1.
        /// </summary>
        int _currentPage = 1;
        LocationService locationService;
        public NearByPersonViewModel(INavigationService nav)
            : base(nav)
        {
            if (NearByUsers == null)
                NearByUsers = new ObservableCollection<JUser>();

            // The thread-pool hop only queues the load back onto the UI dispatcher, so
            // LoadNearByUsers and its location setup run on the UI thread after the constructor
            // returns.
            ThreadPool.QueueUserWorkItem((p) =>
            {
                lock (NearByUsers)
                {
                    System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        LoadNearByUsers();
                    });
                }
            });
        }

        /// <summary>
        /// Returns without a request when location access is not allowed. Otherwise the
        /// LocationService is created once and reused. Each reported position overwrites the stored
        /// coordinates and triggers a request, while the failure callback does nothing.
        /// </summary>
        void LoadNearByUsers()
        {
            if (!SettingHelper.IsAllowAccessLocation(Languages.TalnenexLanguages.UseLocation + " ?"))
                return;

            if (locationService == null)
                locationService = new LocationService();
            IsBusy = true;
            locationService.Start((lat, longit) =>
            {
                _lat = lat;
                _long = longit;

                RequestNearByUsers();
            },
            () =>
            {
            });
        }

        bool _isRequestingNearByUsers = false;
        /// <summary>
        /// Needs both coordinates and no request already in flight; NetCallback clears the flag.
        /// The page sent is _currentPage unchanged, because paging advances in AppendList rather
        /// than here.
        /// </summary>
        void RequestNearByUsers()
        {
            if (string.IsNullOrEmpty(_lat) || string.IsNullOrEmpty(_long))
                return;
            if (_isRequestingNearByUsers)
                return;
            _isRequestingNearByUsers = true;

            IsBusy = true;
            NetEngine netEngine = new NetEngine();

            NearByUserArg cp = new NearByUserArg
            {
                Lat = _lat,
                Long = _long,
                Count = UserAccount.CurrentUser == null ? "20" : ViewModelLocator.Instance.SettingVM.DataCount.ToString(),
                Page = _currentPage.ToString()
            };
            netEngine.insideCallBack += new NetEngine.NetCallback(NetCallback);
            netEngine.NetRequest(ServiceType.NEARBYUSER, cp, DataType.JSON, null);
        }
        bool _isHidingPoition = false;
        /// <summary>
        /// Asks for confirmation first, and Cancel leaves everything untouched. IsShare "0" is the
        /// value sent to stop sharing. The flag blocks a second hide request until its reply
        /// reaches NetCallback.
        /// </summary>
        public void HidePosition()
        {
            if (_isHidingPoition)
                return;
            if (MessageBox.Show(Languages.TalnenexLanguages.HidePositionPrompt, Languages.TalnenexLanguages.Tip, MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                return;
            _isHidingPoition = true;
            IsBusy = true;
            NetEngine netEngine = new NetEngine();

            SharePositioCmd cp = new SharePositioCmd
            {
                IsShare = "0",
            };
            netEngine.insideCallBack += new NetEngine.NetCallback(NetCallback);
            netEngine.NetRequest(ServiceType.SHPOISETUS, cp, DataType.JSON, null);
        }
        private void NetCallback(ServiceType type, bool isSucess, object response, TalbeVo.ResState state)
        {
            // Only the flag of the request type that replied is cleared, so a hide reply does not
            // unblock a pending nearby-users request, or the reverse.
            if (type == ServiceType.SHPOISETUS)
                _isHidingPoition = false;
            else if (type == ServiceType.NEARBYUSER)
                _isRequestingNearByUsers = false;

            if (isSucess)
            {
                if (type == ServiceType.NEARBYUSER && response is JUserList)
                {
                    JUser[] list = (response as JUserList).Entities;
                    if (type == ServiceType.NEARBYUSER)
                        AppendList(NearByUsers, list);
                }
                else if (type == ServiceType.SHPOISETUS)
                {
                    // After a successful hide, the list is emptied, location updates stop, and the
                    // page navigates back when it can.
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            ToastPrompt.Show(Languages.TalnenexLanguages.HidePositionSucceed);
                            if (NearByUsers != null && NearByUsers.Count > 0)
                                NearByUsers.Clear();
                            if (locationService != null)
                                locationService.Stop();
                            if (NavigationService.CanGoBack)
                                NavigationService.GoBack();
                        });
                }
             }
            else ErrorHandler.DisplayError(response, type);

            // Queued after AppendList's queued steps, so the busy state ends after the users have
            // been applied.
            System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                IsBusy = false;
            });
        }

        /// <summary>
        /// Queues, in order: clearing IsMore on the current last user, emptying the list when on
        /// page 1, then one add per user that skips any id already in NearByUsers. The last step
        /// compares the reply size with the page size. With DataCount 20, a reply of 20 flags the
        /// new last user as IsMore and moves _currentPage from 1 to 2, while a reply of 15 leaves
        /// the page unchanged.
        /// </summary>
        private void AppendList(ObservableCollection<JUser> origList, JUser[] users)
        {

            System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                if (NearByUsers.Count > 0)
                    NearByUsers.Last().IsMore = false;
                if (users != null && NearByUsers != null)
                {
                    if (_currentPage == 1)
                        NearByUsers.Clear();
                }
            });
            if (users != null)
            {
                for (int i = 0; i < users.Length; i++)
                {
                    JUser juser = users[i];
                    System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        // The lookup runs when the queued add executes, so it also catches
                        // duplicates within the same reply.
                        var newUser = NearByUsers.FirstOrDefault(x => x.Id == juser.Id);
                        if (newUser == null)
                            origList.Add(juser);
                    });
                }
                System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    int count = UserAccount.CurrentUser == null ? 20 : ViewModelLocator.Instance.SettingVM.DataCount;
                    // users.Length counts the raw reply, including entries that were skipped as
                    // duplicates.
                    if (users.Length == count)
                    {
                        NearByUsers.Last().IsMore = true;
                        _currentPage++;
                    }
                });
            }
        }

        private DelegateCommand _refreshCommand;
        public DelegateCommand RefreshCommand
        {
            get
            {
                // Resets paging and goes through LoadNearByUsers again, so the permission check
                // and the location fix are repeated before the request.
                return _refreshCommand ?? (_refreshCommand = new DelegateCommand(() =>
                {
                    _currentPage = 1;
                    RefreshLoadingTitle = Languages.TalnenexLanguages.StatusLoading;
                    LoadNearByUsers();
                }));
            }
        }

        private DelegateCommand _GetMoreCommand;
        public DelegateCommand GetMoreCommand
        {
            get
            {
                // Calls RequestNearByUsers directly, reusing the stored coordinates and whatever
                // page AppendList left in _currentPage.
                return _GetMoreCommand ?? (_GetMoreCommand = new DelegateCommand(() =>
                {
                    RefreshLoadingTitle = Languages.TalnenexLanguages.loading;
                    RequestNearByUsers();
                }));
            }
        }
        #region 操作 (1)
        private DelegateCommand<JUser> _viewProfileCommand;
        public DelegateCommand<JUser> ViewProfileCommand
        {
            get
            {
                // Navigates to the profile view with the user id in the query string, and passes
                // the tapped user to the new UserProfileViewModel as SelectUser.
                return _viewProfileCommand ?? (_viewProfileCommand = new DelegateCommand<JUser>(p =>
                {
                    string url = string.Format("/View/UserProfileView.xaml?uid={0}", p.Id);
                    NavigationService.Navigate(new Uri(url, UriKind.Relative), () => new UserProfileViewModel(NavigationService, url) { SelectUser = p });
                }));
            }
        }
        #endregion
    }
}
