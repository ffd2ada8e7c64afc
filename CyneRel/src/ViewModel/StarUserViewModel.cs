/*
 * Lists recommended users for the category chosen by Id_Class and Id_Depart, paging through
 * HotUserSub requests, and lets the user follow or unfollow each one. The current page number is
 * sent both as the page and as the request id. The callback reads that id back to tell a first
 * page, which clears the list, from later pages. Follow and unfollow disable a row's button, call
 * CommonRequest, and re-enable it through SetButtonEnable on success or on error. Collection
 * changes are queued on the UI dispatcher in order.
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
    public class StarUserViewModel : ViewModelBase
    {
        public ObservableCollection<RecommendUser> StarUsers { get; set; }

        private string _refreshLoadingTitle = TalnenexLanguages.loading;
        /// <summary>
        /// One-based page for the next request. It goes up by one after every non-null result and
        /// is reset to 1 by RefreshCommand.
        /// </summary>
        private int starUserPage = 1;

        #region Constructor
        public StarUserViewModel(INavigationService nav)
            : base(nav)
        {
            if (StarUsers == null)
            {
                StarUsers = new ObservableCollection<RecommendUser>();
            }

            if (StarUsers.Count == 0)
            {
                // Queued rather than called directly. When the view model is built on the UI
                // thread, Id_Class and Id_Depart set right after construction are already in place
                // when the request is built.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    LoadStarUsers();
                });
            }
        }
        #endregion

        #region property
        public string Id_Class { get; set; }
        public string Id_Depart { get; set; }

        private bool _isBusy;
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

        private string _title;
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                RaisePropertyChanged(() => Title);
            }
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


        #region Internal Method

        /// <summary>
        /// Page size comes straight from DataCount, with no signed-out fallback. requestId carries
        /// the page number, which the callback sees again as state.requestID.
        /// </summary>
        private void LoadStarUsers()
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                IsBusy = true;
            });
            NetEngine engine = new NetEngine();
            engine.insideCallBack += new NetEngine.NetCallback(netCallback);
            CmdBase data = new ListCmd()
            {
                _class = Id_Class,
                _depart = Id_Depart,
                _page = starUserPage.ToString(),
                _pagesize = ViewModelLocator.Instance.SettingVM.DataCount.ToString(),
                requestId = starUserPage.ToString()
            };
            engine.NetRequest(ServiceType.HotUserSub, data, DataType.Json, null);
        }

        private void netCallback(ServiceType type, bool isSucess, object response, ResState state)
        {
            if (isSucess)
            {
                if (type == ServiceType.HotUserSub)
                {
                    HotUser[] userResult = response as HotUser[];
                    // isMore is true only for a non-null result at least DataCount long, and
                    // isRefresh is true when requestID is "1". For example, with DataCount 20, a
                    // page 1 result of 20 users gives isMore true and isRefresh true.
                    AppendStarUser(userResult, userResult == null || userResult.Length < ViewModelLocator.Instance.SettingVM.DataCount ? false : true, state.requestID == "1" ? true : false);
                }
            }
            else
            {
                HandlerError(response, type,state);
            }
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                IsBusy = false;
            });
        }

        /// <summary>
        /// Inner code 40028 with a message longer than six characters shows a toast of the text
        /// after the first six. Code 20506 with a state re-enables the row whose user id equals
        /// state.requestID. Everything else goes to ErrorHandler.
        /// </summary>
        private void HandlerError(object response, ServiceType type,ResState state)
        {
            ErrorRes errInfo = response as ErrorRes;
            if (errInfo != null && errInfo.InnErrcode == "40028" && errInfo.ErrInfo.Length > 6)
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        ToastPrompt.Show(errInfo.ErrInfo.Substring(6));
                    });
            }
            else if (errInfo != null && errInfo.ErrCode == "20506" && state!=null)
            {
                SetButtonEnable(state.requestID, true);
            }
            else
            {
                ErrorHandler.DisplayError(response, type);
            }
        }

        /// <summary>
        /// Each dispatcher call runs in queue order: drop the old marker, clear on refresh, add
        /// each user, then set the marker on the new last row. Every row starts not followed and
        /// enabled, and no duplicate check is made. The page counter is incremented right away on
        /// the calling thread, not on the dispatcher.
        /// </summary>
        private void AppendStarUser(HotUser[] userResult, bool isMore,bool isRefresh)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                if (StarUsers.Count > 0)
                {
                    StarUsers.Last().IsMore = false;
                }

                if (isRefresh)
                {
                    StarUsers.Clear();
                }
            });

            if (userResult != null)
            {
                for (int i = 0; i < userResult.Length; i++)
                {
                    HotUser item = userResult[i];
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        RecommendUser user = new RecommendUser
                        {
                            User = item,
                            IsFollowed = false,
                            IsFollowEnabled = true
                        };
                        StarUsers.Add(user);
                    });
                }
                starUserPage++;
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    // The marker goes only on the last row, so IsMore marks the place where
                    // get-more continues.
                    if (StarUsers.Count > 0)
                    {
                        StarUsers.Last().IsMore = isMore;
                    }
                });
            }
        }

        /// <summary>
        /// Looks up the row by the returned user's Id. The lookup runs on the calling thread, and
        /// only the state change is queued to the dispatcher.
        /// </summary>
        private void SetButtonEnable(JUser user, bool isFollowed)
        {
            RecommendUser item = StarUsers.FirstOrDefault(x => x.User.Uid == user.Id);
            if (item != null)
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        item.IsFollowEnabled = true;
                        item.IsFollowed = isFollowed;
                    });
            }
        }

        /// <summary>
        /// Same as the JUser overload but matches on a raw uid string. The error paths use it to
        /// restore a row's previous followed state.
        /// </summary>
        private void SetButtonEnable(string userId, bool isFollowed)
        {
            RecommendUser item = StarUsers.FirstOrDefault(x => x.User.Uid == userId);
            if (item != null)
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        item.IsFollowEnabled = true;
                        item.IsFollowed = isFollowed;
                    });
            }
        }

        #endregion

        #region Command

        private DelegateCommand _getMoreCommand;
        public DelegateCommand GetMoreCommand
        {
            get
            {
                return _getMoreCommand ?? (_getMoreCommand = new DelegateCommand(() =>
                {
                    // For class "8888" with depart "888", paging stops once starUserPage reaches
                    // 3, that is after two loaded pages. The marker is cleared and no request is
                    // sent.
                    if (Id_Class == "8888" && Id_Depart == "888" && starUserPage >= 3)
                    {
                        StarUsers.Last().IsMore = false;
                        return;
                    }

                    RefreshLoadingTitle = TalnenexLanguages.loading;
                    LoadStarUsers();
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
                    // Page 1 also sends requestId "1", so the callback clears the list before
                    // adding.
                    starUserPage = 1;
                    RefreshLoadingTitle = TalnenexLanguages.StatusLoading;
                    LoadStarUsers();
                }));
            }
        }

        private DelegateCommand<RecommendUser> _followCommand;
        public DelegateCommand<RecommendUser> FollowCommand
        {
            get
            {
                return _followCommand ?? (_followCommand = new DelegateCommand<RecommendUser>((p) =>
                {
                    // The button stays disabled until a callback re-enables it. On success the
                    // followed state is set from the returned user; on error it is reset to
                    // p.IsFollowed, which is unchanged here. The last callback clears IsBusy on
                    // the dispatcher.
                    IsBusy = true;
                    p.IsFollowEnabled = false;
                    if (p.IsFollowed)
                    {
                        FriendShip data = new FriendShip()
                        {
                            _userId = p.User.Uid
                        };
                        CommonRequest.UnFollow(data, (user) =>
                        {
                            SetButtonEnable(user, false);
                        }, (error, type) =>
                        {
                            HandlerError(error, type,null);
                            SetButtonEnable(p.User.Uid, p.IsFollowed);
                        }, () =>
                        {
                            Deployment.Current.Dispatcher.BeginInvoke(() => { IsBusy = false; });
                        });

                    }
                    else
                    {
                        FriendShip data = new FriendShip()
                        {
                            _userId = p.User.Uid
                        };
                        // Only the follow request sets requestId, and it uses the target's uid.
                        data.requestId = p.User.Uid;
                        CommonRequest.Follow(data, (user) =>
                        {
                            SetButtonEnable(user, true);
                        }, (error, type) =>
                        {
                            HandlerError(error, type, null);
                            SetButtonEnable(p.User.Uid, p.IsFollowed);
                        }, () =>
                        {
                            Deployment.Current.Dispatcher.BeginInvoke(() => { IsBusy = false; });
                        });
                    }
                }));
            }
        }
        #endregion
    }
}
