/*
 * Lets the user pick accounts to mention with "@" and sends the chosen text back to the page that
 * opened this one. Activation loads the stored recent mentions and then appends an official
 * account entry. Each accepted Keyword change runs GetAtUsersCommand. If no address book is
 * stored, it sends a network SEARCH_ATUSER request whose NetCallback fills UserResults. Otherwise
 * it filters the userList cached by the last address book load. SelectAtUserCommand (one user) and
 * ConfirmCommand (checked users) build the "@" text, route it by FromViewTp, record recent
 * mentions and go back. Worker threads change the bound collections only through dispatcher calls.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using NetDefine;
using JalvabexUI.Command;
using JalvabexUI.Sevices;
using JalvabexUI.ViewModel;
using CyneRel.Common;
using CyneRel.Service;
using Utils;
using TalbeVo.Model.JObjectDefine;
using TalbeVo;
using NetEngine = TalbeVo.NetEngine;

#endregion

namespace CyneRel.ViewModel {
    /// <summary>
    /// FromViewTp, and DirectMessageVM for the direct message case, must be set before either
    /// selection command runs, because both commands read them to decide where the "@" text goes.
    /// </summary>
    public class SearchContactViewModel : ViewModelBase {
        /// <summary>
        /// Flat list of address book users, assigned at the end of the LoadAddressBookAsync
        /// callback. SearchUser returns at once while it is null, so local search only finds anyone
        /// after an address book load has finished.
        /// </summary>
        private List<JUser> userList;
        /// <summary>
        /// Backing field of Keyword; writing it directly skips the word-count check and the search
        /// the setter starts.
        /// </summary>
        public string _keyword;
        private bool _isBusy;
        /// <summary>
        /// Shown while loading; LoadContact switches it to the plain loading text before a
        /// non-refreshing load.
        /// </summary>
        private string _refreshLoadingTitle = Languages.TalnenexLanguages.StatusLoading;
        private bool _isFriendsVisible = true;

        private bool _isRecentTextBlockVisible;
        private FromViewType _fromType;
        private DelegateCommand _updateCommand;
        private DelegateCommand _getAtUsersCommand;
        private DelegateCommand<string> _selectAtUserCommand;
        private DelegateCommand _confirmCommand;
        private DelegateCommand _searchOnAirCommand;

        /// <summary>
        /// The collections are created before IsBeingActivated, so the recent-user load it queues
        /// has a RecentAtUser list to add into.
        /// </summary>
        public SearchContactViewModel(INavigationService service)
            : base(service) {
                UserResults = new ObservableCollection<Suggestion>();
                GroupUsers = new ObservableCollection<Group<JUser>>();
                RecentAtUser = new ObservableCollection<Suggestion>();
                IsBeingActivated();
        }

        /// <summary>
        /// When from directmessageview
        /// </summary>
        public DirectMessageViewModel DirectMessageVM { get; set; }

        #region API

        public ObservableCollection<Group<JUser>> GroupUsers { get; set; }

        #endregion

        #region State Events

        /// <summary>
        /// Restores the saved recent-block flag, then queues AppendRecentUsers. That method sets
        /// the flag to true when it finishes, so the restored value only holds until then. It adds
        /// to RecentAtUser without clearing it first.
        /// </summary>
        public override void IsBeingActivated() {
            IsRecentTextBlockVisible = Tombstoning.Load("IsRecentBlockVisible", false);
            AppendRecentUsers();
            base.IsBeingActivated();
        }

        #endregion

        #region Private Method

        #region Address Book

        /// <summary>
        /// Runs AddressBookService.InitAddressBook on a pool thread. isUpdate is passed through to
        /// it: true from UpdateCommand, false from LoadContact. The callback rebuilds GroupUsers
        /// from AddressBookService.GroupUsers through the dispatcher, then clears IsBusy, sends
        /// ScrollToTop and caches the flat user list.
        /// </summary>
        private void LoadAddressBookAsync(bool isUpdate) {
            IsBusy = true;
            ThreadPool.QueueUserWorkItem(p =>
                                                    {
                                                        AddressBookService.InitAddressBook(isSucceed =>
                                                                                           {

                                                                                               // The clear, each add and the final busy reset are
                                                                                               // queued on the dispatcher in that order, so the
                                                                                               // list is emptied before the new groups arrive.
                                                                                               Deployment.Current.Dispatcher.BeginInvoke(() => GroupUsers.Clear());

                                                                                               foreach (Group<JUser> group in AddressBookService.GroupUsers) {
                                                                                                   // Local copy so each queued lambda captures its own
                                                                                                   // group instead of the shared loop variable.
                                                                                                   Group<JUser> temp = group;
                                                                                                   Deployment.Current.Dispatcher.BeginInvoke(() => GroupUsers.Add(temp));
                                                                                               }
                                                                                               Deployment.Current.Dispatcher.BeginInvoke(() =>
                                                                                                                                                     {
                                                                                                                                                         IsBusy = false;
                                                                                                                                                         // Asks the view, through the messenger, to scroll
                                                                                                                                                         // back to the top now that the groups are in place.
                                                                                                                                                         JalvabexUI.Messaging.Messenger.Default.Send(true, "ScrollToTop");
                                                                                                                                                     }

                                                                                                                                          );
                                                                                               
                                                                                               // Assigned on the worker thread right after the UI
                                                                                               // work is queued, not after it runs; SearchUser
                                                                                               // later reads it from another pool thread.
                                                                                               userList = AddressBookService.GetAllUsers();

                                                                                           }, isUpdate);
                                                    }

                                 );
        }

        /// <summary>
        /// When an address book is stored, it loads it without a refresh. Otherwise it asks the
        /// user and runs UpdateCommand on OK, which loads with isUpdate true. Cancel leaves
        /// GroupUsers unchanged.
        /// </summary>
        public void LoadContact() {
            if(AddressBookService.IsAddressBookExist()) {
                IsBusy = true;
                this.RefreshLoadingTitle = Languages.TalnenexLanguages.loading;
                LoadAddressBookAsync(false);
            } else {
                MessageBoxResult messageBoxResult =
                    MessageBox.Show(Languages.TalnenexLanguages.DownloadContactAlert, "", MessageBoxButton.OKCancel);
                if(messageBoxResult == MessageBoxResult.OK) {
                    UpdateCommand.Execute(null);
                }
            }
        }

        #endregion

        #region RecentUser

        /// <summary>
        /// Appends the official account only if no entry's nickname already matches it, ignoring
        /// case. The oldest entry (index 0) is dropped first only when the list holds exactly five.
        /// Example: 3 recent users grow to 4, while 5 stay at 5 with the first one replaced. Lists
        /// longer than five are not trimmed.
        /// </summary>
        private void AddOfficialUserToRecent() {
            if(!RecentAtUser.Any(p => !string.IsNullOrEmpty(p.nickname) && p.nickname.Equals("OfficialAppAccount", StringComparison.InvariantCultureIgnoreCase))) {
                if(this.RecentAtUser.Count == 5) this.RecentAtUser.RemoveAt(0);
                this.RecentAtUser.Add(new Suggestion() { nickname = "OfficialAppAccount" });
            }
            
        }

        #endregion

        #endregion

        #region State Events

        /// <summary>
        /// Stores the recent-block flag so IsBeingActivated can restore it.
        /// </summary>
        public override void IsBeingDeactivated() {
            Tombstoning.Save("IsRecentBlockVisible", IsRecentTextBlockVisible);
            base.IsBeingDeactivated();
        }

        #endregion

        #region Property

        public string RefreshLoadingTitle
        {
            get { return _refreshLoadingTitle; }
            set
            {
                _refreshLoadingTitle = value;
                RaisePropertyChanged("RefreshLoadingTitle");
            }
        }

        /// <summary>
        /// Accepts only a non-null value that differs from the current one and has a GetWordCount
        /// of 30 or less. A non-empty accepted value starts a search and hides the recent block and
        /// the friends list. An empty value shows the friends list again. The three notifications
        /// are raised even when the value is rejected, so bound text snaps back to the stored
        /// keyword.
        /// </summary>
        public string Keyword {
            get { return _keyword; }
            set {
                if(value != null && value.GetWordCount() <= 30 && _keyword != value) {
                    _keyword = value;
                    if(!string.IsNullOrEmpty(_keyword)) {
                        this.GetAtUsersCommand.Execute(null);
                        this.IsRecentTextBlockVisible = false;
                        this.IsFriendsVisible = false;
                    }
                    else
                    {
                        this.IsFriendsVisible = true;
                    }
                }
                RaisePropertyChanged("Keyword");
                RaisePropertyChanged("AtUser");
                RaisePropertyChanged("IsRecentTextBlockVisible");
            }
        }

        public bool IsBusy {
            get { return _isBusy; }
            set {
                _isBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }

        public string AtUser {
            // Always prefixed, so a null or empty Keyword reads as "@".
            get { return "@" + Keyword; }
            set {
                // Strips one leading "@", so "@tom" stores "tom" and "tom" stays "tom". A null
                // value reaches the Keyword setter as null and is ignored there.
                Keyword = value != null && value.StartsWith("@") ? value.Substring(1) : value;
                RaisePropertyChanged("AtUser");
            }
        }

        public bool IsFriendsVisible {
            get {
                return _isFriendsVisible;
            }
            set {
                // Notifies only on a real change, unlike the other boolean properties here.
                if (_isFriendsVisible != value) {
                    _isFriendsVisible = value;
                    this.RaisePropertyChanged(() => this.IsFriendsVisible);
                }
            }
        }

        public bool IsRecentTextBlockVisible
        {
            get
            {
                return _isRecentTextBlockVisible;
            }
            set
            {
                _isRecentTextBlockVisible = value;
                RaisePropertyChanged("IsRecentTextBlockVisible");
            }
        }

        /// <summary>
        /// Search results shown while a keyword is entered; SearchUser, AppendAtUsers and
        /// NetCallback replace their contents on the dispatcher.
        /// </summary>
        public ObservableCollection<Suggestion> UserResults { get; set; }

        /// <summary>
        /// Recent mentions plus the official account entry, capped at five only by
        /// AddOfficialUserToRecent.
        /// </summary>
        public ObservableCollection<Suggestion> RecentAtUser { get; set; }

        /// <summary>
        /// The view type which invoke the searchcontactview
        /// </summary>
        public FromViewType FromViewTp {
            get { return _fromType; }
            set { _fromType = value; }
        }

        #endregion

        #region Command

        /// <summary>
        /// Forces a refresh of the address book (isUpdate true); LoadContact also runs it after the
        /// download prompt.
        /// </summary>
        public DelegateCommand UpdateCommand {
            get {
                return _updateCommand ?? (_updateCommand = new DelegateCommand(() => {
                                                                                   IsBusy = true;
                                                                                   LoadAddressBookAsync(true);
                                                                               }));
            }
        }

        /// <summary>
        /// With no stored address book, searches over the network. Otherwise it filters the cached
        /// userList locally, which yields nothing until a load has set that list.
        /// </summary>
        public DelegateCommand GetAtUsersCommand {
            get {
                return _getAtUsersCommand ?? (_getAtUsersCommand = new DelegateCommand(() => {
                                                                                           if(!AddressBookService.IsAddressBookExist()) {
                                                                                               GetAtUsers();
                                                                                           } else {
                                                                                               SearchUser();
                                                                                           }
                                                                                       }));
            }
        }

        public DelegateCommand<string> SelectAtUserCommand {
            get {
                // p is a bare nickname and becomes "@p". Only the two handled FromViewTp values
                // receive it. For any other value the text goes nowhere, but the user is still
                // recorded as recent and navigation still goes back.
                return _selectAtUserCommand ?? (_selectAtUserCommand = new DelegateCommand<string>(p => {
                                                                                                       string txt = "@" + p;

                                                                                                       switch(FromViewTp) {
                                                                                                           case FromViewType.SendWeiboView:
                                                                                                               ViewModelLocator.Instance.SendWeiBoViewModel.SelectAtUser = txt;
                                                                                                               break;
                                                                                                           case FromViewType.DirectMessageView:
                                                                                                               DirectMessageVM.SelectAtUser = txt;
                                                                                                               break;
                                                                                                       }
                                                                                                       // Records the single pick as a recent mention with
                                                                                                       // no remark.
                                                                                                       TalbeVo.DataMgr.Instance.SaveUserToRecentAtUser(p, null);
                                                                                                       if(NavigationService.CanGoBack) {
                                                                                                           NavigationService.GoBack();
                                                                                                       }
                                                                                                   }));
            }
        }

        public DelegateCommand ConfirmCommand {
            get {
                // Collects checked entries from RecentAtUser, then UserResults, then every
                // GroupUsers group, in that order. Each one is recorded as a recent mention and
                // unchecked. Only address book entries are compared, ignoring case, with names
                // already collected. So a name checked in both the recent list and the results is
                // added twice.
                return _confirmCommand ?? (_confirmCommand = new DelegateCommand(() => {
                                                                                     List<string> selectedUsers = new List<string>();
                                                                                     foreach(Suggestion item in RecentAtUser) {
                                                                                         if(!item.IsSelected) continue;
                                                                                         TalbeVo.DataMgr.Instance.SaveUserToRecentAtUser(item.nickname, item._remark);
                                                                                         selectedUsers.Add(item.nickname);
                                                                                         item.IsSelected = false;
                                                                                     }
                                                                                     foreach(Suggestion item in UserResults) {
                                                                                         if(!item.IsSelected) continue;
                                                                                         TalbeVo.DataMgr.Instance.SaveUserToRecentAtUser(item.nickname, item._remark);
                                                                                         selectedUsers.Add(item.nickname);
                                                                                         item.IsSelected = false;
                                                                                     }
                                                                                     foreach(var group in GroupUsers) {
                                                                                         foreach(var user in group) {
                                                                                             if(!user.IsSelected) continue;
                                                                                             if(!selectedUsers.Any(p => p.Equals(user.ScreenName,StringComparison.InvariantCultureIgnoreCase))) {
                                                                                                 TalbeVo.DataMgr.Instance.SaveUserToRecentAtUser(user.ScreenName, user.Remark);
                                                                                                 selectedUsers.Add(user.ScreenName);
                                                                                             }
                                                                                             user.IsSelected = false;
                                                                                         }
                                                                                     }
                                                                                     // Each name becomes "@name " with a trailing space:
                                                                                     // tom and ann give "@tom @ann ". With nothing
                                                                                     // checked the empty string is still handed back.
                                                                                     string txt = string.Empty;

                                                                                     foreach(string user in selectedUsers) {
                                                                                         txt += string.Format("@{0} ",user);
                                                                                     }

                                                                                     // Same routing as SelectAtUserCommand: only the two
                                                                                     // handled view types receive the text, and the page
                                                                                     // is left either way.
                                                                                     switch(FromViewTp)
                                                                                     {
                                                                                         case FromViewType.SendWeiboView:
                                                                                             ViewModelLocator.Instance.SendWeiBoViewModel.SelectAtUser=txt;
                                                                                             break;
                                                                                         case FromViewType.DirectMessageView:
                                                                                             DirectMessageVM.SelectAtUser=txt;
                                                                                             break;
                                                                                     }
                                                                                     if(NavigationService.CanGoBack)
                                                                                     {
                                                                                         NavigationService.GoBack();
                                                                                     }
                                                                                 }));
            }
        }

        /// <summary>
        /// An empty or whitespace-only keyword shows a toast and stops. Otherwise it opens the
        /// network contact search page, whose view model gets this instance and the current
        /// Keyword.
        /// </summary>
        public DelegateCommand SearchOnAirCommand {
            get
            {
                return _searchOnAirCommand ?? (_searchOnAirCommand = new DelegateCommand(
                        () =>
                            {
                                if(string.IsNullOrEmpty(this.Keyword) || this.Keyword.Trim()==""){
                                    JalvabexUI.PromptControl.ToastPrompt.Show(Languages.TalnenexLanguages.EnterKeyword);
                                    return;
                                }
                                this.NavigationService.Navigate(new Uri("/View/SearchNetContactView.xaml", UriKind.Relative), () => new SearchNetContactViewModel(this.NavigationService)
                                {
                                    SearchContactVM=this, Keyword=this.Keyword
                                });
                            }));
            }
        }


        #endregion

        #region Methods

        /// <summary>
        /// Reads the stored recent mentions on a pool thread and queues one Add per user, then
        /// queues the official-account step and shows the recent block. Calls queued on the same
        /// dispatcher run in order, so the official-account check sees every stored user. A null
        /// result goes straight to the official-account step.
        /// </summary>
        public void AppendRecentUsers()
        {
            ThreadPool.QueueUserWorkItem(p =>
                                                    {
                                                        List<NetDefine.RecentAtUser> recentAtUsers = TalbeVo.DataMgr.Instance.GetRecentAtUsers();

                                                          if (recentAtUsers != null) {
                                                              foreach (NetDefine.RecentAtUser user in recentAtUsers) {
                                                                  // Local copy so each queued lambda adds its own
                                                                  // user.
                                                                  NetDefine.RecentAtUser temp = user;
                                                                  Deployment.Current.Dispatcher.BeginInvoke(() => this.RecentAtUser.Add(new Suggestion
                                                                                                                                                            { nickname = temp.ScreenName, _remark = temp.Remark}));
                                                              }
                                                          }

                                                          Deployment.Current.Dispatcher.BeginInvoke(() => {
                                                                                                        this.AddOfficialUserToRecent();
                                                                                                        IsRecentTextBlockVisible = true;
                                                                                                    });
                                                    
                                                      }
                               );

        }

        #endregion

        #region Private Method

        /// <summary>
        /// Keeps users whose ScreenName, Remark or Spelling contains Keyword, ignoring case, and
        /// takes at most the first 50 in userList order. For example, keyword "li" matches screen
        /// name "Alice". The list is filtered on a pool thread and results reach UserResults
        /// through the dispatcher.
        /// </summary>
        private void SearchUser() {
            if(userList == null) return;

            ThreadPool.QueueUserWorkItem(p =>
                                                    {
                                                        List<Suggestion> res =
                                                            userList.Where(user => user!=null&&
                                                                                    (user.ScreenName.IndexOf(Keyword, 0, StringComparison.InvariantCultureIgnoreCase) >= 0 ||
                                                                                   (!string.IsNullOrEmpty(user.Remark) && user.Remark.IndexOf(Keyword,0,StringComparison.InvariantCultureIgnoreCase)>=0) ||
                                                                                   (!string.IsNullOrEmpty(user.Spelling) && user.Spelling.IndexOf(Keyword, 0, StringComparison.InvariantCultureIgnoreCase) >= 0)))
                                                                    .Select(user => new Suggestion {
                                                                        ProfileImage = user.ProfileImageUrl,
                                                                        nickname = user.ScreenName,
                                                                        uid = user.Id,
                                                                        _remark = user.Remark
                                                                    }).Take(50).ToList();

                                                        // The clear is queued before the adds, so old
                                                        // results never mix with new ones.
                                                        Deployment.Current.Dispatcher.BeginInvoke(
                                                            () => this.UserResults.Clear());

                                                        for (int i = 0; i < res.Count; i++) {
                                                            Suggestion temp = res[i];
                                                            Deployment.Current.Dispatcher.BeginInvoke(
                                                                () => this.UserResults.Add(temp));
                                                        }
                                                    }
                                );
        }

        /// <summary>
        /// Returns when the keyword is empty or a request is already running, so keystrokes made
        /// during a request do not start another one. It sends SEARCH_ATUSER with type "0" and the
        /// page size from settings; the reply arrives in NetCallback.
        /// </summary>
        private void GetAtUsers() {
            if (string.IsNullOrEmpty(Keyword) || IsBusy) return;
            IsBusy = true;
            NetEngine netEngine = new NetEngine();
            netEngine.insideCallBack += new NetEngine.NetCallback(NetCallback);
            var request = new AtUsers() { _keyword = Keyword, _type = "0", _count = ViewModelLocator.Instance.SettingVM.DataCount.ToString() };
            netEngine.NetRequest(ServiceType.SEARCH_ATUSER, request, DataType.DATA_TYPE_JSON);
        }

        /// <summary>
        /// Replaces UserResults with res through the dispatcher. The clear is queued only if the
        /// list already has items, and always before the adds. A null or empty res leaves the list
        /// cleared.
        /// </summary>
        private void AppendAtUsers(List<Suggestion> res, bool isMore) {
            if (this.UserResults != null) {
                if (this.UserResults.Count > 0) {
                    Deployment.Current.Dispatcher.BeginInvoke(() => {
                        UserResults.Clear();
                    });
                }
            }
            if (res != null) {
                if (res.Count > 0) {
                    for (int i = 0; i < res.Count; i++) {
                        Suggestion item = res[i];
                        Deployment.Current.Dispatcher.BeginInvoke(() => {
                            this.UserResults.Add(item);
                        });
                    }
                }
            }
        }

        /// <summary>
        /// IsBusy is reset first, whatever the outcome. On success for SEARCH_ATUSER, a null
        /// response empties UserResults and a List&lt;Suggestion&gt; replaces it. Any other
        /// response changes nothing. Failures go to ErrorHandler.DisplayError.
        /// </summary>
        private void NetCallback(ServiceType type, bool isSucess, object response,TalbeVo.ResState state) {
            Deployment.Current.Dispatcher.BeginInvoke(() => {
                this.IsBusy = false;
            });
            if (isSucess) {
                if (type == ServiceType.SEARCH_ATUSER) {
                    if (response == null) {
                        Deployment.Current.Dispatcher.BeginInvoke(() => UserResults.Clear());
                    }
                    else if (response is List<Suggestion>) {
                        AppendAtUsers(response as List<Suggestion>, state.isHasMore);
                    }
                }               
            } else {
                ErrorHandler.DisplayError(response, type);
            }
        }



        #endregion
    }   
}
