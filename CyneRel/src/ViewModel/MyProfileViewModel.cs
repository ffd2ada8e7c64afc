/*
 * Backs a profile page whose pivot tabs are picked by MyProfileSelectIndex: 0 shows user info, 1
 * posts, 2 followed users, 3 followers, 4 favorites and 5 drafts. Setting the index starts a first
 * load for a tab whose list is empty. Each load goes through the UIListAdapter bound to that tab's
 * ObservableCollection and reports back to AdapterCallBack, which clears the per-list in-flight
 * flag and lowers IsBusy. One-off requests (user info, delete, favorite, unfavorite) use a fresh
 * NetEngine whose reply lands in netCallback. Picking a new head image runs the photo chooser,
 * shrinks the image, uploads it and applies the returned user through RefreshCurrentUser. The
 * selected tab index is saved and restored through Tombstoning.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Net.NetworkInformation;
using JalvabexUI.Command;
using JalvabexUI.Sevices;
using JalvabexUI.ViewModel;
using CyneRel.Common;
using CyneRel.Model;
using CyneRel.UIAdapter;
using CyneRel.Service;
using JalvabexUI.PromptControl;
using JalvabexUI.Messaging;
using Utils;
using TalbeVo;
using TalbeVo.Model.JObjectDefine;

namespace CyneRel.ViewModel
{
    public class MyProfileViewModel : ViewModelBase
    {
        /// <summary>
        /// Set by RefreshFavorite when the favorites tab is not showing. The MyProfileSelectIndex
        /// setter clears it and reloads favorites the next time tab 4 is selected.
        /// </summary>
        public bool IsFavoriteNeedRefresh { get; set; }
        /// <summary>
        /// The list shown on tab 1. The constructor hands this instance to timelineAdapter, which
        /// fills it.
        /// </summary>
        public ObservableCollection<JStatus> Timelines
        {
            get;
            set;
        }
        /// <summary>
        /// The list shown on tab 3, filled by followersAdapter.
        /// </summary>
        public ObservableCollection<JUser> Followers
        {
            get;
            set;
        }
        /// <summary>
        /// The list shown on tab 2, filled by friendsAdapter.
        /// </summary>
        public ObservableCollection<JUser> Friends
        {
            get;
            set;
        }
        /// <summary>
        /// The list shown on tab 4, filled by favoritesAdapter. The unfavorite reply in netCallback
        /// also removes items from it.
        /// </summary>
        public ObservableCollection<JFavorite> Favorites
        {
            get;
            set;
        }

        /// <summary>
        /// Keeps EditHeadCommand from opening a second photo chooser while one is pending. It is
        /// set when the chooser is requested and cleared by the completion handler, the first
        /// Ethernet check in PhotoChoose and Initialize.
        /// </summary>
        private bool isStartImageTask = false;
        /// <summary>
        /// There is one adapter per list, and all of them report to AdapterCallBack, which tells
        /// them apart by the service type it receives.
        /// </summary>
        UIListAdapter<JUser, JUserList> followersAdapter;
        UIListAdapter<JStatus, JStatuesList> timelineAdapter;
        UIListAdapter<JFavorite, JFavoritesList> favoritesAdapter;
        UIListAdapter<JUser, JUserList> friendsAdapter;
        /// <summary>
        /// The collections are created before the adapters because each adapter is constructed with
        /// its target collection. IsBeingActivated runs last and assigns the restored index through
        /// the property setter. A saved index of 2, for example, therefore starts a friends load
        /// during construction, because Friends is still empty.
        /// </summary>
        public MyProfileViewModel(JalvabexUI.Sevices.INavigationService service)
            : base(service)
        {
            Timelines = new ObservableCollection<JStatus>();
            Followers = new ObservableCollection<JUser>();
            Friends = new ObservableCollection<JUser>();
            Favorites = new ObservableCollection<JFavorite>();
            friendsAdapter = new UIListAdapter<JUser, JUserList>(Friends, AdapterCallBack, "");
            followersAdapter = new UIListAdapter<JUser, JUserList>(Followers, AdapterCallBack, "");
            timelineAdapter = new UIListAdapter<JStatus, JStatuesList>(Timelines, AdapterCallBack, "");
            favoritesAdapter = new UIListAdapter<JFavorite, JFavoritesList>(Favorites, AdapterCallBack, "");
            IsBeingActivated();
        }

        public override void IsBeingActivated()
        {
            // The index falls back to 0 (user info) when nothing was saved. Tab 0 has no load
            // branch in the setter, so only the index message is sent.
            MyProfileSelectIndex = JalvabexUI.Sevices.Tombstoning.Load<int>("MyProfileSelectIndex", 0);
        }
        public override void IsBeingDeactivated()
        {
            // The tab index is stored before the base deactivation runs, so IsBeingActivated can
            // restore it when the page comes back.
            JalvabexUI.Sevices.Tombstoning.Save("MyProfileSelectIndex", MyProfileSelectIndex);
            base.IsBeingDeactivated();
        }

        #region Command

        DelegateCommand _EditProfileCommand;
        public DelegateCommand EditProfileCommand
        {
            get
            {
                // Like most commands here, this one is built on first read and cached in its
                // backing field through ??.
                return _EditProfileCommand ??
                    (_EditProfileCommand = new DelegateCommand(
                        () =>
                        {
                            // Passes a factory rather than an instance, so the edit view model is
                            // built with the current account's screen name and description when
                            // navigation needs it.
                            NavigationService.Navigate(new Uri("/View/EditProfileView.xaml", UriKind.Relative), () =>
                                new EditProfileViewModel(NavigationService)
                                {
                                    Nickname = CyneRel.Model.UserAccount.CurrentUser.ScreenName,
                                    Description = CyneRel.Model.UserAccount.CurrentUser.User.Description
                                }
                            );
                        }));
            }
        }

        DelegateCommand _refreshCommand;
        public DelegateCommand RefreshCommand
        {
            get
            {
                return _refreshCommand ??
                    (_refreshCommand = new DelegateCommand(
                        () =>
                        {
                            // The caption is switched to the loading text before the branch. The
                            // IsBusy setter puts it back once busy goes false.
                            this.RefreshLoadingTitle = Languages.TalnenexLanguages.StatusLoading;
                            // Tab 0 refetches the user through GetSelectUserInfo and re-announces
                            // the draft count. Tabs 1 to 4 reload their list from the top. Tab 5
                            // has no branch, so a refresh there only changes the caption.
                            if (MyProfileSelectIndex == 0)
                            {
                                GetSelectUserInfo();
                                Deployment.Current.Dispatcher.BeginInvoke(() =>
                                    {
                                        // The DraftCount getter reads DataMgr itself, so this
                                        // assignment matters mainly because the setter raises
                                        // PropertyChanged and makes bindings re-read the count.
                                        DraftCount = DataMgr.Instance.GetDraftCount(NetDefine.fileState.FILE_STATE_ARRIVED);
                                    });
                            }
                            else if (MyProfileSelectIndex == 1)
                            {
                                LoadWeibo(true);
                            }
                            else if (MyProfileSelectIndex == 2)
                            {
                                if (Friends != null)
                                {
                                    LoadFriends(true);
                                }
                                else
                                {
                                    Logger.Info("我的资料页---Friends is null");
                                }
                            }
                            else if (MyProfileSelectIndex == 3)
                            {
                                LoadFollowers(true);

                            }
                            else if (MyProfileSelectIndex == 4)
                            {
                                LoadFavorites(true);

                            }
                        }));
            }
        }

        DelegateCommand _mentionCommand;
        public DelegateCommand MentionCommand
        {
            get
            {
                return _mentionCommand ??
                    (_mentionCommand = new DelegateCommand(
                        () =>
                        {
                            // Prefills the compose view model with "@" plus the shown user's
                            // screen name and a trailing space. The query string then tells the
                            // compose view it was opened as a mention.
                            ViewModelLocator.Instance.SendWeiBoViewModel.Status = "@" + SelectUser.ScreenName + " ";
                            NavigationService.Navigate(new Uri("/View/SendWeiboView.xaml?type=metion", UriKind.Relative));
                        }));
            }
        }



        DelegateCommand _getMoreCommand;
        public DelegateCommand GetMoreCommand
        {
            get
            {
                return _getMoreCommand ??
                    (_getMoreCommand = new DelegateCommand(
                        () =>
                        {
                            // Pages further down (LIST_DOWN) in the current tab's list. Tabs 0 and
                            // 5 have no list here, so the command does nothing on them.
                            if (MyProfileSelectIndex == 1)
                            {
                                LoadWeibo(false);
                            }
                            else if (MyProfileSelectIndex == 2)
                            {
                                LoadFriends(false);
                            }
                            else if (MyProfileSelectIndex == 3)
                            {
                                LoadFollowers(false);
                            }
                            else if (MyProfileSelectIndex == 4)
                            {
                                LoadFavorites(false);
                            }
                        }));
            }
        }

        DelegateCommand _recommandCommand;
        public DelegateCommand RecommandCommand
        {
            get
            {
                return _recommandCommand ??
                    (_recommandCommand = new DelegateCommand(
                        () =>
                        {
                            // The intro text is appended only when the user has a description.
                            // With an empty description, the recommendation ends right after
                            // SelectUser.Url.
                            string recommandInfo = string.IsNullOrEmpty(SelectUser.Description) ? "" : Languages.TalnenexLanguages.HisIntro + SelectUser.Description;
                            ViewModelLocator.Instance.SendWeiBoViewModel.Status = Languages.TalnenexLanguages.Look + SelectUser.ScreenName
                                    + Languages.TalnenexLanguages.HisTalnenex + SelectUser.Url + recommandInfo;
                            NavigationService.Navigate(new Uri("/View/SendWeiboView.xaml", UriKind.Relative));
                        }));
            }
        }

        DelegateCommand _switchWeiboPivotCommand;
        public DelegateCommand SwitchWeiboPivotCommand
        {
            get
            {
                return _switchWeiboPivotCommand ??
                    (_switchWeiboPivotCommand = new DelegateCommand(
                        () =>
                        {
                            // Each switch command only sets the index. Any loading is left to the
                            // MyProfileSelectIndex setter.
                            MyProfileSelectIndex = 1;
                        }));
            }
        }

        DelegateCommand _switchFollowsPivotCommand;
        public DelegateCommand SwitchFollowsPivotCommand
        {
            get
            {
                return _switchFollowsPivotCommand ??
                    (_switchFollowsPivotCommand = new DelegateCommand(
                        () =>
                        {
                            MyProfileSelectIndex = 2;
                        }));
            }
        }

        DelegateCommand _switchFollowerPivotCommand;
        public DelegateCommand SwitchFollowerPivotCommand
        {
            get
            {
                return _switchFollowerPivotCommand ??
                    (_switchFollowerPivotCommand = new DelegateCommand(
                        () =>
                        {
                            MyProfileSelectIndex = 3;
                        }));
            }
        }

        DelegateCommand _switchFavoritePivotCommand;
        public DelegateCommand SwitchFavoritePivotCommand
        {
            get
            {
                return _switchFavoritePivotCommand ??
                    (_switchFavoritePivotCommand = new DelegateCommand(
                        () =>
                        {
                            MyProfileSelectIndex = 4;
                        }));
            }
        }

        DelegateCommand _switchDraftPivotCommand;
        public DelegateCommand SwitchDraftPivotCommand
        {
            get
            {
                return _switchDraftPivotCommand ??
                    (_switchDraftPivotCommand = new DelegateCommand(
                        () =>
                        {
                            // Index 5 is the drafts tab. The setter has no load branch for it, so
                            // only the message and the property change are raised.
                            MyProfileSelectIndex = 5;
                        }));
            }
        }

        DelegateCommand _smsInviteFriendCommand;
        public DelegateCommand SmsInviteFriendCommand
        {
            get
            {
                return _smsInviteFriendCommand ??
                    (_smsInviteFriendCommand = new DelegateCommand(
                        () =>
                        {
                            try
                            {
                                // The invitation body is the localized template filled with the
                                // current account's screen name.
                                SmsComposeTask smsComposeTask = new SmsComposeTask
                                {
                                    Body = string.Format(Languages.TalnenexLanguages.InviteFriends, CyneRel.Model.UserAccount.CurrentUser.ScreenName)
                                };
                                smsComposeTask.Show();
                            }
                            catch (Exception exception)
                            {
                                // The error is logged with its stack trace and then rethrown, so
                                // the caller still sees the failure.
                                Logger.Fatal("invite friends error.." + exception.StackTrace);
                                throw;
                            }
                        }));
            }
        }

        DelegateCommand _viewNewFansCommand;
        public DelegateCommand ViewNewFansCommand
        {
            get
            {
                // Unlike the other commands, this property builds a new command on every read.
                // Running it selects tab 3, which loads followers if the list is empty, and then
                // refreshes. If the setter already started a followers load, isRequestingFans
                // turns the refresh's second LoadFollowers call into a no-op. Last, it resets the
                // account's unread follower count.
                return _viewNewFansCommand = new DelegateCommand(
                        () =>
                        {
                            MyProfileSelectIndex = 3;
                            this.RefreshCommand.Execute(null);
                            ResetUnreadMessage.ResetUnreadMessageCount(ResetType.follower, ViewModelLocator.Instance.MainUserPageVM.CurrentAccount);
                        });
            }
        }

        DelegateCommand<string> _navigateBlogCommand;
        public DelegateCommand<string> NavigateBlogCommand
        {
            get
            {
                return _navigateBlogCommand ??
                    (_navigateBlogCommand = new DelegateCommand<string>(
                        (p) =>
                        {
                            WebBrowserTask webBrowserTask = new WebBrowserTask();
                            // DataMgr turns the command parameter into the URL to open.
                            // RelativeOrAbsolute accepts either form of the string it returns.
                            webBrowserTask.Uri = new Uri(TalbeVo.DataMgr.Instance.GenerateUrl(p), UriKind.RelativeOrAbsolute);
                            webBrowserTask.Show();
                        }));
            }
        }

        DelegateCommand<JStatus> _deleteCommand;
        public DelegateCommand<JStatus> DeleteCommand
        {
            get
            {
                return _deleteCommand ??
                    (_deleteCommand = new DelegateCommand<JStatus>(
                        (p) =>
                        {
                            // Deletion goes ahead only when the user confirms with OK. Cancel or
                            // closing the box returns without a request.
                            if (MessageBox.Show(Languages.TalnenexLanguages.DeleteConfirmMsg, Languages.TalnenexLanguages.DeleteConfirm, MessageBoxButton.OKCancel) != MessageBoxResult.OK)
                            {
                                return;
                            }
                            // The delete reply reaches netCallback, which asks the main user page
                            // to remove the status from its cache and UI.
                            OperateByServiceType(NetDefine.ServiceType.SERVICE_STATUS_DEL, new NetDefine.BlogID()
                            {
                                _blogID = p.Id
                            });
                        }));
            }
        }

        DelegateCommand<JStatus> _favoriteCommand;
        public DelegateCommand<JStatus> FavoriteCommand
        {
            get
            {
                return _favoriteCommand ??
                    (_favoriteCommand = new DelegateCommand<JStatus>(
                        (p) =>
                        {
                            // netCallback has no success branch for Favorite, so a successful
                            // reply only lowers IsBusy. A failed one shows an error.
                            OperateByServiceType(NetDefine.ServiceType.Favorite, new NetDefine.BlogID()
                            {
                                _blogID = p.Id
                            });
                        }));
            }
        }

        DelegateCommand<JFavorite> _cancelFavoriteCommand;
        public DelegateCommand<JFavorite> CancelFavoriteCommand
        {
            get
            {
                return _cancelFavoriteCommand ??
                    (_cancelFavoriteCommand = new DelegateCommand<JFavorite>(
                        (p) =>
                        {
                            // On success netCallback removes the matching entry from Favorites and
                            // from the favorites JSON cache, then shows a toast.
                            OperateByServiceType(NetDefine.ServiceType.SERVICE_STATUS_FAVORITE_DELETE, new NetDefine.BlogID()
                            {
                                _blogID = p.Id
                            });
                        }));
            }
        }

        DelegateCommand _viewMyTrendCommand;
        public DelegateCommand ViewMyTrendCommand
        {
            get
            {
                return _viewMyTrendCommand ??
                    (_viewMyTrendCommand = new DelegateCommand(
                        () =>
                        {
                            // The factory fills in the shown user's id and screen name and starts
                            // GetMyTrend before returning, so loading begins as the view model is
                            // handed over.
                            NavigationService.Navigate(new Uri("/View/MyTrendView.xaml", UriKind.Relative), delegate
                            {
                                MyTrendViewModel myTrend = new MyTrendViewModel(NavigationService);
                                myTrend.UserId = this.SelectUser.Id;
                                myTrend.Title = this.SelectUser.ScreenName;
                                myTrend.ContextVisibility = Visibility.Visible;
                                myTrend.GetMyTrend();
                                return myTrend;
                            });
                        }));
            }
        }

        DelegateCommand _viewBlacklistCommand;
        public DelegateCommand ViewBlacklistCommand
        {
            get
            {
                return _viewBlacklistCommand ??
                    (_viewBlacklistCommand = new DelegateCommand(
                        () =>
                        {
                            // The blacklist view model needs only the navigation service, so the
                            // factory builds it with no further setup.
                            NavigationService.Navigate(new Uri("/View/BlackListView.xaml", UriKind.Relative), delegate
                            {
                                return new BlackListViewModel(NavigationService);
                            });
                        }));
            }
        }

        DelegateCommand _viewOpenGroupCommand;
        public DelegateCommand ViewOpenGroupCommand
        {
            get
            {
                return _viewOpenGroupCommand ??
                    (_viewOpenGroupCommand = new DelegateCommand(
                        () =>
                        {

                        }));
            }
        }
        DelegateCommand _editHeadCommand;

        public DelegateCommand EditHeadCommand
        {
            get
            {
                return _editHeadCommand ??
                    (_editHeadCommand = new DelegateCommand(
                            () =>
                            {
                                // While a chooser is pending, further taps are ignored. The flag
                                // is set before PhotoChoose runs, and PhotoChoose or the
                                // completion handler clears it again.
                                if (!isStartImageTask)
                                {
                                    isStartImageTask = true;
                                    PhotoChoose();
                                }
                            }
                        )
                    );
            }
        }

        /// <summary>
        /// Opens the system photo chooser unless the device reports an Ethernet connection. Any
        /// exception is logged and rethrown.
        /// </summary>
        private void PhotoChoose()
        {
            try
            {
                // When the interface type is Ethernet, the guard is cleared so a later tap can try
                // again, a message is shown, and no chooser opens.
                if (Microsoft.Phone.Net.NetworkInformation.NetworkInterface.NetworkInterfaceType == Microsoft.Phone.Net.NetworkInformation.NetworkInterfaceType.Ethernet)
                {
                    isStartImageTask = false;
                    MessageBox.Show(Languages.TalnenexLanguages.FunctionUselessConnectPc);
                    return;
                }
                if (NetworkInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                {
                    MessageBox.Show(Languages.TalnenexLanguages.FunctionUselessConnectPc);
                    return;
                }
                // The chooser returns a 480 by 480 image and offers the camera. The Completed
                // handler is attached before Show and detaches itself when it runs.
                PhotoChooserTask task = new PhotoChooserTask();
                task.Completed += OnChoosePhotoTaskCompleted;
                task.PixelHeight = 480;
                task.PixelWidth = 480;
                task.ShowCamera = true;
                task.Show();
            }
            catch (Exception e)
            {
                Logger.Fatal(e.Message);
                throw;
            }
        }

        /// <summary>
        /// Clears the guard before anything else, so a cancelled or failed pick still lets the next
        /// tap open a chooser. Only an OK result continues to the upload.
        /// </summary>
        private void OnChoosePhotoTaskCompleted(object sender, PhotoResult e)
        {
            isStartImageTask = false;
            PhotoChooserTask currentTask = sender as PhotoChooserTask;
            currentTask.Completed -= OnChoosePhotoTaskCompleted;
            if (TaskResult.OK == e.TaskResult)
            {
                string outputFile = "";
                // Writes a reduced-quality copy named headImage.jpg into the app's temp directory
                // and returns the written path through outputFile. If that fails, the method
                // returns without uploading or showing anything.
                bool isSuccess = WeiboTool.ReduceQuality(e.ChosenPhoto, DataMgr.Instance.GetAppTemDir() + "headImage.jpg", out outputFile);
                if (!isSuccess)
                {
                    return;
                }
                NetEngine netEngine = new NetEngine();
                // A new engine is used for this single upload, and its callback ignores replies of
                // any other service type.
                netEngine.insideCallBack = new NetEngine.NetCallback(delegate(NetDefine.ServiceType type, bool isSucess, object response, ResState state)
                    {
                        if (type != NetDefine.ServiceType.SERVICE_USER_PROFILE_IMAGE)
                        {
                            return;
                        }
                        // The reply is moved to the UI thread because it changes bound state and
                        // may show an error. A success applies the returned user through
                        // RefreshCurrentUser.
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                            {

                                if (isSucess)
                                {
                                    JUser user = response as JUser;
                                    RefreshCurrentUser(user);
                                }
                                else
                                {
                                    // The error is shown under the user-profile service type, not
                                    // the image-upload type used for the request.
                                    CyneRel.Common.ErrorHandler.DisplayError(response, NetDefine.ServiceType.SERVICE_USER_PROFILE);
                                }
                                IsBusy = false;

                            });
                    });
                NetDefine.UploadProfileImageArg upLoadData = new NetDefine.UploadProfileImageArg
                {
                    PortraitPath = outputFile
                };
                // Busy is raised right after the request is sent. The callback above lowers it on
                // both success and failure.
                netEngine.NetRequest(NetDefine.ServiceType.SERVICE_USER_PROFILE_IMAGE, upLoadData, NetDefine.DataType.DATA_STRING, null);
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        IsBusy = true;
                    });
            }
        }
        #endregion

        /// <summary>
        /// Returns the cached big profile bitmap when the weak reference still holds one. Otherwise
        /// it queues at most one download and returns the default image meanwhile. When the
        /// download completes, it stores the bitmap and raises UserProfileImage, so the binding
        /// reads the getter again and gets the cached image. If the bitmap is later collected while
        /// isDownloaded is still true, the default image is returned without a new download until
        /// Initialize or RefreshCurrentUser clears the flag.
        /// </summary>
        public ImageSource UserProfileImage
        {
            get
            {
                if (bitmapImage == null)
                {
                    // The weak reference is created lazily with an empty target, so the checks
                    // below can read Target without a null test.
                    bitmapImage = new WeakReference<System.Windows.Media.Imaging.BitmapImage>(null);
                }
                if (bitmapImage.Target != null && bitmapImage.IsAlive == true)
                {
                    return bitmapImage.Target;
                }
                // Downloads need a shown user with a non-empty big image URL. isDownLoading stops
                // repeated getter calls from queuing duplicate tasks while one is in flight.
                if (bitmapImage.Target == null && !isDownloaded && !isDownLoading && SelectUser != null && !string.IsNullOrEmpty(SelectUser.BigProfileImageUrl))
                {
                    isDownLoading = true;
                    GarraRio.ImageDLoader.ImageTask imageTask = new GarraRio.ImageDLoader.ImageTask
                    {
                        url = SelectUser.BigProfileImageUrl,
                        type = ImageDefine.DImageType.IMAGE_USER_PROFILE_BIG,
                        loadCompleted = delegate(string name, string uri, object img, System.IO.Stream s)
                        {
                            // Both flags are updated even when img is null. A failed download is
                            // therefore not retried until isDownloaded is cleared.
                            isDownloaded = true;
                            isDownLoading = false;
                            if (img != null)
                            {
                                bitmapImage.Target = img as System.Windows.Media.Imaging.BitmapImage;
                                this.RaisePropertyChanged("UserProfileImage");
                            }
                        }
                    };

                    GarraRio.ImageDLoader.InserToPool(imageTask);
                }
                return ResourceConstants.DefaultBigProfileImage;
            }
        }
        /// <summary>
        /// These flags and bitmapImage are shared between the UserProfileImage getter, its download
        /// callback, Initialize and RefreshCurrentUser.
        /// </summary>
        private bool isDownLoading = false;
        private bool isDownloaded = false;
        WeakReference<System.Windows.Media.Imaging.BitmapImage> bitmapImage;
        private string _refreshLoadingTitle = Languages.TalnenexLanguages.loading;
        /// <summary>
        /// The caption for the pull-to-refresh area. RefreshCommand sets it to the status-loading
        /// text, and the IsBusy setter resets it to the plain loading text.
        /// </summary>
        public string RefreshLoadingTitle
        {
            get
            {
                return _refreshLoadingTitle;
            }
            set
            {
                _refreshLoadingTitle = value;
                this.RaisePropertyChanged("RefreshLoadingTitle");
            }
        }

        public System.Windows.Media.Imaging.BitmapImage VerifiedImg
        {
            get
            {
                // A badge is shown only for identity-verified users. The order is personal, then
                // enterprise, then DaRen. If none of these is set, null is returned and no badge
                // is shown.
                if (SelectUser != null && SelectUser.IsIdentityVerified)
                {
                    if (SelectUser.IsPersonnalVerified)
                    {
                        return ResourceConstants.VipImage;
                    }
                    else if (SelectUser.IsEnterpriseVerified)
                    {
                        return ResourceConstants.EnterpriseVipImage;
                    }
                    else if (SelectUser.IsDaRen)
                    {
                        return ResourceConstants.DaRenImage;
                    }
                }

                return null;
            }
        }

        bool _isBusy;
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                // The whole setter runs later on the dispatcher, so reading IsBusy right after
                // assigning it still returns the old value. The caption that changes belongs to
                // whichever tab is selected when the queued action runs, not when the assignment
                // was made.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    _isBusy = value;
                    // When busy, the current tab's "load more" caption shows the loading text.
                    // When idle, it shows the load-more text again. Tabs 0 and 5 have no caption,
                    // so only the refresh title and IsBusy change for them.
                    if (_isBusy == true)
                    {
                        if (MyProfileSelectIndex == 1)
                        {
                            WeiboLoadMoreTitle = Constants.Loading;
                        }
                        else if (MyProfileSelectIndex == 2)
                        {
                            FriendsMoreTitle = Constants.Loading;
                        }
                        else if (MyProfileSelectIndex == 3)
                        {
                            FansLoadMoreTitle = Constants.Loading;
                        }
                        else if (MyProfileSelectIndex == 4)
                        {
                            FavoriteLoadMoreTitle = Constants.Loading;
                        }
                    }
                    else
                    {
                        if (MyProfileSelectIndex == 1)
                        {
                            WeiboLoadMoreTitle = Constants.LoadMore;
                        }
                        else if (MyProfileSelectIndex == 2)
                        {
                            FriendsMoreTitle = Constants.LoadMore;
                        }
                        else if (MyProfileSelectIndex == 3)
                        {
                            FansLoadMoreTitle = Constants.LoadMore;
                        }
                        else if (MyProfileSelectIndex == 4)
                        {
                            FavoriteLoadMoreTitle = Constants.LoadMore;
                        }
                        RefreshLoadingTitle = Languages.TalnenexLanguages.loading;
                    }
                    this.RaisePropertyChanged("IsBusy");
                });
            }
        }
        int _draftCount;
        public int DraftCount
        {
            get
            {
                // The getter reads the arrived-draft count from DataMgr on every call and ignores
                // _draftCount. Any assignment, such as the 0 set by Initialize, only makes
                // bindings re-read the current count.
                return DataMgr.Instance.GetDraftCount(NetDefine.fileState.FILE_STATE_ARRIVED);
            }
            set
            {
                _draftCount = value;
                RaisePropertyChanged("DraftCount");
            }
        }

        JUser _selectUser;
        public JUser SelectUser
        {
            get
            {
                // With no user chosen yet, the getter falls back to the logged-in account's user
                // and keeps it.
                if (_selectUser == null)
                {
                    _selectUser = CyneRel.Model.UserAccount.CurrentUser.User;
                }
                return _selectUser;
            }
            set
            {
                // The setter resets the tab to 0 and then calls Initialize before storing the new
                // user, so Initialize deletes the post cache of the previous user's id. Raising
                // UserProfileImage afterward makes the getter start a download for the new user,
                // because Initialize cleared the cached bitmap and isDownloaded.
                MyProfileSelectIndex = 0;
                this.Initialize();
                _selectUser = value;
                this.RaisePropertyChanged("SelectUser");
                this.RaisePropertyChanged("UserProfileImage");
            }
        }

        bool _isFollowing;
        public bool IsFollowing
        {
            get
            {
                return _isFollowing;
            }
            set
            {
                _isFollowing = value;
                this.RaisePropertyChanged("IsFollowing");
            }
        }

        string _weiboloadMoreTitle;
        public string WeiboLoadMoreTitle
        {
            get
            {
                return _weiboloadMoreTitle;
            }
            set
            {
                _weiboloadMoreTitle = value;
                this.RaisePropertyChanged("WeiboLoadMoreTitle");
            }
        }

        string _FriendsMoreTitle;
        public string FriendsMoreTitle
        {
            get
            {
                return _FriendsMoreTitle;
            }
            set
            {
                _FriendsMoreTitle = value;
                this.RaisePropertyChanged("FriendsMoreTitle");
            }
        }

        string _FansMoreTitle;
        public string FansLoadMoreTitle
        {
            get
            {
                return _FansMoreTitle;
            }
            set
            {
                _FansMoreTitle = value;
                this.RaisePropertyChanged("FansLoadMoreTitle");
            }
        }

        string _FavoriteMoreTitle;
        public string FavoriteLoadMoreTitle
        {
            get
            {
                return _FavoriteMoreTitle;
            }
            set
            {
                _FavoriteMoreTitle = value;
                this.RaisePropertyChanged("FavoriteLoadMoreTitle");
            }
        }

        int _myProfileSelectIndex;
        public int MyProfileSelectIndex
        {
            get
            {
                return _myProfileSelectIndex;
            }
            set
            {
                // Each assignment re-runs the whole block, even when the value is unchanged.
                Logger.Info(value.ToString());
                _myProfileSelectIndex = value;
                // A tab's list loads only when it is empty. For example, selecting tab 2 with ten
                // friends already loaded skips the load and only broadcasts the index. Favorites
                // also reload when IsFavoriteNeedRefresh is set, and the flag is cleared before
                // loading.
                if (_myProfileSelectIndex == 1 && this.Timelines.Count == 0)
                {
                    LoadWeibo(true);
                }
                else if (_myProfileSelectIndex == 2 && this.Friends.Count == 0)
                {
                    LoadFriends(true);
                }
                else if (_myProfileSelectIndex == 3)
                {
                    if (this.Followers.Count == 0)
                    {
                        LoadFollowers(true);
                    }
                }
                else if (_myProfileSelectIndex == 4)
                {
                    if (this.Favorites.Count == 0 || IsFavoriteNeedRefresh)
                    {
                        IsFavoriteNeedRefresh = false;
                        LoadFavorites(true);
                    }
                }
                // The new index is broadcast under the "MyProfile_SelectIndex" token before the
                // property-changed event is raised.
                Messenger.Default.Send(value, "MyProfile_SelectIndex");
                this.RaisePropertyChanged("MyProfileSelectIndex");
            }
        }


        /// <summary>
        /// Holds only the engine created by GetSelectUserInfo, so StopNetRequest can cancel it.
        /// Engines created by OperateByServiceType and the photo upload are not stored here.
        /// </summary>
        NetEngine curNet;
        /// <summary>
        /// One in-flight flag per list. A Load method sets its flag, and ResetRequestFlag clears it
        /// when AdapterCallBack reports that list's service type. While a flag is set, further
        /// loads of that list are ignored.
        /// </summary>
        bool isRequestingFavorite = false;
        bool isRequestingFans = false;
        bool isRequstingMyWeibo = false;
        bool isRequestingFriends = false;

        /// <summary>
        /// Refresh maps to LIST_UP and paging to LIST_DOWN. The adapter is reset to the shown
        /// user's id before the action, so the request targets that user's posts.
        /// </summary>
        private void LoadWeibo(bool isRefresh)
        {
            if (!isRequstingMyWeibo)
            {
                isRequstingMyWeibo = true;
                IsBusy = true;
                ListAct act = ListAct.LIST_UP;
                if (!isRefresh)
                {
                    act = ListAct.LIST_DOWN;
                }
                timelineAdapter.ResetList(SelectUser.Id);
                timelineAdapter.ListAction(NetDefine.ServiceType.SERVICE_MY_WEIBO, act);
            }
        }
        /// <summary>
        /// Uses the same in-flight and busy pattern as LoadWeibo. A second call while the first is
        /// pending does nothing.
        /// </summary>
        private void LoadFollowers(bool isRefresh)
        {
            if (!isRequestingFans)
            {
                isRequestingFans = true;
                IsBusy = true;
                ListAct act = ListAct.LIST_UP;
                if (!isRefresh)
                {
                    act = ListAct.LIST_DOWN;
                }
                timelineAdapter.ResetList(SelectUser.Id);
                followersAdapter.ListAction(NetDefine.ServiceType.SERVICE_FOLLOWERS_MYNEW_FANS, act);
            }
        }

        /// <summary>
        /// Unlike the other loaders, this one issues the list action without a ResetList call
        /// first.
        /// </summary>
        private void LoadFriends(bool isRefresh)
        {
            if (!isRequestingFriends)
            {
                isRequestingFriends = true;
                IsBusy = true;
                ListAct act = ListAct.LIST_UP;
                if (!isRefresh)
                {
                    act = ListAct.LIST_DOWN;
                }
                friendsAdapter.ListAction(NetDefine.ServiceType.SERVICE_FOLLOWERS_MYNEW_FROLLOWS, act);
            }
        }

        /// <summary>
        /// Guarded by isRequestingFavorite, which AdapterCallBack clears when the favorites service
        /// type reports back.
        /// </summary>
        private void LoadFavorites(bool isRefresh)
        {
            if (!isRequestingFavorite)
            {
                isRequestingFavorite = true;
                IsBusy = true;
                ListAct act = ListAct.LIST_UP;
                if (!isRefresh)
                {
                    act = ListAct.LIST_DOWN;
                }
                timelineAdapter.ResetList(SelectUser.Id);
                favoritesAdapter.ListAction(NetDefine.ServiceType.SERVICE_STATUS_FAVORITE_SHOW, act);
            }
        }

        /// <summary>
        /// Every adapter reply clears its list's in-flight flag and lowers IsBusy, whether it
        /// succeeded or failed. A successful followers load also resets the account's unread
        /// follower count, but only when that count is above zero.
        /// </summary>
        private void AdapterCallBack(NetDefine.ServiceType type, bool success, AdapterState state, object errObject)
        {
            ResetRequestFlag(type);
            if (success)
            {
                if (NetDefine.ServiceType.SERVICE_FOLLOWERS_MYNEW_FANS == type && ViewModelLocator.Instance.MainUserPageVM.CurrentAccount.Unread.Followers > 0)
                {
                    ResetUnreadMessage.ResetUnreadMessageCount(ResetType.follower, ViewModelLocator.Instance.MainUserPageVM.CurrentAccount);
                }
            }
            else
            {
                CyneRel.Common.ErrorHandler.DisplayError(errObject,type);
            }
            IsBusy = false;
        }

        public void RefreshFavorite()
        {
            // When another tab is showing, the reload is deferred until tab 4 is next selected.
            // When tab 4 is showing, it refreshes at once.
            if (MyProfileSelectIndex != 4)
            {
                IsFavoriteNeedRefresh = true;
            }
            else
            {
                this.RefreshCommand.Execute(null);
            }
        }

        /// <summary>
        /// Clears the per-user state before a new user is shown: the image cache flags, all four
        /// lists, the draft count and the photo guard. It then deletes cached post data for the
        /// user SelectUser currently returns.
        /// </summary>
        private void Initialize()
        {
            isDownloaded = false;
            if (bitmapImage != null)
            {
                bitmapImage.Target = null;
            }

            Timelines.Clear();
            Followers.Clear();
            Friends.Clear();
            Favorites.Clear();
            DraftCount = 0;
            isStartImageTask = false;

            DataMgr.Instance.DeleteCaches(NetDefine.ServiceType.SERVICE_MY_WEIBO, SelectUser.Id);
        }

        private void GetSelectUserInfo()
        {
            // Without a user there is nothing to request, so the method logs and returns without
            // raising busy.
            if (SelectUser == null)
            {
                Logger.Warn("My profile user shouldn't be null");
                return;
            }
            // A new engine is made for each call and kept in curNet so StopNetRequest can cancel
            // it. The reply goes to netCallback under SERVICE_SHOW_USER.
            NetEngine netObj = new NetEngine();
            curNet = netObj;
            NetDefine.CmdBase cmd = new NetDefine.FriendShip()
            {
                _userId = SelectUser.Id
            };

            IsBusy = true;
            netObj.insideCallBack += new NetEngine.NetCallback(netCallback);
            netObj.NetRequest(NetDefine.ServiceType.SERVICE_SHOW_USER, cmd, NetDefine.DataType.DATA_STRING, null);
        }

        /// <summary>
        /// Only the user-info request held in curNet is cancelled. IsBusy is lowered even when
        /// there was nothing to stop.
        /// </summary>
        public void StopNetRequest()
        {
            if (curNet != null)
            {
                curNet.NetStopRequest();
            }
            IsBusy = false;
        }

        /// <summary>
        /// Maps each of the four list service types to its in-flight flag. Any other type leaves
        /// every flag unchanged.
        /// </summary>
        private void ResetRequestFlag(NetDefine.ServiceType type)
        {
            if (type == NetDefine.ServiceType.SERVICE_STATUS_FAVORITE_SHOW)
            {
                isRequestingFavorite = false;
            }
            else if (type == NetDefine.ServiceType.SERVICE_FOLLOWERS_MYNEW_FANS)
            {
                isRequestingFans = false;
            }
            else if (type == NetDefine.ServiceType.SERVICE_MY_WEIBO)
            {
                isRequstingMyWeibo = false;
            }
            else if (type == NetDefine.ServiceType.SERVICE_FOLLOWERS_MYNEW_FROLLOWS)
            {
                isRequestingFriends = false;
            }
        }
        /// <summary>
        /// Shared by user-info, delete, favourite and favourite-delete requests. ResetRequestFlag has
        /// no flag for these types, and IsBusy is lowered for all of them.
        /// </summary>
        private void netCallback(NetDefine.ServiceType type, bool isSucess, object response, ResState state)
        {
            ResetRequestFlag(type);
            if (isSucess)
            {
                if (type == NetDefine.ServiceType.SERVICE_SHOW_USER)
                {
                    // The returned user is applied on the UI thread because RefreshCurrentUser
                    // raises property changes for bound values.
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        RefreshCurrentUser(response as JUser);
                    });
                }
                else if (type == NetDefine.ServiceType.SERVICE_STATUS_DEL)
                {
                    // This call is made on the thread that delivered the reply, not through the
                    // dispatcher.
                    ViewModelLocator.Instance.MainUserPageVM.DeleteStatusInCacheAndUI(response as JStatus);
                }
                else if (type == NetDefine.ServiceType.SERVICE_STATUS_FAVORITE_DELETE)
                {
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        // The matching favorite is removed from the list and from the favorites
                        // JSON cache before the success toast is shown.
                        RemoveFromCollection(Favorites, (response as JFavorite).Statues.Id);
                        DataMgr.Instance.DeleteSpecificDataIDFormJsonCache(NetDefine.ServiceType.SERVICE_STATUS_FAVORITE_SHOW, (response as JFavorite).Id, "");
                        ToastPrompt.Show(Languages.TalnenexLanguages.CancelCollectSuccess);
                    });
                }
            }
            else
            {
                CyneRel.Common.ErrorHandler.DisplayError(response ,type);
            }
            IsBusy = false;
        }

        /// <summary>
        /// Stores the user on the account and in _selectUser directly, skipping the SelectUser
        /// setter and therefore its tab reset and Initialize. The user must not be null, since its
        /// properties are read.
        /// </summary>
        public void RefreshCurrentUser(TalbeVo.Model.JObjectDefine.JUser user)
        {
            UserAccount.CurrentUser.User = user;
            _selectUser = UserAccount.CurrentUser.User;
            // When the user's big and regular image URLs differ, the cached bitmap and
            // isDownloaded are cleared. Raising UserProfileImage then makes the getter download
            // the image again.
            if (user.BigProfileImageUrl != UserAccount.CurrentUser.User.ProfileImageUrl)
            {
                this.bitmapImage.Target = null;
                this.isDownloaded = false;
                this.RaisePropertyChanged("UserProfileImage");
            }
            // The account is saved and the main user page is told to refresh before SelectUser
            // change is raised for this page's bindings.
            DataMgr.Instance.SaveJsonLoginUser(UserAccount.CurrentUser, true);
            ViewModelLocator.Instance.MainUserPageVM.RefreshUser();
            this.RaisePropertyChanged("SelectUser");
        }

        private void RemoveFromCollection(ObservableCollection<JFavorite> collection, string id)
        {
            // Looks up the first item whose Id equals id. When there is no match, the collection
            // is left unchanged.
            JFavorite item = collection.Where(p => p.Id.Equals(id)).FirstOrDefault();
            if (item != null)
            {
                collection.Remove(item);
            }
        }

        /// <summary>
        /// Sends a single status operation on a new engine that is not kept in curNet, so
        /// StopNetRequest cannot cancel it. The reply goes to netCallback, which acts according to
        /// the service type.
        /// </summary>
        private void OperateByServiceType(NetDefine.ServiceType type, NetDefine.BlogID data)
        {
            NetEngine netObj = new NetEngine();
            netObj.insideCallBack += new NetEngine.NetCallback(netCallback);
            netObj.NetRequest(type, data, NetDefine.DataType.DATA_STRING, null);
        }
    }
}
