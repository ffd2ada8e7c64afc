/*
 * Searches posts or users by a keyword and lets the user follow, unfollow or post to that keyword
 * as a topic. SearchSelectIndex picks the kind: 0 searches posts and 1 searches users, and the
 * commands and DoSearch route to SearchWeibo or SearchUser. Each search sets its own in-flight
 * flag and sends a paged NetDefine command through NetEngine. The shared netCallback clears the
 * flag for that request type, appends results on the UI dispatcher, advances the page, and sends
 * Messenger messages for the empty-result text and the topic's follow state. The keyword survives
 * tombstoning under a key built from the page URI.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Device.Location;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Net.NetworkInformation;
using JalvabexUI.Command;
using JalvabexUI.Messaging;
using JalvabexUI.PromptControl;
using CyneRel.Common;
using CyneRel.Helper;
using System.Windows.Threading;
using CyneRel.Model;
using ImageTools;
using TalbeVo;
using TalbeVo.Model.JObjectDefine;
using TalbeVo.Model.JObjectDefine;

namespace CyneRel.ViewModel
{
    public class SearchViewModel : JalvabexUI.ViewModel.ViewModelBase
    {
        /// <summary>
        /// One flag per request type. Each is set when its request starts and cleared in
        /// netCallback, so a second call while a request is out does nothing.
        /// </summary>
        private bool isSearchingUser = false;
        private bool isSearchTimeline = false;
        private bool isFollowing = false;
        private bool isUnFollowing = false;
        /// <summary>
        /// Makes the saved keyword key distinct per page, as SearchKeyword_ followed by this URI.
        /// </summary>
        private string currentPageUri;

        public ObservableCollection<JStatus> WeiboResults { get; private set; }

        public ObservableCollection<JUser> UserResults { get; private set; }

        /// <summary>
        /// Empty means the keyword is not a followed topic; otherwise it holds the trend id that
        /// FollowTopic sends to unfollow.
        /// </summary>
        public string CurTopicId = "";

        private bool _isBusy;

        private bool _isStatusMore;

        private bool _isUserMore;

        private string _keyword;

        private string _refreshLoadingTitle = Languages.TalnenexLanguages.Searching;

        private int _searchSelectIndex;

        private DelegateCommand _getMoreCommand;

        private DelegateCommand _refreshCommand;

        private DelegateCommand _searchCommand;

        /// <summary>
        /// Next 1-based page to request for each list. A page is advanced only when a response
        /// brings at least one item.
        /// </summary>
        int weiboStartPage = 1;
        int userStartPage = 1;

        public SearchViewModel(JalvabexUI.Sevices.INavigationService nav, string pageUri)
            : base(nav)
        {
            this.WeiboResults = new ObservableCollection<JStatus>();
            this.UserResults = new ObservableCollection<JUser>();
            currentPageUri = pageUri;
            IsBeingActivated();
        }

        public override void IsBeingActivated()
        {
            Keyword = JalvabexUI.Sevices.Tombstoning.Load<string>(string.Format("SearchKeyword_{0}", currentPageUri), null);
            // Setting the index runs the setter's check, so a restored keyword with no post
            // results starts a post search at once.
            SearchSelectIndex = 0;
            base.IsBeingActivated();
        }

        public override void IsBeingDeactivated()
        {
            JalvabexUI.Sevices.Tombstoning.Save(string.Format("SearchKeyword_{0}", currentPageUri), Keyword);
            base.IsBeingDeactivated();
        }

        public bool IsBusy
        {
            get
            {
                return this._isBusy;
            }

            set
            {
                this._isBusy = value;
                this.RaisePropertyChanged(() => this.IsBusy);
            }
        }

        public bool IsStatusMore
        {
            get
            {
                return this._isStatusMore;
            }

            set
            {
                this._isStatusMore = value;
                // Marks the last loaded post so the list can offer more. Setting false leaves the
                // marker alone; AppendWeiboResult removes it before adding.
                if (value && this.WeiboResults.Count > 0)
                {
                    this.WeiboResults.Last().IsMore = true;
                }

                this.RaisePropertyChanged(() => this.IsStatusMore);
            }
        }

        public bool IsUserMore
        {
            get
            {
                return this._isUserMore;
            }

            set
            {
                this._isUserMore = value;
                // Same marker rule as IsStatusMore, applied to the user list.
                if (value && this.UserResults.Count > 0)
                {
                    this.UserResults.Last().IsMore = true;
                }

                this.RaisePropertyChanged(() => this.IsUserMore);
            }
        }

        public string Keyword
        {
            get
            {
                return this._keyword;
            }

            set
            {
                this._keyword = value;
                this.RaisePropertyChanged(() => this.Keyword);
            }
        }

        public string RefreshLoadingTitle
        {
            get
            {
                return this._refreshLoadingTitle;
            }

            set
            {
                this._refreshLoadingTitle = value;
                this.RaisePropertyChanged(() => this.RefreshLoadingTitle);
            }
        }

        public int SearchSelectIndex
        {
            get
            {
                return this._searchSelectIndex;
            }

            set
            {
                this._searchSelectIndex = value;

                // Switching tabs searches only when there is a keyword and the chosen tab's list
                // is still empty, so results already loaded are kept.
                if (!string.IsNullOrEmpty(Keyword))
                {
                    if (SearchSelectIndex == 0 && WeiboResults.Count == 0)
                    {
                        SearchWeibo();
                    }
                    else if (SearchSelectIndex == 1 && UserResults.Count == 0)
                    {
                        SearchUser();
                    }
                }
            }
        }

        public DelegateCommand GetMoreCommand
        {
            get
            {
                // Loads the next page for the current tab and appends it; an index other than 0 or
                // 1 does nothing.
                return this._getMoreCommand ?? (this._getMoreCommand = new DelegateCommand(() =>
                {
                    this.RefreshLoadingTitle = Languages.TalnenexLanguages.loading;
                    if (this.SearchSelectIndex == 0)
                    {
                        this.SearchWeibo();
                    }
                    else if (this.SearchSelectIndex == 1)
                    {
                        this.SearchUser();
                    }
                }));
            }
        }

        public DelegateCommand RefreshCommand
        {
            get
            {
                // Restarts the current tab from page 1 with an empty list; without a keyword the
                // command does nothing.
                return this._refreshCommand ?? (this._refreshCommand = new DelegateCommand(() =>
                {
                    if (!string.IsNullOrEmpty(Keyword))
                    {
                        this.RefreshLoadingTitle = Languages.TalnenexLanguages.Searching;
                        if (this.SearchSelectIndex == 0)
                        {
                            this.weiboStartPage = 1;
                            if (this.WeiboResults == null)
                            {
                                this.WeiboResults = new ObservableCollection<JStatus>();
                            }

                            this.WeiboResults.Clear();                                              
                            this.SearchWeibo();
                        }
                        else if (this.SearchSelectIndex == 1)
                        {
                            this.userStartPage = 1;
                            if (this.UserResults == null)
                            {
                                this.UserResults = new ObservableCollection<JUser>();
                            }

                            this.UserResults.Clear();
                            this.SearchUser();
                        }
                    }
                }));
            }
        }

        public DelegateCommand SearchCommand
        {
            get
            {
                // A new search clears the current tab and starts again from page 1.
                return this._searchCommand ?? (this._searchCommand = new DelegateCommand(() =>
                {
                    this.RefreshLoadingTitle = Languages.TalnenexLanguages.Searching;
                    this.DoSearch(true);
                }));
            }
        }

        /// <summary>       
        /// 重置话题状态
        /// </summary>
        public void ResetTopicState()
        {
            // The false message tells listeners the keyword is not a followed topic.
            CurTopicId = "";
            Messenger.Default.Send<bool>(false, "SearchIsFollowedTopic");
        }



        /// <summary>       
        /// 参与话题
        /// </summary>
        public void AttendTopic()
        {
            // On the post tab the composer opens as a new post prefilled with the keyword as a
            // topic, so abc becomes #abc#. Otherwise the main user page's send command runs with
            // no prefilled text.
            if (SearchSelectIndex == 0)
            {
                ViewModelLocator.Instance.SendWeiBoViewModel.CurrentType = SendWeiboType.NewWeibo;
                ViewModelLocator.Instance.SendWeiBoViewModel.Status = GetTopic(Keyword);
                base.NavigationService.Navigate(new Uri("/View/SendWeiboView.xaml", UriKind.Relative));
            }
            else
            {
                ViewModelLocator.Instance.MainUserPageVM.SendWeiboCommand.Execute(null);
            }
        }


        /// <summary>        
        /// 关注话题            
        /// </summary>
        public void FollowTopic()
        {
            // No topic id means following: the server gets the keyword without its surrounding #
            // marks. With an id, the topic is unfollowed by that id. Each branch has its own flag,
            // so repeated taps send only one request.
            if (string.IsNullOrEmpty(CurTopicId))
            {
                if (!isFollowing)
                {
                    isFollowing = true;
                    RefreshLoadingTitle = "";
                    IsBusy = true;
                    // An empty keyword undoes the flag and busy state and sends nothing.
                    if (string.IsNullOrEmpty(Keyword))
                    {
                        isFollowing = false;
                        IsBusy = false;
                        return;
                    }
                    NetEngine n = new NetEngine();


                    NetDefine.CmdBase cmd = new NetDefine.FollowTrend() { _trendName = GetHotword(Keyword) };

                    n.insideCallBack += netCallback;

                    n.NetRequest(NetDefine.ServiceType.FollowTopic, cmd);
                }
                
            }
            else
            {
                if (!isUnFollowing)
                {
                    isUnFollowing = true;
                    IsBusy = true;

                    NetEngine n = new NetEngine();

                    NetDefine.CmdBase cmd = new NetDefine.DestoryTrend() { _trendId = CurTopicId };


                    n.insideCallBack += netCallback;

                    n.NetRequest(NetDefine.ServiceType.DestoryTopic, cmd);
                }
            }
        }

        private bool IsTopic(string keyword)
        {
            // A keyword counts as a topic when it both starts and ends with #, so a lone # counts
            // too.
            if (keyword.StartsWith("#") && keyword.EndsWith("#"))
            {
                return true;
            }
            return false;
        }

        private string GetTopic(string keyword)
        {
            if (string.IsNullOrEmpty(keyword))
            {
                return "";
            }

            // A plain keyword is wrapped in # marks: abc gives #abc# and #abc# stays as is. #abc
            // does not end with #, so it gives ##abc#.
            if (IsTopic(keyword))
            {
                return keyword;
            }
            else
            {
                return "#" + keyword + "#";
            }
        }

        private string GetHotword(string keyword)
        {
            // Strips the outer # marks from a topic: #abc# gives abc and ## gives an empty string.
            // A lone # is returned unchanged because of the length check.
            if (IsTopic(keyword) && keyword.Length >= 2)
            {
                return keyword.Substring(1,keyword.Length-2);
            }
            else
            {
                return keyword;
            }
        }

        public void DoSearch(bool isClearResult)
        {
            if (string.IsNullOrEmpty(Keyword))
            {
                return;
            }

            // Any index other than 0 runs the user search here.
            if (this.SearchSelectIndex == 0)
            {
                this.SearchWeibo(isClearResult);
            }
            else
            {
                SearchUser(isClearResult);
            }
        }

        private void SearchWeibo(bool isClearResult = false)
        {
            if (!isSearchTimeline)
            {
                // IsBusy is raised and the no-results text is hidden before the request, so an old
                // empty message does not show while loading.
                isSearchTimeline = true;
                IsBusy = true;
                if (isClearResult)
                {
                    this.WeiboResults.Clear();
                    weiboStartPage = 1;
                }

                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    Messenger.Default.Send(Visibility.Collapsed,
                        "TalnenexResultsTextVisibility");
                });

                NetEngine n = new NetEngine();
                // Page and count are sent as strings, and the page size follows the DataCount
                // setting.
                NetDefine.CmdBase cmd = new NetDefine.SearchMessage() {_q = Keyword, _page=weiboStartPage.ToString(), _count = ViewModelLocator.Instance.SettingVM.DataCount.ToString()};

                n.insideCallBack += netCallback;

                n.NetRequest(NetDefine.ServiceType.Topic, cmd);
            }
        }       

        private void SearchUser(bool isClear = false)
        {
            if (!isSearchingUser)
            {
                isSearchingUser = true;
                IsBusy = true;
                if (isClear)
                {
                    this.UserResults.Clear();
                    userStartPage = 1;
                }

                Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        Messenger.Default.Send(Visibility.Collapsed,
                            "UserResultsTextVisibility");
                    });

                NetEngine n = new NetEngine();
                // Same pattern as SearchWeibo, using the user page counter; _sort is fixed at "2".
                NetDefine.CmdBase cmd = new NetDefine.SearchUser() { _keyWord = Keyword, _page = userStartPage.ToString(), _count = ViewModelLocator.Instance.SettingVM.DataCount.ToString(), _sort="2" };
                n.insideCallBack += netCallback;

                n.NetRequest(NetDefine.ServiceType.SearchUser, cmd);
            }
        }

        private void netCallback(NetDefine.ServiceType type, bool isSucess, object response, ResState state)
        {
            // The in-flight flag is cleared before the result is checked, so a failed request can
            // be retried.
            switch (type)
            {
                case NetDefine.ServiceType.Topic:
                    isSearchTimeline = false;
                    break;
                case NetDefine.ServiceType.SearchUser:
                    isSearchingUser = false;
                    break;
                case NetDefine.ServiceType.FollowTopic:
                    isFollowing = false;
                    break;
                case NetDefine.ServiceType.DestoryTopic:
                    isUnFollowing = false;
                    break;
                default:
                    break;
            }
            
            if (isSucess)
            {
                // Results are used only when the response has the expected type. Otherwise nothing
                // is appended, but IsBusy is still cleared below.
                if (type == NetDefine.ServiceType.Topic && response is TalbeVo.Model.JObjectDefine.SearchWeiboResponse)
                {
                    TalbeVo.Model.JObjectDefine.SearchWeiboResponse searchResult = response as TalbeVo.Model.JObjectDefine.SearchWeiboResponse;

                    // More is offered whenever the page had any posts, even if fewer than
                    // requested; an empty page turns it off.
                    AppendWeiboResult(searchResult.Statues, searchResult.Statues != null && searchResult.Statues.Count > 0);

                    // This block is queued after the appends that AppendWeiboResult queued, and
                    // the dispatcher runs them in order, so the count includes the new posts. A
                    // followed topic records its trend id for unfollowing.
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        if (searchResult.IsFollow)
                        {
                            CurTopicId = searchResult.TrendId;
                            Messenger.Default.Send<bool>(true, "SearchIsFollowedTopic");
                        }
                        else
                        {
                            Messenger.Default.Send<bool>(false, "SearchIsFollowedTopic");
                        }

                        if (WeiboResults.Count > 0)
                        {
                            Messenger.Default.Send(Visibility.Collapsed,
                                                   "TalnenexResultsTextVisibility");
                        }
                        else
                        {
                            Messenger.Default.Send(Visibility.Visible,
                                                   "TalnenexResultsTextVisibility");
                        }
                    });
                }
                else if (type == NetDefine.ServiceType.SearchUser && response is List<TalbeVo.Model.JObjectDefine.JUser>)
                {
                    List<TalbeVo.Model.JObjectDefine.JUser> users = response as List<TalbeVo.Model.JObjectDefine.JUser>;
                    AppendUserResult(users, users != null && users.Count > 0);

                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        if (UserResults != null && UserResults.Count > 0)
                        {
                            Messenger.Default.Send(Visibility.Collapsed,
                                                   "UserResultsTextVisibility");
                        }
                        else
                        {
                            Messenger.Default.Send(Visibility.Visible,
                                                   "UserResultsTextVisibility");
                        }
                    });
                }
                else if (type == NetDefine.ServiceType.FollowTopic && response is TalbeVo.Model.JObjectDefine.TopicId)
                {
                    // The id returned by the server is kept, so the next FollowTopic call
                    // unfollows.
                    CurTopicId = (response as TalbeVo.Model.JObjectDefine.TopicId).Value;
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        ToastPrompt.Show(Languages.TalnenexLanguages.FollowSuccess);
                        Messenger.Default.Send<bool>(true, "SearchIsFollowedTopic");
                    }
                                );
                }
                else if (type == NetDefine.ServiceType.DestoryTopic)
                {
                    // Unfollow success reads no response body. The id is cleared, so the next
                    // FollowTopic call follows again.
                    CurTopicId = "";
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        ToastPrompt.Show(Languages.TalnenexLanguages.CancelFollowSuccess);
                        Messenger.Default.Send<bool>(false, "SearchIsFollowedTopic");
                    });
                }
            }
            else
            {
                ErrorHandler.DisplayError(response, type);
            }

            // IsBusy is cleared on the dispatcher after all queued result updates, for success and
            // failure alike.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                IsBusy = false;
            });
        }


        private void AppendWeiboResult(List<TalbeVo.Model.JObjectDefine.JStatus> searchResult, bool isMore)
        {
            // Removes the more marker from the current last post first, so after the append only
            // the new last post carries it.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                if (this.WeiboResults.Count > 0)
                {
                    this.WeiboResults.Last().IsMore = false;
                }
            });            

            // A null list leaves both the page number and the more state unchanged.
            if (searchResult != null)
            {
                string[] id = new string[searchResult.Count];
                for (int index = 0; index < searchResult.Count; index++)
                {
                    // item is declared inside the loop, so each queued action adds its own post.
                    // Posts whose IsDeleted is not 0 are dropped on the UI thread, yet they still
                    // count toward advancing the page.
                    var item = searchResult[index];
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        if (item.IsDeleted == 0)
                        {
                            this.WeiboResults.Add(item);
                        }
                    });                    
                    id[index] = item.Id;
                }

                // Queued after the adds, so IsStatusMore marks the new last post.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    this.IsStatusMore = isMore;
                });
                if (searchResult.Count > 0)
                {
                    weiboStartPage++;
                }
            }
        }

        private void AppendUserResult(List<TalbeVo.Model.JObjectDefine.JUser> userResult, bool isMore)
        {            
            // Same order as AppendWeiboResult, without the deletion filter: clear the old marker,
            // queue each user, advance the page when users came back, then queue IsUserMore.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                if (this.UserResults.Count > 0)
                {
                    this.UserResults.Last().IsMore = false;
                }
            });

            if (userResult != null)
            {
                for (int index = 0; index < userResult.Count; index++)
                {
                    var item = userResult[index];
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                            this.UserResults.Add(item);
                            
                    });                    
                }
                if (userResult.Count > 0)
                {
                    userStartPage++;
                }
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    this.IsUserMore = isMore;
                });
            }
        }
    }
}
