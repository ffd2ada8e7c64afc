/*
 * Generic list view model for one service type. A UIListAdapter fills DataList: RefreshCommand
 * runs a LIST_UP action after scrolling to the top, GetMoreCommand runs a LIST_DOWN action, and
 * every reply comes back through AdapterCallBack. Construction runs LoadDataFirstTime, which fills
 * the list from the adapter's cache and then starts a refresh. IsBusy drives both the loading
 * state and the LoadMoreContent label.
 */
using System;
using TalbeVo.Model.JObjectDefine;
using NetDefine;
using JalvabexUI.Command;
using JalvabexUI.ViewModel;
using System.Collections.ObjectModel;
using JalvabexUI.Sevices;
using CyneRel.UIAdapter;
using CyneRel.Common;
using System.Windows;

namespace CyneRel.ViewModel
{
    public class GenericViewModel<T,TList> : ViewModelBase where T:JItemBase where TList:JResponseBase<T>
    {
        private ServiceType requestType;
        private UIListAdapter<T, TList> listAdapter;
        public ObservableCollection<T> DataList{get; set;}
        public Action AfterRefreshCall { get; set; }
        public GenericViewModel(ServiceType type, INavigationService service, Action refreshCall = null)
            : base(service)
        {
            DataList = new ObservableCollection<T>();
            // AdapterCallBack is virtual, so the adapter calls a subclass override even though the
            // delegate is created during construction.
            listAdapter = new UIListAdapter<T, TList>(DataList, AdapterCallBack, "");
            requestType = type;
            AfterRefreshCall = refreshCall;
            LoadDataFirstTime();
        }
        public virtual string Title
        {
            get
            {
                return Languages.TalnenexLanguages.Message;
            }

        }
        private T _selectItem;
        public T SelectItem
        {
            get
            {
                return _selectItem;
            }
            set
            {
                _selectItem = value;
                // A non-empty unique id of the new item is passed to listAdapter.ResetList;
                // clearing the selection, or an item without an id, skips that call.
                string commentId = _selectItem != null ? _selectItem.GetUniqueId() : null;
                if (!string.IsNullOrEmpty(commentId))
                {
                    listAdapter.ResetList(commentId);
                }
                RaisePropertyChanged(() => this.SelectItem);
            }
        }

        private string _refreshLoadingTitle = Languages.TalnenexLanguages.loading;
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
            get
            {
                return _loadMoreContent;
            }
            set
            {
                _loadMoreContent = value;
                RaisePropertyChanged(() => this.LoadMoreContent);
            }
        }

        bool isBusy;
        public bool IsBusy
        {
            get
            {
                return isBusy;
            }
            set
            {
                // The notification fires only on a change, but LoadMoreContent is reset on every
                // assignment: Constants.Loading when true and Constants.LoadMore when false.
                if (isBusy != value)
                {
                    isBusy = value;
                    RaisePropertyChanged(() => this.IsBusy);
                }
                if (value)
                {
                    LoadMoreContent = Constants.Loading;
                }
                else
                {
                    LoadMoreContent = Constants.LoadMore;
                }
            }
        }

        private DelegateCommand _scrollToTopCommand;
        public DelegateCommand ScrollToTopCommand
        {
            get
            {
                // A new command object is built on each read; it only sends the "ScrollToTop"
                // message.
                return _scrollToTopCommand = new DelegateCommand(() =>
                {
                    JalvabexUI.Messaging.Messenger.Default.Send<bool>(true, "ScrollToTop");
                });
            }
        }

        DelegateCommand refreshCommand;
        public DelegateCommand RefreshCommand
        {
            get
            {
                return refreshCommand ?? (refreshCommand = new DelegateCommand(() =>
                {
                    // IsBusy is set before the adapter call and cleared in AdapterCallBack once
                    // the adapter reports back.
                    RefreshLoadingTitle = Languages.TalnenexLanguages.StatusLoading;
                    JalvabexUI.Messaging.Messenger.Default.Send<bool>(true, "ScrollToTop");

                    IsBusy = true;
                    listAdapter.ListAction(requestType, ListAct.LIST_UP);
                }));
            }
        }

        DelegateCommand getMoreCommand;
        public DelegateCommand GetMoreCommand
        {
            get
            {
                return getMoreCommand ?? (getMoreCommand = new DelegateCommand(() =>
                {
                    RefreshLoadingTitle = Languages.TalnenexLanguages.loading;
                    IsBusy = true;
                    listAdapter.ListAction(requestType, ListAct.LIST_DOWN);
                }));
            }
        }
        /// <summary>
        /// Starts true so that no empty state shows before the first reply. Only a successful reply
        /// updates it, from DataList.Count.
        /// </summary>
        private bool _isHasRecords = true;
        public bool IsHasRecords
        {
            get
            {
                return _isHasRecords;
            }
            set
            {
                if (_isHasRecords != value)
                {
                    _isHasRecords = value;
                    RaisePropertyChanged(() => this.IsHasRecords);
                }
            }
        }

        private void LoadDataFirstTime()
        {
            IsBusy = true;
            // Once the cache fill reports back, busy is cleared and RefreshCommand runs on the UI
            // thread, so the cached items show before the refresh starts.
            listAdapter.FillListCache(requestType, (s, e) =>
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        IsBusy = false;
                        RefreshCommand.Execute(null);
                    });
            });
        }

        public DelegateCommand<T> SelectCommand { get; set; }

        public virtual void AdapterCallBack(ServiceType type, bool success, AdapterState state, object errObject)
        {
            // AfterRefreshCall runs for every LIST_UP reply, successful or not. It runs on the
            // thread the adapter calls back on, before the UI-thread updates below.
            if (state.act == ListAct.LIST_UP)
            {
                if (AfterRefreshCall != null)
                {
                    AfterRefreshCall();
                }
            }
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                // A failed reply leaves IsHasRecords unchanged and shows the error; IsBusy is
                // cleared either way.
                if (success)
                {
                    IsHasRecords = DataList.Count > 0 ? true : false;
                }
                else
                {
                    ErrorHandler.DisplayError(errObject, type);
                }
                IsBusy = false;
            });
        }
    }
}
