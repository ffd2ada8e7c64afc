/*
 * Shows the topics (trends) a user follows, fetched page by page from the network, and lets the
 * user open a topic's search results or stop following one. GetMyTrend and CancelFollowTopic each
 * create a NetEngine and route its reply to netCallback. netCallback appends the page or removes
 * the unfollowed topic on the UI dispatcher, then clears IsBusy. Paging state lives in myTrendPage
 * and isRequestingMyTrend: RefreshCommand resets to page 1 and empties the list before fetching,
 * while GetMoreCommand asks for the next page. Title and UserId are read from Tombstoning on
 * activation and written back on deactivation.
 */
#region

using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using TalbeVo.Model.JObjectDefine;
using NetDefine;
using JalvabexUI.Command;
using JalvabexUI.Messaging;
using JalvabexUI.Sevices;
using JalvabexUI.ViewModel;
using CyneRel.Common;
using TalbeVo;
using System;
using System.Windows.Threading;
using CyneRel.Model;
using JalvabexUI.PromptControl;

#endregion

namespace CyneRel.ViewModel
{
    public class MyTrendViewModel : ViewModelBase
    {
        /// <summary>
        /// Set by GetMyTrend and cleared in netCallback, so a fetch requested while another is
        /// still running is ignored.
        /// </summary>
        private bool isRequestingMyTrend;
        private bool _isBusy;
        private DelegateCommand _getMoreCommand;
        private DelegateCommand<GetTrend> _selectTopicCommand;
        public ObservableCollection<GetTrend> MyTrends { get; set; }
        public string UserId { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// One-based page number sent with GetTrends; AppendMyTrends advances it only after a full
        /// page has arrived.
        /// </summary>
        private int myTrendPage = 1;
        private Visibility _contextVisibility = Visibility.Collapsed;

        public MyTrendViewModel(INavigationService nav)
            : base(nav)
        {
            MyTrends = new ObservableCollection<GetTrend>();
            IsBeingActivated();
        }

        public override void IsBeingActivated()
        {
            // The current user's screen name and Uid go in as the second argument, under the same
            // keys that IsBeingDeactivated writes.
            Title = Tombstoning.Load("TrendViewTitle", UserAccount.CurrentUser.ScreenName);
            UserId = Tombstoning.Load("TrendViewUserId",UserAccount.CurrentUser.Uid);
        }

        public override void IsBeingDeactivated()
        {
            Tombstoning.Save("TrendViewTitle", Title);
            Tombstoning.Save("TrendViewUserId", UserId);
        }

        public Visibility ContextVisibility
        {
            get
            {
                return _contextVisibility;
            }
            set { _contextVisibility = value; }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                RaisePropertyChanged(() => IsBusy);
            }
        }

       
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
                base.RaisePropertyChanged("RefreshLoadingTitle");
            }
        }

        public DelegateCommand GetMoreCommand
        {
            get
            {
                // Created once and cached; it keeps myTrendPage as it is, so each run requests the
                // page after the last full one.
                return _getMoreCommand ??
                (_getMoreCommand = new DelegateCommand(
                () =>
                {
                    RefreshLoadingTitle = Languages.TalnenexLanguages.loading;
                    GetMyTrend();
                }));
            }
        }

        public DelegateCommand<GetTrend> SelectTopicCommand
        {
            get
            {
                return _selectTopicCommand ??
                       (_selectTopicCommand = new DelegateCommand<GetTrend>(
                           p =>
                           {
                               // The topic text becomes the keyword query value, and the same url
                               // string is handed to the new TopicResultViewModel.
                               string url = string.Format("/View/TopicResultView.xaml?keyword={0}", p.Topic);
                               NavigationService.Navigate(new Uri(url, UriKind.Relative), () =>
                               {
                                   TopicResultViewModel topicVM = new TopicResultViewModel(NavigationService, url);
                                   topicVM.Keyword = p.Topic;
                                   // TopicFromId is 1 when the list belongs to the signed-in user
                                   // and 2 otherwise; only in the first case does the result view
                                   // model get this view model and the selected trend.
                                   if (UserId == UserAccount.CurrentUser.Uid)
                                   {
                                       topicVM.MyTrendVM = this;
                                       topicVM.MyTrend = p;
                                       topicVM.TopicFromId = 1;
                                   }
                                   else
                                   {
                                       topicVM.TopicFromId = 2;

                                   }
                                   topicVM.CurTopicId = p.TrendId;
                                   topicVM.DoSearch(true);
                                   return topicVM;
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
                    RefreshLoadingTitle = Languages.TalnenexLanguages.StatusLoading;
                    // Going back to page 1 and emptying the list first makes the fetched first
                    // page replace the old rows instead of being appended after them.
                    myTrendPage = 1;
                    if (MyTrends == null)
                    {
                        MyTrends = new ObservableCollection<GetTrend>();
                    }
                    MyTrends.Clear();
                    GetMyTrend();
                }));
            }
        }

        private DelegateCommand<string> _cancelFollowCommand;
        public DelegateCommand<string> CancelFollowCommand
        {
            get
            {
                return _cancelFollowCommand ?? (_cancelFollowCommand = new DelegateCommand<string>(
                  p =>
                  {
                      CancelFollowTopic(p);
                  }
                    ));
            }
        }
        /// <summary>
        /// netCallback gets no topic id in its reply, so the id being unfollowed is kept here; a
        /// second cancel started before the first reply overwrites it.
        /// </summary>
        private string _curCancelTopicId="";

        private void CancelFollowTopic(string topicId)
        {
            IsBusy = true;
            _curCancelTopicId = topicId;
            TalbeVo.NetEngine net = new NetEngine();
            CmdBase cmd = new DestoryTrend() { _trendId = topicId };
            net.insideCallBack += netCallback;
            net.NetRequest(ServiceType.DestoryTrend, cmd);
        }

        public void GetMyTrend()
        {
            // With no signed-in user or a fetch already running, it returns without touching
            // IsBusy.
            if (UserAccount.CurrentUser == null || isRequestingMyTrend) return;
            isRequestingMyTrend = true;
            IsBusy = true;
            TalbeVo.NetEngine net = new NetEngine();
            // The page size comes from the DataCount setting; netCallback compares the reply
            // length against the same setting to decide whether more pages exist.
            CmdBase cmd = new GetTrends() { _user_id = UserId, _page = myTrendPage.ToString(), _count = ViewModelLocator.Instance.SettingVM.DataCount.ToString() };
            net.insideCallBack += netCallback;
            net.NetRequest(ServiceType.GetTrends, cmd);
        }
        /// <summary>
        /// Mirrors follow or unfollow changes made elsewhere, but only when this list shows the
        /// signed-in user's own topics. Adding inserts at the top unless the TrendId is already
        /// present, and removing drops the item with that TrendId. Both are no-ops when the item is
        /// already in the wanted state.
        /// </summary>
        public void SyncTrend(bool isAdd, GetTrend trend)
        {
            if (UserId == UserAccount.CurrentUser.Uid && MyTrends!=null)
            {
                var item = MyTrends.FirstOrDefault(x => x.TrendId == trend.TrendId);
                if (isAdd)
                {
                    if (item == null)
                    {
                        MyTrends.Insert(0, trend);
                    }
                }
                else
                {
                    if (item != null)
                    {
                        MyTrends.Remove(item);
                    }
                }
            }
        }
        /// <summary>
        /// Handles replies to both request types. isRequestingMyTrend is cleared on every reply,
        /// success or failure, so a failed page fetch can be retried.
        /// </summary>
        private void netCallback(ServiceType type, bool isSucess, object response, ResState state)
        {
            isRequestingMyTrend = false;
            if (isSucess)
            {
                if (type == ServiceType.GetTrends)
                {
                    GetTrend[] trendRes = response as GetTrend[];
                    // isMore is true only when the reply holds at least DataCount items. For
                    // example, with DataCount 20, a reply of 20 items means another page is
                    // assumed, while 13 items marks the end.
                    AppendMyTrends(trendRes, trendRes != null && (trendRes.Length >= ViewModelLocator.Instance.SettingVM.DataCount));
                    // This is queued after the work AppendMyTrends posts, so the count it checks
                    // includes the new items; an empty list makes the placeholder text visible.
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        if (MyTrends.Count > 0)
                        {
                             Messenger.Default.Send<System.Windows.Visibility>(System.Windows.Visibility.Collapsed,
                          "SearchView_MyTopicText_Visibility");
                        }
                        else
                        {
                            Messenger.Default.Send<System.Windows.Visibility>(System.Windows.Visibility.Visible,
                    "SearchView_MyTopicText_Visibility");
                        }
                    });
                }
                else if (type == ServiceType.DestoryTrend)
                {
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        var item = MyTrends.FirstOrDefault(x => x.TrendId == _curCancelTopicId);
                        if (item != null)
                        {
                            MyTrends.Remove(item);
                        }
                        ToastPrompt.Show(Languages.TalnenexLanguages.CancelFollowSuccess);

                    });
                }
            }
            else
            {
                ErrorHandler.DisplayError(response, type);
            }

            // IsBusy is cleared on the UI thread for every reply, whatever its type or outcome.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                IsBusy = false;
            });
        }

        /// <summary>
        /// Every collection change is posted to the UI dispatcher. It first clears IsMore on the
        /// old last row, then adds each item whose TrendId is not already listed, then sets IsMore
        /// on the new last row, so only the final row carries the flag. With a null response only
        /// the first step runs.
        /// </summary>
        private void AppendMyTrends(GetTrend[] trendRes, bool isMore)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                if (MyTrends.Count > 0) MyTrends.Last().IsMore = false;
            });
            if (trendRes != null)
            {
                for (int i = 0; i < trendRes.Length; i++)
                {
                    // Declared inside the loop body, so each queued lambda captures its own item
                    // rather than the last one.
                    var item = trendRes[i];
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        var result = MyTrends.FirstOrDefault(x => x.TrendId == item.TrendId);
                        if (result == null)
                        {
                            MyTrends.Add(item);
                        }
                    });

                }
                // The page number advances at once, before the queued additions have run.
                if (isMore) myTrendPage++;
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    if (MyTrends.Count > 0) MyTrends.Last().IsMore = isMore;
                });
            }
        }

    }

}
