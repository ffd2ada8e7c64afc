/*
 * Shows the list of hot topics and opens a search for the one the user picks. The constructor and
 * RefreshCommand call GetHotTrends, which sets IsBusy and sends a location-trends request.
 * netCallback receives the answer off the UI thread and posts each trend into HotTrends through
 * the dispatcher. It then sends visibility messages so the search view and the topic view can show
 * or hide their empty-list text. SelectTopicCommand navigates to the topic result page with the
 * keyword in the query string and builds a view model for it, which starts the search at once.
 */
using JalvabexUI.Command;
using JalvabexUI.Messaging;
using JalvabexUI.Sevices;
using JalvabexUI.ViewModel;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Threading;
using TalbeVo;
using TalbeVo.Model.JObjectDefine;

namespace CyneRel.ViewModel
{
    public class HotTopicViewModel : ViewModelBase
    {
        private bool _isBusy = false;
        private string _loadMoreContent;
        private string _refreshLoadingTitle = Languages.TalnenexLanguages.StatusLoading;
        private DelegateCommand<string> _selectTopicCommand;
        private DelegateCommand _refreshCommand;
                
        public HotTopicViewModel(INavigationService nav)
            : base(nav)
        {
            // A fresh instance always has a null HotTrends here, so the collection is created and
            // a first load starts immediately.
            if (HotTrends == null)
            {
                HotTrends = new ObservableCollection<Trend>();
            }
            if (HotTrends.Count == 0)
            {
                GetHotTrends();
            }
        }

        public DelegateCommand<string> SelectTopicCommand
        {
            get
            {
                return _selectTopicCommand
                    ?? (_selectTopicCommand = new DelegateCommand<string>(p =>
                    {
                        // The same URL string is passed both to the navigation call and to the new
                        // view model.
                        string url = string.Format("/View/TopicResultView.xaml?keyword={0}", p);
                        // The delegate builds the view model that goes with the navigation.
                        // DoSearch(true) starts the search before the view model is returned.
                        NavigationService.Navigate(new Uri(url, UriKind.Relative), () =>
                        {
                            TopicResultViewModel vm = new TopicResultViewModel(NavigationService, url);
                            vm.Keyword = p;
                            vm.DoSearch(true);
                            return vm;
                        });
                    }));
            }
        }

        public DelegateCommand RefreshCommand
        {
            get
            {
                return _refreshCommand
                    ?? (_refreshCommand = new DelegateCommand(() =>
                    {
                        if (HotTrends == null)
                        {
                            HotTrends = new ObservableCollection<Trend>();
                        }
                        // Clearing before the request leaves the list empty while the new trends
                        // load.
                        HotTrends.Clear();
                        GetHotTrends();
                    }));
            }
        }

        public ObservableCollection<Trend> HotTrends
        {
            get;
            // The private setter means only this class replaces the collection; views see changes
            // through the ObservableCollection itself.
            private set;
        }

        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                _isBusy = value;
                // Every assignment, even an unchanged one, also switches LoadMoreContent between
                // the loading constant and the load-more constant.
                LoadMoreContent = value ? CyneRel.Common.Constants.Loading : CyneRel.Common.Constants.LoadMore;
                RaisePropertyChanged("IsBusy");
            }
        }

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

        public string LoadMoreContent
        {
            get
            {
                return _loadMoreContent;
            }
            set
            {
                _loadMoreContent = value;
                RaisePropertyChanged(() => LoadMoreContent);
            }
        }

        private void GetHotTrends()
        {
            IsBusy = true;
            NetEngine engine = new NetEngine();
            engine.insideCallBack += new NetEngine.NetCallback(netCallback);
            // A plain CmdBase with no extra parameters is sent.
            NetDefine.CmdBase cmd = new NetDefine.CmdBase();
            engine.NetRequest(NetDefine.ServiceType.LocationTrends, cmd, NetDefine.DataType.JSON, null);
        }

        private void netCallback(NetDefine.ServiceType type, bool isSucess, object response, ResState state)
        {
            if (isSucess)
            {
                if (type == NetDefine.ServiceType.LocationTrends)
                {
                    HotTrends trendRes = response as HotTrends;
                    AppendHotHopics(trendRes, (null != trendRes && null != trendRes.Trends && trendRes.Trends.Count >= ViewModelLocator.Instance.SettingVM.DataCount));
                    // This post is queued after the per-trend adds, so HotTrends.Count already
                    // includes the new trends. The search view's hot-topic text is hidden whenever
                    // at least one trend exists.
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        if (HotTrends.Count > 0)
                        {
                            JalvabexUI.Messaging.Messenger.Default.Send(Visibility.Collapsed, "SearchView_HotTopicText_Visibility");
                        }
                        else
                        {
                            JalvabexUI.Messaging.Messenger.Default.Send(Visibility.Visible, "SearchView_HotTopicText_Visibility");
                        }
                    });
                }
            }
            else
            {
                // On failure, no trends are appended, but the final post below still runs.
                Common.ErrorHandler.DisplayError(response, type);
            }
            // Runs for success and failure alike. The topic view's empty-list text shows when no
            // trend is present, for example after an error that follows a refresh which cleared
            // the list.
            Deployment.Current.Dispatcher.BeginInvoke(delegate
            {
                IsBusy = false;
                if (HotTrends.Count == 0)
                {
                    JalvabexUI.Messaging.Messenger.Default.Send(Visibility.Visible, "HotTopicView_HotTopicText_Visibility");
                }
                else
                {
                    JalvabexUI.Messaging.Messenger.Default.Send(Visibility.Collapsed, "HotTopicView_HotTopicText_Visibility");
                }
            });
        }

        private void AppendHotHopics(HotTrends trendRes, bool isMore)
        {
            if (null != trendRes && trendRes.Trends != null)
            {
                for (int i = 0; i < trendRes.Trends.Count; i++)
                {
                    // The trend is copied into a loop-local variable so each posted lambda adds
                    // its own trend. Capturing i instead would read it after the loop had
                    // finished.
                    Trend trend = trendRes.Trends[i];
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        HotTrends.Add(trend);
                    });
                }
            }
        }
    }
}
