/*
 * Searches users by keyword over the network and lets the user pick one to open a direct message
 * with. SearchUserCommand sends a SEARCH_ATUSER request with type "1". netCallback resets IsBusy
 * and passes a result list to AppendUsers, which replaces FansResults and then reports through the
 * messenger whether any results exist. Choosing a result opens the direct message page for that
 * user, carrying RepostContent as the text to send.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Threading;
using NetDefine;
using JalvabexUI.Command;
using JalvabexUI.Messaging;
using JalvabexUI.Sevices;
using JalvabexUI.ViewModel;
using CyneRel.Common;
using TalbeVo.Model.JObjectDefine;
using TalbeVo;
using NetEngine = TalbeVo.NetEngine;

#endregion

namespace CyneRel.ViewModel {
    public class SearchFansViewModel : ViewModelBase {
        private string _keyword;
        private bool _isBusy;
        private ObservableCollection<Suggestion> _fansResults;
        private DelegateCommand _searchUserCommand;
        private DelegateCommand<Suggestion> _selectSuggestionCommand;

        #region Property

        public string Keyword {
            get { return _keyword; }
            set {
                _keyword = value;
                RaisePropertyChanged("Keyword");
            }
        }

        public bool IsBusy {
            get { return _isBusy; }
            set {
                _isBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }

        /// <summary>
        /// Set by whoever opens this page; handed to the direct message view model as SendTxt when
        /// a result is chosen.
        /// </summary>
        public string RepostContent { get; set; }

        public ObservableCollection<Suggestion> FansResults {
            get { return _fansResults; }
            set {
                _fansResults = value;
                RaisePropertyChanged("FansResults");
            }
        }		

        #endregion

        #region CommandES

        public DelegateCommand SearchUserCommand {
            get {
                return _searchUserCommand ?? (_searchUserCommand = new DelegateCommand(SearchFans));
            }
        }

        public DelegateCommand<Suggestion> SelectSuggestionCommand
        {
            // Builds a JUser from the chosen suggestion's uid, nickname and ProfileImage. The
            // direct message view model is created by the factory passed to Navigate.
            get { return _selectSuggestionCommand ?? (_selectSuggestionCommand = new DelegateCommand<Suggestion>(p =>
                                                                                                                 {
                                                                                                                     NavigationService.Navigate(new Uri("/View/DirectMessageView.xaml", UriKind.Relative), () =>
                                                                                                                                                                                        {
                                                                                                                                                                                            JUser user = new JUser { Id = p.uid, ScreenName= p.nickname, ProfileImageUrl = p.ProfileImage};
                                                                                                                                                                                            return new DirectMessageViewModel(NavigationService) 
                                                                                                                                                                                                    { SelectUser = user, SendTxt=RepostContent};
                                                                                                                                                                                        });
                                                                                                                 }));
            }
        }

        #endregion

        public SearchFansViewModel(INavigationService service)
            : base(service) {
            // FansResults is still null while IsBeingActivated runs, because it is created
            // afterwards.
            IsBeingActivated();
            FansResults = new ObservableCollection<Suggestion>();
        }

        /// <summary>
        /// 搜索网友
        /// </summary>
        private void SearchFans() {
            // Ignores an empty keyword and calls made while a request is already running.
            if(string.IsNullOrEmpty(this.Keyword)|| this.IsBusy) return;
            IsBusy = true;
            NetEngine netEngine = new NetEngine();
            netEngine.insideCallBack+=new NetEngine.NetCallback(netCallback);
            var request = new AtUsers() {_keyword = Keyword, _type = "1",_count=ViewModelLocator.Instance.SettingVM.DataCount.ToString()};
            netEngine.NetRequest(ServiceType.SEARCH_ATUSER, request, DataType.DATA_TYPE_JSON);
        }

        /// <summary>
        /// A successful reply that is not a result list skips AppendUsers but still queues SendMsg,
        /// so the empty-state message matches the current FansResults.
        /// </summary>
        private void netCallback(ServiceType type, bool isSucess, object response,TalbeVo.ResState state) {
            Deployment.Current.Dispatcher.BeginInvoke(() => {
                this.IsBusy = false;
            });
            if (isSucess) {
                if (type == ServiceType.SEARCH_ATUSER) {
                    if (response is List<Suggestion>) {
                        AppendUsers(response as List<Suggestion>,state.isHasMore);
                        return;
                    }
                }
                Deployment.Current.Dispatcher.BeginInvoke(() => {
                    SendMsg();
                });
            } else {
                ErrorHandler.DisplayError(response, type);
            }
        }

        /// <summary>
        /// Sends SearchFans_IsNoRecord with Visible when FansResults is empty and Collapsed
        /// otherwise. It reads the count when it runs, so callers queue it behind the dispatcher
        /// clear and adds.
        /// </summary>
        private void SendMsg() {

            if (FansResults.Count == 0){
                Messenger.Default.Send(Visibility.Visible, "SearchFans_IsNoRecord");
            }else{
                 Messenger.Default.Send(Visibility.Collapsed, "SearchFans_IsNoRecord");
            }
        }

        private void AppendUsers(List<Suggestion> res,bool isMore) {
            if (this.FansResults != null) {
                if (this.FansResults.Count > 0) {
                    Deployment.Current.Dispatcher.BeginInvoke(() => {
                        FansResults.Clear();
                    });
                }
            }
            if (res != null) {
                if (res.Count > 0) {
                    for (int i = 0; i < res.Count; i++) {
                        Suggestion item = res[i];
                        // Replaces each result's ProfileImage with an address built from its uid,
                        // whatever the server sent.
                        item.ProfileImage= string.Format("http://images.example/{0}/50/5615793485/1",item.uid);
                        Deployment.Current.Dispatcher.BeginInvoke(() => {
                            this.FansResults.Add(item);
                        });
                    }
                }
            }
             // Queued after the clear and adds, so the no-record message sees the final list.
             Deployment.Current.Dispatcher.BeginInvoke(() => {
                SendMsg();
            });
        }
    }
}
