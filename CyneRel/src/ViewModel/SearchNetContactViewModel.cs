/*
 * Searches the network for users by keyword and pages the matches into UserResults for a bound
 * list. Setting Keyword, either directly or from the tombstoned value restored on activation,
 * clears old results when the keyword changes and starts SearchUser whenever the list is empty.
 * GetMoreCommand requests the next page and RefreshCommand restarts from page one. Each request
 * goes through a new NetEngine whose callback, netCallback, hands users to appendUserResult; that
 * method posts every list change to the UI dispatcher and advances userStartPage. Picking a user
 * writes an "@name " mention into the view that opened the search, records it as recent and
 * navigates back.
 */
using Languages;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using JalvabexUI.Command;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Utils;
using TalbeVo;
using TalbeVo.Model.JObjectDefine;
using CyneRel.Common;
using System.Windows.Controls;
using CyneRel.UIAdapter;

namespace CyneRel.ViewModel
{
    public  class SearchNetContactViewModel : JalvabexUI.ViewModel.ViewModelBase
    {


        /// <summary>
        /// Supplies FromViewTp and DirectMessageVM to ViewUserCommand, so it must be assigned
        /// before that command runs.
        /// </summary>
        public SearchContactViewModel SearchContactVM { get; set; }

        private string _refreshLoadingTitle = Languages.TalnenexLanguages.StatusLoading;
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


        /// <summary>
        /// Set true by netCallback when a finished search leaves UserResults empty, and reset to
        /// false whenever a non-null Keyword is assigned.
        /// </summary>
        private bool _isHasNoResult;
        public bool IsHasNoResult
        {
            get
            {
                return _isHasNoResult;
            }
            set
            {
                _isHasNoResult = value;
                RaisePropertyChanged(() => IsHasNoResult);
            }
        }

        /// <summary>
        /// Holds all pages loaded so far. netCallback adds to it only through the dispatcher, while
        /// the Keyword setter and the commands clear it directly.
        /// </summary>
        public ObservableCollection<JUser> UserResults { get; private set; }

        private string _keyword;
        public string Keyword
        {
            get
            {
                return _keyword;
            }
            set
            {
                // A null keyword, for example when nothing was tombstoned, leaves every field
                // untouched and starts no search.
                if (null == value)
                {
                    return;
                }
                IsHasNoResult = false;
                Logger.Info("keyword:" + value);
                if (_keyword != value)//需要清空搜索结果
                {
                    this.UserResults.Clear();
                    userStartPage = 1;
                    _keyword = value;
                    RaisePropertyChanged("Keyword");
                }
                // Even an unchanged keyword searches again when the list is empty, using the
                // current userStartPage.
                if (UserResults.Count == 0)
                {
                    SearchUser();
                }
            }
        }

        private bool _isBusy;
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }

        private bool _isUserMore;
        public bool IsUserMore
        {
            get
            {
                return _isUserMore;
            }
            set
            {
                _isUserMore = value;
                // Marks the last loaded user so its item can offer more results. appendUserResult
                // clears the old mark before the next page arrives.
                if (value && UserResults.Count > 0)
                {
                    //最后一个
                    UserResults.Last().IsMore = true;
                }

                RaisePropertyChanged("IsUserMore");
            }
        }

        public SearchNetContactViewModel(JalvabexUI.Sevices.INavigationService service)
            : base(service)
        {
            UserResults = new ObservableCollection<JUser>();

            // Restores the tombstoned keyword, which through the Keyword setter may start a search
            // straight away.
            this.IsBeingActivated();
        }

        public override void IsBeingActivated()
        {
            Keyword = JalvabexUI.Sevices.Tombstoning.Load<string>("SearchKeyword_{0}");
            base.IsBeingActivated();
        }

        public override void IsBeingDeactivated()
        {
            JalvabexUI.Sevices.Tombstoning.Save("SearchKeyword_{0}", Keyword);
            base.IsBeingDeactivated();
        }

        private DelegateCommand<JUser> _viewUserCommand;
        public DelegateCommand<JUser> ViewUserCommand
        {
            get
            {
                return _viewUserCommand ?? (_viewUserCommand = new DelegateCommand<JUser>(p =>
                {
                    // For ScreenName abc this yields "@abc ", with a trailing space after the
                    // name.
                    string format = "@{0} ";

                    //判断来自那个视图
                    if (SearchContactVM.FromViewTp == FromViewType.SendWeiboView)
                    {
                        ViewModelLocator.Instance.SendWeiBoViewModel.SelectAtUser = string.Format(format, p.ScreenName);
                    }
                    else if (SearchContactVM.FromViewTp == FromViewType.DirectMessageView)
                    {
                        SearchContactVM.DirectMessageVM.SelectAtUser = string.Format(format, p.ScreenName);
                    }

                    //保存最近使用的
                    TalbeVo.DataMgr.Instance.SaveUserToRecentAtUser(p.ScreenName, p.Remark);

                    if (this.NavigationService.CanGoBack)
                    {
                        this.NavigationService.GoBack();
                    }
                    // The results are emptied after navigating back, so the list no longer holds
                    // the old matches.
                    this.UserResults.Clear();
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
                    // Asks for userStartPage, which appendUserResult has already moved past the
                    // last page received. The call is dropped while a request is running.
                    SearchUser();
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
                    // With no keyword this does nothing; otherwise it restarts paging at 1 with an
                    // empty list.
                    if (!string.IsNullOrEmpty(Keyword))
                    {
                        userStartPage = 1;
                        this.UserResults.Clear();
                        SearchUser();
                    }

                }));
            }
        }

        private int userStartPage = 1;
        private bool isSearchingUser;
        /// <summary>
        /// Starts one asynchronous search for page userStartPage of Keyword, sized by the DataCount
        /// setting. A call made while isSearchingUser is set is dropped, not queued; netCallback
        /// clears the flag.
        /// </summary>
        private void SearchUser()
        {
            if (isSearchingUser)
            {
                return;
            }

            isSearchingUser = true;
            IsBusy = true;

            NetDefine.CmdBase cmd = new NetDefine.SearchUser()
            {
                _keyWord = Keyword,
                _page = userStartPage.ToString(),
                _count = ViewModelLocator.Instance.SettingVM.DataCount.ToString(),
                _sort = "2",
            };

            // A fresh engine is used for each request, and netCallback is subscribed before the
            // request is sent.
            NetEngine netEngine = new NetEngine();
            netEngine.insideCallBack += new NetEngine.NetCallback(netCallback);
            netEngine.NetRequest(NetDefine.ServiceType.SearchUser, cmd, NetDefine.DataType.JSON);
        }

        /// <summary>
        /// Posts every UI-bound change through the dispatcher, and at the end queues IsBusy = false
        /// whether the request succeeded or failed.
        /// </summary>
        private void netCallback(NetDefine.ServiceType type, bool isSucess, object response, ResState state)
        {
            if (NetDefine.ServiceType.SearchUser == type)
            {
                isSearchingUser = false;
            }

            if (isSucess)
            {
                if (NetDefine.ServiceType.SearchUser == type && response is List<JUser>)
                {
                    var result1 = response as List<JUser>;
                    // isMore is true only for a non-empty page, so an empty page ends paging. For
                    // example, 20 users give IsUserMore true and 0 users give false.
                    appendUserResult(result1, result1 != null && result1.Count != 0);

                    // Queued after appendUserResult's additions, so the count check sees the new
                    // users.
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        if (this.UserResults != null && UserResults.Count > 0)
                        {
                            IsHasNoResult = false;
                        }
                        else
                        {
                            IsHasNoResult = true;
                        }
                    });
                }
            }
            else
            {
                var errInfo = response as NetDefine.ErrorRes;

                // Error code 40028 with a message longer than six characters is shown as a toast
                // of the message from its seventh character on. Every other failure goes to
                // ErrorHandler.
                if (errInfo != null && errInfo.InnErrcode == "40028" && errInfo.ErrInfo.Length > 6)
                {
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        JalvabexUI.PromptControl.ToastPrompt.Show(errInfo.ErrInfo.Substring(6));
                    });
                }
                else
                {
                    ErrorHandler.DisplayError(response, type);
                }

                Logger.Info("SearchPanorama net call back error " + (errInfo != null ? errInfo.ErrInfo : string.Empty));
            }

            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                IsBusy = false;
            });
        }

        private void appendUserResult(List<JUser> userResult, bool isMore)
        {
            // Queued before the additions, so it removes the mark from the previous last user
            // before this page is appended.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                //清除之前的more标记
                if (UserResults.Count > 0)
                {
                    UserResults.Last().IsMore = false;
                }
            });

            if (userResult != null)
            {
                foreach (var item in userResult)
                {
                    // A copy for each iteration, so each queued delegate adds its own user.
                    var user = item;
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        UserResults.Add(user);
                    });
                }

                //page
                this.userStartPage = this.userStartPage + 1;
                // userStartPage has already advanced at this point, even for an empty reply, for
                // example from 1 to 2 after the first page. IsUserMore is queued last, so its mark
                // lands on the newest last user.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    IsUserMore = isMore;
                });
            }
        }

        /// <summary>
        /// Only rewinds paging; UserResults and Keyword keep their values.
        /// </summary>
        public void Reset()
        {
            userStartPage = 1;
        }
    }
}
