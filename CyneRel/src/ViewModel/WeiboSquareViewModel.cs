/*
 * Drives a three-tab page: tab 0 shows hot reposts, tab 1 a free-see status timeline, and tab 2
 * recommended star users. Assigning SelectIndex while that tab's list is empty fills tabs 0 and 1
 * from the local cache on a thread-pool thread, then requests from the network if still empty; tab
 * 2 goes straight to the network. Each request runs on a new NetEngine whose response goes to the
 * shared NetCallback. NetCallback clears the per-type in-flight flag, appends results on the UI
 * dispatcher and turns IsBusy off. The selected tab is saved on deactivation and restored on
 * activation through Tombstoning.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;
using System.Windows;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Phone.Controls;
using NetDefine;
using JalvabexUI.Command;
using JalvabexUI.Sevices;
using JalvabexUI.ViewModel;
using CyneRel.Common;
using CyneRel.Helper;
using CyneRel.Model;
using CyneRel.Service;
using Languages;
using Utils;
using TalbeVo;
using TalbeVo.Model.JObjectDefine;


namespace CyneRel.ViewModel
{
    /// <summary>
    /// Per-tab page counters and in-flight flags are plain fields, so every change to them is
    /// expected on the UI thread or in the network callback.
    /// </summary>
    public class WeiboSquareViewModel: ViewModelBase
    {
        /// <summary>
        /// The three collections must exist before IsBeingActivated runs, because it assigns
        /// SelectIndex and that setter reads their Count; without them it would throw a
        /// NullReferenceException.
        /// </summary>
        public WeiboSquareViewModel(INavigationService service) : base(service)
        {

            if (Timelines == null)
                Timelines = new System.Collections.ObjectModel.ObservableCollection<JStatus>();

            if (HotReposts == null)
                HotReposts = new System.Collections.ObjectModel.ObservableCollection<JStatus>();

            if (StarUsers == null)
                StarUsers = new System.Collections.ObjectModel.ObservableCollection<RecommendUser>();

            IsBeingActivated();
        }

        /// <summary>
        /// Asks about location access only while no "IsLocationEnabled" value is stored. It then
        /// restores the saved tab, defaulting to 0, which starts that tab's loading through the
        /// SelectIndex setter.
        /// </summary>
        public override void IsBeingActivated()
        {
            if (!PersistData.IsExist("IsLocationEnabled"))
            {
                SettingHelper.IsAllowAccessLocation(TalnenexLanguages.LocationTip);
            }

            // Must be set before the assignment below, because the SelectIndex setter reads this
            // flag to raise its one change notification and then clears it.
            isFromTombStoning = true;

            SelectIndex = Tombstoning.Load<int>("WeiboSquareSelectIndex", 0);
            CyneRel.Service.CommonRequest.InstallNotify();

        }

        public override void IsBeingDeactivated()
        {
            base.IsBeingDeactivated();

            // Written under the same key that IsBeingActivated reads back.
            Tombstoning.Save("WeiboSquareSelectIndex",SelectIndex);
        }

        public LoginViewModel LoginVM { get; set; }

        /// <summary>
        /// Page numbers are 1-based. hotweiboPage and freeseePage go back to 1 on refresh and up by
        /// one for each "more" request; starUserPage only rises after a star-user response that
        /// carried a non-null array.
        /// </summary>
        private int hotweiboPage = 1;
        private int freeseePage = 1;
        private int starUserPage = 1;
        
        /// <summary>
        /// True only between activation and the next SelectIndex assignment.
        /// </summary>
        private bool isFromTombStoning;
        
        private DelegateCommand<JUser> _viewProfileCommand ;
        public DelegateCommand<JUser> ViewProfileCommand
        {
            get
            {
                // Created once on first access. With no logged-in user it opens the login page
                // instead of the profile, and the user's Id goes into the profile URL's query
                // string.
                return _viewProfileCommand ?? (_viewProfileCommand = new DelegateCommand<JUser>((JUser p) =>
                {                  
                    if (UserAccount.CurrentUser == null)
                    {
                        NavigationService.Navigate(new Uri("/View/LoginPageView.xaml", UriKind.Relative), () => { return new LoginViewModel(NavigationService); });
                        return;
                    }

                    string url = string.Format("/View/UserProfileView.xaml?uid={0}", p.Id);
                    NavigationService.Navigate(new Uri(url, UriKind.Relative), () => 
                    {
                        return new UserProfileViewModel(NavigationService, url) { SelectUser = p }; 
                    });
                }));
            }
        }

        private DelegateCommand<JStatus> _viewImageCommand;
        public DelegateCommand<JStatus> ViewImageCommand
        {
            get
            {
                return _viewImageCommand = new DelegateCommand<JStatus>((JStatus p) =>
                {

                });
            }
        }

        private DelegateCommand<JStatus> _lookDetailCommand ;
        public DelegateCommand<JStatus> LookDetailCommand
        {
            get
            {
                // Same login check as ViewProfileCommand. The status Id goes into the details URL,
                // and the status object itself is handed to the new view model.
                return _lookDetailCommand ?? ( _lookDetailCommand =new DelegateCommand<JStatus>((JStatus p) =>
                {
                   
                    if (UserAccount.CurrentUser == null)
                    {
                        NavigationService.Navigate(new Uri("/View/LoginPageView.xaml", UriKind.Relative), () => { return new LoginViewModel(NavigationService); });
                        return;
                    }

                    string  navUrl =  string.Format("/View/WeiboDetailsView.xaml?id={0}", p.Id);

                    NavigationService.Navigate(new Uri(navUrl,UriKind.Relative),()=>
                    {
                        return new WeiboDetailsViewModel(NavigationService,navUrl){ SelectStatus = p };
                    });                    

                }));
            }
        }

        private DelegateCommand _refreshCommand;
        public DelegateCommand RefreshCommand
        {
            get
            {
                return _refreshCommand ?? (_refreshCommand = new DelegateCommand(() =>
                {
                    // Reloads page 1 for tabs 0 and 1 only; on tab 2 the command does nothing.
                    if (SelectIndex == 0)
                         loadHotReposts();
                    else if (SelectIndex == 1)
                         loadFreeSeeWeibo();                   
                    
                }));
            }
        }
        

        private DelegateCommand _loginCommand;
        public DelegateCommand LoginCommand
        {
            get
            {
                return _loginCommand ?? (_loginCommand = new DelegateCommand(()=>
                {
                    NavigationService.Navigate(new Uri("/View/LoginPageView.xaml", UriKind.Relative), () => 
                    {
                        // Reuses the LoginVM property when one has been assigned, otherwise builds
                        // a fresh login view model.
                        return LoginVM==null?new LoginViewModel(NavigationService): LoginVM; 
                    });
                }));
            }
        }


        private DelegateCommand _registerCommand;
        public DelegateCommand RegisterCommand
        {
            get
            {
                return _registerCommand ?? (_registerCommand= new DelegateCommand(() =>
                {
                    // Opens the same login page, with the login view model's SelectIndex set to 1.
                    NavigationService.Navigate(new Uri("/View/LoginPageView.xaml", UriKind.Relative), () => { return new LoginViewModel(NavigationService) { SelectIndex = 1 }; });
                }));
            }
        }

        private DelegateCommand _settingCommand;
        public DelegateCommand SettingCommand
        {
            get
            {
                return _settingCommand ?? (_settingCommand= new DelegateCommand(() =>
                {
                    // Reloads the account list and detaches the unread-message callback before the
                    // page changes.
                    ViewModelLocator.Instance.SettingVM.ManageUserVM.LoadAllUser();
                    DataMgr.Instance.notify -= new DataMgr.MsgsNotify(ResetUnreadMessage.UnreadCallback);

                    int interval= ViewModelLocator.Instance.SettingVM.Interval;
                    // An interval of 0 stops automatic message fetching; any other value restarts
                    // it with that many seconds, e.g. 60 gives TimeSpan.FromSeconds(60).
                    if (interval == 0)
                        DataMgr.Instance.StopMsgAuto();
                    else
                        DataMgr.Instance.StartMsgAuto(TimeSpan.FromSeconds(interval),true);

                    NavigationService.Navigate(new Uri("/View/SettingView.xaml", UriKind.Relative));
                }));
            }
        }

        private DelegateCommand<RecommendUser> _followCommand;
        public DelegateCommand<RecommendUser> FollowCommand
        {
            get
            {
                return _followCommand ?? (_followCommand = new DelegateCommand<RecommendUser>((RecommendUser p) =>
                {                   

                    // The command acts only when nobody is logged in, sending the user to the
                    // login page.
                    if (UserAccount.CurrentUser == null)
                    {
                        NavigationService.Navigate(new Uri("/View/LoginPageView.xaml",UriKind.Relative), () => { return new LoginViewModel(NavigationService); });
                    }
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
                    // Asks for the next page on tabs 0 and 1. Tab 2 calls LoadStarUsers, which
                    // uses whatever page AppendStarUser last advanced to.
                    if (SelectIndex == 0)
                        loadHotReposts(false);
                    else if (SelectIndex == 1)
                        loadFreeSeeWeibo(false);
                    else if (SelectIndex == 2)
                        LoadStarUsers();
                }));
            }
        }

        private bool _isBusy;
        public bool IsBusy
        {
            get { return _isBusy; }
            // Besides storing the flag, switches the "load more" text between Constants.Loading
            // while busy and Constants.LoadMore when idle.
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

        private string _loadMoreContent;
        public string LoadMoreContent
        {
            get { return _loadMoreContent; }
            set { _loadMoreContent = value; RaisePropertyChanged(() => LoadMoreContent); }
        }

        #region 主页面数据
        int _selectIndex;
        public int SelectIndex
        {
            get
            {
                return _selectIndex;
            }
            // There is no equality check, so any assignment, even of the current value, can start
            // a load when that tab's list is empty.
            set
            {
                _selectIndex = value;

                if (_selectIndex == 0 && HotReposts.Count == 0)
                {
                    ThreadPool.QueueUserWorkItem((p) =>
                      {
                          // The worker locks the collection and checks Count again. The cache adds
                          // are queued on the dispatcher, and the network fallback is queued after
                          // them, so its Count check runs once the cached items are in.
                          lock (HotReposts)
                          {
                              if (HotReposts.Count == 0)
                              {
                                  LoadCache(HotReposts, NetDefine.ServiceType.GetHotReposts);

                                  Deployment.Current.Dispatcher.BeginInvoke(() =>
                                  {
                                      if (HotReposts.Count == 0)
                                          loadHotReposts();
                                  });
                              }
                          }
                      });
                }
                else if (_selectIndex == 1 && Timelines.Count == 0)
                {
                    ThreadPool.QueueUserWorkItem((p) =>
                      {
                          lock (Timelines)
                          {
                              if (Timelines.Count == 0)
                              {
                                  LoadCache(Timelines, NetDefine.ServiceType.GetFreeSeeWeibo);

                                  Deployment.Current.Dispatcher.BeginInvoke(() =>
                                  {
                                      if (Timelines.Count == 0)
                                          loadFreeSeeWeibo();
                                  });
                              }
                          }
                      });
                }
                else if (_selectIndex == 2 && StarUsers.Count == 0)
                {
                    ThreadPool.QueueUserWorkItem((p) =>
                     {
                         // Star users have no cache step; LoadStarUsers is simply queued on the UI
                         // thread.
                         lock (StarUsers)
                         {
                             Deployment.Current.Dispatcher.BeginInvoke(() =>
                             {
                                 LoadStarUsers();
                             });
                         }
                     });
                }

                // Only the first assignment after activation raises PropertyChanged, so the view
                // picks up the restored tab; later assignments raise none here.
                if (isFromTombStoning)
                {
                    isFromTombStoning = false;
                    RaisePropertyChanged("SelectIndex");
                }
            }
        }


        public System.Collections.ObjectModel.ObservableCollection<JStatus> Timelines
        {
            get;
            set;
        }

        public System.Collections.ObjectModel.ObservableCollection<JStatus> HotReposts
        {
            get;
            set;
        }

        public System.Collections.ObjectModel.ObservableCollection<RecommendUser> StarUsers
        {
            get;
            set;
        }

        private SupportedPageOrientation _autoOrientation;
        public SupportedPageOrientation AutoOrientation
        {
            get
            {
                // The getter re-reads the persisted value on every access and defaults to
                // Portrait, so the field only mirrors storage.
                _autoOrientation = PersistData.GetValueOrDefault<SupportedPageOrientation>("AutoOrientation", SupportedPageOrientation.Portrait);
                return _autoOrientation;
            }
            set
            {
                _autoOrientation = value;
               
                // Only two values are ever stored: Portrait stays Portrait, and any other
                // orientation, e.g. Landscape, is saved as PortraitOrLandscape.
                if (value == SupportedPageOrientation.Portrait)
                {
                    PersistData.AddOrUpdateValueNeedMenuSave("AutoOrientation", SupportedPageOrientation.Portrait);
                }
                else
                {
                    PersistData.AddOrUpdateValueNeedMenuSave("AutoOrientation", SupportedPageOrientation.PortraitOrLandscape);
                }

                RaisePropertyChanged(()=>AutoOrientation);
            }
        }
                      
        /// <summary>
        /// Blocks a second free-see request while one is outstanding. curNet holds the most recent
        /// hot-repost or free-see engine for StopNetRequest; star-user requests are not stored in
        /// it.
        /// </summary>
        bool isRequestingFreeSee = false;
        NetEngine curNet;
        /// <summary>
        /// Calls made while a request is pending are ignored. A logged-out user gets 20 items per
        /// page, a logged-in one the DataCount setting; e.g. GetMore after a refresh sends page 2.
        /// </summary>
        private void loadFreeSeeWeibo(bool isRefresh = true)
        {
            if (!isRequestingFreeSee)
            {
                isRequestingFreeSee = true;
                this.IsBusy = true;

                if (isRefresh)
                {
                    freeseePage = 1;
                }
                else
                {
                    freeseePage++;
                }
             
                NetEngine net = new NetEngine();
                curNet = net;
                CmdBase cmd = new CoutParam()
                {
                    _count = UserAccount.CurrentUser == null ? "20" : ViewModelLocator.Instance.SettingVM.DataCount.ToString(),
                    _page = freeseePage.ToString()
                };
                // The callback is attached before NetRequest, so a response raised by that call is
                // still handled.
                net.insideCallBack += NetCallback;
                net.NetRequest(NetDefine.ServiceType.GetFreeSeeWeibo, cmd);
            }            
        }

        /// <summary>
        /// Same scheme as loadFreeSeeWeibo, using hotweiboPage and the isRequestingRepost flag.
        /// </summary>
        private void loadHotReposts(bool isRefresh = true)
        {
            if (!isRequestingRepost)
            {
                isRequestingRepost = true;
                this.IsBusy = true;

                if (isRefresh)
                {
                    hotweiboPage = 1;
                }
                else
                {
                    hotweiboPage++;
                }

                NetEngine net = new NetEngine();
                curNet = net;
                CmdBase cmd = new CoutParam()
                {
                    _count = UserAccount.CurrentUser == null ? "20" : ViewModelLocator.Instance.SettingVM.DataCount.ToString(),
                    _page = hotweiboPage.ToString()
                };
                net.insideCallBack += NetCallback;
                net.NetRequest(NetDefine.ServiceType.GetHotReposts, cmd);
            }
        }

        /// <summary>
        /// Has no refresh mode: it always asks for the current starUserPage, with the page size
        /// taken from DataCount whether or not a user is logged in.
        /// </summary>
        private void LoadStarUsers()
        {
            if (!isRequestingStarUsers)
            {
                isRequestingStarUsers = true;
                this.IsBusy = true;
                NetEngine net = new NetEngine();
                net.insideCallBack += NetCallback;
                CmdBase cmd = new ListCmd()
                {
                    _class = "0001",
                    _depart = "0001",
                    _page = starUserPage.ToString(),
                    _pagesize = ViewModelLocator.Instance.SettingVM.DataCount.ToString()
                };
                net.NetRequest(NetDefine.ServiceType.GetStarUsers, cmd);
            }
        }
        /// <summary>
        /// Cancels only the engine held in curNet and turns IsBusy off directly. The in-flight
        /// flags are cleared only in NetCallback.
        /// </summary>
        public void StopNetRequest()
        {
            if(curNet!=null)
            {
                curNet.NetStopRequest();
            }

            this.IsBusy = false;
        }

        bool isRequestingRepost = false;
        bool isRequestingStarUsers = false;

        /// <summary>
        /// The in-flight flag for this type is cleared first, so a further request of the same type
        /// can start. Hot reposts arrive as JStatus[], free-see results as a JStatuesList whose
        /// Entities are appended, and star users as HotUser[].
        /// </summary>
        private void NetCallback(NetDefine.ServiceType type, bool isSucess, object response, TalbeVo.ResState state)
        {
            ResetRequestState(type);
            if (isSucess)
            {
                if (response is JStatus[])
                {
                    JStatus[] status = response as JStatus[];
                   
                    
                    if (type == NetDefine.ServiceType.GetHotReposts)
                        AppendList(HotReposts, status);

                }
                if (type == NetDefine.ServiceType.GetStarUsers)
                {                 
                    HotUser[] users = response as HotUser[];
                    // isMore is true only when at least one user came back; e.g. an empty array
                    // adds nothing, still advances starUserPage and leaves the last user's IsMore
                    // false.
                    AppendStarUser(users, users != null && users.Length > 0);
                }

                if (type == NetDefine.ServiceType.GetFreeSeeWeibo)
                {
                    JStatuesList res = response as JStatuesList;                
                    AppendList(Timelines, res.Entities);
                }          

            }
            else
            {
                // Any failure, for any type, is passed to ErrorHandler with the raw response.
                ErrorHandler.DisplayError(response, type);
            }

            // Queued after the append actions above, so the busy state ends only once the new
            // items have been added on the UI thread.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                this.IsBusy = false;
            });
        }

        /// <summary>
        /// Reads the cached list for the type with empty key parts; anything other than a
        /// List&lt;JStatus&gt; is ignored.
        /// </summary>
        private void LoadCache(ObservableCollection<JStatus> origList, NetDefine.ServiceType type)
        {
            List<JStatus> cacheList = DataMgr.Instance.GetJsonCacheData(type, "", "", "") as List<JStatus>;
            if (cacheList != null)
            {
                string[] str = new string[cacheList.Count];
                for (int i = 0; i < cacheList.Count; i++)
                {
                    // The per-iteration copy gives each queued closure its own status; each Add
                    // runs on the dispatcher, after this method has returned.
                    JStatus typeTemp = cacheList[i];
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        origList.Add(typeTemp);
                    });
                    str[i] = typeTemp.Id;
                }
            }
        }

        /// <summary>
        /// Every change to the collection is queued on the UI dispatcher in order: unmark the old
        /// last item, clear it if page 1, add each status, then mark the new last item.
        /// </summary>
        private void AppendList(ObservableCollection<JStatus> origList, JStatus[] status)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                if (origList.Count > 0)
                {
                    origList.Last().IsMore = false;
                }

                if (status != null && origList != null)
                {
                    // Page numbers are read when the queued action runs. After a refresh the page
                    // is 1, so the old items go; e.g. 20 new statuses replace the list and the
                    // 20th gets IsMore.
                    if (origList == HotReposts && hotweiboPage == 1)
                    {
                        origList.Clear();
                    }

                    if (origList == Timelines && freeseePage == 1)
                    {
                        origList.Clear();
                    }
                }
            });

            // A null status array leaves only the unmarking step, so no item keeps IsMore.
            if (status != null)
            {
                string[] str = new string[status.Length];
                for (int i = 0; i < status.Length; i++)
                {
                    JStatus typeTemp = status[i];
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        origList.Add(typeTemp);
                    });
                    str[i] = typeTemp.Id;
                }
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    if (origList.Count > 0)
                        origList.Last().IsMore = true;
                });
            }          
        }

        /// <summary>
        /// Star users are only ever appended and never cleared. Each HotUser is wrapped in a
        /// RecommendUser marked as not followed and with following enabled.
        /// </summary>
        private void AppendStarUser(HotUser[] userResult,bool isMore)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                if (StarUsers.Count > 0)
                    StarUsers.Last().IsMore = false;
            });

            if (userResult != null)
            {
                for (int i = 0; i < userResult.Length; i++)
                {
                    HotUser userTemp = userResult[i];
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        RecommendUser recomm = new RecommendUser() { User = userTemp, IsFollowed = false, IsFollowEnabled = true };
                        StarUsers.Add(recomm);
                    });
                }

                // Advanced once per non-null response, even an empty one, so the next GetMore asks
                // for the following page.
                starUserPage++;
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    if (StarUsers.Count > 0)
                        StarUsers.Last().IsMore = isMore;
                });
            }
        }
                
        #endregion

        /// <summary>
        /// Clears the in-flight flag matching the response type; any other type leaves all flags
        /// unchanged.
        /// </summary>
        private void ResetRequestState(NetDefine.ServiceType type)
        {          
           switch(type)
           {
               case  NetDefine.ServiceType.GetFreeSeeWeibo:
                   isRequestingFreeSee = false;
                   break;
               case  NetDefine.ServiceType.GetHotReposts:
                   isRequestingRepost = false;
                   break;
               case NetDefine.ServiceType.GetStarUsers:
                   isRequestingStarUsers = false;
                   break;
           }
        }

       
    }
}
