/*
 * Lets the user pick a followed account to start a direct message with, and filters the followed
 * list locally. Followers is loaded through a UIListAdapter for the FollowUser service.
 * AdapterCallBack then gives each follower a pinyin Spelling and copies the list into
 * FollowersDisplay, the bound collection. Keyword narrows FollowersDisplay by screen name or
 * spelling, and each change is announced through Messenger under "SelectChat_IsNoRecord" as a
 * Visibility for the empty-list hint. isRequestingFans lets only one load run at a time, and
 * SwitchAccount uses reloadAfterRequest to redo a load that was already running for the previous
 * account.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using JalvabexUI.ViewModel;
using JalvabexUI.Sevices;
using TalbeVo.Model.JObjectDefine;
using CyneRel.UIAdapter;
using TalbeVo;
using JalvabexUI.Command;
using GB2312;
using TalbeVo.Model;
using CyneRel.Model;
using System.Windows;
using JalvabexUI.Messaging;

namespace CyneRel.ViewModel
{
    public class SelectChatUserViewModel : JalvabexUI.ViewModel.ViewModelBase
    {
        private ObservableCollection<JUser> _followersDisplay;

        /// <summary>
        /// Filtering replaces this collection as a whole, so the setter's change notification is
        /// what shows the new list.
        /// </summary>
        public ObservableCollection<JUser> FollowersDisplay
        {
            get { return _followersDisplay; }
            set
            {
                _followersDisplay = value;
                this.RaisePropertyChanged(() =>FollowersDisplay);
            }
        }

        /// <summary>
        /// The full, unfiltered list that the adapter loads; FollowersDisplay is rebuilt from it.
        /// </summary>
        private ObservableCollection<JUser> Followers;
        //列表适配器
        private UIListAdapter<JUser, JUserList> followersAdapter;

        public SelectChatUserViewModel(INavigationService service)
            : base(service)
        {
            IsBeingActivated();

            Followers = new ObservableCollection<JUser>();
            FollowersDisplay = new ObservableCollection<JUser>();

            // The adapter is given Followers and reports through AdapterCallBack, which reads
            // Followers as already loaded.
            followersAdapter = new UIListAdapter<JUser, JUserList>(Followers, this.AdapterCallBack, "");

            LoadFollowers(true);

            //在会话中切换账号，需要清空数据，重新加载
            currentUserId = UserAccount.CurrentUser.Uid;
        }



        //不让加载和获取更多，只是供搜索
        private bool isRequestingFans;
        /// <summary>
        /// Set when the account changes during a load, so that AdapterCallBack throws away that
        /// result and starts a fresh load.
        /// </summary>
        private bool reloadAfterRequest;
        private bool _isBusy;
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                _isBusy = value;

                RaisePropertyChanged(() => IsBusy);
            }
        }

        private string _keyword;
        public string Keyword
        {
            get
            {
                return _keyword;
            }
            set
            {
                _keyword = value;
                // A non-empty key filters. An empty or null key restores the whole list and resets
                // preKey, so typing the same key again, e.g. "a" then "" then "a", filters again
                // instead of being skipped.
                if (!string.IsNullOrEmpty(value))
                {
                    FilterUsers(value);
                }
                else
                {
                    preKey = "";
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        Messenger.Default.Send<Visibility>(Visibility.Collapsed, "SelectChat_IsNoRecord");

                        FollowersDisplay.Clear();
                        FollowersDisplay = new ObservableCollection<JUser>(Followers);
                    });
                }

                RaisePropertyChanged(() => Keyword);
            }
        }

        public string RepostContent
        {
            get;
            set;
        }

        private string currentUserId = "";

        private DelegateCommand<JUser> _selectUserCommand;
        public DelegateCommand<JUser> SelectUserCommand
        {
            get
            {
                return _selectUserCommand ?? (_selectUserCommand = new DelegateCommand<JUser>(p =>
                {

                    // Builds the direct-message view model with the picked user and RepostContent
                    // as its text to send.
                    NavigationService.Navigate(new Uri("/View/DirectMessageView.xaml", UriKind.Relative), () =>
                    {

                        DirectMessageViewModel viewModel = new DirectMessageViewModel(this.NavigationService);
                        viewModel.SelectUser = p;
                        viewModel.SendTxt = RepostContent;

                        return viewModel;
                    });
                }));
            }
        }

        private DelegateCommand _searchInFansCommmand;

        public DelegateCommand SearchInFansCommand
        {
            get
            {
                return _searchInFansCommmand ?? (_searchInFansCommmand = new DelegateCommand(() =>
                {

                    // With no keyword there is nothing to search for, so no navigation happens.
                    if (string.IsNullOrEmpty(Keyword))
                    {
                        return;
                    }

                    NavigationService.Navigate(new Uri("/View/SearchFansView.xaml", UriKind.Relative), () =>
                    {
                        SearchFansViewModel viewModel = new SearchFansViewModel(this.NavigationService);
                        viewModel.RepostContent = RepostContent;
                        viewModel.Keyword = Keyword;
                        // Starts the fans search at once with the same keyword and repost text.
                        viewModel.SearchUserCommand.Execute(null);

                        return viewModel;
                    });
                }));
            }
        }
        
        


        public void Reset()
        {
            // Clearing Keyword through the dispatcher takes the empty-key branch, which restores
            // the full list and hides the no-record hint.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                //重置关键字
                Keyword = string.Empty;
            });
        }


        public void SwitchAccount()
        {
            // Returns when no id is recorded or the account has not changed.
            if (string.IsNullOrEmpty(currentUserId) || currentUserId == UserAccount.CurrentUser.Uid)
            {
                return;
            }

            currentUserId = UserAccount.CurrentUser.Uid;

            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                FollowersDisplay.Clear();
                Followers.Clear();
                
            });

            // A load for the old account is still running. Instead of starting a second load, this
            // asks AdapterCallBack to reload when that one finishes.
            if (isRequestingFans)
            {
                reloadAfterRequest = true;
                return;
            }

            LoadFollowers(true);
        }




        private string preKey = "";
        private void FilterUsers(string key)
        {
            //当key一样时，不做过滤
            if (string.Compare(key, preKey) == 0)
            {
                return;
            }

            preKey = key;

            // Matches a case-insensitive substring of either ScreenName or Spelling. For example,
            // key "Li" keeps a user named "lily" and one whose Spelling contains "li".
            var result = Followers.Where<JUser>(user => user.ScreenName.ToLower().Contains(key.ToLower())
                || user.Spelling.ToLower().Contains(key.ToLower())).ToList();

            // The new collection is assigned on the dispatcher, and SendMsg then reports whether
            // it is empty.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                FollowersDisplay.Clear();
                FollowersDisplay = new ObservableCollection<JUser>(result);
                SendMsg();
            });
        }

        /// <summary>
        /// 加载关注的人用户
        /// </summary>
        private void LoadFollowers(bool isRefresh)
        {
            // isRefresh true maps to LIST_UP and false to LIST_DOWN. The call is dropped while a
            // load is running, and isRequestingFans stays set until AdapterCallBack clears it.
            if (isRequestingFans)
            {
                return;

            }
            isRequestingFans = true;
            IsBusy = true;

            ListAct listAction = ListAct.LIST_UP;
            if (!isRefresh)
            {  
                listAction = ListAct.LIST_DOWN;
            }
               
            followersAdapter.ListAction(NetDefine.ServiceType.FollowUser, listAction);

        }


        /// <summary>
        /// Clears isRequestingFans first so that a reload can start. When reloadAfterRequest is
        /// set, the result is discarded: both lists are cleared and a new load begins on the
        /// dispatcher, and IsBusy keeps the value LoadFollowers set.
        /// </summary>
        private void AdapterCallBack(NetDefine.ServiceType type, bool success, AdapterState state, object errObject)
        {
            isRequestingFans = false;

            if (reloadAfterRequest)
            {
                reloadAfterRequest = false;
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    FollowersDisplay.Clear();
                    Followers.Clear();
                    LoadFollowers(true);
                });
                return;
            }

            // 加载数据
            if (success )
            {
                
                if (type == NetDefine.ServiceType.FollowUser)
                {
                    // Spelling is filled before the users are shown, because FilterUsers matches
                    // against it.
                    foreach (var follower in Followers)
                    {
                        follower.Spelling = GB2312Encoding.GetPinyin(follower.ScreenName);
                    }

                    // Copies the loaded followers into the display list on the dispatcher, then
                    // SendMsg updates the no-record hint.
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        foreach(var user in Followers)
                        {
                            FollowersDisplay.Add(user);
                        }

                        //发送消息
                        SendMsg();
                     
                       
                    });
                   
                }
            }
            else
            {
                Common.ErrorHandler.DisplayError(errObject, type);
            }


            // Queued after both success and failure, but not on the discarded-reload path above.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                IsBusy = false;
            });
        }

        //发送提示是否没有记录
        private void SendMsg()
        {
            // Sends Visible when FollowersDisplay is empty and Collapsed otherwise. Callers run it
            // on the dispatcher after filling or replacing the list.
            if (this.FollowersDisplay.Count == 0)
            {
                //提示没有搜索结果
                Messenger.Default.Send<Visibility>(Visibility.Visible, "SelectChat_IsNoRecord");
            }
            else
            {
                Messenger.Default.Send<Visibility>(Visibility.Collapsed, "SelectChat_IsNoRecord");
            }
        }

    }


}
