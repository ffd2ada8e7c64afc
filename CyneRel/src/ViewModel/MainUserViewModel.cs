/*
 * Backs the app's main pivot page, which holds a home timeline, an address book of contact groups
 * and users, and a square of app tiles; MainUserSelectIndex chooses between them. Timeline data
 * flows through a UIListAdapter bound to Timelines: LoadWeiboFirstTime, RefreshTimeline and
 * LoadMoreTimeline pick a service type from SelectGroup and _feature, and AdapterCallBack clears
 * the shared isTimelineRequesting guard and shows toasts. Address book data comes from
 * AddressBookService on pool threads and is copied into ContactGroups and GroupUsers through the
 * dispatcher. Most commands navigate to other pages, often after writing state into shared view
 * models from ViewModelLocator. Init runs IsBeingActivated once, and that call restores the
 * tombstoned pivot and refresh time.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.Audio;
using GarraRio;
using JalvabexUI.Command;
using JalvabexUI.Messaging;
using JalvabexUI.PromptControl;
using JalvabexUI.Sevices;
using JalvabexUI.ViewModel;
using CyneRel.Common;
using CyneRel.Model;
using CyneRel.Service;
using CyneRel.UIAdapter;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;
using TalbeVo;
using System.Threading;
using Languages;
using TalbeVo.Model.JObjectDefine;
using System.Windows.Controls.Primitives;
using Utils;
using Microsoft.Phone.Tasks;
using System.Device.Location;
using GB2312;
using CyneRel.Converter;
using System.Net.NetworkInformation;
using System.Windows.Threading;
using System.Linq.Expressions;
using System.Diagnostics;

namespace CyneRel.ViewModel
{
    /// <summary>
    /// Other code reaches an instance through ViewModelLocator.Instance.MainUserPageVM.
    /// WeiboEntityCommand and DeleteStatusInCacheAndUI also go through that locator entry, so they
    /// act on the shared instance and not necessarily on the object running them.
    /// </summary>
    public class MainUserViewModel : ViewModelBase
    {
        private const int refreshRequestID = 1;
        private readonly string newWeibo = TalnenexLanguages.NewTalnenex;
        private string _sendTxt = null;

        private readonly string newMessage = TalnenexLanguages.NewMessage;
        private List<JDirectMessage> messages = new List<JDirectMessage>();
        /// <summary>
        /// One guard serves first load, refresh and load-more. It is set before a timeline request
        /// starts and cleared by ResetIsRequesting or by the cache callbacks, so a second request
        /// arriving while one is in flight is dropped, not queued.
        /// </summary>
        private bool isTimelineRequesting;
        /// <summary>
        /// Keeps the unsent-queue alert in AdapterCallBack to at most once for the lifetime of this
        /// instance.
        /// </summary>
        private bool isSendQueueAlertShowed;
        public bool IsFromAtUser;
        public string SelectAtUser = "";
        /// <summary>
        /// Filter code copied into timeLineAdapter.Feature before each timeline request.
        /// SetTimelineTitle maps "0" to "4" to title strings, and any other value leaves
        /// TimelineTitle unchanged.
        /// </summary>
        public string _feature = "0";
        /// <summary>
        /// IsBusy starts true so the page shows its loading state until the first timeline load
        /// clears it. The IsBusy setter dispatches its work, so the flag actually changes after the
        /// constructor has returned.
        /// </summary>
        public MainUserViewModel(INavigationService nav)
            : base(nav)
        {
            IsBusy = true;

            Timelines = new ObservableCollection<JStatus>();
            // The adapter writes fetched statuses into Timelines and reports every request through
            // AdapterCallBack. That is why Timelines has to exist before the adapter is built.
            timeLineAdapter = new UIListAdapter<JStatus, JStatuesList>(Timelines, AdapterCallBack, "");
            GroupUsers = new ObservableCollection<Group<JUser>>();
            ContactGroups = new ObservableCollection<JGroup>();
            RemarkVM = new RemarkViewModel();
            RaisePropertyChanged("RemarkVM");
            _sendTxt = newWeibo;
            GroupUsers = new ObservableCollection<Group<JUser>> ();
            ContactGroups = new ObservableCollection<JGroup>();
            SquareTiles = new ObservableCollection<AppItem>();
            IsDisplayUserName = true;
        }

        #region User Interface
        #region Init
        /// <summary>
        /// hasInit makes repeated calls cheap: the activation work (tombstone restore, background
        /// checks, group list request) runs only on the first call.
        /// </summary>
        public void Init()
        {
            if (!hasInit)
            {
                hasInit = true;
                IsBeingActivated();
            }
        }

        bool hasInit = false;
        #endregion
        #region View Command

        DelegateCommand _viewAddressbookCommand;
        public DelegateCommand ViewAddressbookCommand
        {
            get
            {
                return _viewAddressbookCommand ?? (_viewAddressbookCommand = new DelegateCommand(() =>
                {
                    // The binding result is cached per user id under a key such as "12345Binded".
                    // Only a positive answer is stored, so for an unbound user the server is asked
                    // again on every tap.
                    var bindedKey = string.Format("{0}Binded", CurrentAccount.InnerUser.Uid);
                    if (PersistData.IsExist(bindedKey))
                    {
                        NavigateAddressbook();
                        return;
                    }
                    // Which thread runs this callback is not fixed here, so the dialog below is
                    // marshalled to the dispatcher. A null response does nothing, and request
                    // errors go to ErrorHandler.
                    CommonRequest.IsMobileBinded((obj) =>
                    {
                        var status = obj as NetDefine.PhoneStatus;

                        if (obj != null)
                        {
                            if (status.IsBinded)
                            {
                                PersistData.AddOrUpdateValueNeedMenuSave(bindedKey, true);
                                NavigateAddressbook();
                            }
                            else
                            {
                                // The confirm dialog goes out through the messenger. OK opens the
                                // binding page in the browser, and the user has to tap the command
                                // again for the check to be repeated.
                                Deployment.Current.Dispatcher.BeginInvoke(() =>
                                {
                                    var message = TalnenexLanguages.NeedsBindAlert;
                                    Action<MessageBoxResult> dismissAction = dialogResult =>
                                    {
                                        if (dialogResult == MessageBoxResult.OK)
                                        {
                                            var mobileBindTask = new WebBrowserTask()
                                            {
                                                Uri = new Uri(DataMgr.Instance.GenerateUrl("http://microblog.example/account/bonding/"), UriKind.Absolute),
                                            };
                                            mobileBindTask.Show();
                                        }
                                    };
                                    var msg = new DialogMessage(message, dismissAction)
                                    {
                                        Button = MessageBoxButton.OKCancel,
                                        Caption = TalnenexLanguages.BindMobileAlertCaption
                                    };
                                    Messenger.Default.Send<DialogMessage>(msg);
                                });
                            }
                        }
                    }, (NetDefine.ErrorRes res, NetDefine.ServiceType type) =>
                    {
                        ErrorHandler.DisplayError(res, type);
                    }, null);
                   
                }));
            }
        }

        DelegateCommand _NavigateToContactViewCommand;
        public DelegateCommand NavigateToContactViewCommand
        {
            get
            {
                return _NavigateToContactViewCommand ?? (_NavigateToContactViewCommand = new DelegateCommand(() =>
                {
                    // Navigate's second argument is a factory for the target page's view model, so
                    // each visit gets a fresh ContactViewModel.
                    NavigationService.Navigate(new Uri("/View/Message/ContactUserView.xaml", UriKind.Relative), () =>
                        {
                            return new ContactViewModel(NavigationService);
                        });
                }));
            }
        }

        DelegateCommand _NavigateToCommentPageCommand;
        public DelegateCommand NavigateToCommentPageCommand
        {
            get
            {
                return _NavigateToCommentPageCommand ?? (_NavigateToCommentPageCommand = new DelegateCommand(() =>
                {
                    NavigationService.Navigate(new Uri("/View/Message/CommentView.xaml", UriKind.Relative), () =>
                        {
                            return new CommentsViewModel(NavigationService);
                        });
                }));
            }
        }

        DelegateCommand _viewMentionCommand;
        public DelegateCommand ViewMentionCommand
        {
            get
            {
                return _viewMentionCommand ?? (_viewMentionCommand = new DelegateCommand(() =>
                {
                    NavigationService.Navigate(new Uri("/View/Message/MentionView.xaml", UriKind.Relative), () =>
                    {
                        return new MentionViewModel(NavigationService);
                    });
                }));
            }
        }

        DelegateCommand _viewNotificationCommand;
        public DelegateCommand ViewNotificationCommand
        {
            get
            {
                return _viewNotificationCommand ?? (_viewNotificationCommand = new DelegateCommand(() =>
                {
                    NavigationService.Navigate(new Uri("/View/Message/NotificationByAppView.xaml", UriKind.Relative), () =>
                    {
                        // The notice list gets a callback that zeroes the unread notice count when
                        // it is above zero and then calls RaiseUnreadChanged on the account.
                        // Tapping a notice opens a second generic list for API_A_NOTICE_GROUP with
                        // that notice as SelectItem.
                        return new GenericViewModel<AppNotice, AppNoticeList>(NetDefine.ServiceType.API_A_NOTICE_APP, NavigationService, () =>
                            {
                                if (CurrentAccount.Unread.Notice > 0)
                                {
                                    CurrentAccount.Unread.Notice = 0;
                                    CurrentAccount.RaiseUnreadChanged();
                                }
                            }) { SelectCommand = new DelegateCommand<AppNotice>((AppNotice p) =>
                        {
                            NavigationService.Navigate(new Uri("/View/NotificationView.xaml", UriKind.Relative), () =>
                            {
                                return new GenericViewModel<AppNotice, AppNoticeList>(NetDefine.ServiceType.API_A_NOTICE_GROUP, NavigationService, null) { SelectItem = p };
                            });
                        })};
                    });
                }));
            }
        }

        DelegateCommand<AppItem> _weiboSqureTileCommand;
        public DelegateCommand<AppItem> WeiboSqureTileCommand
        {
            get
            {
                return _weiboSqureTileCommand ?? (_weiboSqureTileCommand = new DelegateCommand<AppItem>((AppItem p) =>
                {
                    // Tile links are compared exactly against these scheme strings. A link
                    // starting with "http" opens in the browser, and any other link is ignored.
                    if (p.Link == "hotweibo://")
                    {
                        NavigationService.Navigate(new Uri("/View/Square/HotWeiboView.xaml", UriKind.Relative), () =>
                        {
                            return new HotWeiboViewModel(NavigationService) { IsHotWeibo = true };
                        });
                    }
                    else if (p.Link == "starusers://")
                    {
                        NavigationService.Navigate(new Uri("/View/Square/StarUserView.xaml", UriKind.Relative), () =>
                        {
                            return new StarUserViewModel(NavigationService) { Id_Class = "0001", Id_Depart = "0001", Title = TalnenexLanguages.StarUsers };
                        });
                    }
                    else if (p.Link == "topgenera://")
                    {
                        NavigationService.Navigate(new Uri("/View/Square/StarUserView.xaml", UriKind.Relative), () =>
                        {
                            return new StarUserViewModel(NavigationService) { Id_Class = "8888", Id_Depart = "888", Title = TalnenexLanguages.HotGenera };
                        });
                    }
                    else if (p.Link == "hottopic://")
                    {
                        NavigationService.Navigate(new Uri("/View/Square/HotTopicView.xaml", UriKind.Relative), () =>
                        {
                            return new HotTopicViewModel(NavigationService);
                        });
                    }
                    else if (p.Link == "freesee://")
                    {
                        NavigationService.Navigate(new Uri("/View/Square/HotWeiboView.xaml", UriKind.Relative), () =>
                        {
                            return new HotWeiboViewModel(NavigationService);
                        });
                    }
                    else if (p.Link == "nearbyweibo://")
                    {
                        NavigationService.Navigate(new Uri("/View/Square/NearByWeiboView.xaml", UriKind.Relative), () =>
                        {
                            return new NearByWeiboViewModel(NavigationService);
                        });
                    }
                    else if (p.Link == "nearbyuser://")
                    {
                        NavigationService.Navigate(new Uri("/View/Square/NearByPersonView.xaml", UriKind.Relative), () =>
                        {
                            return new NearByPersonViewModel(NavigationService);
                        });
                    }
                    else if (p.Link.StartsWith("http"))
                    {
                        // The "&uid=" suffix travels in Ids. BrowserUrl appends it only when the
                        // generated URL contains its marker text, so other links open without it.
                        BrowserUrl(new UrlEntity() { Url = p.Link, Ids = "&uid=" + UserAccount.CurrentUser.Uid });
                    }
                }));
            }
        }

        DelegateCommand _scrollToTopCommand;
        public DelegateCommand ScrollToTopCommand
        {
            get
            {
                return _scrollToTopCommand ?? (_scrollToTopCommand = new DelegateCommand(() =>
                {
                    // The view listens for this token-tagged message and scrolls its list. The
                    // same message is sent after refreshes and after group changes.
                    Messenger.Default.Send<bool>(true, "ScrollToTop");
                }));
            }
        }

        DelegateCommand<StatusEntity> _weiboEntityCommand;
        public DelegateCommand<StatusEntity> WeiboEntityCommand
        {
            get
            {
                return _weiboEntityCommand ?? (_weiboEntityCommand = new DelegateCommand<StatusEntity>(p =>
                {
                    // Dispatches on the runtime type of the tapped entity inside a status: URL,
                    // topic or mention. An entity of any other type is ignored.
                    if (p is UrlEntity)
                    {
                       BrowserUrl(p as UrlEntity);
                    }
                    else if (p is TopicEntity)
                    {
                        var pp = p as TopicEntity;
                        // A throwaway InsertTopicViewModel is used only to record the topic in the
                        // recent-topics list before the search.
                        var insertTopicVM = new InsertTopicViewModel(null);
                        insertTopicVM.SaveReccentTopicsCommand.Execute(pp.Topic);
                        // For topic abc the keyword is "#abc#" and the URI becomes
                        // "/View/TopicResultView.xaml?keyword=#abc#". DoSearch runs inside the
                        // factory, so the search starts while the page is being created.
                        var keyword = "#" + pp.Topic + "#";
                        var url = string.Format("/View/TopicResultView.xaml?keyword={0}", keyword);
                        NavigationService.Navigate(new Uri(url, UriKind.Relative), () =>
                        {
                            var topicResultViewModel = new TopicResultViewModel(NavigationService, url);
                            topicResultViewModel.Keyword = keyword;
                            topicResultViewModel.DoSearch(true);
                            return topicResultViewModel;
                        });
                    }
                    else if (p is MentionEntity)
                    {
                        var pp = p as MentionEntity;
                        // A mention carries only a screen name, so the own-profile check compares
                        // names and not ids.
                        if (pp.ScreenName == UserAccount.CurrentUser.ScreenName)
                        {
                            NavigationService.Navigate(new Uri("/View/MyProfileView.xaml", UriKind.Relative));
                        }
                        else
                        {
                            // This placeholder user has no Id, so ViewProfileCommand builds its
                            // profile URL from ScreenName.
                            TalbeVo.Model.JObjectDefine.JUser user = new TalbeVo.Model.JObjectDefine.JUser()
                            {
                                ScreenName = pp.ScreenName
                            };
                            Logger.Info("View User Profile through @nickname...");
                            ViewModelLocator.Instance.MainUserPageVM.ViewProfileCommand.Execute(user);
                        }
                    }
                }));
            }
        }

        DelegateCommand<StatusEntity> _weiboEntityForDMCommand;
        public DelegateCommand<StatusEntity> WeiboEntityForDMCommand
        {
            get
            {
                return _weiboEntityForDMCommand ?? (_weiboEntityForDMCommand = new DelegateCommand<StatusEntity>(p =>
                {

                    var url = p as UrlEntity;
                    if (p != null)
                    {
                        BrowserUrl(url);
                    }
                }));
            }
        }
        DelegateCommand _switchTitleCommand;
        public DelegateCommand SwitchTitleCommand
        {
            get
            {
                return _switchTitleCommand ?? (_switchTitleCommand = new DelegateCommand(() =>
                {
                    IsDisplayUserName = !IsDisplayUserName;
                }));
            }
        }

        DelegateCommand _selectWeiboGroupCommand;
        public DelegateCommand SelectWeiboGroupCommand
        {
            get
            {
                return _selectWeiboGroupCommand ?? (_selectWeiboGroupCommand = new DelegateCommand(() =>
                {
                    // From another pivot, a tap returns to the timeline. While the timeline is
                    // already shown, a tap opens the group picker.
                    if (MainUserSelectIndex != 0)
                    {
                        MainUserSelectIndex = 0;
                    }
                    else
                    {
                        NavigationService.Navigate(new Uri("/View/GroupPickerView.xaml", UriKind.Relative));
                    }
                }));
            }
        }

        DelegateCommand<JGroup> _selectUserGroupCommand;
        public DelegateCommand<JGroup> SelectUserGroupCommand
        {
            get
            {
                return _selectUserGroupCommand ?? (_selectUserGroupCommand = new DelegateCommand<JGroup>((JGroup p) =>
                {
                    // The shared UserGroupVM is given the group before navigating, so the group
                    // page starts with its user load already requested.
                    ViewModelLocator.Instance.UserGroupVM.LoadUsers(p);
                    NavigationService.Navigate(new Uri("/View/UserGroupView.xaml", UriKind.Relative));
                }));
            }
        }

        DelegateCommand<JUser> _selectUserGroupToChatCommand;
        public DelegateCommand<JUser> SelectUserGroupToChatCommand
        {
            get
            {
                return _selectUserGroupToChatCommand ?? (_selectUserGroupToChatCommand = new DelegateCommand<JUser>((JUser p) =>
                {
                    GoToChat(p);
                }));
            }
        }

        DelegateCommand<ContactUser> _selectContactUserCommand;
        public DelegateCommand<ContactUser> SelectContactUserCommand
        {
            get
            {
                return _selectContactUserCommand ?? (_selectContactUserCommand = new DelegateCommand<ContactUser>((ContactUser p) =>
                {
                    GoToChat(p.User);
                }));
            }
        }

        /// <summary>
        /// Each chat gets a fresh DirectMessageViewModel with the chosen user preset. ContactUser
        /// entries pass their inner User.
        /// </summary>
        private void GoToChat(JUser user)
        {
            NavigationService.Navigate(new Uri("/View/DirectMessageView.xaml", UriKind.Relative), () =>
                {
                    return new DirectMessageViewModel(NavigationService) { SelectUser = user };
                });
        }
        DelegateCommand<JStatus> _viewDetailWeiboCommand;
        public DelegateCommand<JStatus> ViewDetailWeiboCommand
        {
            get
            {
                return _viewDetailWeiboCommand ?? (_viewDetailWeiboCommand = new DelegateCommand<JStatus>((JStatus p) =>
                {
                    // A null status is logged and ignored, which avoids opening a details page
                    // with no id.
                    if (p == null)
                    {
                        Logger.Warn("ViewDetail is null");
                        return;
                    }
                    // The id goes into the URI as well as into SelectStatus, for example
                    // "/View/WeiboDetailsView.xaml?id=987".
                    var url = string.Format("/View/WeiboDetailsView.xaml?id={0}", p.Id);
                    NavigationService.Navigate(new Uri(url, UriKind.Relative), () =>
                    {
                        return new WeiboDetailsViewModel(NavigationService, url) { SelectStatus = p };
                    });
                }));
            }
        }

        DelegateCommand<JComment> _viewCommentCommand;
        public DelegateCommand<JComment> ViewCommentCommand
        {
            get
            {
                return _viewCommentCommand ?? (_viewCommentCommand = new DelegateCommand<JComment>((JComment p) =>
                {
                    // A comment opens the details page of the status it belongs to, not a page for
                    // the comment.
                    var url = string.Format("/View/WeiboDetailsView.xaml?id={0}", p.Status.Id);
                    NavigationService.Navigate(new Uri(url, UriKind.Relative), () =>
                        {
                            return new WeiboDetailsViewModel(NavigationService, url) { SelectStatus = p.Status };
                        });
                }));
            }
        }

        DelegateCommand<JUser> _viewProfileCommand;
        public DelegateCommand<JUser> ViewProfileCommand
        {
            get
            {
                return _viewProfileCommand ?? (_viewProfileCommand = new DelegateCommand<JUser>((JUser p) =>
                {
                    if (p != null)
                    { Logger.Info("View Profile" + p.ScreenName); }
                    else { Logger.Warn("View Profile,User is null"); }
                    // With no signed-in user nothing happens at all. With a user signed in, a null
                    // target is treated as that user and opens MyProfileView.
                    if (UserAccount.CurrentUser != null)
                    {
                        if (p == null || p.Id == UserAccount.CurrentUser.Uid)
                        {
                            ViewModelLocator.Instance.MyProfileVM.SelectUser = UserAccount.CurrentUser.User;
                            NavigationService.Navigate(new Uri("/View/MyProfileView.xaml", UriKind.Relative));
                        }
                        else
                        {
                            // Id is preferred and ScreenName is the fallback. A user built from a
                            // mention, for example, gives "/View/UserProfileView.xaml?uid=alice".
                            var key = string.IsNullOrEmpty(p.Id) ? p.ScreenName : p.Id;
                            var url = string.Format("/View/UserProfileView.xaml?uid={0}", key);
                            // If the current page is already this profile (URIs compared
                            // case-insensitively), that page's view model is reused and reset to
                            // its first pivot item, so no duplicate page is stacked.
                            if (NavigationService.CurrentSource.ToString().Equals(url, StringComparison.OrdinalIgnoreCase))
                            {
                                UserProfileViewModel viewModel = ((App.Current.RootVisual as Frame).Content as PhoneApplicationPage).DataContext as UserProfileViewModel;
                                viewModel.UserProfileSelectIndex = 0;
                                return;
                            }
                            NavigationService.Navigate(new Uri(url, UriKind.Relative), () =>
                            {
                                return new UserProfileViewModel(NavigationService, url) { SelectUser = p };
                            });
                        }
                    }
                }));
            }
        }

        DelegateCommand _refreshCommand;
        public DelegateCommand RefreshCommand
        {
            get
            {
                return _refreshCommand ?? (_refreshCommand = new DelegateCommand(() =>
                {
                    // The loading caption change is dispatched, while the reload itself starts on
                    // the calling thread.
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        RefreshLoadingTitle = TalnenexLanguages.StatusLoading;
                    });
                    // ImageDLoader is stopped and cleared before any reload, as GetMoreCommand
                    // also does.
                    ImageDLoader.StopAndClear();
                    RefreshUser();
                    // Only the timeline pivot (0) and the address book pivot (2) reload here. On
                    // any other pivot only the title notification is raised.
                    if (MainUserSelectIndex == 0)
                    {
                        // Stamping PreRefreshTime first lets RefreshTime show a seconds-ago text
                        // right away.
                        PreRefreshTime = DateTime.Now;
                        RefreshTimeline();
                    }
                    else if (MainUserSelectIndex == 2)
                    {
                        // After the forced address-book resync, the spinner flags are cleared and
                        // the list scrolls to the top. LoadAddressBookSync invokes this action on
                        // the dispatcher.
                        Action completeAction = () =>
                        {
                            IsSyncingAB = false;
                            IsSyncingABVisible = false;
                            Messenger.Default.Send<bool>(true, "ScrollToTop");
                        };
                        LoadAddressBookSync(completeAction,true);
                    }
                }));
            }
        }

        DelegateCommand<JStatus> _viewBigImageCommand;
        public DelegateCommand<JStatus> ViewBigImageCommand
        {
            get
            {
                return _viewBigImageCommand = new DelegateCommand<JStatus>((JStatus p) =>
                {
                    NavigationService.Navigate(new Uri("/View/BigImageView.xaml", UriKind.Relative), () =>
                    {
                        // Each tap builds a new BigImageViewModel holding the tapped status.
                        return new BigImageViewModel(NavigationService) { SelectStatus = p };
                    });
                });
            }
        }

        DelegateCommand<JStatus> _viewMiddleImageCommand;
        public DelegateCommand<JStatus> ViewMiddleImageCommand
        {
            get
            {
                return _viewMiddleImageCommand = new DelegateCommand<JStatus>((JStatus p) =>
                {
                    // The middle image is opened on the shared MiddleImageVM, so no page
                    // navigation happens.
                    MiddleImageVM.Open(p);
                });
            }
        }

        DelegateCommand _searchCommand;
        public DelegateCommand SearchCommand
        {
            get
            {
                return _searchCommand ?? (_searchCommand = new DelegateCommand(() =>
                {
                    NavigationService.Navigate(new Uri("/View/SearchView.xaml?keyword={0}", UriKind.Relative), () =>
                        {
                            // The search page gets a view model with an empty keyword and its
                            // first pivot item selected.
                            return new SearchViewModel(NavigationService, "") { SearchSelectIndex = 0 };
                        });
                }));
            }
        }

        DelegateCommand<JUser> _sendWeiboCommand;
        public DelegateCommand<JUser> SendWeiboCommand
        {
            get
            {
                return _sendWeiboCommand ?? (_sendWeiboCommand = new DelegateCommand<JUser>((JUser p) =>
                {
                    // Send-page state lives in the shared SendWeiBoViewModel. Each send command in
                    // this class sets CurrentType and its other fields on that instance before
                    // navigating.
                    ViewModelLocator.Instance.SendWeiBoViewModel.CurrentType = SendWeiboType.NewWeibo;
                    NavigationService.Navigate(new Uri("/View/SendWeiboView.xaml", UriKind.Relative));
                }));
            }
        }

        DelegateCommand _viewSettingCommand;
        public DelegateCommand ViewSettingCommand
        {
            get
            {
                return _viewSettingCommand ?? (_viewSettingCommand = new DelegateCommand(() =>
                {
                    // Before settings open, the unread callback is detached from DataMgr.notify
                    // and message polling is reset from SettingVM.Interval. An interval of 0 stops
                    // polling; 60, for example, restarts it every 60 seconds.
                    ViewModelLocator.Instance.SettingVM.ManageUserVM.LoadAllUser();
                    DataMgr dataMgr = DataMgr.Instance;
                    dataMgr.notify -= ResetUnreadMessage.UnreadCallback;
                    var settingVM = ViewModelLocator.Instance.SettingVM;
                    int interval = settingVM.Interval;
                    if (interval == 0)
                    {
                        DataMgr.Instance.StopMsgAuto();
                    }
                    else
                    {
                        DataMgr.Instance.StartMsgAuto(TimeSpan.FromSeconds(interval), true);
                    }
                    NavigationService.Navigate(new Uri("/View/SettingView.xaml", UriKind.Relative));
                }));
            }
        }

        DelegateCommand _GetMoreCommand;
        public DelegateCommand GetMoreCommand
        {
            get
            {
                return _GetMoreCommand ?? (_GetMoreCommand = new DelegateCommand(() =>
                {
                    ImageDLoader.StopAndClear();
                    // Load-more applies only to the timeline pivot, where the adapter fetches
                    // older items with LIST_DOWN.
                    if (MainUserSelectIndex == 0)
                    {
                        GetTimeLine(false, true);
                    }
                }));
            }
        }

        DelegateCommand<JComment> _commentCommand;
        public DelegateCommand<JComment> ReplyCommentCommand
        {
            get
            {
                return _commentCommand ?? (_commentCommand = new DelegateCommand<JComment>((JComment p) =>
                {
                    if (p != null)
                    {
                        // A reply needs the comment id, the id of its status and a "name:text"
                        // quote of the comment, for example "alice:nice photo".
                        ViewModelLocator.Instance.SendWeiBoViewModel.CommentID = p.Id;
                        ViewModelLocator.Instance.SendWeiBoViewModel.BlogId = p.Status.Id;
                        ViewModelLocator.Instance.SendWeiBoViewModel.CommentForReplyCommentText = p.User.ScreenName + ":" + p.Text;
                        ViewModelLocator.Instance.SendWeiBoViewModel.CommentForReplyCommentUser = p.User.ScreenName;
                        ViewModelLocator.Instance.SendWeiBoViewModel.CurrentType = SendWeiboType.ReplyComment;
                        NavigationService.Navigate(new Uri("/View/SendWeiboView.xaml", UriKind.Relative));
                    }
                }));
            }
        }

        DelegateCommand<JStatus> _commentStatusCommand;
        public DelegateCommand<JStatus> CommentStatusCommand
        {
            get
            {
                return _commentStatusCommand ?? (_commentStatusCommand = new DelegateCommand<JStatus>((JStatus p) =>
                {
                    if (p != null)
                    {
                        // The quoted text is "name:text" of the tapped status.
                        // IsCommentRetweetStatus records whether that status is itself a repost.
                        ViewModelLocator.Instance.SendWeiBoViewModel.CommentStatusText = p.User.ScreenName + ":" + p.Text;
                        ViewModelLocator.Instance.SendWeiBoViewModel.IsCommentRetweetStatus = p.RetweetedStatus != null ? true : false;
                        ViewModelLocator.Instance.SendWeiBoViewModel.BlogId = p.Id;
                        ViewModelLocator.Instance.SendWeiBoViewModel.CurrentType = SendWeiboType.Comment;
                        NavigationService.Navigate(new Uri("/View/SendWeiboView.xaml", UriKind.Relative));
                    }
                }));
            }
        }

        DelegateCommand<JStatus> _commentOriginStatusCommand;
        public DelegateCommand<JStatus> CommentOriginStatusCommand
        {
            get
            {
                return _commentOriginStatusCommand ?? (_commentOriginStatusCommand = new DelegateCommand<JStatus>((JStatus p) =>
                {
                    if (p != null)
                    {
                        // This comments on the original inside a repost. The quote and BlogId come
                        // from RetweetedStatus, and IsCommentRetweetStatus is false because the
                        // target is the original.
                        ViewModelLocator.Instance.SendWeiBoViewModel.CommentStatusText = p.RetweetedStatus.User.ScreenName + ":" + p.RetweetedStatus.Text;
                        ViewModelLocator.Instance.SendWeiBoViewModel.IsCommentRetweetStatus = false;
                        ViewModelLocator.Instance.SendWeiBoViewModel.BlogId = p.RetweetedStatus.Id;
                        ViewModelLocator.Instance.SendWeiBoViewModel.CurrentType = SendWeiboType.Comment;
                        NavigationService.Navigate(new Uri("/View/SendWeiboView.xaml", UriKind.Relative));
                    }
                }));
            }
        }

        DelegateCommand<JStatus> _favoriteCommand;
        public DelegateCommand<JStatus> FavoriteCommand
        {
            get
            {
                return _favoriteCommand ?? (_favoriteCommand = new DelegateCommand<JStatus>((JStatus p) =>
                {
                    // The current Favorited flag decides between cancel and add. The cancel
                    // callback flips the flag and shows its toast on the dispatcher, and both
                    // paths clear IsBusy in their final callback.
                    if (p.Favorited) // if favorited
                    {
                        FavoriteService.CancelFavorite(p, (object obj) =>
                        {
                            Deployment.Current.Dispatcher.BeginInvoke(() =>
                            {
                                p.Favorited = false;
                                ToastPrompt.Show(TalnenexLanguages.CancelCollectSuccess);
                            }
                            );
                        }, null, () =>
                        {
                            Deployment.Current.Dispatcher.BeginInvoke(() =>
                            {
                                IsBusy = false;
                            });
                        });
                    }
                    else
                    {
                        FavoriteService.AddFavorite(p, (obj) =>
                        {
                            p.Favorited = true;
                            ToastPrompt.Show(TalnenexLanguages.CollectDone);
                        }, null, () =>
                            {
                                Deployment.Current.Dispatcher.BeginInvoke(() =>
                                {
                                    IsBusy = false;
                                });
                            });
                    }
                }));
            }
        }

        DelegateCommand<JStatus> _repostCommand;
        public DelegateCommand<JStatus> RepostCommand
        {
            get
            {
                return _repostCommand ?? (_repostCommand = new DelegateCommand<JStatus>((JStatus p) =>
                {
                    // A status without a user is ignored. A repost whose original has no user
                    // cannot be reposted, so an alert is shown instead.
                    if (p == null || p.User == null)
                    {
                        return;
                    }
                    if (p.RetweetedStatus != null && p.RetweetedStatus.User == null)
                    {
                        MessageBox.Show(TalnenexLanguages.TalnenexCanNotRepostAlert);
                        return;
                    }
                    ViewModelLocator.Instance.SendWeiBoViewModel.RetweetStatus = p;
                    // When a repost is reposted, the reposter's words are prefilled, for example "
                    // //@bob:text", so the chain is kept. Reposting an original starts with empty
                    // text.
                    if (p.RetweetedStatus != null)
                    {
                        ViewModelLocator.Instance.SendWeiBoViewModel.Status = " //@" + p.User.ScreenName + ":" + p.Text;
                    }
                    else
                    {
                        ViewModelLocator.Instance.SendWeiBoViewModel.Status = "";
                    }
                    // RetweetRetweet is chosen only when the original author differs from the
                    // reposter. Bob reposting Alice's post gives RetweetRetweet; Bob reposting his
                    // own post gives Retweet.
                    if (p.RetweetedStatus != null && p.RetweetedStatus.User.Id != p.User.Id)
                    {
                        ViewModelLocator.Instance.SendWeiBoViewModel.CurrentType = SendWeiboType.RetweetRetweet;
                    }
                    else
                    {
                        ViewModelLocator.Instance.SendWeiBoViewModel.CurrentType = SendWeiboType.Retweet;
                    }
                    NavigationService.Navigate(new Uri("/View/SendWeiboView.xaml", UriKind.Relative));
                }));
            }
        }

        DelegateCommand<JStatus> _copyCommand;
        public DelegateCommand<JStatus> CopyCommand
        {
            get
            {
                return _copyCommand ?? (_copyCommand = new DelegateCommand<JStatus>((JStatus p) =>
                {
                    try
                    {
                        string Content = "";
                        if (p != null)
                        {
                            // Builds "@bob:text". For a repost it adds a new line, the label,
                            // "@alice:" and the original text. A null status copies an empty
                            // string.
                            Content = "@" + p.User.ScreenName + ":" + p.Text;
                            if (p.RetweetedStatus != null)
                            {
                                Content = Content + "\n微博原文：@" + p.RetweetedStatus.User.ScreenName + ":";
                                Content += p.RetweetedStatus.Text;
                            }
                        }
                        Clipboard.SetText(Content);
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            ToastPrompt.Show(TalnenexLanguages.CopySuccess);
                        });
                    }
                    catch (Exception ex)
                    {
                        // Copy failures are logged and swallowed, so the success toast simply does
                        // not appear.
                        Logger.Fatal("status copy exception:" + ex.Message);
                    }

                }));
            }
        }

        DelegateCommand<JComment> _copyCommentCommand;
        public DelegateCommand<JComment> CopyCommentCommand
        {
            get
            {
                return _copyCommentCommand ?? (_copyCommentCommand = new DelegateCommand<JComment>((JComment p) =>
                {
                    try
                    {
                        string Content = "";
                        if (p != null)
                        {
                            // The comment text and its status text are joined with no separator
                            // between them.
                            Content = p.Text;
                            if (p.Status != null)
                            {
                                Content += p.Status.Text;
                            }
                        }
                        Clipboard.SetText(Content);
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            ToastPrompt.Show(TalnenexLanguages.CopySuccess);
                        });
                    }
                    catch (Exception ex)
                    {
                        Logger.Fatal("status copy exception:" + ex.Message);
                        // Unlike CopyCommand, this rethrows the exception after logging it.
                        throw;
                    }
                }));
            }
        }

        DelegateCommand<JComment> _reportSpamCommand;
        public DelegateCommand<JComment> ReportSpamCommand
        {
            get
            {
                return _reportSpamCommand ?? (_reportSpamCommand = new DelegateCommand<JComment>((JComment p) =>
                {
                    // The spam URL is built from the comment author's id and the comment id. The
                    // report page gets a new view model carrying these in SpamData.
                    var url = string.Format("http://microblog.example/{0}/{1}", p.User.Id, p.Id);
                    var rid = p.Id;
                    NavigationService.Navigate(new Uri("/View/ReportSpamView.xaml", UriKind.Relative), () =>
                    {
                        return new ReportSpamViewModel(NavigationService)
                        {
                            SpamData = new NetDefine.SpamArg()
                            {
                                Type = 2,
                                Url = url,
                                Rid = rid
                            },
                        };
                    });
                }));
            }
        }

        DelegateCommand _viewNewMentionCommand;
        public DelegateCommand ViewNewMentionCommand
        {
            get
            {
                return _viewNewMentionCommand = new DelegateCommand(() =>
                {
                    NavigationService.Navigate(new Uri("/View/Message/MentionView.xaml", UriKind.Relative), () =>
                    {
                        MentionViewModel vm = new MentionViewModel(NavigationService);
                        // Opens the mentions page on the tab that has unread items: tab 0 for
                        // unread mentions, otherwise tab 1 for unread mention comments. With
                        // neither, the view model's default tab is used.
                        if (CurrentAccount.Unread.Mentions > 0)
                        {
                            vm.SelectIndex = 0;
                        }
                        else if (CurrentAccount.Unread.MentionComment > 0)
                        {
                            vm.SelectIndex = 1;
                        }
                        return vm;
                    });
                });
            }
        }

        DelegateCommand _viewNewCommentCommand;
        public DelegateCommand ViewNewCommentCommand
        {
            get
            {
                return _viewNewCommentCommand = new DelegateCommand(() =>
                {
                    // Same navigation as the plain comment entry point.
                    NavigateToCommentPageCommand.Execute(null);
                });
            }
        }

        DelegateCommand _viewNewMessageCommand;
        public DelegateCommand ViewNewMessageCommand
        {
            get
            {
                return _viewNewMessageCommand = new DelegateCommand(() =>
                {
                    NavigateToContactViewCommand.Execute(null);
                });
            }
        }

        DelegateCommand _viewNewFansCommand;
        public DelegateCommand ViewNewFansCommand
        {
            get
            {
                return _viewNewFansCommand = new DelegateCommand(() =>
                {
                    // Pivot index 3 of the profile page is selected before navigating. The
                    // follower unread count is reset after Navigate is called.
                    ViewModelLocator.Instance.MyProfileVM.SelectUser = UserAccount.CurrentUser.User;
                    ViewModelLocator.Instance.MyProfileVM.MyProfileSelectIndex = 3;
                    NavigationService.Navigate(new Uri("/View/MyProfileView.xaml", UriKind.Relative));
                    ResetUnreadMessage.ResetUnreadMessageCount(ResetType.follower, CurrentAccount);
                });
            }
        }

        DelegateCommand _updateAddressBookCommand;
        public DelegateCommand UpdateAddressBookCommand
        {
            get
            {
                return _updateAddressBookCommand ?? (_updateAddressBookCommand = new DelegateCommand(() =>
                    {
                        UpdateAddressBook();
                    }));
            }
        }

        DelegateCommand _cancelSyncABCommand;
        public DelegateCommand CancelSyncABCommand
        {
            get
            {
                return _cancelSyncABCommand ?? (_cancelSyncABCommand = new DelegateCommand(() =>
                {
                    // Stops the running sync and hides its spinner. The collections keep whatever
                    // had already been appended.
                    IsSyncingAB = false;
                    IsSyncingABVisible = false;
                    AddressBookService.StopSync();
                }));
            }
        }
        #endregion

        public string MentionSubTitle
        {
            get
            {
                // Each subtitle getter returns its localized "new" format filled with the count,
                // for example NewMentionTitle with 3 for three unread mentions. Otherwise, or when
                // no account loads, it returns the "none" text. Reading CurrentAccount here can
                // trigger its lazy load.
                if (CurrentAccount != null && CurrentAccount.Unread.TotalMention > 0)
                {
                    return string.Format(TalnenexLanguages.NewMentionTitle, CurrentAccount.Unread.TotalMention);
                }
                return TalnenexLanguages.NoNewMentionTitle;
            }
        }
        public string CommentSubTitle
        {
            get
            {
                if (CurrentAccount != null && CurrentAccount.Unread.Comments > 0)
                {
                    return string.Format(TalnenexLanguages.NewCommentTitle, CurrentAccount.Unread.Comments);
                }
                return TalnenexLanguages.NoNewCommentTitle;
            }
        }
        public string MessageSubTitle
        {
            get
            {
                if (CurrentAccount != null && CurrentAccount.Unread.Dm > 0)
                {
                    return string.Format(TalnenexLanguages.NewMessageTitle, CurrentAccount.Unread.Dm);
                }
                return TalnenexLanguages.NoNewMessageTitle;
            }
        }
        public string NoticeSubTitle
        {
            get
            {
                if (CurrentAccount != null && CurrentAccount.Unread.Notice > 0)
                {
                    return string.Format(TalnenexLanguages.NewNoticeTitle, CurrentAccount.Unread.Notice);
                }
                return TalnenexLanguages.NoNewNoticeTitle;
            }
        }

        public RemarkViewModel RemarkVM { get; set; }

        public bool IsSwitchUser { get; set; }
        public bool IsNeedsClearBackStack { get; set; }
        public bool IsContextMenuOpen { get; set; }

        public MiddleImageViewModel MiddleImageVM
        {
            get
            {
                return ViewModelLocator.Instance.MiddleImageVM;
            }
        }

        public CreateGroupViewModel CreateGroupVM
        {
            get
            {
                return ViewModelLocator.Instance.CreateGroupVM;
            }
        }


        /// <summary>
        /// Stays null until the first read, then caches the persisted value, which defaults to
        /// Portrait.
        /// </summary>
        SupportedPageOrientation? _autoOrientation;
        public SupportedPageOrientation AutoOrientation
        {
            get
            {
                if (_autoOrientation == null)
                {
                    _autoOrientation = PersistData.GetValueOrDefault("AutoOrientation", SupportedPageOrientation.Portrait);
                }
                return _autoOrientation.Value;
            }
            set
            {
                _autoOrientation = value;
                // Only two values are ever persisted. Portrait is saved as Portrait and any other
                // value, Landscape for example, is saved as PortraitOrLandscape. The cached field
                // keeps the exact value given until the next load.
                if (value == SupportedPageOrientation.Portrait)
                    PersistData.AddOrUpdateValueNeedMenuSave("AutoOrientation", SupportedPageOrientation.Portrait);
                else
                    PersistData.AddOrUpdateValueNeedMenuSave("AutoOrientation", SupportedPageOrientation.PortraitOrLandscape);

                RaisePropertyChanged(() => AutoOrientation);
            }
        }

        bool _IsDisplayUserName;
        public bool IsDisplayUserName
        {
            get
            {
                return _IsDisplayUserName;
            }
            set
            {
                _IsDisplayUserName = value;
                // Title is raised as well, so bindings on Title are re-read when the display mode
                // switches.
                RaisePropertyChanged(() => Title);
                RaisePropertyChanged(() => IsDisplayUserName);
            }
        }
        string _timelineTitle;

        public string TimelineTitle
        {
            get
            {
                // An empty title falls back to the main page text, which is returned as is. Any
                // other title passes through ChineseWordHelper.GetString with argument 4.
                if (string.IsNullOrEmpty(_timelineTitle))
                {
                    _timelineTitle = TalnenexLanguages.MainPage;
                }
                if (_timelineTitle == TalnenexLanguages.MainPage)
                {
                    return TalnenexLanguages.MainPage;
                }
                return ChineseWordHelper.GetString(_timelineTitle, 4);
            }
            set
            {
                _timelineTitle = value;
                RaisePropertyChanged(() => TimelineTitle);
            }
        }

        JGroup _selectGroup;
        /// <summary>
        /// When true, assigning SelectGroup reloads the timeline even for the same group or for
        /// null. The setter itself never resets this flag.
        /// </summary>
        public bool IsFeatureGroupChanged
        {
            get;
            set;
        }
        /// <summary>
        /// TimelineTitle follows _feature, and Title follows the group. A named group other than
        /// the all-groups entry gives its own name, otherwise the user's screen name is used, and
        /// the "-2" group overrides both with MyTalnenex.
        /// </summary>
        public void SetTimelineTitle()
        {
            if (_feature == "0")
                TimelineTitle = TalnenexLanguages.MainPage;
            else if (_feature == "1")
                TimelineTitle = TalnenexLanguages.Talnenex_Orign;
            else if (_feature == "2")
                TimelineTitle = TalnenexLanguages.Talnenex_Pic;
            else if (_feature == "3")
                TimelineTitle = TalnenexLanguages.Talnenex_Video;
            else if (_feature == "4")
                TimelineTitle = TalnenexLanguages.Talnenex_Music;
            if (SelectGroup != null && SelectGroup.Name != TalnenexLanguages.AllGroup)
            {
                Title = SelectGroup.Name;
            }
            else
            {
                // Needs UserAccount.CurrentUser to be set; the placeholder group from the getter
                // always takes this path.
                Title = UserAccount.CurrentUser.ScreenName;
            }
            if (SelectGroup != null && SelectGroup.Id == "-2")
            {
                Title = TalnenexLanguages.MyTalnenex;
            }
        }

        public JGroup SelectGroup
        {
            get
            {
                // With no stored group, every read returns a new all-groups placeholder with id
                // "-1000". The load methods treat that id as the global timeline.
                if (_selectGroup == null)
                {
                    return new JGroup() { Name = TalnenexLanguages.AllGroup, Id = "-1000" };
                }
                return _selectGroup;
            }
            set
            {
                // Reloads only for a different non-null group, or whenever IsFeatureGroupChanged
                // is set. Timelines is cleared first because LoadWeiboFirstTime does nothing
                // unless the list is empty.
                if ((_selectGroup != value && value != null) || IsFeatureGroupChanged)
                {
                    _selectGroup = value;
                    Timelines.Clear();
                    LoadWeiboFirstTime();
                    SetTimelineTitle();
                    Messenger.Default.Send<bool>(true, "ScrollToTop");
                    RaisePropertyChanged(() => SelectGroup);
                }
            }
        }
        public JUserInfor _currentAccount;
        public JUserInfor CurrentAccount
        {
            get
            {
                // The account is loaded lazily from DataMgr by the current user name. When Reset
                // or ClearData nulls _currentAccount, the next read loads it again and attaches a
                // fresh handler.
                if (_currentAccount == null)
                {
                    var accountKey = DataMgr.Instance.CurrentUsername;
                    var jUserInfo = DataMgr.Instance.GetJsonUserInfo(accountKey);
                    if (jUserInfo != null && jUserInfo.Unread == null)
                    {
                        // A missing Unread block is replaced with zero counts so the subtitle
                        // getters can read it.
                        jUserInfo.Unread = new JUnreadCount()
                        {
                            Dm = 0,
                            Comments = 0,
                            Followers = 0,
                            Mentions = 0,
                            NewStatus = 0
                        };
                    }
                    _currentAccount = jUserInfo;
                    if (_currentAccount != null)
                    {
                        // The first read also sets Title: the account's screen name, or the
                        // upper-cased app title when no account is stored.
                        Title = _currentAccount.InnerUser.ScreenName;
                    }
                    else
                    {
                        Title = TalnenexLanguages.AppTitle.ToUpper();
                    }
                    if (_currentAccount != null)
                        _currentAccount.PropertyChanged += (s, e) =>
                        {
                            // A change of Unread refreshes all four subtitles together.
                            if (e.PropertyName.Equals("Unread"))
                            {
                                RaisePropertyChanged(() => MentionSubTitle);
                                RaisePropertyChanged(() => CommentSubTitle);
                                RaisePropertyChanged(() => MessageSubTitle);
                                RaisePropertyChanged(() => NoticeSubTitle);
                            }
                        };
                }
                return _currentAccount;
            }
        }



        string _title;
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        string _refreshLoadingTitle = TalnenexLanguages.loading;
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

        bool _isBusy;
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                // The setter's work runs on the dispatcher, so the getter returns the old value
                // until that queued work has run. The change is applied and raised only when the
                // value differs. WeiboLoadMoreTitle follows it only while the timeline pivot is
                // selected.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        if (this._isBusy != value)
                        {
                            _isBusy = value;
                            if (_isBusy)
                            {
                                if (_mainUserSelectIndex == 0)
                                    WeiboLoadMoreTitle = Constants.Loading;
                            }

                            else
                            {
                                if (_mainUserSelectIndex == 0)
                                    WeiboLoadMoreTitle = Constants.LoadMore;
                                // Clearing busy also resets the caption that RefreshCommand set to
                                // the loading status text.
                                RefreshLoadingTitle = TalnenexLanguages.loading;
                            }
                            RaisePropertyChanged("IsBusy");
                        }
                    });
            }
        }

        string _weiboloadMoreTitle = Constants.LoadMore;
        public string WeiboLoadMoreTitle
        {
            get
            {
                return _weiboloadMoreTitle;
            }
            set
            {
                _weiboloadMoreTitle = value;
                RaisePropertyChanged("WeiboLoadMoreTitle");
            }
        }

        /// <summary>
        /// Computed from DateTime.Now on each read; RefreshCurrentTime raises it so bound text
        /// updates.
        /// </summary>
        public string CurrentTime
        {
            get
            {
                return TalnenexLanguages.CurrentTime + ":" + DateTime.Now.ToShortTimeString();
            }
        }

        public string RefreshTime
        {
            get
            {
                // Returns an empty string until a refresh time exists. Example: refreshed at 14:05
                // and read at 14:07:30 on the same day gives a span of 2m30s, Hours 0 and Minutes
                // 2. The text is then "2 " followed by Minutes, Ago, a space and Refresh.
                if (PreRefreshTime == DateTime.MinValue)
                {
                    return "";
                }
                var span = DateTime.Now - PreRefreshTime;
                var day = PreRefreshTime.Day.ToString();
                // Minutes below 10 are zero-padded, so 9:05 prints as "9:05" and not "9:5".
                var minute = PreRefreshTime.Minute >= 10
                    ? PreRefreshTime.Minute.ToString()
                    : string.Format("0{0}", PreRefreshTime.Minute.ToString());
                // A refresh time in the future, for example after the clock was set back, reads as
                // one second ago.
                if (span.TotalMilliseconds < 0)
                {
                    return "1 " + TalnenexLanguages.Second + TalnenexLanguages.Ago;
                }
                // More than seven days ago shows month and day in zh-CN and zh-TW. Other cultures
                // get only the day of the month followed by Refresh.
                if (span.Days > 7 || span.Days < 0)
                {
                    if (TalnenexLanguages.Culture.ToString() == "zh-CN" || TalnenexLanguages.Culture.ToString() == "zh-TW")
                    {
                        return PreRefreshTime.Month + " " + TalnenexLanguages.Month + PreRefreshTime.Day + TalnenexLanguages.Day;
                    }
                    return day + " " + TalnenexLanguages.Refresh;
                }
                // Relative text is used only on the same calendar day. Refreshed at 23:50 and read
                // at 00:10, Days is 0 but the day differs, so the date-and-time text at the end is
                // used.
                if (span.Days == 0 && PreRefreshTime.Day == DateTime.Now.Day)
                {
                    // Any same-day span of one hour or more shows the clock time and not a count
                    // of hours.
                    if (span.Hours != 0)
                    {
                        return TalnenexLanguages.Today + " " + PreRefreshTime.Hour + ":" + minute + " " + TalnenexLanguages.Refresh;
                    }
                    if (span.Minutes != 0)
                    {
                        return span.Minutes + " " + (span.Minutes > 1 ? TalnenexLanguages.Minutes : TalnenexLanguages.Minute) + TalnenexLanguages.Ago + " " + TalnenexLanguages.Refresh;
                    }
                    if (span.Seconds != 0)
                    {
                        return span.Seconds + " " + (span.Seconds > 1 ? TalnenexLanguages.Seconds : TalnenexLanguages.Second) + TalnenexLanguages.Ago + " " + TalnenexLanguages.Refresh;
                    }
                    return "1 " + TalnenexLanguages.Second + TalnenexLanguages.Ago + " " + TalnenexLanguages.Refresh;
                }
                if (TalnenexLanguages.Culture.ToString() == "zh-CN" || TalnenexLanguages.Culture.ToString() == "zh-TW")
                {
                    return PreRefreshTime.Month + TalnenexLanguages.Month + PreRefreshTime.Day + TalnenexLanguages.Day + " " + PreRefreshTime.Hour + ":" + minute;
                }
                return day + " " + PreRefreshTime.Hour + ":" + minute + " " + TalnenexLanguages.Refresh;
            }
        }

        DateTime preRefreshTime;
        public DateTime PreRefreshTime
        {
            get { return preRefreshTime; }
            set
            {
                preRefreshTime = value;
                // Raises RefreshTime so its formatted text is re-read with the new base time.
                RaisePropertyChanged(() => RefreshTime);
            }
        }

        bool _isAddressBookTipsVisible;
        public bool IsAddressBookTipsVisible
        {
            get { return _isAddressBookTipsVisible; }
            set
            {
                // Hiding the address book tip brings the back-to-top button back.
                if (!value)
                {
                    BackToTopVisible = Visibility.Visible;
                }
                _isAddressBookTipsVisible = value;
                RaisePropertyChanged(() => IsAddressBookTipsVisible);
            }
        }

        bool _isSyncingAB;
        public bool IsSyncingAB
        {
            get
            {
                return _isSyncingAB;
            }
            set
            {
                _isSyncingAB = value;
                RaisePropertyChanged(() => IsSyncingAB);
            }
        }

        bool _isSyncingABVisible;
        public bool IsSyncingABVisible
        {
            get
            {
                return _isSyncingABVisible;
            }
            set
            {
                _isSyncingABVisible = value;
                RaisePropertyChanged(() => IsSyncingABVisible);
            }
        }

        Visibility _BackToTopVisible;

        public Visibility BackToTopVisible
        {
            get { return _BackToTopVisible; }
            set
            {
                // Raises a notification only when the value really changes.
                if (_BackToTopVisible != value)
                {
                    _BackToTopVisible = value;
                    RaisePropertyChanged(() => BackToTopVisible);
                }
            }
        }

        int _mainUserSelectIndex;
        public int MainUserSelectIndex
        {
            get
            {
                return _mainUserSelectIndex;
            }
            set
            {
                // Every pivot change collapses back-to-top first, and then each pivot loads
                // lazily. 0 loads the timeline when it is empty; 2 loads friends when both lists
                // are empty and the tip is hidden; 3 loads the square tiles when there are none.
                Logger.Info("mainUserSelectIndex" + value);
                _mainUserSelectIndex = value;
                BackToTopVisible = Visibility.Collapsed;
                if (_mainUserSelectIndex == 0)
                {
                    if (Timelines.Count == 0)
                    {
                        LoadWeiboFirstTime();
                    }
                    BackToTopVisible = Visibility.Visible;
                }
                else if (_mainUserSelectIndex == 2)
                {
                    if (ContactGroups.Count <= 0 && GroupUsers.Count <= 0 && !IsAddressBookTipsVisible)
                    {
                        LoadFriendsOrShowTip();
                    }
                    else
                    {
                        BackToTopVisible = Visibility.Visible;
                    }
                }
                else if (_mainUserSelectIndex == 3)
                {
                    if (SquareTiles.Count == 0)
                    {
                        // The ad init message is sent at most once per instance, and only when
                        // PublishVer allows ads.
                        if (ViewModelLocator.Instance.PublishVer.IsShowAD && !isAdInited)
                        {
                            isAdInited = true;
                            Messenger.Default.Send<bool>(true, "InitNokiaAd");
                        }

                        LoadSquareTiles();
                    }
                }

                // The index is broadcast under a token so the view can react, even when the value
                // is unchanged.
                Messenger.Default.Send<int>(value, "MainUserViewSelectIndex");

                RaisePropertyChanged(() => MainUserSelectIndex);
            }
        }

        /// <summary>
        /// Filled by timeLineAdapter. Several paths use Timelines.Count as the already-loaded test.
        /// </summary>
        public ObservableCollection<JStatus> Timelines
        {
            get;
            set;
        }

        /// <summary>
        /// Rebuilt through AppendFriendAndGroup on the dispatcher; AddRemoveGroupUser and
        /// UpdateGroupUser edit them in place.
        /// </summary>
        public ObservableCollection<Group<JUser>> GroupUsers
        {
            get;
            set;
        }
        public ObservableCollection<JGroup> ContactGroups
        {
            get;
            set;
        }

        public ObservableCollection<AppItem> SquareTiles
        {
            get;
            set;
        }
        /// <summary>
        /// Copies a preloaded list into the visible collection and marks the last item IsMore, as
        /// the network path also does. cacheList is passed by ref so the method can null the
        /// caller's field, which makes the cache usable once. A null or empty cache returns early,
        /// so RefreshAction never runs in that case.
        /// </summary>
        private void LoadPreloadedCache<T>(ref List<T> cacheList, ObservableCollection<T> orginList, Action RefreshAction)
            where T : JItemBase
        {
            if (cacheList == null || cacheList.Count == 0)
            {
                return;
            }
            for (int i = 0; i < cacheList.Count; i++)
            {
                var item = cacheList[i];
                orginList.Add(item);
            }
            var x = orginList[orginList.Count - 1];
            x.IsMore = true;
            IsBusy = false;
            RefreshAction();
            cacheList = null;
        }
        bool isLoadFriends = false;
        public void LoadWeiboFirstTime()
        {
            // Skips when a timeline request is running or no account loads. Touching
            // CurrentAccount here also triggers its lazy load.
            if (isTimelineRequesting || CurrentAccount == null)
            {
                return;
            }
            isTimelineRequesting = true;
            IsBusy = true;

            if (Timelines.Count == 0)
            {
                var type = NetDefine.ServiceType.API_S_GLOBAL;
                timeLineAdapter.Feature = _feature;
                // The group id decides the service. Empty or "-1000" uses API_S_GLOBAL with no
                // list reset. "-2" resets to the own uid with API_S_USER. "-3" to "-6" reset to
                // the own uid but stay on API_S_GLOBAL. Any other id resets to that group id with
                // API_S_USERTIMELINE.
                if (!string.IsNullOrEmpty(SelectGroup.Id) && SelectGroup.Id != "-1000")
                {
                    if (SelectGroup.Id == "-2")
                    {
                        timeLineAdapter.ResetList(this.CurrentAccount.InnerUser.Uid);
                        type = NetDefine.ServiceType.API_S_USER;
                    }
                    else if (SelectGroup.Id == "-3" || SelectGroup.Id == "-4" || SelectGroup.Id == "-6" || SelectGroup.Id == "-5")
                    {
                        timeLineAdapter.ResetList(this.CurrentAccount.InnerUser.Uid);
                    }
                    else
                    {
                        timeLineAdapter.ResetList(SelectGroup.Id);
                        type = NetDefine.ServiceType.API_S_USERTIMELINE;
                    }
                }
                //如果有缓存数据，则从缓存读，刷新的时候要重新去请求
                if (type == NetDefine.ServiceType.API_S_GLOBAL && timelineCache != null && timelineCache.Count > 0)
                {
                    // Stored data is used only for the global timeline. After it is shown, a
                    // refresh follows when the user has just switched accounts or auto-refresh is
                    // on.
                    this.LoadPreloadedCache<JStatus>(ref timelineCache, Timelines, () =>
                        {
                            isTimelineRequesting = false;
                            if (IsSwitchUser || ViewModelLocator.Instance.DetailSettingVM.IsAutoRefresh)
                            {
                                RefreshCommand.Execute(null);
                            }
                        });
                }
                else
                {
                    // FillListCache fills Timelines from stored data. The guard is cleared before
                    // the follow-up so the refresh or the GetTimeLine call below is not dropped by
                    // it. An empty result falls through to a network request.
                    timeLineAdapter.FillListCache(type, (NetDefine.ServiceType stype, bool result) =>
                        {
                            isTimelineRequesting = false;
                            Deployment.Current.Dispatcher.BeginInvoke(() =>
                            {
                                if (Timelines.Count != 0)
                                {
                                    IsBusy = false;
                                    Timelines.Last().IsMore = true;
                                    if (IsSwitchUser || ViewModelLocator.Instance.DetailSettingVM.IsAutoRefresh)
                                    {
                                        RefreshCommand.Execute(null);
                                    }
                                }
                                else
                                {
                                    GetTimeLine(true, false);
                                }
                            });
                        });
                }
            }
        }
        /// <summary>
        /// Both properties compute from DateTime.Now only when read, so they have to be raised to
        /// update.
        /// </summary>
        public void RefreshCurrentTime()
        {
            RaisePropertyChanged(() => CurrentTime);
            RaisePropertyChanged(() => RefreshTime);
        }
        /// <summary>
        /// IsFirst wins over isMore. (true, any) refreshes and stamps PreRefreshTime; (false, true)
        /// loads older items; (false, false) refreshes without stamping.
        /// </summary>
        private void GetTimeLine(bool IsFirst, bool isMore)
        {
            if (IsFirst)
            {
                PreRefreshTime = DateTime.Now;
                RefreshTimeline();
            }
            else if (isMore)
            {
                LoadMoreTimeline();
            }
            else
            {
                RefreshTimeline();
            }
        }
        private void LoadMoreTimeline()
        {
            if (!isTimelineRequesting)
            {
                IsBusy = true;
                isTimelineRequesting = true;
                timeLineAdapter.Feature = _feature;
                // Load-more does not call ResetList, so it continues from the id set by the last
                // reset and sends LIST_DOWN. The "-1000" placeholder and ids "-3" to "-6" use
                // API_S_GLOBAL.
                if (SelectGroup.Id == "-1000")
                {
                    timeLineAdapter.ListAction(NetDefine.ServiceType.API_S_GLOBAL, ListAct.LIST_DOWN);
                }
                else if (SelectGroup.Id == "-2")
                {
                    timeLineAdapter.ListAction(NetDefine.ServiceType.API_S_USER, ListAct.LIST_DOWN);
                }
                else if (SelectGroup.Id == "-3" || SelectGroup.Id == "-4"
                    || SelectGroup.Id == "-5" || SelectGroup.Id == "-6")
                {
                    timeLineAdapter.ListAction(NetDefine.ServiceType.API_S_GLOBAL, ListAct.LIST_DOWN);
                }
                else
                {
                    timeLineAdapter.ListAction(NetDefine.ServiceType.API_S_USERTIMELINE, ListAct.LIST_DOWN);
                }
            }
        }

        private void RefreshTimeline()
        {
            if (!isTimelineRequesting)
            {
                IsBusy = true;
                isTimelineRequesting = true;
                var type = NetDefine.ServiceType.API_S_GLOBAL;
                timeLineAdapter.Feature = _feature;
                // Uses the same group-to-service mapping as LoadWeiboFirstTime but always requests
                // fresh items with LIST_UP. The guard stays set until AdapterCallBack resets it.
                if (!string.IsNullOrEmpty(SelectGroup.Id) && SelectGroup.Id != "-1000")
                {
                    if (SelectGroup.Id == "-2")
                    {
                        timeLineAdapter.ResetList(this.CurrentAccount.InnerUser.Uid);
                        type = NetDefine.ServiceType.API_S_USER;
                    }
                    else if (SelectGroup.Id == "-3" || SelectGroup.Id == "-4"
                        || SelectGroup.Id == "-5" || SelectGroup.Id == "-6")
                    {
                        timeLineAdapter.ResetList(this.CurrentAccount.InnerUser.Uid);
                    }
                    else
                    {
                        timeLineAdapter.ResetList(SelectGroup.Id);
                        type = NetDefine.ServiceType.API_S_USERTIMELINE;
                    }
                }
                timeLineAdapter.ListAction(type, ListAct.LIST_UP);
            }
        }

        private void AdapterCallBack(NetDefine.ServiceType type, bool success, AdapterState state, object errObject)
        {
           // LIST_UP marks a refresh, so ResetIsRequesting scrolls to the top when one finishes.
           var isrefresh = state.act == ListAct.LIST_UP ? true : false;
            ResetIsRequesting(type, isrefresh);
            if (success)
            {
                // The new-count toast, for example TalnenexRefreshCount filled with 5, appears
                // only for refreshes of the global or group timeline. API_S_USER gets no toast.
                if (type == NetDefine.ServiceType.API_S_GLOBAL || type == NetDefine.ServiceType.API_S_USERTIMELINE)
                {

                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            if (state.act == ListAct.LIST_UP)
                            {
                                string content;
                                if (state.newCount > 0)
                                {
                                    content = string.Format(TalnenexLanguages.TalnenexRefreshCount, state.newCount);
                                }
                                else
                                {
                                    content = TalnenexLanguages.NoNewTalnenex;
                                }
                                ToastPrompt.Show(content);
                            }
                        });
                    // With items left in RequestQueue, a one-time alert is queued after a
                    // five-second Thread.Sleep on the callback's thread.
                    if (RequestQueue.UnsendedContextCount > 0 && !isSendQueueAlertShowed)
                    {
                        isSendQueueAlertShowed = true;
                        Thread.Sleep(5000);
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            ToastPrompt.Show(TalnenexLanguages.UnsendedAlert);
                        });
                    }
                }
				InformCallbackCompleted();
            }
            else
            {
                // Failures go to ErrorHandler; IsBusy is cleared in both cases.
                ErrorHandler.DisplayError(errObject, type);
            }
            IsBusy = false;
        }

        public void StopNetRequest()
        {
            // Stops curNet only when one is set, and clears busy either way.
            if (curNet != null)
            {
                curNet.NetStopRequest();
            }
            IsBusy = false;
        }

        public void ClearTile()
        {
            try
            {
                // Resets the count on the first active tile to zero; tile errors are logged and
                // ignored.
                ShellTile tile = ShellTile.ActiveTiles.FirstOrDefault();
                if (tile != null)
                {
                    var tileData = new StandardTileData
                    {
                        Count = 0
                    };
                    tile.Update(tileData);
                }
            }
            catch (Exception ex)
            {
                Logger.Warn(ex.Message);
            }
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Passes the URL through DataMgr.GenerateUrl, appends Ids only when the result contains
        /// the marker text checked below, and opens it in the browser. Any failure, a malformed URI
        /// included, is logged instead of thrown.
        /// </summary>
        static void BrowserUrl(UrlEntity urlEntity)
        {
            try
            {
                var task = new WebBrowserTask();
                var url = DataMgr.Instance.GenerateUrl(urlEntity.Url);
                if (url.IndexOf("sinaurl?") >= 0)
                {
                    url += urlEntity.Ids;
                }
                task.Uri = new Uri(url, UriKind.RelativeOrAbsolute);
                task.Show();
            }
            catch (Exception ex)
            {
                Logger.Warn(ex.Message);
            }
        }
        #endregion

        #region Address Book
        /// <summary>
        /// Forces a resync on a pool thread while the spinner is shown. On success the tip is
        /// hidden and the lists are rebuilt; on failure only the spinner is hidden and the old
        /// lists stay.
        /// </summary>
        void UpdateAddressBook()
        {
            IsSyncingAB = true;
            IsSyncingABVisible = true;
            ThreadPool.QueueUserWorkItem((p) =>
            {
                AddressBookService.InitAddressBook((bool isSuccess) =>
                    {
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            IsSyncingAB = false;
                            IsSyncingABVisible = false;
                            if (isSuccess)
                            {
                                IsAddressBookTipsVisible = false;
                                AppendFriendAndGroup();
                            }
                        });
                    }, true);
            });
        }

        public bool IsAddressBookLoaded { get; set; }

        bool isLoadingLocalAddressbook;
        /// <summary>
        /// isLoadingLocalAddressbook drops overlapping loads. isUpdate is passed to
        /// InitAddressBook: LoadFriendsOrShowTip passes false for an existing local book and true
        /// for a fresh sync. The lists are rebuilt whatever the success flag says, and completed
        /// runs on the dispatcher after IsBusy is cleared.
        /// </summary>
        private void LoadAddressBookSync(Action completed, bool isUpdate)
        {
            if (!isLoadingLocalAddressbook)
            {
                IsBusy = true;
                isLoadingLocalAddressbook = true;
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        RefreshLoadingTitle = TalnenexLanguages.loading;
                    });
                ThreadPool.QueueUserWorkItem((p) =>
                    {
                        AddressBookService.InitAddressBook((bool isSucceed) =>
                            {
                                AppendFriendAndGroup();
                                Deployment.Current.Dispatcher.BeginInvoke(() =>
                                    {
                                        IsAddressBookTipsVisible = false;
                                        IsBusy = false;
                                        if (completed != null)
                                        {
                                            completed();
                                        }
                                    });
                                // The guard is released right after the UI work is queued,
                                // possibly before that work has run.
                                isLoadingLocalAddressbook = false;
                            }, isUpdate);
                    });
            }
        }

        /// <summary>
        /// Meant to be called off the UI thread. The clear and each add are queued separately on
        /// the dispatcher, which runs them in order, so the clear comes before the adds.
        /// AddressBookService's lists are read on the calling thread, and the temp copies give each
        /// closure its own item.
        /// </summary>
        private void AppendFriendAndGroup()
        {
            IsAddressBookLoaded = true;
            Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    ContactGroups.Clear();
                    GroupUsers.Clear();
                });
            foreach (var item in AddressBookService.ContactGroups)
            {
                var temp = item;
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        ContactGroups.Add(temp);
                    });
            }
            foreach (var item in AddressBookService.GroupUsers)
            {
                var temp = item;
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        GroupUsers.Add(temp);
                    });
            }
        }

        public void AddRemoveGroupUser(JUser user, bool isRemove)
        {
            // Does nothing until the grouped list has items. The group key is GroupTag, or else
            // the spell code of the key AddressBookService derives from the screen name. Users are
            // matched by Id, which keeps adds free of duplicates. When no group has the key, a new
            // group holding the user is appended whatever isRemove is.
            if (GroupUsers != null && GroupUsers.Count > 0)
            {
                var key = "";
                if (!string.IsNullOrEmpty(user.GroupTag))
                {
                    key = user.GroupTag;
                }
                else
                {
                    key = GB2312Encoding.GetCharSpellCode(AddressBookService.GetGroupKey(user.ScreenName));
                }
                Group<JUser> group = GroupUsers.FirstOrDefault<Group<JUser>>(x => x.Key == key);
                if (group == null)
                {
                    group = new Group<JUser>(key);
                    group.Add(user);
                    GroupUsers.Add(group);
                }
                else
                {
                    if (isRemove)
                    {
                        var _user = group.FirstOrDefault(x => x.Id == user.Id);
                        if (_user != null)
                        {
                            group.Remove(_user);
                        }
                    }
                    else
                    {
                        if (!isRemove)
                        {
                            var exist = group.FirstOrDefault(x => x.Id == user.Id);
                            if (exist == null)
                            {
                                group.Add(user);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the user with the same key rule and copies only Remark. A user missing from the
        /// list is left alone.
        /// </summary>
        public void UpdateGroupUser(JUser user)
        {
            if (GroupUsers != null && GroupUsers.Count > 0)
            {
                var key = "";
                if (!string.IsNullOrEmpty(user.GroupTag))
                {
                    key = user.GroupTag;
                }
                else
                {
                    key = GB2312Encoding.GetCharSpellCode(AddressBookService.GetGroupKey(user.ScreenName));
                }
                Group<JUser> group = GroupUsers.FirstOrDefault<Group<JUser>>(x => x.Key == key);
                if (group != null)
                {
                    var result = group.FirstOrDefault(x => x.Id == user.Id);
                    if (result != null)
                    {
                        result.Remark = user.Remark;
                    }
                }
            }
        }


        /// <summary>
        /// Removes the status by Id from the profile timeline and from the main timeline. The UI
        /// removals are queued on the dispatcher, while the API_S_USER and API_S_GLOBAL cache
        /// entries are deleted at once. The toast appears only when the status was in the profile
        /// timeline.
        /// </summary>
        public void DeleteStatusInCacheAndUI(JStatus stu)
        {
            if (ViewModelLocator.Instance.MyProfileVM.Timelines != null && ViewModelLocator.Instance.MyProfileVM.Timelines.Count > 0)
            {
                var status = ViewModelLocator.Instance.MyProfileVM.Timelines.FirstOrDefault(p => p.Id == stu.Id);
                if (status != null)
                {
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            ViewModelLocator.Instance.MyProfileVM.Timelines.Remove(status);
                            ToastPrompt.Show(TalnenexLanguages.DeleteSuccess);
                        });
                    DataMgr.Instance.DeleteSpecificDataIDFormJsonCache(NetDefine.ServiceType.API_S_USER, stu.Id, "");
                }
            }
            if (ViewModelLocator.Instance.MainUserPageVM.Timelines.Count > 0)
            {
                var status = ViewModelLocator.Instance.MainUserPageVM.Timelines.FirstOrDefault(p => p.Id == stu.Id);
                if (status != null)
                {
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            ViewModelLocator.Instance.MainUserPageVM.Timelines.Remove(status);
                        });
                    DataMgr.Instance.DeleteSpecificDataIDFormJsonCache(NetDefine.ServiceType.API_S_GLOBAL, stu.Id, "");
                }
            }
        }
        #endregion

        #region NetWork Methods
        void NetCallback(NetDefine.ServiceType type, bool isSucess, Object response, TalbeVo.ResState state)
        {
            // A call that is not isUserMore counts as a refresh when the guard is reset. Errors
            // are shown on the dispatcher, and IsBusy is cleared either way.
            ResetIsRequesting(type, !state.isUserMore);
            if (!isSucess)
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        ErrorHandler.DisplayError(response, type);
                    });
            }
            IsBusy = false;
        }

        void ResetIsRequesting(NetDefine.ServiceType type, bool isrefresh)
        {
            // Only the three timeline services reset isTimelineRequesting; other types leave it
            // unchanged. A finished refresh also scrolls to the top.
            switch (type)
            {
                case NetDefine.ServiceType.API_S_GLOBAL:
                case NetDefine.ServiceType.API_S_USER:
                case NetDefine.ServiceType.API_S_USERTIMELINE:
                    isTimelineRequesting = false;
                    if (isrefresh)
                    {
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            Messenger.Default.Send<bool>(true, "ScrollToTop");
                        });
                    }
                    break;
            }
        }

        void AddCancelFavorite(string id, bool isFav)
        {
            // Sets Favorited on the matching timeline status. On cancel it also removes the item
            // from MyProfileVM.Favorites and from the API_S_GET_FAVO cache.
            JStatus status = Timelines.FirstOrDefault((p) =>
            {
                return p.Id.Equals(id);
            });
            if (status != null)
            {
                status.Favorited = isFav;
            }
            if (!isFav && ViewModelLocator.Instance.MyProfileVM.Favorites.Count > 0)
            {
                var favorite = ViewModelLocator.Instance.MyProfileVM.Favorites.FirstOrDefault(item => item.Id == id);
                if (favorite != null)
                {
                    ViewModelLocator.Instance.MyProfileVM.Favorites.Remove(favorite);
                    DataMgr.Instance.DeleteSpecificDataIDFormJsonCache(NetDefine.ServiceType.API_S_GET_FAVO, favorite.Id, "");
                }
            }
        }
        #endregion

        void NavigateAddressbook()
        {
            // The first visit needs consent. OK stores IsAddressBookFirstUser and navigates;
            // Cancel stores nothing, so the dialog shows again next time.
            if (PersistData.IsExist("IsAddressBookFirstUser"))
            {
                NavigationService.Navigate(new Uri("/View/AddressbookView.xaml", UriKind.Relative), () =>
                {
                    return new AddressbookViewModel(NavigationService);
                });
                return;
            }
            Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    var message = TalnenexLanguages.AddressbookFirstUserAlert;
                    Action<MessageBoxResult> dismissAction = dialogResult =>
                    {
                        if (dialogResult == MessageBoxResult.OK)
                        {
                            PersistData.AddOrUpdateValueNeedMenuSave("IsAddressBookFirstUser", true);
                            NavigationService.Navigate(new Uri("/View/AddressbookView.xaml", UriKind.Relative), () =>
                            {
                                return new AddressbookViewModel(NavigationService);
                            });
                        }
                    };
                    var msg = new DialogMessage(message, dismissAction)
                    {
                        Button = MessageBoxButton.OKCancel,
                        Caption = TalnenexLanguages.AddressbookFirstUserCaption
                    };
                    Messenger.Default.Send(msg);
                });
        }

        public void RaiseUserChanged()
        {
            // The CurrentAccount notification is queued on the dispatcher, so this can be called
            // from any thread.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                RaisePropertyChanged(() => CurrentAccount);
            });
        }

        public void Reset()
        {
            // Followers are cleared only when the profile view model is not showing the signed-in
            // user.
            if (UserAccount.CurrentUser != null && ViewModelLocator.Instance.MyProfileVM.SelectUser != UserAccount.CurrentUser.User)
                ViewModelLocator.Instance.MyProfileVM.Followers.Clear();
            ViewModelLocator.Instance.UserGroupSearchVM.Clear();
            ViewModelLocator.Instance.GroupPickerVM.Clear();
            _currentAccount = null;
            ClearData();
            _selectGroup = null;
            // ClearData has already emptied Timelines, so setting index 0 makes the setter start a
            // fresh first load for the new account.
            MainUserSelectIndex = 0;
            if (timeLineAdapter != null)
            {
                timeLineAdapter.Feature = "0";
            }
            // No group is stored at this point, so the getter returns a fresh placeholder and the
            // assignment has no lasting effect.
            if (SelectGroup != null && SelectGroup.Id != "-1000")
                SelectGroup.Id = "-1000";
            RaisePropertyChanged(() => Title);
        }

        public void ClearData()
        {
            // Drops the account, the preloaded cache, the timeline and the address book data.
            // IsSwitchUser is set so the next load from stored data is followed straight away by a
            // refresh.
            _currentAccount = null;
            timelineCache = null;
            Timelines.Clear();
            TimelineTitle = TalnenexLanguages.MainPage;
            ResetUnreadMessage.Init();
            IsSwitchUser = true;
            this.IsAddressBookTipsVisible = false;
            this.IsContextMenuOpen = false;
            ContactGroups.Clear();
            GroupUsers.Clear();
            AddressBookService.Clear();
        }

        public void RefreshUser()
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                RaisePropertyChanged(() => Title);
            });
        }

        public void RefreshSquareTiles()
        {
            // Clears both the shown tiles and SquareService's state before requesting again.
            SquareTiles.Clear();
            SquareService.Clear();
            LoadSquareTiles();
        }

        bool _isRequestingSquare = false;

        void LoadSquareTiles()
        {
            // IsBusy is set before the guard check, and a request already in flight is not
            // duplicated. The callback queues a clear and then each tile add, which the dispatcher
            // runs in that order. A null list leaves the tiles empty.
            IsBusy = true;
            if (!_isRequestingSquare)
            {
                _isRequestingSquare = true;
                SquareService.GetSquareTiles((List<AppItem> p) =>
                {
                    _isRequestingSquare = false;
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            IsBusy = false;
                            SquareTiles.Clear();
                        });
                    if (p != null)
                        foreach (var item in p)
                        {
                            var tmp = item;
                            Deployment.Current.Dispatcher.BeginInvoke(() =>
                                {
                                    SquareTiles.Add(tmp);
                                });
                        }
                },"0");
            }
        }

        public void DisplayCreateGroupView()
        {
            CreateGroupVM.OpenFromMain();
        }
        /// <summary>
        /// Filled by PreLoadCache on a pool thread and consumed once by LoadWeiboFirstTime. If it
        /// is not ready in time, the timeline loads without it.
        /// </summary>
        List<JStatus> timelineCache;
        public override void IsBeingActivated()
        {
            IsAddressBookLoaded = false;
            // Restores the values saved by IsBeingDeactivated. Assigning MainUserSelectIndex also
            // triggers that pivot's lazy load.
            PreRefreshTime = Tombstoning.Load<DateTime>("PrevRefreshTime", DateTime.MinValue);
            MainUserSelectIndex = Tombstoning.Load<int>("MainUserSelectKey", 0);
            // Temp cleanup, the version check and the emotion update run on a pool thread, where
            // any exception is only logged.
            ThreadPool.QueueUserWorkItem((p) =>
                  {
                      try
                      {
                          DataMgr.Instance.ClearTempData();
                          CommonRequest.CheckLastVersion();
                          var updateManager = new EmotionUpdate(() =>
                          {
                              EmotionsMgr.CheckAndUpdateEmotion();
                          });
                          updateManager.UpdateLatestEmotionXml();
                      }
                      catch (Exception ex)
                      {
                          Logger.Warn(ex.Message);
                          Logger.Warn(ex.StackTrace);
                      }
                  });
            DisplayRemarkView();
            CommonRequest.InstallNotify();
            GroupService.RequestGroupList(false);
            UploadInfoService.Start();
        }

        public void DisplayRemarkView()
        {
            // With the default limit of 5 and a count starting at 0, activations 1 to 6 raise the
            // count to 6. The seventh activation and every later one open RemarkVM, because the
            // count stays above the limit. A negative limit turns the prompt off.
            if (!PersistData.IsExist(Constants.MaxLoginCount))
            {
                PersistData.AddOrUpdateValueNeedMenuSave(Constants.MaxLoginCount, 5);
            }
            int maxCount = PersistData.GetValueOrDefault<int>(Constants.MaxLoginCount, 5);
            int curCount = PersistData.GetValueOrDefault<int>(Constants.CurrentLoginCount, 0);
            if (maxCount >= 0)
            {
                if (curCount > maxCount)
                {
                    RemarkVM.Open();
                }
                else
                {
                    curCount += 1;
                    PersistData.AddOrUpdateValueNeedMenuSave(Constants.CurrentLoginCount, curCount);
                }
            }
        }

        public override void IsBeingDeactivated()
        {
            // Saves under the same keys that IsBeingActivated reads.
            Tombstoning.Save("MainUserSelectKey", MainUserSelectIndex);
            Tombstoning.Save("PrevRefreshTime", PreRefreshTime);
            base.IsBeingDeactivated();
        }
        bool isAdInited = false;
        public void PreLoadCache()
        {
            ThreadPool.QueueUserWorkItem((x) =>
                {
                    // Reads the stored global timeline on a pool thread. A null or non-list result
                    // leaves timelineCache as it was.
                    var list = DataMgr.Instance.GetJsonCacheData(NetDefine.ServiceType.API_S_GLOBAL, "", "", "") as List<JStatus>;
                    if (list != null)
                    {
                        timelineCache = list;
                    }
                });
        }

        /// <summary>
        /// Built in the constructor. ResetList sets the id that the next requests use, and Feature
        /// is set again before each request.
        /// </summary>
        UIListAdapter<JStatus, JStatuesList> timeLineAdapter;
        TalbeVo.NetEngine curNet;

        void LoadFriendsOrShowTip()
        {
            // Runs on a pool thread. An existing local book is loaded without update. Otherwise a
            // sync runs only over Wireless80211 or Ethernet, with the spinner shown, and on any
            // other connection the address book tip is shown instead.
            if (!isLoadFriends)
            {
                isLoadFriends = true;
                ThreadPool.QueueUserWorkItem((p) =>
                    {
                        if (AddressBookService.IsAddressBookExist())
                        {
                            LoadAddressBookSync(null, false);
                        }
                        else if (TalbeVo.NetEngine.NetworkType == Microsoft.Phone.Net.NetworkInformation.NetworkInterfaceType.Wireless80211
                            || TalbeVo.NetEngine.NetworkType == Microsoft.Phone.Net.NetworkInformation.NetworkInterfaceType.Ethernet)
                        {
                            Deployment.Current.Dispatcher.BeginInvoke(() =>
                                {
                                    IsSyncingAB = true;
                                    IsSyncingABVisible = true;
                                });
                            Action completeAction = () =>
                                {
                                    IsSyncingAB = false;
                                    IsSyncingABVisible = false;
                                };
                            LoadAddressBookSync(completeAction,true);
                        }
                        else
                        {
                            Deployment.Current.Dispatcher.BeginInvoke(() =>
                                {
                                    IsAddressBookTipsVisible = true;
                                });
                        }
                        // isLoadFriends is released once this check ends, while the load it
                        // started may still be running under its own guard.
                        isLoadFriends = false;
                    });
            }
        }
    }
}
