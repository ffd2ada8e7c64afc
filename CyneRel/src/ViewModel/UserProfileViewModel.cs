/*
 * Backs a user profile page with four pivot sections chosen by UserProfileSelectIndex: 0 for the
 * profile and relationship, 1 for the user's timeline, 2 for the users they follow and 3 for their
 * followers. Switching to a list section that is still empty fills it from cache and falls back to
 * the network. RefreshCommand and GetMoreCommand go through LoadWeibo, LoadFriends or
 * LoadFollowers, and AdapterCallBack then clears that list's in-flight flag and IsBusy. Profile,
 * relationship, remark, group, block and follower-removal requests each use a new NetEngine that
 * reports to NetCallback, which posts UI changes to the dispatcher. SelectUser and the pivot index
 * are tombstoned per page URI, and a pinned tile for the user is refreshed from the newest status
 * and the big avatar.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media.Imaging;
using NetDefine;
using JalvabexUI.Command;
using JalvabexUI.Messaging;
using JalvabexUI.PromptControl;
using JalvabexUI.Sevices;
using JalvabexUI.ViewModel;
using CyneRel.Common;
using CyneRel.Helper;
using CyneRel.Model;
using CyneRel.UIAdapter;
using Utils;
using TalbeVo;
using TalbeVo;
using TalbeVo.Model.JObjectDefine;
using System.Windows.Media;
using Microsoft.Phone.Tasks;
using System.Windows.Resources;
using GarraRio;
using System.Windows.Threading;
using Microsoft.Phone.Shell;
using Languages;
using CyneRel;
using ImageDefine;
using CyneRel.Service;

namespace CyneRel.ViewModel
{
    public class UserProfileViewModel : ViewModelBase
    {
        /// <summary>
        /// Initial refresh caption; IsBusy restores this same text whenever it turns false.
        /// </summary>
        private string _refreshLoadingTitle = TalnenexLanguages.loading;

        /// <summary>
        /// The collections are created before the adapters, and currentPageUri is set before
        /// IsBeingActivated. This order matters because restoring the pivot index can start a
        /// first-time load that needs both the adapters and the tombstone key.
        /// </summary>
        public UserProfileViewModel(INavigationService service, string currentUri)
            : base(service)
        {
            // Each adapter below is handed one of these collection instances, so Timelines,
            // Friends and Followers must not be replaced later or the adapters would fill lists
            // the view no longer shows.
            Timelines = new ObservableCollection<JStatus>();
            Followers = new ObservableCollection<JUser>();
            Friends = new ObservableCollection<JUser>();
            friendsAdapter = new UIListAdapter<JUser, JUserList>(Friends, AdapterCallBack, "");
            followersAdapter = new UIListAdapter<JUser, JUserList>(Followers, AdapterCallBack, "");
            timelineAdapter = new UIListAdapter<JStatus, JStatuesList>(Timelines, AdapterCallBack, "");
            // The remark editor receives this view model, so it can act on the currently selected
            // user.
            EditRemarkNameVM = new EditRemarkNameViewModel(service, this);
            currentPageUri = currentUri;
            // Restores any tombstoned user and pivot index right away, so a page recreated after
            // deactivation shows the same user and section.
            IsBeingActivated();
        }
        #region 属性

        private const int refreshRequestID = 1;

        /// <summary>
        /// {0} is filled with SelectUser.Id; the resulting relative URI is both the tile's
        /// navigation target and the key ShellTileHelper.IsPinned checks before pinning.
        /// </summary>
        private const string userProfileUrl = "/View/UserProfileView.xaml?uid={0}";

        /// <summary>
        /// Used as the suffix of every tombstone key, so several profile pages in the back stack
        /// keep separate saved users and pivot indexes.
        /// </summary>
        private string currentPageUri;

        /// <summary>
        /// Restores state saved by IsBeingDeactivated under keys built from currentPageUri. The
        /// user is restored before the index because the index setter only starts list loads when
        /// SelectUser and its Id are present.
        /// </summary>
        public override void IsBeingActivated()
        {
            // A missing entry loads as null and is skipped, so a user already set on this instance
            // is kept.
            var tempUser = Tombstoning.Load<JUser>(string.Format("ProfileSelectUser_{0}", currentPageUri), null);
            if (tempUser != null)
            {
                SelectUser = tempUser;
            }
            // Defaults to 0, the profile section. Going through the property setter also triggers
            // the first-time load for sections 1 to 3.
            UserProfileSelectIndex = Tombstoning.Load<int>(string.Format("UserProfileSelectIndex_{0}", currentPageUri), 0);
            // Loads the signed-in account when it is not yet available; other commands and
            // services here can depend on it.
            if (UserAccount.CurrentUser == null)
            {
                UserAccount.GetCurrentUser();
            }
        }

        /// <summary>
        /// Saves under the same keys IsBeingActivated reads, before the base class runs its own
        /// deactivation.
        /// </summary>
        public override void IsBeingDeactivated()
        {
            Tombstoning.Save(string.Format("ProfileSelectUser_{0}", currentPageUri), SelectUser);
            Tombstoning.Save(string.Format("UserProfileSelectIndex_{0}", currentPageUri), UserProfileSelectIndex);
            base.IsBeingDeactivated();
        }
        #region ScrollAction
        private DelegateCommand _scrollToTopCommand;
        public DelegateCommand ScrollToTopCommand
        {
            get
            {
                // Lazily created once. It broadcasts a "ScrollToTop" message for the view to act
                // on rather than touching any list itself.
                return _scrollToTopCommand ??
                       (_scrollToTopCommand =
                        new DelegateCommand(() => { Messenger.Default.Send(true, "ScrollToTop"); }));
            }
        }
        #endregion
        #region PinToStart
        private DelegateCommand _pinToStartCommand;
        public DelegateCommand PinToStartCommand
        {
            get
            {
                // Pinning needs the big avatar, because the tile front is rendered from it. Five
                // pinned tiles is the limit: it is checked before the work starts and again right
                // before ShellTile pinning. "CurrentUserPined" is sent whenever a background file
                // was produced, whether or not a new tile was created.
                return _pinToStartCommand ??
                       (_pinToStartCommand = new DelegateCommand(() =>
                       {
                           Logger.Info("Pin begin");
                           // isImageDownloaded is only set by the UserProfileImage download
                           // completion, so tapping pin before the avatar arrives does nothing and
                           // shows no message.
                           if (!isImageDownloaded)
                           {
                               return;
                           }
                           // At five or more pinned tiles the user sees a message and nothing is
                           // rendered.
                           if (ShellTileHelper.PinedCount() >= 5)
                           {
                               MessageBox.Show(TalnenexLanguages.ExceedPinNumberTip);
                               return;
                           }
                           Logger.Info("Pin request end");
                           // The UserProfileImage getter returns the cached bitmap while its weak
                           // reference is alive. Once the avatar is marked downloaded, it
                           // otherwise returns the default big profile image, which then becomes
                           // the tile background.
                           UserProfileImagePath = FileHelper.CreateTileBackground(UserProfileImage, SelectUser);

                           if (!string.IsNullOrEmpty(UserProfileImagePath))
                           {
                               Logger.Info("Pin image got");
                               var data = new StandardTileData();
                               data.BackgroundImage = new Uri(UserProfileImagePath, UriKind.Absolute);
                               string BackContent;
                               string BackTitle;
                               // The back of the tile shows the newest loaded status and its
                               // author's screen name. With an empty timeline the tile gets only a
                               // front image.
                               if (Timelines != null && Timelines.Count > 0)
                               {
                                   BackContent = Timelines[0].Text;
                                   BackTitle = Timelines[0].User.ScreenName;
                                   UpdateTileData(data, BackContent, BackTitle);
                               }
                               // Example: with Id "123" the tile navigates to
                               // /View/UserProfileView.xaml?uid=123.
                               string url = string.Format(userProfileUrl, SelectUser.Id);
                               // Skips pinning when a tile for this exact URI already exists, and
                               // re-checks the limit of five.
                               if (!ShellTileHelper.IsPinned(url) && ShellTileHelper.PinedCount() < 5)
                               {
                                   ShellTileHelper.Pin(new Uri(url, UriKind.Relative), data);
                               }

                               Messenger.Default.Send(true, "CurrentUserPined");
                           }
                       }));
            }
        }
        #endregion PinToStart
        private DelegateCommand _backToIndexPageCommand;
        public DelegateCommand BackToIndexPageCommand
        {
            get
            {
                return _backToIndexPageCommand ??
                       (_backToIndexPageCommand =
                        new DelegateCommand(() =>
                        {
                            // Resets the main page's pivot to its first section before leaving,
                            // whichever path is taken below.
                            ViewModelLocator.Instance.MainUserPageVM.MainUserSelectIndex = 0;
                            IsBackToIndex = true;
                            // For a page opened from a pinned tile, the static flag is cleared and
                            // the main user page is navigated to directly. Otherwise
                            // IsBackToIndex, set just above, makes BackToIndexPage unwind to the
                            // first page before the final GoBack.
                            if (IsFromPin)
                            {
                                IsFromPin = false;
                                NavigationService.Navigate(new Uri("/View/MainUserView.xaml", UriKind.Relative));
                            }
                            else
                            {
                                BackToIndexPage();
                                if (NavigationService.CanGoBack)
                                {
                                    NavigationService.GoBack();
                                }
                            }
                        }));
            }
        }

        private DelegateCommand _rebuildFriendCommand;

        /// <summary>
        /// One button that follows, unfollows or unblocks, depending on IsInBlackList and
        /// SelectUser.IsFollowing. Each branch ends by clearing IsBusy: the follow calls use their
        /// third callback, and the unblock request does it in NetCallback.
        /// </summary>
        public DelegateCommand RebuidFriendCommand
        {
            get
            {
                return _rebuildFriendCommand ??
                       (_rebuildFriendCommand = new DelegateCommand(() =>
                       {
                           IsBusy = true;
                           // UnlockBlackList only sends the request. IsInBlackList stays true
                           // until NetCallback handles the response, so neither follow branch
                           // below runs in the same tap.
                           if (IsInBlackList)
                           {
                               UnlockBlackList();
                           }
                           if (!IsInBlackList && SelectUser.IsFollowing)
                           {
                               FriendShip fs = new FriendShip();
                               fs._userId = SelectUser.Id;
                               // Unfollow success removes the user from the local address book,
                               // then on the UI thread decrements the follower count, clears
                               // Following and the remark and updates the follow-dependent
                               // bindings. DataMgr is told afterwards with false.
                               CommonRequest.UnFollow(fs, (user) =>
                               {
                                       AddressBookService.DeleteUser(SelectUser.Id);
                                       Deployment.Current.Dispatcher.BeginInvoke(() =>
                                       {
                                           GroupUIService.SyncUIAddressBook(SelectUser, true);
                                           SelectUser.FollowersCount -= 1;
                                           SelectUser.Following = false;
                                           SelectUser.Remark = "";
                                           // SelectUser is re-raised before IsFollowing changes,
                                           // and IsFollowingChanged then refreshes
                                           // IsFollowEachOther and FollowsOrNot, which depend on
                                           // it.
                                           RaisePropertyChanged(() => this.SelectUser);
                                           SelectUser.IsFollowing = false;
                                           IsFollowingChanged(false);
                                           ToastPrompt.Show(TalnenexLanguages.CancelFollowSuccess);
                                       });
                                       DataMgr.Instance.UpdateAddressbookUser(user, false);
                               }, (err, type) =>
                               {
                                   // Failures from either follow call are passed to DealError on
                                   // the UI thread, which shows them and can navigate back.
                                   Deployment.Current.Dispatcher.BeginInvoke(() =>
                                   {
                                       DealError(err, type);
                                   });
                               }, () =>
                               {
                                   // The third callback clears IsBusy after success and after
                                   // failure alike.
                                   Deployment.Current.Dispatcher.BeginInvoke(() => { IsBusy = false; });
                               });
                           }
                           else if (!IsInBlackList && !SelectUser.IsFollowing)
                           {
                               FriendShip fs = new FriendShip();
                               fs._userId = SelectUser.Id;
                               // Follow success opens the group editor through GetGroup,
                               // increments the follower count and marks the user as followed. The
                               // address book is updated with true.
                               CommonRequest.Follow(fs, (user) =>
                               {
                                       Deployment.Current.Dispatcher.BeginInvoke(() =>
                                       {
                                           // GetGroup only sends the request. NetCallback opens
                                           // EditGroupVM with the returned groups, or with null
                                           // when the list is empty.
                                           GetGroup();
                                           SelectUser.FollowersCount += 1;
                                           SelectUser.Following = true;
                                           RaisePropertyChanged(() => this.SelectUser);
                                           SelectUser.IsFollowing = true;
                                           IsFollowingChanged(true);
                                           ToastPrompt.Show(TalnenexLanguages.FollowSuccess);
                                       });
                                       DataMgr.Instance.UpdateAddressbookUser(user, true);
                               }, (err, type) =>
                               {
                                   Deployment.Current.Dispatcher.BeginInvoke(() =>
                                   {
                                       DealError(err, type);
                                   });
                               }, () =>
                               {
                                   Deployment.Current.Dispatcher.BeginInvoke(() => { IsBusy = false; });
                               });
                           }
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
                           // Shows the status-loading caption until IsBusy goes false and restores
                           // the default caption.
                           RefreshLoadingTitle = TalnenexLanguages.StatusLoading;
                           // Pending image downloads are dropped so the refresh is not queued
                           // behind earlier image requests.
                           ImageDLoader.StopAndClear();
                           // With no user there is nothing to refresh, so the page backs out
                           // instead.
                           if (SelectUser == null)
                           {
                               Logger.Fatal("user is null");
                               if (NavigationService.CanGoBack)
                               {
                                   NavigationService.GoBack();
                               }
                               return;
                           }
                           // Section 0 re-fetches the profile and the relationship. Sections 1 to
                           // 3 refresh their list from the newest end (isRefresh true), and only
                           // when the user has an Id.
                           if (UserProfileSelectIndex == 0)//all
                           {
                               if (_selectUser != null)
                               {
                                   GetSelectUserInfo();
                                   GetRelationShip();
                               }
                           }
                           else
                           {
                               if (!string.IsNullOrEmpty(SelectUser.Id))
                               {
                                   if (UserProfileSelectIndex == 1)//微博
                                   {
                                       LoadWeibo(true);
                                   }
                                   else if (UserProfileSelectIndex == 2)
                                   {
                                       LoadFriends(true);
                                   }
                                   else if (UserProfileSelectIndex == 3)
                                   {
                                       LoadFollowers(true);
                                   }

                               }

                           }

                       }));
            }
        }

        private DelegateCommand _mentionCommand;

        public DelegateCommand MentionCommand
        {
            get
            {
                return _mentionCommand ??
                       (_mentionCommand = new DelegateCommand(() =>
                       {
                           // Prefills a new post with "@ScreenName " (trailing space), records the
                           // user as a recent mention and opens the composer with the mention type
                           // in the query.
                           if (SelectUser != null)
                           {
                               ViewModelLocator.Instance.SendWeiBoViewModel.Status = "@" + SelectUser.ScreenName + " ";
                               ViewModelLocator.Instance.SendWeiBoViewModel.CurrentType = SendWeiboType.NewWeibo;
                               DataMgr.Instance.SaveUserToRecentAtUser(SelectUser.ScreenName, SelectUser.Remark);
                               NavigationService.Navigate(new Uri("/View/SendWeiboView.xaml?type=metion", UriKind.Relative));
                           }
                       }));
            }
        }

        private DelegateCommand _getMoreCommand;

        public DelegateCommand GetMoreCommand
        {
            get
            {
                return _getMoreCommand ??
                       (_getMoreCommand = new DelegateCommand(() =>
                       {
                           // Loads older items (isRefresh false) for the active list. Section 0
                           // has no list, so nothing happens there.
                           ImageDLoader.StopAndClear();
                           if (UserProfileSelectIndex == 1)
                           {
                               LoadWeibo(false);
                           }
                           else if (UserProfileSelectIndex == 2)
                           {
                               LoadFriends(false);
                           }
                           else if (UserProfileSelectIndex == 3)
                           {
                               LoadFollowers(false);
                           }
                       }));
            }
        }

        private DelegateCommand _recommandCommand;

        public DelegateCommand RecommandCommand
        {
            get
            {
                return _recommandCommand ??
                       (_recommandCommand = new DelegateCommand(() =>
                       {
                           // Builds a recommendation post: a "look at" phrase, the screen name, a
                           // profile address ending in the user Id, then the description prefixed
                           // by a his/her intro. With no description the intro is left out as
                           // well.
                           if (SelectUser != null)
                           {
                               var companyIntroduction = TalnenexLanguages.HerIntro;
                               // Either of the two Constants.MaleString values picks the masculine
                               // intro; any other or empty gender keeps the feminine default.
                               if (SelectUser.Gender == Constants.MaleString[0] ||
                                   SelectUser.Gender == Constants.MaleString[1])
                               {
                                   companyIntroduction = TalnenexLanguages.HisIntro;
                               }
                               var description = string.IsNullOrEmpty(SelectUser.Description) ? "" : companyIntroduction + SelectUser.Description;
                               ViewModelLocator.Instance.SendWeiBoViewModel.CurrentType = SendWeiboType.NewWeibo;
                               ViewModelLocator.Instance.SendWeiBoViewModel.Status = TalnenexLanguages.Look + SelectUser.ScreenName + " " + TalnenexLanguages.HisTalnenex + " http://weibo.com/" + SelectUser.Id + " " + description;
                               NavigationService.Navigate(new Uri("/View/SendWeiboView.xaml", UriKind.Relative));
                           }
                       }));
            }
        }

        private DelegateCommand _switchWeiboPivotCommand;

        public DelegateCommand SwitchWeiboPivotCommand
        {
            get
            {
                return _switchWeiboPivotCommand ??
                       (_switchWeiboPivotCommand =
                        new DelegateCommand(() => { UserProfileSelectIndex = 1; }));
            }
        }

        private DelegateCommand _switchFollowsPivotCommand;

        public DelegateCommand SwitchFollowsPivotCommand
        {
            get
            {
                return _switchFollowsPivotCommand ??
                       (_switchFollowsPivotCommand = new DelegateCommand(() => { UserProfileSelectIndex = 2; }));
            }
        }

        private DelegateCommand _switchFollowerPivotCommand;

        public DelegateCommand SwitchFollowerPivotCommand
        {
            get
            {
                return _switchFollowerPivotCommand ??
                       (_switchFollowerPivotCommand = new DelegateCommand(() => { UserProfileSelectIndex = 3; }));
            }
        }
        private DelegateCommand<string> _navigateBlogCommand;
        public DelegateCommand<string> NavigateBlogCommand
        {
            get
            {
                return _navigateBlogCommand ??
                       (_navigateBlogCommand = new DelegateCommand<string>(p =>
                      {
                          // A null or empty address is ignored. Otherwise DataMgr builds the final
                          // URL, opened in the browser as relative or absolute.
                          if (string.IsNullOrEmpty(p))
                          {
                              return;
                          }
                          var wbt = new WebBrowserTask
                          {
                              Uri = new Uri(DataMgr.Instance.GenerateUrl(p), UriKind.RelativeOrAbsolute)
                          };
                          wbt.Show();
                      }));
            }
        }
        private DelegateCommand _removeFollowerCommand;

        public DelegateCommand RemoveFollowerCommand
        {
            get
            {
                return _removeFollowerCommand ??
                       (_removeFollowerCommand = new DelegateCommand(() =>
                       {
                           // Removes this user from the signed-in user's followers with no
                           // confirmation. NetCallback clears IsFollowedBy and IsBusy once the
                           // request completes.
                           IsBusy = true;
                           destoryFans();
                       }));
            }
        }

        private DelegateCommand _dropBlackListCommand;

        public DelegateCommand DropBlackListCommand
        {
            get
            {
                return _dropBlackListCommand ??
                       (_dropBlackListCommand = new DelegateCommand(() =>
                       {
                           // The confirmation text defaults to the feminine pronoun and switches
                           // to the masculine one for either male gender value. The dialog title
                           // is formatted with SelectUser.ScreenName.
                           string confirmInfo = string.Format(TalnenexLanguages.DropBlackListConfirmContent, TalnenexLanguages.Her);
                           if (SelectUser != null && !string.IsNullOrEmpty(SelectUser.Gender))
                           {
                               if (SelectUser.Gender == Constants.MaleString[0] || SelectUser.Gender == Constants.MaleString[1])
                               {
                                   confirmInfo = string.Format(TalnenexLanguages.DropBlackListConfirmContent, TalnenexLanguages.Him);
                               }
                           }
                           if (MessageBox.Show(confirmInfo, string.Format(TalnenexLanguages.DropBlackListConfirm, SelectUser.ScreenName), MessageBoxButton.OKCancel) ==
                               MessageBoxResult.OK)
                           {
                               // The block request is sent only on OK. NetCallback marks the user
                               // blacklisted, clears both follow flags and clears IsBusy.
                               IsBusy = true;
                               DropBlackList();
                           }
                       }));
            }
        }

        private DelegateCommand _sendMessageCommand;

        public DelegateCommand SendMessageCommand
        {
            get
            {
                return _sendMessageCommand ??
                       (_sendMessageCommand = new DelegateCommand(() =>
                       {
                           // Opens the direct message page. The factory hands the new view model
                           // this page's current user at the time of navigation.
                           if (SelectUser == null)
                           {
                               Logger.Info("send message command but select user is null");
                               return;
                           }
                           NavigationService.Navigate(new Uri("/View/DirectMessageView.xaml", UriKind.Relative),
                               () =>
                               new DirectMessageViewModel(NavigationService)
                               {
                                   SelectUser = SelectUser
                               });
                       }));
            }
        }

        /// <summary>
        /// Null assignments are ignored, so the user cannot be cleared through the property.
        /// DealError resets the backing field directly when it leaves the page. The previous user's
        /// name is logged before the replacement.
        /// </summary>
        public JUser SelectUser
        {
            get { return _selectUser; }
            set
            {
                if (value == null) return;
                if (this._selectUser != null && this._selectUser.Name != null)
                {
                    Logger.Info(String.Format("Username:{0}", this._selectUser.Name));
                }
                _selectUser = value;
                RaisePropertyChanged(() => SelectUser);
            }
        }

        /// <summary>
        /// Static, so every profile page instance shares it. BackToIndexPageCommand reads it and
        /// clears it.
        /// </summary>
        public static bool IsFromPin { get; set; }

        #endregion

        #region 监听绑定

        #region VerifiedImg

        /// <summary>
        /// Returns a badge only for identity-verified users, checking personal, then enterprise,
        /// then DaRen, so a user flagged as both personal and enterprise gets the personal badge.
        /// Otherwise it returns null. ShowDetailUser raises it after a profile load.
        /// </summary>
        public BitmapImage VerifiedImg
        {
            get
            {
                if (SelectUser != null && SelectUser.IsIdentityVerified)
                {
                    if (SelectUser.IsPersonnalVerified)
                    {
                        return ResourceConstants.VipImage;
                    }
                    if (SelectUser.IsEnterpriseVerified)
                    {
                        return ResourceConstants.EnterpriseVipImage;
                    }
                    if (SelectUser.IsDaRen)
                    {
                        return ResourceConstants.DaRenImage;
                    }
                }
                return null;
            }
        }

        #endregion

        /// <summary>
        /// Asks ShellTileHelper about the bare user Id and returns false when there is no user or
        /// Id. It decides whether the tile update methods below do anything.
        /// </summary>
        public bool IsCurrentUserPinned
        {
            get
            {
                if (SelectUser == null || string.IsNullOrEmpty(SelectUser.Id))
                {
                    return false;
                }
                return ShellTileHelper.IsPinned(SelectUser.Id);
            }
        }

        public EditRemarkNameViewModel EditRemarkNameVM { get; set; }

        #region 页面加载完成

        private DelegateCommand _setRemarkNameCommand;

        public DelegateCommand SetRemarkNameCommand
        {
            get
            {
                return _setRemarkNameCommand ??
                       (_setRemarkNameCommand = new DelegateCommand(() =>
                       {
                           // Seeds the editor with the current remark before opening it;
                           // SelectUser must already be set.
                           EditRemarkNameVM.Keywords = SelectUser.Remark;
                           EditRemarkNameVM.Open();
                       }));
            }
        }
        private DelegateCommand _viewTrendCommand;
        public DelegateCommand ViewTrendCommand
        {
            get
            {
                return _viewTrendCommand ?? (_viewTrendCommand = new DelegateCommand(() =>
                {
                    // The factory builds the trend view model with this user's Id and screen name
                    // as title and starts fetching before returning it.
                    NavigationService.Navigate(new Uri("/View/MyTrendView.xaml", UriKind.Relative), () =>
                        {
                            var vm = new MyTrendViewModel(NavigationService);
                            vm.UserId = SelectUser.Id;
                            vm.Title = SelectUser.ScreenName;
                            vm.GetMyTrend();
                            return vm;
                        });
                }));
            }
        }
        private DelegateCommand _viewOpenGroupCommand;
        public DelegateCommand ViewOpenGroupCommand
        {
            get
            {
                return _viewOpenGroupCommand ?? (_viewOpenGroupCommand = new DelegateCommand(()=>
                {

                }));
            }
        }
        
        /// <summary>
        /// Collapsed on the profile section and visible on the list sections, as set by
        /// UserProfileSelectIndex. Change notification is raised only when the value differs.
        /// </summary>
        private Visibility _BackToTopVisible;
        public Visibility BackToTopVisible
        {
            get { return _BackToTopVisible; }
            set
            {
                if (_BackToTopVisible != value)
                {
                    _BackToTopVisible = value;
                    RaisePropertyChanged(() => BackToTopVisible);
                }
            }
        }
        public ObservableCollection<JStatus> Timelines { get; set; }
        public ObservableCollection<JUser> Followers { get; set; }
        public ObservableCollection<JUser> Friends { get; set; }
        private bool _isInBlackList;

        /// <summary>
        /// Raises FollowsOrNot as well, because the follow button label depends on the blacklist
        /// state. Every assignment is also broadcast as "IsInBlackList", even when the value is
        /// unchanged.
        /// </summary>
        public bool IsInBlackList
        {
            get { return _isInBlackList; }
            set
            {
                _isInBlackList = value;
                RaisePropertyChanged(() => IsInBlackList);
                RaisePropertyChanged(() => FollowsOrNot);
                Messenger.Default.Send(value, "IsInBlackList");
            }
        }

        /// <summary>
        /// Label priority: blacklisted gives the unblock text, then following gives the unfollow
        /// text, otherwise the follow text. Without a user it returns null.
        /// </summary>
        public string FollowsOrNot
        {
            get
            {
                if (SelectUser == null)
                {
                    return null;
                }
                else
                {
                    if (IsInBlackList)
                    {
                        return TalnenexLanguages.UnlockBlackList;
                    }
                    if (!IsInBlackList && SelectUser.IsFollowing)
                    {
                        return TalnenexLanguages.CancelFollow;
                    }
                    return TalnenexLanguages.AddFollow;
                }
            }
        }

        public bool IsFollowEachOther
        {
            get
            {
                if (SelectUser == null)
                {
                    return false;
                }
                return SelectUser.IsFollowing && SelectUser.IsFollowedBy;
            }
        }

        /// <summary>
        /// Direct messages are offered when the user follows the signed-in user or accepts messages
        /// from everyone, so SelectUser must be non-null here.
        /// </summary>
        private void IsFollowedByChanged(bool _isFollowedBy)
        {
            RaisePropertyChanged(() => IsFollowEachOther);
            Messenger.Default.Send(_isFollowedBy || SelectUser.AllowAllAtMsg, "IsDMVisible");
            Messenger.Default.Send(_isFollowedBy, "IsFollowedBy");
        }
        /// <summary>
        /// Local path reported by the avatar download; it is stored but nothing in the view model
        /// reads it.
        /// </summary>
        private string downLoadedImagePath;
        /// <summary>
        /// The two flags keep UserProfileImage from starting a second download while one is
        /// pending, and PinToStartCommand requires isImageDownloaded.
        /// </summary>
        private bool isImageDownloading;
        private bool isImageDownloaded;
        /// <summary>
        /// Weak, so the large avatar bitmap can be reclaimed. The getter then falls back to the
        /// default image.
        /// </summary>
        private WeakReference<BitmapImage> bitmapImage;
        public string RefreshLoadingTitle
        {
            get
            {
                return _refreshLoadingTitle;
            }
            set
            {
                _refreshLoadingTitle = value;
                RaisePropertyChanged(() => RefreshLoadingTitle);
            }
        }

        /// <summary>
        /// The new value is applied asynchronously on the dispatcher, so reading IsBusy right after
        /// setting it can still return the old value. Only the active list section's load-more
        /// caption changes; section 0 only affects RefreshLoadingTitle when the value is false.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    _isBusy = value;
                    if (_isBusy)
                    {
                        if (UserProfileSelectIndex == 1)
                        {
                            WeiboLoadMoreTitle = Constants.Loading;
                        }
                        else if (UserProfileSelectIndex == 2)
                        {
                            FriendsMoreTitle = Constants.Loading;
                        }
                        else if (UserProfileSelectIndex == 3)
                        {
                            FansLoadMoreTitle = Constants.Loading;
                        }
                    }
                    else
                    {
                        if (UserProfileSelectIndex == 1)
                        {
                            WeiboLoadMoreTitle = Constants.LoadMore;
                        }
                        else if (UserProfileSelectIndex == 2)
                        {
                            FriendsMoreTitle = Constants.LoadMore;
                        }
                        else if (UserProfileSelectIndex == 3)
                        {
                            FansLoadMoreTitle = Constants.LoadMore;
                        }
                        // Undoes the caption set by RefreshCommand once loading ends.
                        RefreshLoadingTitle = TalnenexLanguages.loading;

                    }

                    RaisePropertyChanged(() => IsBusy);
                });
            }
        }
        /// <summary>
        /// Setting true re-fetches the profile and re-raises SelectUser. The avatar binding is
        /// re-raised only once a relationship was fetched, which ShowDetailUser marks through
        /// HasGetRelation.
        /// </summary>
        public bool IsPageLoaded
        {
            get { return _isPageLoaded; }
            set
            {
                _isPageLoaded = value;
                if (value == true)
                {
                    GetSelectUserInfo();
                    RaisePropertyChanged(() => SelectUser);
                    if (_selectUser != null && _selectUser.HasGetRelation)
                    {
                        RaisePropertyChanged(() => UserProfileImage);
                    }

                }
                RaisePropertyChanged(() => IsPageLoaded);
            }
        }

        private bool _isBusy;

        private bool _isPageLoaded = false;
        private JUser _selectUser;

        #endregion


        private string _weiboloadMoreTitle;
        private string _FriendsMoreTitle;
        private string _FansMoreTitle;
        private int _userProfileSelectIndex;

        /// <summary>
        /// Broadcasts the follow state and refreshes the two properties computed from it.
        /// </summary>
        private void IsFollowingChanged(bool _isFollowing)
        {
            Messenger.Default.Send(_isFollowing, "IsFollowing");
            RaisePropertyChanged(() => IsFollowEachOther);
            RaisePropertyChanged(() => FollowsOrNot);
        }

        public string WeiboLoadMoreTitle
        {
            get { return _weiboloadMoreTitle; }
            set
            {
                _weiboloadMoreTitle = value;
                RaisePropertyChanged(() => WeiboLoadMoreTitle);
            }
        }

        public string FriendsMoreTitle
        {
            get { return _FriendsMoreTitle; }
            set
            {
                _FriendsMoreTitle = value;
                RaisePropertyChanged(() => FriendsMoreTitle);
            }
        }

        public string FansLoadMoreTitle
        {
            get { return _FansMoreTitle; }
            set
            {
                _FansMoreTitle = value;
                RaisePropertyChanged(() => FansLoadMoreTitle);
            }
        }
        /// <summary>
        /// Collapses or shows the back-to-top button, then loads a list only the first time its
        /// section is shown while empty. For example, switching to 2 with no friends calls
        /// LoadFriendsFirstTime; switching back later with friends already loaded does not reload.
        /// </summary>
        public int UserProfileSelectIndex
        {
            get { return _userProfileSelectIndex; }
            set
            {
                Logger.Info(value.ToString());
                _userProfileSelectIndex = value;
                if (_userProfileSelectIndex == 0)
                {
                    BackToTopVisible = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    BackToTopVisible = System.Windows.Visibility.Visible;
                }
                // Without a user or Id the method returns before raising change notification, so
                // bindings are not told about the new index in that case.
                if (SelectUser == null)
                {
                    return;
                }
                if (string.IsNullOrEmpty(SelectUser.Id))
                {
                    return;
                }
                if (_userProfileSelectIndex == 1 && Timelines.Count == 0)
                {
                    if (SelectUser == null)
                    {
                        Logger.Info("Notice:View User Profile SelectUser is Null");
                        return;
                    }
                    LoadWeiboFirstTime();
                }

                else if (_userProfileSelectIndex == 2 && Friends.Count == 0)
                {
                    LoadFriendsFirstTime();
                }

                else if (_userProfileSelectIndex == 3 && Followers.Count == 0)
                {
                    LoadFollowersFirstTime();
                }
                RaisePropertyChanged(() => UserProfileSelectIndex);
            }
        }

        public string UserProfileImagePath { get; set; }

        /// <summary>
        /// Creates the weak reference on first use. A live bitmap is returned as is; otherwise one
        /// download is queued and the default big profile image is returned for now. The completion
        /// stores the bitmap and raises this property, so the binding reads again and gets the
        /// downloaded image.
        /// </summary>
        public ImageSource UserProfileImage
        {
            get
            {
                if (bitmapImage == null)
                {
                    bitmapImage = new WeakReference<BitmapImage>(null);
                }
                if (bitmapImage.Target != null)
                {
                    // A bitmap that is no longer alive resets isImageDownloaded, so the check
                    // below can start a new download.
                    if (bitmapImage.IsAlive)
                    {
                        return bitmapImage.Target;
                    }
                    else
                    {
                        isImageDownloaded = false;
                        bitmapImage.Target = null;
                    }
                }
                // Starts a download only when none is running or done, nothing is cached, and the
                // user has both a big image URL and an Id.
                if (!isImageDownloaded && !isImageDownloading && bitmapImage.Target == null && SelectUser != null && !string.IsNullOrEmpty(SelectUser.BigProfileImageUrl) && !string.IsNullOrEmpty(SelectUser.Id))
                {
                    Messenger.Default.Send(false, "IsHeaderDownloaded");
                    isImageDownloading = true;

                    ImageDLoader.ImageTask tsk = new ImageDLoader.ImageTask() { id = SelectUser.Id, url = SelectUser.BigProfileImageUrl, type = ImageDefine.DImageType.PROFILE_BIG };
                    // The handler receives the user Id, a local path, the image and one more
                    // argument. It clears the downloading state before checking the result, so a
                    // failed or mismatched download still counts as finished.
                    tsk.loadCompleted += (a, b, img, s) =>
                    {
                        Messenger.Default.Send(true, "IsHeaderDownloaded");
                        isImageDownloaded = true;
                        isImageDownloading = false;
                        // Ignores an image for a different user than the one now shown, which can
                        // happen when SelectUser changed during the download.
                        if (SelectUser != null && SelectUser.Id.Equals(a) && img != null)
                        {
                            // Only a freshly downloaded avatar updates the pinned tile; an image
                            // served from cache leaves it alone.
                            if (tsk.IsInCache == false)
                            {
                                UpdatePinedProfile(img as BitmapImage);
                            }
                            downLoadedImagePath = b;
                            bitmapImage.Target = img as BitmapImage;
                            RaisePropertyChanged(() => UserProfileImage);
                        }
                    };
                    ImageDLoader.InserToPool(tsk);
                }
                return ResourceConstants.DefaultBigProfileImage;
            }
        }
        #region Pin Profile

        /// <summary>
        /// Finds the first active tile whose navigation URI contains the user Id and redraws its
        /// front from the new avatar. If rendering yields no path, the tile is left unchanged.
        /// </summary>
        private void UpdatePinedProfile(ImageSource img)
        {
            ShellTile secondaryTile;
            if (IsCurrentUserPinned)
            {
                secondaryTile = ShellTile.ActiveTiles.FirstOrDefault(p => p.NavigationUri.ToString().Contains(SelectUser.Id));
                if (secondaryTile != null)
                {
                    UserProfileImagePath = FileHelper.CreateTileBackground(img, SelectUser);
                    if (!string.IsNullOrEmpty(UserProfileImagePath))
                    {
                        var tData = new StandardTileData();
                        tData.BackgroundImage = new Uri(UserProfileImagePath, UriKind.Absolute);
                        secondaryTile.Update(tData);
                    }
                }
            }
        }
        /// <summary>
        /// Puts the newest status on the back of an existing tile; an empty message leaves the tile
        /// as it is.
        /// </summary>
        private void UpdatePinedBackgroundStatus(string msg, string screenName)
        {
            ShellTile secondaryTile;
            if (IsCurrentUserPinned & !string.IsNullOrEmpty(msg))
            {
                secondaryTile = ShellTile.ActiveTiles.FirstOrDefault(p => p.NavigationUri.ToString().Contains(SelectUser.Id));
                if (secondaryTile != null)
                {
                    StandardTileData tData = new StandardTileData();
                    UpdateTileData(tData, msg, screenName);
                    secondaryTile.Update(tData);
                }
            }
        }

        private static void UpdateTileData(StandardTileData std, string msg, string screenName)
        {
            if (std == null)
            {
                return;
            }
            if (msg.StartsWith("@"))
            {
                msg = msg.TrimStart('@');
            }
            std.BackContent = ChineseWordHelper.GetString(msg, 15);
            std.BackTitle = ChineseWordHelper.GetString(screenName, 7);

            std.BackBackgroundImage = new Uri("/Skins/Image/Common/TileBackBackground.png", UriKind.RelativeOrAbsolute);
        }

        /// <summary>
        /// Blanks the back text, back title and title of the user's tile, when one is pinned.
        /// </summary>
        private void ResetTile()
        {
            if (IsCurrentUserPinned)
            {
                ShellTile secondaryTile = ShellTile.ActiveTiles.FirstOrDefault(p => p.NavigationUri.ToString().Contains(SelectUser.Id));
                if (secondaryTile != null)
                {
                    StandardTileData std = new StandardTileData()
                    {
                        BackContent = string.Empty,
                        BackTitle = string.Empty,


                        BackBackgroundImage = new Uri("IDontExist", UriKind.Relative),
                        Title = string.Empty,
                    };
                    secondaryTile.Update(std);
                }
            }
        }
        #endregion

        /// <summary>
        /// Set by DealError just before leaving the page, so NetCallback stops showing errors for
        /// requests that finish afterwards. BackToIndexPage clears it.
        /// </summary>
        public bool isBacking = false;

        /// <summary>
        /// Set by BackToIndexPageCommand and consumed once by BackToIndexPage.
        /// </summary>
        public bool IsBackToIndex { get; set; }

        /// <summary>
        /// Unwinds to the first page only when IsBackToIndex was set, and resets both flags either
        /// way.
        /// </summary>
        public void BackToIndexPage()
        {
            if (IsBackToIndex)
            {
                IsBackToIndex = false;
                NavigationService.BackToFirstPage();
            }
            isBacking = false;
        }

        /// <summary>
        /// Points the adapter at this user, fills Followers from cache, and only when the cache
        /// gives nothing starts a network refresh.
        /// </summary>
        private void LoadFollowersFirstTime()
        {
            if (string.IsNullOrEmpty(SelectUser.Id))
            {
                return;
            }


            followersAdapter.ResetList(SelectUser.Id);
            followersAdapter.FillListCache(ServiceType.FOLLOERES, (arg, result) =>
                {
                    if (Followers.Count == 0)
                    {
                        LoadFollowers(true);
                    }
                });
        }

        /// <summary>
        /// Tells the timeline adapter whether this user has a pinned tile, then fills from cache
        /// and falls back to LoadWeibo(true) when the timeline is still empty.
        /// </summary>
        private void LoadWeiboFirstTime()
        {
            if (string.IsNullOrEmpty(SelectUser.Id))
            {
                return;
            }
            if (IsCurrentUserPinned)
            {
                timelineAdapter.IsPin = true;
            }
            else
            {
                timelineAdapter.IsPin = false;
            }

            if (!string.IsNullOrEmpty(SelectUser.Id))
            {
                timelineAdapter.ResetList(SelectUser.Id);
            }


            timelineAdapter.FillListCache(ServiceType.USERTIMELINE, (arg, result) =>
            {
                if (Timelines.Count == 0)
                {
                    LoadWeibo(true);
                }
            });
        }
        /// <summary>
        /// One in-flight flag per list, so a second refresh or load-more on the same list is
        /// ignored until AdapterCallBack or NetCallback clears it.
        /// </summary>
        private bool isRequestingFans = false;

        private bool isRequestingWeibo = false;

        private bool isRequestingFriends = false;


        /// <summary>
        /// All three adapters report to AdapterCallBack, which tells them apart by ServiceType.
        /// </summary>
        private UIListAdapter<JUser, JUserList> followersAdapter;
        private UIListAdapter<JUser, JUserList> friendsAdapter;
        private UIListAdapter<JStatus, JStatuesList> timelineAdapter;

        private void LoadFriendsFirstTime()
        {
            if (string.IsNullOrEmpty(SelectUser.Id))
            {
                return;
            }


            friendsAdapter.ResetList(SelectUser.Id);
            friendsAdapter.FillListCache(ServiceType.FRIENDS, (args, result) =>
            {
                if (Friends.Count == 0)
                {
                    LoadFriends(true);
                }
            });
        }


        /// <summary>
        /// Sends the block request. Like the other request helpers here, it uses a fresh NetEngine
        /// whose result reaches NetCallback, which takes care of IsBusy.
        /// </summary>
        private void DropBlackList()
        {
            var userEngine = new TalbeVo.NetEngine();
            CmdBase reqRemove = new FriendShip { _userId = SelectUser.Id };
            userEngine.insideCallBack += NetCallback;
            userEngine.NetRequest(ServiceType.FRIENDSHIPS_BLOCKING_CREATE, reqRemove, DataType.JSON, null);
        }

        /// <summary>
        /// Sends the unblock request; NetCallback clears IsInBlackList on success.
        /// </summary>
        private void UnlockBlackList()
        {
            var userEngine = new TalbeVo.NetEngine();
            CmdBase reqRemove = new FriendShip { _userId = SelectUser.Id };
            userEngine.insideCallBack += NetCallback;
            userEngine.NetRequest(ServiceType.FRIENDSHIPS_BLOCKING_DESTROY, reqRemove, DataType.JSON, null);
        }

        /// <summary>
        /// Asks the service to drop this user as a follower of the signed-in account.
        /// </summary>
        private void destoryFans()
        {
            var userEngine = new TalbeVo.NetEngine();
            CmdBase reqRemove = new FriendShip { _userId = SelectUser.Id };
            userEngine.insideCallBack += NetCallback;
            userEngine.NetRequest(ServiceType.FOLLOERESDESTORY, reqRemove, DataType.JSON, null);
        }

        /// <summary>
        /// A batch relationship query with a single Id. NetCallback recognises the reply by its
        /// JFriendShip[] type and applies only the first entry.
        /// </summary>
        private void GetRelationShip()
        {
            if (SelectUser == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(SelectUser.Id))
            {
                var userEngine = new TalbeVo.NetEngine();

                var show = new BatchFriendShip();
                show.Ids = SelectUser.Id;
                userEngine.insideCallBack += NetCallback;
                userEngine.NetRequest(ServiceType.FRENDSHIP_SHOW_BATCH, show, DataType.JSON, null);
            }
        }
        /// <summary>
        /// Sets IsBusy, and NetCallback clears it. The returned remark is written onto SelectUser
        /// on the UI thread.
        /// </summary>
        private void GetUserRemark()
        {
            if (SelectUser == null || string.IsNullOrEmpty(SelectUser.Id))
            {
                return;
            }
            var userEngine = new TalbeVo.NetEngine();
            var remark = new GetRemarkArg();
            remark.Uids = SelectUser.Id;
            IsBusy = true;
            userEngine.insideCallBack +=NetCallback;
            userEngine.NetRequest(ServiceType.REMARK_GET_BATCH, remark, DataType.JSON, null);
        }
        /// <summary>
        /// Prefers the Id and falls back to the screen name, so a user known only by screen name
        /// can still be resolved. With neither, the request goes out empty. The reply reaches
        /// ShowDetailUser.
        /// </summary>
        private void GetSelectUserInfo()
        {
            if (SelectUser == null)
            {
                return;
            }
            var userEngine = new TalbeVo.NetEngine();

            var show = new FriendShip();
            if (!string.IsNullOrEmpty(SelectUser.Id))
            {
                show._userId = SelectUser.Id;
            }
            else if (!string.IsNullOrEmpty(SelectUser.ScreenName))
            {
                show._screenName = SelectUser.ScreenName;
            }
            IsBusy = true;
            userEngine.insideCallBack += NetCallback;
            userEngine.NetRequest(ServiceType.USERSHOW, show, DataType.JSON, null);
        }

        private void LoadWeibo(bool isRefresh)
        {
            if (isRequestingWeibo == false)
            {
                isRequestingWeibo = true;
                IsBusy = true;
                // LIST_UP refreshes from the newest end; LIST_DOWN loads older items for
                // GetMoreCommand.
                ListAct act = ListAct.LIST_UP;
                if (isRefresh == false)
                {
                    act = ListAct.LIST_DOWN;
                }
                timelineAdapter.ResetList(SelectUser.Id);
                timelineAdapter.ListAction(ServiceType.USERTIMELINE, act);
            }
        }

        /// <summary>
        /// Same pattern as LoadWeibo for the followers list, guarded by isRequestingFans.
        /// </summary>
        private void LoadFollowers(bool isRefresh)
        {
            if (isRequestingFans == false)
            {
                isRequestingFans = true;
                IsBusy = true;
                var act = ListAct.LIST_UP;
                if (isRefresh == false)
                {
                    act = ListAct.LIST_DOWN;
                }

                timelineAdapter.ResetList(SelectUser.Id);
                followersAdapter.ListAction(ServiceType.FOLLOERES, act);
            }
        }

        /// <summary>
        /// Same pattern for the friends list, guarded by isRequestingFriends.
        /// </summary>
        private void LoadFriends(bool isRefresh)
        {
            if (isRequestingFriends == false)
            {
                isRequestingFriends = true;
                IsBusy = true;
                var act = ListAct.LIST_UP;
                if (isRefresh == false)
                {
                    act = ListAct.LIST_DOWN;
                }
                timelineAdapter.ResetList(SelectUser.Id);
                friendsAdapter.ListAction(ServiceType.FRIENDS, act);
            }
        }

        /// <summary>
        /// Shared completion for the three list adapters. After a timeline load it pushes the
        /// newest status to the pinned tile's back, clears the matching in-flight flag, shows any
        /// error and clears IsBusy.
        /// </summary>
        private void AdapterCallBack(ServiceType type, bool success, AdapterState state,
                                     object errObject)
        {
            if (type == ServiceType.USERTIMELINE && Timelines!=null && Timelines.Count>0)
            {
                string msg = Timelines[0].Text;
                string screenName = Timelines[0].User.ScreenName;
                UpdatePinedBackgroundStatus(msg, screenName);
            }
            InformCallbackCompleted();
            ResetRequestFlag(type);
            if (!success)
            {
                ErrorHandler.DisplayError(errObject, type);
            }
            IsBusy = false;
        }
        
        /// <summary>
        /// Maps a completed list request back to its in-flight flag; other service types change
        /// nothing.
        /// </summary>
        private void ResetRequestFlag(ServiceType type)
        {
            if (type == ServiceType.FOLLOERES)
            {
                isRequestingFans = false;
            }
            else if (type == ServiceType.USERTIMELINE)
            {
                isRequestingWeibo = false;
            }
            else if (type == ServiceType.FRIENDS)
            {
                isRequestingFriends = false;
            }
        }
        /// <summary>
        /// Requests the signed-in user's group list, which NetCallback uses to open the group
        /// editor for SelectUser.
        /// </summary>
        public void GetGroup()
        {
            var engine = new NetEngine();
            engine.insideCallBack += NetCallback;
            engine.NetRequest(ServiceType.GROUP_LST, new GroupAct { userId = SelectUser.Id }, DataType.JSON, null);
        }
        /// <summary>
        /// Single handler for every NetEngine request in this class. It branches on ServiceType, or
        /// on the response type for relationships, and posts UI work to the dispatcher. Whatever
        /// the outcome, it ends by clearing IsBusy.
        /// </summary>
        private void NetCallback(ServiceType type, bool isSucess, object response, TalbeVo.ResState state)
        {
            // Done first, so a list request answered through this handler can be retried even when
            // it failed.
            ResetRequestingFlag(type);
            if (isSucess)
            {
                if (type == ServiceType.USERSHOW)
                {
                    JUser responseUser = response as JUser;
                    if (SelectUser != null && responseUser != null)
                    {
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            ShowDetailUser(responseUser);
                        });
                    }
                }
                else if (type == ServiceType.GROUP_LST)
                {
                    JGroupList resp=response as JGroupList;
                    if (resp != null && resp.Groups != null && resp.Groups.Length > 0)
                    {
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            ViewModelLocator.Instance.EditGroupVM.Open(resp.Groups, SelectUser);
                        });
                    }
                    else
                    {
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            ViewModelLocator.Instance.EditGroupVM.Open(null, SelectUser);
                        });
                    }
                }
                else if (response is JFriendShip[])
                {
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                                            {
                                                // Only the first relationship is used, which matches
                                                // the single Id sent by GetRelationShip.
                                                var relation = response as JFriendShip[];
                                                DisplayDetailRelation(relation[0]);

                                            });
                }
                else if (type == ServiceType.FRIENDSHIPS_BLOCKING_CREATE)
                {
                    // After a block, the user leaves the address book and then, on the UI thread,
                    // is marked blacklisted with both follow flags cleared and the remark emptied,
                    // and a success toast is shown.
                    AddressBookService.DeleteUser(SelectUser.Id);
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                                            {
                                                GroupUIService.SyncUIAddressBook(SelectUser, true);
                                                IsInBlackList = true;
                                                SelectUser.IsFollowing = false;
                                                SelectUser.IsFollowedBy = false;
                                                IsFollowedByChanged(false);
                                                IsFollowingChanged(false);
                                                SelectUser.Following = false;
                                                SelectUser.Remark = "";
                                                RaisePropertyChanged(() => SelectUser);
                                                ToastPrompt.Show(TalnenexLanguages.DropBlackListSucceed);
                                                SyncMyProfile(true, response as JUser);
                                            });
                }
                else if (type == ServiceType.FRIENDSHIPS_BLOCKING_DESTROY)
                {
                    // After an unblock, IsInBlackList goes false, which also switches the button
                    // label back through FollowsOrNot.
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                                            {
                                                SyncMyProfile(false, response as JUser);
                                                IsInBlackList = false;
                                            });
                }
                else if (type == ServiceType.FOLLOERESDESTORY)
                {
                    // Clears only the followed-by side; the signed-in user's own follow state is
                    // unchanged.
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                                                {
                                                    SelectUser.IsFollowedBy = false;
                                                    IsFollowedByChanged(false);
                                                    ToastPrompt.Show(TalnenexLanguages.RemoveFollowerSucceed);
                                                });
                }

                else if (type == ServiceType.USERTIMELINE && response is List<JStatus>)
                {
                    // A single-status timeline reply, as requested by GetTopUserStatusPic,
                    // refreshes Following and Remark from the author embedded in the first status;
                    // an empty list changes nothing.
                    var list = response as List<JStatus>;
                    if (list != null && list.Count > 0)
                    {
                        var status = list[0];
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            SelectUser.Following = status.User.Following;
                            SelectUser.Remark = status.User.Remark;
                            RaisePropertyChanged(() => this.SelectUser);
                        });
                    }

                }
                else if (type == ServiceType.REMARK_GET_BATCH)
                {
                    // The remark is applied without raising SelectUser; whether the view updates
                    // depends on JUser's own change notification.
                    if (response is UserRemark)
                    {
                        var remark = response as UserRemark;
                        if (remark != null)
                        {
                            Deployment.Current.Dispatcher.BeginInvoke(() =>
                            {
                                SelectUser.Remark = remark.Remark;
                            });
                        }
                    }
                }
            }
            else
            {
                // Errors are not shown while the page is already navigating back after DealError.
                if (!isBacking)
                {
                    Deployment.Current.Dispatcher.BeginInvoke(() => { DealError(response as ErrorRes, type); });
                }
            }
            Deployment.Current.Dispatcher.BeginInvoke(() =>
                                    {
                                        IsBusy = false;
                                    });
        }
        private void SyncMyProfile(bool isAdd, JUser user)
        {
        }

        /// <summary>
        /// Inner error code 40026 is not shown. For 40303 the user is marked as followed. For 40023
        /// the page goes back, isBacking is set first so later failures stay silent, and the
        /// backing field is cleared directly because the setter ignores null.
        /// </summary>
        private void DealError(ErrorRes error, ServiceType type)
        {
            if (error != null)
            {
                if (error.InnErrcode != "40026")
                {
                    ErrorHandler.DisplayError(error, type);
                }
                if (error.InnErrcode == "40303")
                {
                    SelectUser.IsFollowing = true;
                    IsFollowingChanged(true);
                }
                if (error.InnErrcode == "40023")
                {
                    if (NavigationService.CanGoBack)
                    {
                        // An exception from GoBack is logged and rethrown, so _selectUser is
                        // cleared only when navigation succeeds.
                        isBacking = true;
                        try
                        {
                            NavigationService.GoBack();
                        }
                        catch (Exception ex)
                        {
                            Logger.LogException(ex);
                            throw;
                        }
                        _selectUser = null;
                    }
                }
            }
        }

        /// <summary>
        /// Replaces SelectUser with the freshly loaded user, marked as having its relation fetched.
        /// It then refreshes the badge and avatar bindings, broadcasts the gender, and requests the
        /// relationship for the new object.
        /// </summary>
        private void ShowDetailUser(JUser user)
        {

            user.HasGetRelation = true;
            SelectUser = user;
            RaisePropertyChanged(() => VerifiedImg);
            if (!string.IsNullOrEmpty(_selectUser.BigProfileImageUrl))
            {
                RaisePropertyChanged(() => UserProfileImage);
            }
            if (!string.IsNullOrEmpty(user.Gender))
            {
                Messenger.Default.Send(user.Gender, "UserProfile_ChangeGender");
            }

            // Follow flags are filled in by DisplayDetailRelation when this reply arrives.
            GetRelationShip();
        }

        /// <summary>
        /// Requests one status ("1") for this user, passing the filter value as is. The reply is
        /// handled by the USERTIMELINE branch of NetCallback, which syncs Following and Remark.
        /// </summary>
        private void GetTopUserStatusPic()
        {
            if (SelectUser == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(SelectUser.Id))
            {
                return;
            }
            var userEngine = new TalbeVo.NetEngine();

            // Plain assignment rather than +=, so NetCallback is the engine's only handler.
            userEngine.insideCallBack = NetCallback;
            userEngine.NetRequest(ServiceType.USERTIMELINE,
                                  new NormalMessages
                                  {
                                      _count = "1",
                                      _id = SelectUser.Id,
                                      _filter = "2"
                                  }, DataType.JSON, null);
        }

        /// <summary>
        /// Copies profile and count fields from one user to another. Follow state, remark,
        /// verification subtypes and image URLs other than ProfileImageUrl are not copied.
        /// </summary>
        private void CopyUser(JUser originUser, JUser desUser)
        {
            desUser.AllowAllAtMsg = originUser.AllowAllAtMsg;
            desUser.ScreenName = originUser.ScreenName;
            desUser.Description = originUser.Description;
            desUser.FollowersCount = originUser.FollowersCount;
            desUser.FriendsCount = originUser.FriendsCount;
            desUser.Location = originUser.Location;
            desUser.StatusesCount = originUser.StatusesCount;
            desUser.Url = originUser.Url;
            desUser.Verified = originUser.Verified;
            desUser.VerifiedReason = originUser.VerifiedReason;
            desUser.Name = originUser.Name;
            desUser.Id = originUser.Id;
            desUser.Gender = originUser.Gender;
            desUser.ProfileImageUrl = originUser.ProfileImageUrl;
        }

        /// <summary>
        /// Applies a relationship reply. Mutual or SourceFollowTarget sets IsFollowedBy; mutual or
        /// TargetFollowSource sets IsFollowing and fetches the remark; Block marks the user
        /// blacklisted. Flags are only ever set true here. A mutual relation sets both and requests
        /// the remark.
        /// </summary>
        private void DisplayDetailRelation(JFriendShip relation)
        {
            if (SelectUser == null)
            {
                return;
            }
            if (relation.RelationType == DetailFriendShip.SourceTargerMutual ||
                relation.RelationType == DetailFriendShip.SourceFollowTarget)
            {
                SelectUser.IsFollowedBy = true;
                IsFollowedByChanged(SelectUser.IsFollowedBy);
            }
            if (relation.RelationType == DetailFriendShip.SourceTargerMutual ||
                relation.RelationType == DetailFriendShip.TargetFollowSource)
            {
                SelectUser.IsFollowing = true;
                IsFollowingChanged(SelectUser.IsFollowing);
                GetUserRemark();
            }
            else if (relation.RelationType == DetailFriendShip.Block)
            {
                IsInBlackList = true;
            }
            // Direct messages are shown when the user follows back or accepts messages from
            // everyone.
            if (SelectUser.IsFollowedBy || SelectUser.AllowAllAtMsg)
            {
                Messenger.Default.Send(true, "IsDMVisible");
            }
            else
            {
                Messenger.Default.Send(false, "IsDMVisible");
            }

            Messenger.Default.Send(SelectUser.IsFollowedBy ? true : false, "IsFollowedBy");
        }

        /// <summary>
        /// Clears the in-flight flag for FRIENDS, USERTIMELINE or FOLLOERES replies arriving
        /// through NetCallback.
        /// </summary>
        private void ResetRequestingFlag(ServiceType type)
        {
            if (type == ServiceType.FRIENDS)
            {
                isRequestingFriends = false;
            }
            else if (type == ServiceType.USERTIMELINE)
            {
                isRequestingWeibo = false;
            }
            else if (type == ServiceType.FOLLOERES)
            {
                isRequestingFans = false;
            }
        }

        /// <summary>
        /// Re-broadcasts the cached follow state without a network call, and only after a
        /// relationship has been fetched.
        /// </summary>
        public void ReloadRelation()
        {
            if (SelectUser == null || !SelectUser.HasGetRelation)
            {
                return;
            }
            IsFollowedByChanged(SelectUser.IsFollowedBy);
            IsFollowingChanged(SelectUser.IsFollowing);
        }
        /// <summary>
        /// Cleans up the owned remark editor before the base class cleanup.
        /// </summary>
        public override void Cleanup()
        {
            EditRemarkNameVM.Cleanup();
            base.Cleanup();
        }
    }
    #endregion
}
