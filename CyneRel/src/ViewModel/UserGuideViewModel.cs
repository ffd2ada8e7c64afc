/*
 * Drives a first-run guide that shows three recommendation lists: star users, a second user list
 * (TopGenera) and hot trends. The user can follow or unfollow entries from these lists. Each list
 * is fetched only when its tab is first selected, and the two user lists page on demand. Trend
 * requests and follow-trend requests go through a new NetEngine each time, and all of them report
 * back to the single netCallback. That callback routes each reply by service type and requestID.
 * User follows go through CommonRequest with their own callbacks. Collection, flag and counter
 * updates are queued to the UI dispatcher, the follow counters switch GuideTipDesc, and
 * FinishCommand navigates away and then resets everything through Clear.
 */
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using CyneRel.Common;
using CyneRel.Model;
using Languages;
using CyneRel.Service;
using JalvabexUI.ViewModel;
using TalbeVo;
using TalbeVo.Model.JObjectDefine;
using JalvabexUI.PromptControl;
using System.Windows;
using JalvabexUI.Command;
using JalvabexUI.Sevices;

namespace CyneRel.ViewModel
{
    public class UserGuideViewModel : ViewModelBase
    {
        private int _selectIndex;
        /// <summary>
        /// 0 -> Star
        /// 1 -> Genera
        /// 2 -> Topic
        /// </summary>
        public int SelectIndex
        {
            get
            {
                return _selectIndex;
            }
            set
            {
                _selectIndex = value;
                // A list is fetched only when its tab is selected while that list is empty, so
                // going back to a loaded tab does not refetch; later pages come from
                // GetMoreCommand, and values other than 0–2 only store the index.
                if (value == 0 && StarUsers.Count == 0)
                {
                    GetStarUsers();
                }
                else if (value == 1 && TopGenera.Count == 0)
                {
                    GetTopGenera();
                }
                else if (value == 2 && Trends.Count == 0)
                {
                    GetHotTrends();
                }
            }
        }
        /// <summary>
        /// Every trend item gets a fresh Guid RequestId in AppendHotHopics, and follow and unfollow
        /// replies use that id to find the item again.
        /// </summary>
        public ObservableCollection<RecommendTrend> Trends { get; private set; }

        public ObservableCollection<RecommendUser> StarUsers { get; private set; }

        public ObservableCollection<RecommendUser> TopGenera { get; private set; }

        private int _followedUserCount;
        public int FollowedUserCount
        {
            get
            {
                return _followedUserCount;
            }
            set
            {
                // GuideTipDesc is derived from both counters, so each counter setter also raises a
                // change for it.
                _followedUserCount = value;
                this.RaisePropertyChanged(() => this.FollowedUserCount);
                this.RaisePropertyChanged(() => this.GuideTipDesc);
            }
        }

        private int _followTrendCount;
        public int FollowTrendCount
        {
            get
            {
                return _followTrendCount;
            }
            set
            {
                _followTrendCount = value;
                this.RaisePropertyChanged(() => this.FollowTrendCount);
                this.RaisePropertyChanged(() => this.GuideTipDesc);
            }
        }

        public string GuideTipDesc
        {
            get
            {
                // Both counts must be zero for the welcome tip; for example following one user
                // gives (1,0) and shows the result tip, and unfollowing again returns to (0,0) and
                // the welcome tip.
                return (FollowedUserCount == 0 && FollowTrendCount == 0) ? TalnenexLanguages.GuideWeclomeTip : TalnenexLanguages.GuideResultTip;
            }
        }

        private bool _isBusy;
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                this._isBusy = value;
                // The busy flag also switches the load-more label, so the label reads
                // Constants.Loading while any request is running.
                if (value)
                {
                    this.LoadMoreContent = Constants.Loading;
                }
                else
                {
                    this.LoadMoreContent = Constants.LoadMore;
                }
                this.RaisePropertyChanged("IsBusy");
            }
        }

        private string _loadMoreContent;
        public string LoadMoreContent
        {
            get
            {
                return _loadMoreContent;
            }
            set
            {
                this._loadMoreContent = value;
                this.RaisePropertyChanged(() => LoadMoreContent);
            }
        }

        private DelegateCommand _finishCommand;
        public DelegateCommand FinishCommand
        {
            get
            {
                // The command is created on first access and cached for later bindings.
                return _finishCommand ?? (_finishCommand = new DelegateCommand(() =>
                {
                    // MainUserPageVM is reset only when SendWeiBoViewModel is not in its
                    // IsSendWeiboOnly mode.
                    if (!ViewModelLocator.Instance.SendWeiBoViewModel.IsSendWeiboOnly)
                    {
                        ViewModelLocator.Instance.MainUserPageVM.Reset();
                    }
                    this.NavigationService.Navigate(new Uri("/View/MainUserView.xaml", UriKind.Relative));
                    // Clear queues its reset on the dispatcher, so the lists and counters are
                    // emptied after navigation has been requested.
                    Clear();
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
                    // Only tabs 0 and 1 page; the trends tab has no further pages here, and each
                    // call uses the page counter that the matching Append method advanced.
                    if (this.SelectIndex == 0)
                    {
                        this.GetStarUsers();
                        return;
                    }
                    if (this.SelectIndex == 1)
                    {
                        this.GetTopGenera();
                    }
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
                    // The button is disabled before the request so repeated taps cannot send a
                    // second request; it is enabled again by SetButtonEnable on success or by the
                    // error callback.
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                       {
                           p.IsFollowEnabled = false;
                       });
                    this.IsBusy = true;
                    // The item's current IsFollowed flag decides whether this tap unfollows or
                    // follows.
                    if (p.IsFollowed)
                    {
                        NetDefine.FriendShip nowP = new NetDefine.FriendShip()
                        {
                            _userId = p.User.Uid
                        };
                        // On success the returned user's Id is matched in both user lists, so a
                        // user shown in StarUsers and TopGenera is updated in both.
                        CommonRequest.UnFollow(nowP, (user) =>
                        {
                            SetButtonEnable(user, false);
                            Deployment.Current.Dispatcher.BeginInvoke(() =>
                            {
                                this.FollowedUserCount--;
                            });
                        },
                        (error, type) =>
                        {
                            // HandleError gets a null state here, so the code-specific branch
                            // cannot match and the error goes to ErrorHandler.DisplayError.
                            this.HandleError(error, type, null);
                            Deployment.Current.Dispatcher.BeginInvoke(() =>
                            {
                                p.IsFollowEnabled = true;
                            });
                        },
                        () =>
                        {
                            // The final callback clears the busy flag whatever the outcome.
                            Deployment.Current.Dispatcher.BeginInvoke(() =>
                            {
                                this.IsBusy = false;
                            });
                        });
                        return;
                    }
                    NetDefine.FriendShip pf = new NetDefine.FriendShip()
                    {
                        _userId = p.User.Uid
                    };
                    // The follow request also carries the user's Uid as its requestId.
                    pf.requestId = p.User.Uid;
                    CommonRequest.Follow(
                        pf
                        , (user) =>
                           {
                               SetButtonEnable(user, true);
                               Deployment.Current.Dispatcher.BeginInvoke(() =>
                               {
                                   this.FollowedUserCount++;
                               });
                           },
                        (error, type) =>
                        {
                            this.HandleError(error, type, null);
                            Deployment.Current.Dispatcher.BeginInvoke(() =>
                            {
                                p.IsFollowEnabled = true;
                            });
                        },
                        () =>
                        {
                            Deployment.Current.Dispatcher.BeginInvoke(() =>
                              {
                                  this.IsBusy = false;
                              });
                        }
                     );
                }));
            }
        }

        private DelegateCommand<RecommendTrend> _followTopicCommand;
        public DelegateCommand<RecommendTrend> FollowTopicCommand
        {
            get
            {
                return _followTopicCommand ?? (_followTopicCommand = new DelegateCommand<RecommendTrend>((p) =>
                {
                    // Unfollowing needs the TrendId, which is only filled in when a FollowTrend
                    // reply returned a TopicId; following uses the trend name. Both pass the
                    // item's RequestId so the reply can find the item.
                    if (p.IsFollowed)
                    {
                        this.CancelFollowTopic(p.TrendId, p.RequestId);
                        return;
                    }
                    this.FollowTopic(p.Trend.name, p.RequestId);
                }));
            }
        }

        /// <summary>
        /// Both page counters start at 1, go up by one for each non-null user reply, and are set
        /// back to 1 by Clear.
        /// </summary>
        private int starUserPage = 1;

        private int generaPage = 1;

        public UserGuideViewModel(INavigationService nav)
            : base(nav)
        {
            this.IsBeingActivated();
            this.Trends = new ObservableCollection<RecommendTrend>();
            this.StarUsers = new ObservableCollection<RecommendUser>();
            this.TopGenera = new ObservableCollection<RecommendUser>();
        }

        private void GetHotTrends()
        {
            this.IsBusy = true;

            // No requestId is set on this request; netCallback recognises the reply by its
            // HotTrends service type alone.
            TalbeVo.NetEngine weibo = new TalbeVo.NetEngine();
            weibo.insideCallBack += new TalbeVo.NetEngine.NetCallback(netCallback);
            NetDefine.CmdBase p = new NetDefine.CmdBase();
            weibo.NetRequest(NetDefine.ServiceType.HotTrends, p, NetDefine.DataType.JSon, null);
        }

        private void AppendHotHopics(HotTrends trendRes, bool isMore)
        {
            if (trendRes != null && trendRes.Trends != null)
            {
                for (int i = 0; i < trendRes.Trends.Count; i++)
                {
                    var t = trendRes.Trends[i];
                    // A new Guid per trend gives each item a unique key for matching later follow
                    // and unfollow replies.
                    string requestId = Guid.NewGuid().ToString();
                    // Items are queued one by one on the dispatcher, so they are added in the
                    // order the service returned them.
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        this.Trends.Add(new RecommendTrend()
                        {
                            Trend = t,
                            IsFollowed = false,
                            IsFollowEnabled = true,
                            RequestId = requestId
                        });
                    });

                }
            }
        }

        private void GetStarUsers()
        {
            this.IsBusy = true;
            TalbeVo.NetEngine weibo = new TalbeVo.NetEngine();
            weibo.insideCallBack += new TalbeVo.NetEngine.NetCallback(netCallback);

            // The _class and _depart values choose which user list the HotUsers service returns.
            // The constant requestId is what lets netCallback tell this reply from the TopGenera
            // one. Page size follows SettingVM.DataCount.
            NetDefine.ListCmd p = new NetDefine.ListCmd()
            {
                _class = "0001",
                _depart = "0001",
                requestId = RequestId_Star,
                _page = this.starUserPage.ToString(),
                _pagesize = ViewModelLocator.Instance.SettingVM.DataCount.ToString()
            };
            weibo.NetRequest(NetDefine.ServiceType.HotUsers, p, NetDefine.DataType.JSon, null);
        }

        private void AppendStarUser(HotUser[] userResult, bool isMore)
        {

            // The previous last item loses its IsMore flag first. This action is queued ahead of
            // the Add actions, so at most one item, the newest last one, can carry the flag.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                if (this.StarUsers.Count > 0)
                {
                    this.StarUsers.Last().IsMore = false;
                }
            });

            if (userResult != null)
            {
                for (int i = 0; i < userResult.Length; i++)
                {
                    var t = userResult[i];
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        this.StarUsers.Add(new RecommendUser()
                        {
                            User = t,
                            IsFollowed = false,
                            IsFollowEnabled = true,
                        });
                    });

                }
                // The page advances for any non-null array, even an empty one; a null result
                // leaves the page unchanged and leaves no item flagged.
                this.starUserPage++;
                // This action is queued after all the Add actions, so Last() is the final new
                // item; with DataCount 20, a reply of 20 users sets IsMore true and 15 sets it
                // false.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        if (this.StarUsers.Count > 0)
                        {
                            this.StarUsers.Last().IsMore = isMore;
                        }
                    });
            }
        }

        /// <summary>
        /// These ids are put on HotUsers requests and compared with state.requestID to route
        /// replies to the right list.
        /// </summary>
        private const string RequestId_Star = "RequestId_Star";
        private const string RequestId_Genera = "RequestId_Genera";

        /// <summary>
        /// Same flow as GetStarUsers, but with its own list parameters, requestId and page counter.
        /// </summary>
        private void GetTopGenera()
        {
            this.IsBusy = true;
            TalbeVo.NetEngine weibo = new TalbeVo.NetEngine();
            weibo.insideCallBack += new TalbeVo.NetEngine.NetCallback(netCallback);

            NetDefine.ListCmd p = new NetDefine.ListCmd()
            {
                _class = "8888",
                _depart = "888",
                requestId = RequestId_Genera,
                _page = this.generaPage.ToString(),
                _pagesize = ViewModelLocator.Instance.SettingVM.DataCount.ToString()
            };
            weibo.NetRequest(NetDefine.ServiceType.HotUsers, p, NetDefine.DataType.JSon, null);
        }

        private void AppendTopGenera(HotUser[] userResult, bool isMore)
        {
            // Uses the same IsMore scheme as AppendStarUser, applied to TopGenera and generaPage.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                if (this.TopGenera.Count > 0)
                {
                    this.TopGenera.Last().IsMore = false;
                }
            });
            if (userResult != null)
            {
                for (int i = 0; i < userResult.Length; i++)
                {
                    var t = userResult[i];
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        this.TopGenera.Add(new RecommendUser()
                        {
                            User = t,
                            IsFollowed = false,
                            IsFollowEnabled = true,
                        });
                    });
                }
                this.generaPage++;
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        if (this.TopGenera.Count > 0)
                        {
                            this.TopGenera.Last().IsMore = isMore;
                        }
                    });
            }
        }

        /// <summary>
        /// Looks up the first matching entry in each user list, then queues the update of that
        /// entry's enabled and followed flags on the dispatcher.
        /// </summary>
        private void SetButtonEnable(JUser user, bool isFollowed)
        {
            var rui = (from p in StarUsers
                       where p.User.Uid == user.Id
                       select p).FirstOrDefault();
            if (rui != null)
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    rui.IsFollowEnabled = true;
                    rui.IsFollowed = isFollowed;
                });
            }
            var tr = (from p in TopGenera
                      where p.User.Uid == user.Id
                      select p).FirstOrDefault();
            if (tr != null)
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    tr.IsFollowEnabled = true;
                    tr.IsFollowed = isFollowed;
                });
            }
        }

        /// <summary>
        /// The topicId is stored only on a successful follow, so a later unfollow can send it; an
        /// unfollow leaves the old TrendId in place.
        /// </summary>
        private void SetTrendButtonEnable(string requestID, bool isFollowed, string topicId = "")
        {
            var rui = (from p in this.Trends
                       where p.RequestId == requestID
                       select p).FirstOrDefault();
            if (rui != null)
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    rui.IsFollowEnabled = true;
                    rui.IsFollowed = isFollowed;
                    if (isFollowed)
                    {
                        rui.TrendId = topicId;
                    }
                });
            }
        }

        /// <summary>
        /// Used by HandleError: it marks the trend matched by requestID as followed and enabled
        /// again. Only Trends is searched.
        /// </summary>
        private void SetFollowEnable(string requestID, bool isFollowed)
        {
            var rui = (from p in this.Trends
                       where p.RequestId == requestID
                       select p).FirstOrDefault();
            if (rui != null)
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    rui.IsFollowEnabled = true;
                    rui.IsFollowed = isFollowed;
                });
            }
        }

        private void FollowTopic(string topic, string requestId)
        {
            this.IsBusy = true;
            // An empty trend name returns before any request is built.
            if (string.IsNullOrEmpty(topic))
            {
                return;
            }
            TalbeVo.NetEngine weibo = new TalbeVo.NetEngine();
            NetDefine.FollowTrend p = new NetDefine.FollowTrend()
            {
                _trendName = topic,
                requestId = requestId
            };

            weibo.insideCallBack += new TalbeVo.NetEngine.NetCallback(netCallback);
            weibo.NetRequest(NetDefine.ServiceType.FollowTrend, p, NetDefine.DataType.JSon, null);
        }

        private void CancelFollowTopic(string topicId, string requestId)
        {
            this.IsBusy = true;
            TalbeVo.NetEngine weibo = new TalbeVo.NetEngine();

            // The trend is identified by the TrendId from the earlier follow reply, and requestId
            // lets the reply find the item.
            NetDefine.DestoryTrend p = new NetDefine.DestoryTrend()
            {
                _trendId = topicId,
                requestId = requestId
            };

            weibo.insideCallBack += new TalbeVo.NetEngine.NetCallback(netCallback);
            weibo.NetRequest(NetDefine.ServiceType.DestoryTrend, p, NetDefine.DataType.JSon, null);
        }

        private void Clear()
        {
            // The whole reset runs as one dispatcher action. Resetting the counters also refreshes
            // GuideTipDesc, and resetting the page counters makes the next visit start from page
            // 1.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    this.StarUsers.Clear();
                    this.TopGenera.Clear();
                    this.Trends.Clear();
                    this.IsBusy = false;
                    this.FollowedUserCount = 0;
                    this.FollowTrendCount = 0;
                    this.generaPage = 1;
                    this.starUserPage = 1;
                });
        }

        /// <summary>
        /// Shared reply handler for every NetEngine request in this class. It branches on service
        /// type, and for HotUsers also on state.requestID. Every successful reply clears IsBusy,
        /// including types no branch matches. A failed reply passes its response, cast to ErrorRes,
        /// to HandleError.
        /// </summary>
        private void netCallback(NetDefine.ServiceType type, bool isSucess, object response, TalbeVo.ResState state)
        {
            if (isSucess)
            {
                if (type == NetDefine.ServiceType.HotTrends)
                {
                    var userResult = response as HotTrends;
                    // For trends, "more" only means the reply contained at least one trend.
                    this.AppendHotHopics(userResult, (userResult != null && userResult.Trends != null && userResult.Trends.Count > 0));
                }
                else if (type == NetDefine.ServiceType.HotUsers && state.requestID == RequestId_Star)
                {
                    var userResult = response as HotUser[];
                    // A full page (Length at least DataCount) marks the list as having more to
                    // load.
                    this.AppendStarUser(userResult, (userResult != null && userResult.Length >= ViewModelLocator.Instance.SettingVM.DataCount));
                }
                else if (type == NetDefine.ServiceType.HotUsers && state.requestID == RequestId_Genera)
                {
                    var userResult = response as HotUser[];
                    this.AppendTopGenera(userResult, (userResult != null && userResult.Length >= ViewModelLocator.Instance.SettingVM.DataCount));
                }
                else if (type == NetDefine.ServiceType.FollowTrend && response is TopicId)
                {
                    this.SetTrendButtonEnable(state.requestID, true, (response as TopicId).Value);
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        this.FollowTrendCount++;
                    });
                }
                else if (type == NetDefine.ServiceType.DestoryTrend)
                {
                    this.SetTrendButtonEnable(state.requestID, false);
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        this.FollowTrendCount--;
                    });
                }
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    this.IsBusy = false;
                });
                return;
            }
            this.HandleError(response as NetDefine.ErrorRes, type, state);
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                this.IsBusy = false;
            });
        }

        /// <summary>
        /// The special branch runs only for inner code "40028" with a non-null state and an ErrInfo
        /// longer than six characters. It marks the trend found by requestID as followed and shows
        /// ErrInfo from index 6 on; for example, a 10-character ErrInfo shows its last 4
        /// characters. Every other error goes to ErrorHandler.DisplayError.
        /// </summary>
        private void HandleError(NetDefine.ErrorRes errInfo, NetDefine.ServiceType type, TalbeVo.ResState state)
        {
            if (errInfo != null && errInfo.InnErrcode == "40028" && errInfo.ErrInfo.Length > 6 && state != null)
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    this.SetFollowEnable(state.requestID, true);
                    ToastPrompt.Show(errInfo.ErrInfo.Substring(6));
                });
                return;
            }
            ErrorHandler.DisplayError(errInfo, type);
        }
    }
}
