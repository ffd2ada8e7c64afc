/*
 * Shows the signed-in user's blacklist and lets the user unblock entries. A UIListAdapter fills
 * BlacklistUsers and reports each load through AdapterCallBack. Unblocking sends its own network
 * request, and netCallback removes the user from the local list when it succeeds. The
 * isRequestingBlackList flag keeps list loads from overlapping, and IsBusy drives both the busy
 * state and the load-more label. The callbacks change bound properties and the collection only
 * through the UI dispatcher.
 */
using CyneRel.Common;
using CyneRel.Model;
using CyneRel.UIAdapter;
using JalvabexUI.Command;
using JalvabexUI.Messaging;
using JalvabexUI.Sevices;
using JalvabexUI.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using TalbeVo.Model.JObjectDefine;
using TalbeVo;
using Utils;

namespace CyneRel.ViewModel
{
    public class BlackListViewModel : ViewModelBase
    {
        public ObservableCollection<JBlacklistUser> BlacklistUsers { get; set; }

        /// <summary>
        /// Bound to BlacklistUsers at construction. ListAction requests go through it, and each
        /// completion is reported to AdapterCallBack.
        /// </summary>
        private UIListAdapter<JBlacklistUser, JBlackList> blacklistAdapter;

        public BlackListViewModel(INavigationService nav)
            : base(nav)
        {           
            BlacklistUsers = new ObservableCollection<JBlacklistUser>();
            blacklistAdapter = new UIListAdapter<JBlacklistUser, JBlackList>(BlacklistUsers, AdapterCallBack, "");
            
            // Loading starts as soon as the view model is created, as a refresh (LIST_UP).
            LoadBlackList(true);
        }

        /// <summary>
        /// Set when a list load starts and cleared by either callback. While it is set,
        /// LoadBlackList ignores further refresh or load-more requests.
        /// </summary>
        bool isRequestingBlackList = false;
        #region Refresh & More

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
                // The load-more label follows the busy state. It reads Constants.Loading while a
                // request runs and Constants.LoadMore otherwise.
                if (value)
                {
                    LoadMoreContent = Constants.Loading;
                }
                else
                {
                    LoadMoreContent = Constants.LoadMore;
                }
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
                RaisePropertyChanged("RefreshLoadingTitle");
            }
        }

        private string _loadMoreContent;
        public string LoadMoreContent
        {
            get {
                return _loadMoreContent;
            }
            set {
                _loadMoreContent = value;
                RaisePropertyChanged(() => LoadMoreContent);
            }
        }

        #endregion

        public string Title
        {
            get
            {
                // Falls back to the app title when no user is signed in.
                if (UserAccount.CurrentUser != null)
                {
                    return UserAccount.CurrentUser.ScreenName;
                }
                else return Languages.TalnenexLanguages.AppTitle;
            }
        }

        #region ViewModel Property

        Visibility _blacklistNoRecordVisibility = Visibility.Collapsed;
        public Visibility BlacklistNoRecordVisibility
        {
            get { return _blacklistNoRecordVisibility; }
            set 
            {
                _blacklistNoRecordVisibility = value; 
                RaisePropertyChanged(()=>BlacklistNoRecordVisibility);
            }
        }

        #endregion

        #region ViewModel Command

        private DelegateCommand _refreshCommand;
        public DelegateCommand RefreshCommand
        {
            get
            {
                //Here we use the lazy loading design pattern
                return _refreshCommand ?? (_refreshCommand = new DelegateCommand(() =>
                {
                    RefreshLoadingTitle = Languages.TalnenexLanguages.StatusLoading;
                    // A refresh reloads from the top with LIST_UP, while GetMoreCommand below asks
                    // for further entries with LIST_DOWN.
                    LoadBlackList(true);
                }));
            }
        }

        private DelegateCommand _getMoreCommand;
        public DelegateCommand GetMoreCommand
        {
            get
            {
                //Here we use the lazy loading design pattern
                return _getMoreCommand ?? (_getMoreCommand = new DelegateCommand(() =>
                {
                    RefreshLoadingTitle = Languages.TalnenexLanguages.loading;
                    LoadBlackList(false);
                }));
            }

        }

        private DelegateCommand<JBlacklistUser> _unBlockCommand;
        public DelegateCommand<JBlacklistUser> UnBlockCommand
        {
            get
            {
                // The command is created on first access and then reused. Each run uses a fresh
                // NetEngine whose callback is netCallback. The parameter must be non-null and
                // carry a User, because its Id is read directly.
                return _unBlockCommand ?? (_unBlockCommand = new DelegateCommand<JBlacklistUser>(p =>
                {     
                    IsBusy = true;
                    NetEngine netEngine = new NetEngine();
                    NetDefine.CmdBase rqArg = new NetDefine.FriendShip()
                    {
                        _userId = p.User.Id
                    };
                    netEngine.insideCallBack += netCallback;

                    netEngine.NetRequest(NetDefine.ServiceType.Unblock, rqArg, NetDefine.DataType.RT_Object, null);
                }));
            }
        }

        #endregion

        #region Call Back
        private void AdapterCallBack(NetDefine.ServiceType type, bool success, UIAdapter.AdapterState state, object errObject)
        {
            // Clearing the flag first lets the next refresh or load-more proceed even when this
            // request failed.
            isRequestingBlackList = false;
            SetNoRecordVisibility();
            if (success == false)
            {
                ErrorHandler.DisplayError(errObject,type);
            }
            // IsBusy is reset on the UI thread because its setter also changes LoadMoreContent and
            // raises notifications for bound controls.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                IsBusy = false;
            });
        }

        private void LoadBlackList(bool isRefresh)
        {
            if (isRequestingBlackList == false)
            {
                isRequestingBlackList = true;

                IsBusy = true;

                // A refresh maps to LIST_UP and load-more to LIST_DOWN. A call made while a load
                // is pending returns without doing anything.
                var action = ListAct.LIST_UP;
                if (!isRefresh)
                {
                    action = ListAct.LIST_DOWN;
                }
                
                blacklistAdapter.ListAction(NetDefine.ServiceType.BlacklistList, action);                
            }
        }

        /// <summary>
        /// Handles the unblock response. On success the response is read as a JUser, and on the UI
        /// thread the entry with the same user Id is removed; if none matches, the list stays as it
        /// is. On failure the error is displayed. IsBusy is cleared in both cases.
        /// </summary>
        void netCallback(NetDefine.ServiceType type, bool isSucess, object response, ResState state)
        {
            isRequestingBlackList = false;
            if (isSucess)
            {
                if (type == NetDefine.ServiceType.Unblock)
                {
                    Deployment.Current.Dispatcher.BeginInvoke(()=>
                    {
                        var model = BlacklistUsers.FirstOrDefault((p) => p.User.Id.Equals((response as JUser).Id));

                        if (model != null)
                        {
                            BlacklistUsers.Remove(model);
                        }
                        SetNoRecordVisibility();
                    });
                }
            }
            else
            {
                ErrorHandler.DisplayError(response,type);
            }
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                IsBusy = false;
            });
        }
        /// <summary>
        /// The count is read when the queued delegate runs on the UI thread, so it reflects the
        /// collection at that moment. The empty-list message is shown only when no entries remain.
        /// </summary>
        private void SetNoRecordVisibility()
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                BlacklistNoRecordVisibility = ((BlacklistUsers.Count == 0) ? Visibility.Visible : Visibility.Collapsed);
            });
        }
        #endregion
    }
}
