/*
 * Drives a two-tab view of mentions. Tab 0 lists statuses that mention the current account and tab
 * 1 lists comments that mention it, each in an ObservableCollection filled through its own
 * UIListAdapter. SelectIndex is the switch: setting it reads the selected tab's cache and may
 * start a refresh, and RefreshCommand and GetMoreCommand route to LoadMention or LoadComment by
 * its value. Each request sets a per-tab requesting flag and IsBusy, and AdapterCallBack clears
 * both, updates the has-items flags and scrolls to the top after a refresh. The selected tab
 * survives tombstoning through IsBeingActivated and IsBeingDeactivated.
 */
using System;
using System.Linq;
using System.Device.Location;
using System.Windows;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Marketplace;
using Microsoft.Phone.Tasks;
using System.IO.IsolatedStorage;
using System.Collections.ObjectModel;
using CyneRel.Common;
using CyneRel.UIAdapter;
using TalbeVo.Model.JObjectDefine;
using CyneRel.Service;
using JalvabexUI.ViewModel;
using JalvabexUI.Command;
using JalvabexUI.Messaging;
using Languages;
using JalvabexUI.Sevices;
namespace CyneRel.ViewModel
{    
    public class MentionViewModel : ViewModelBase
    {
        public ObservableCollection<JStatus> Mentions { get; set; }
        public ObservableCollection<JComment> Comments { get; set; }

        /// <summary>
        /// Each flag is set when a request for its tab starts and cleared in AdapterCallBack, so a
        /// second load for the same tab is dropped while one is in flight; LoadMentionsCache also
        /// sets and clears the mention flag around its cache read.
        /// </summary>
        private bool isCommentRequesting = false;
        private bool isMentionRequesting = false;
        /// <summary>
        /// Both adapters report back through AdapterCallBack, which tells them apart by the service
        /// type it receives.
        /// </summary>
        UIListAdapter<JStatus, JStatuesList> mentionAdapter;
        UIListAdapter<JComment, JCommentsList> commentAdapter;

        public MentionViewModel(INavigationService nav)
            : base(nav)
        {
            Mentions = new ObservableCollection<JStatus>();
            mentionAdapter = new UIListAdapter<JStatus, JStatuesList>(
                Mentions, AdapterCallBack, "");

            Comments = new ObservableCollection<JComment>();
            commentAdapter = new UIListAdapter<JComment, JCommentsList>(
               Comments, AdapterCallBack, "");
            // Called after both adapters exist, because restoring SelectIndex runs its setter,
            // which reads the restored tab's cache through its adapter.
            IsBeingActivated();
        }

        public override void IsBeingActivated()
        {
            // Falls back to 0, the mentions tab, when nothing was saved; the setter then starts
            // that tab's cache load.
            SelectIndex = JalvabexUI.Sevices.Tombstoning.Load<int>("MentionViewSelectIndex", 0);
            base.IsBeingActivated();
        }

        public override void IsBeingDeactivated()
        {
            JalvabexUI.Sevices.Tombstoning.Save("MentionViewSelectIndex", SelectIndex);
            base.IsBeingDeactivated();
        }

        #region Update LoadMoreButton
        //更新按钮显示
        private void AdapterCallBack(NetDefine.ServiceType type, bool success,
            AdapterState state, Object errObject)
        {
            // LIST_UP is the action LoadMention and LoadComment pass for a refresh, so only
            // refreshes scroll the list back to the top; loading older items with LIST_DOWN keeps
            // the position.
            bool doScrollToTop = ((ListAct.LIST_UP == state.act) ? true : false);

            // Clearing the tab's flag here lets the next LoadMention or LoadComment for that tab
            // go through, whether this request succeeded or failed.
            if (NetDefine.ServiceType.MENTION_STATUS == type)
                isMentionRequesting = false;
            else if (NetDefine.ServiceType.MENTION_COMMENT == type)
                isCommentRequesting = false;
            
            //滚动到顶部
            if (doScrollToTop)
            {
                Deployment.Current.Dispatcher.BeginInvoke(delegate()
                {
                    Messenger.Default.Send(true, "ScrollToTop");
                });
            }

            if (success)
            {
                // The counts are read on the UI thread; after a successful load an empty list
                // turns the tab's has-items flag off and any item turns it on, while a failed load
                // leaves the flag as it was.
                Deployment.Current.Dispatcher.BeginInvoke(delegate()
                {
                    if (NetDefine.ServiceType.MENTION_STATUS == type)
                    {
                        if (Mentions.Count > 0)
                            IsHasMentionWeibo = true;
                        else
                            IsHasMentionWeibo = false;
                    }
                    else if (NetDefine.ServiceType.MENTION_COMMENT == type)
                    {
                        if (Comments.Count > 0)
                            IsHasMentionComment = true;
                        else
                            IsHasMentionComment = false;
                    }

                });
            }
            else
            {
                ErrorHandler.DisplayError(errObject, type);
            }

            // IsBusy is cleared on every outcome, and its setter also swaps the load-more title of
            // the tab selected at that moment back to Constants.LoadMore.
            Deployment.Current.Dispatcher.BeginInvoke(delegate()
            {
                IsBusy = false;
            });
            InformCallbackCompleted();
        }
        #endregion

        public string Title
        {
            get
            {
                // Joins two localized strings into text of the form "Message (AtMe)" in the
                // current language.
                return string.Format("{0} ({1})", TalnenexLanguages.Message, TalnenexLanguages.AtMe);
            }
        }

        private bool _isHasNoMentionWeibo = true;
        /// <summary>
        /// Starts true, so the list counts as having items until a successful load finds it empty;
        /// PropertyChanged is raised only when the value really changes.
        /// </summary>
        public bool IsHasMentionWeibo
        {
            get { return _isHasNoMentionWeibo; }
            set
            {
                if (_isHasNoMentionWeibo != value)
                {
                    _isHasNoMentionWeibo = value;
                    RaisePropertyChanged(() => IsHasMentionWeibo);
                }
            }
        }


        private bool _isHasNoMentionComment = true;
        /// <summary>
        /// Same rules as IsHasMentionWeibo, for the comments tab.
        /// </summary>
        public bool IsHasMentionComment
        {
            get { return _isHasNoMentionComment; }
            set
            {
                if (_isHasNoMentionComment != value)
                {
                    _isHasNoMentionComment = value;
                    RaisePropertyChanged(() => IsHasMentionComment);
                }
            }
        }

        /// <summary>
        /// 0:微博 1：评论
        /// </summary>
        private int _selectIndex;
        /// <summary>
        /// The setter runs its load even when the value is unchanged and raises PropertyChanged
        /// every time; values other than 0 and 1 load nothing.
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
                if (_selectIndex == 0)
                {
                    LoadMentionsCache();
                }
                else if (_selectIndex == 1)
                {
                    LoadCommentCacheAndRefresh();
                }

                RaisePropertyChanged(() => SelectIndex);
            }
        }


        private string _refreshLoadingTitle = TalnenexLanguages.loading;
        public string RefreshLoadingTitle
        {
            get { return _refreshLoadingTitle; }
            set
            {
                _refreshLoadingTitle = value;
                RaisePropertyChanged("RefreshLoadingTitle");
            }
        }


        private string _commentloadMoreTitle;
        /// <summary>
        /// 显示
        /// </summary>
        public string CommentLoadMoreTitle
        {
            get
            {
                return _commentloadMoreTitle;
            }
            set
            {
                _commentloadMoreTitle = value;
                RaisePropertyChanged("CommentLoadMoreTitle");
            }
        }


        private bool _isBusy = false;

        /// <summary>
        /// Besides storing the flag, the setter rewrites the load-more title of the tab selected at
        /// that moment: Constants.Loading while busy, Constants.LoadMore when idle. If SelectIndex
        /// changes while a request runs, the title reset on completion is the new tab's.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                _isBusy = value;

                //显示按钮是否忙碌
                if (SelectIndex == 0)//微博
                {
                    if (value)
                        MentionMoreTitle = Constants.Loading;
                    else
                        MentionMoreTitle = Constants.LoadMore;
                }
                else if (SelectIndex == 1)
                {
                    if (value)
                        CommentLoadMoreTitle = Constants.Loading;
                    else
                        CommentLoadMoreTitle = Constants.LoadMore;
                }
                RaisePropertyChanged(() => IsBusy);
            }
            
        }

        private string _mentionloadMoreTitle;
        /// <summary>
        /// 显示
        /// </summary>
        public string MentionMoreTitle
        {
            get
            {
                return _mentionloadMoreTitle;
            }
            set
            {
                _mentionloadMoreTitle = value;
                RaisePropertyChanged("MentionMoreTitle");
            }
        }

        private DelegateCommand _scrollToTopCommand;
        public DelegateCommand ScrollToTopCommand
        {
            get
            {
                // Sends the same "ScrollToTop" message that AdapterCallBack sends after a refresh.
                return _scrollToTopCommand = new DelegateCommand(() =>
                {
                    Messenger.Default.Send(true, "ScrollToTop");
                });
            }
        }

        private DelegateCommand _viewNewMentionCommand;
        public DelegateCommand ViewNewMentionCommand
        {
            get
            {
                // Opens the tab with unread items, preferring mentioned statuses; with both unread
                // counts at zero SelectIndex stays as it is. Setting SelectIndex runs its load
                // logic, which then refreshes that tab, directly or after reading its cache.
                return _viewNewMentionCommand = new DelegateCommand(() =>
                {
                    if (ViewModelLocator.Instance.MainUserPageVM.CurrentAccount.Unread.Mentions > 0)
                    {
                        SelectIndex = 0;

                    }
                    else if (ViewModelLocator.Instance.MainUserPageVM.CurrentAccount.Unread.MentionComment > 0)
                    {
                        SelectIndex = 1;
                    }
                });
            }
        }

        #region RefreshCommand
        private DelegateCommand _refreshCommand;

        public DelegateCommand RefreshCommand
        {
            get
            {
                // Built once and reused. The loading title is queued to the UI thread, and the tab
                // to refresh is read from SelectIndex when the command runs, so a refresh queued
                // by a cache callback refreshes whichever tab is selected by then.
                return _refreshCommand ?? (_refreshCommand = new DelegateCommand(() =>
                {
                    //显示刷新，并显示加载
                    Deployment.Current.Dispatcher.BeginInvoke(delegate()
                    {
                        RefreshLoadingTitle = TalnenexLanguages.StatusLoading;
                    });

                    if (SelectIndex == 0)
                    {
                        LoadMention(true);
                    }
                    else if (SelectIndex == 1)
                    {
                        LoadComment(true);
                    }
                }));
            }
        }


    

        #endregion

        #region GetMoreCommand
        private DelegateCommand _GetMoreCommand;

        public DelegateCommand GetMoreCommand
        {
            get
            {
                // Loads older items for the selected tab; the false argument makes LoadMention and
                // LoadComment use LIST_DOWN.
                return _GetMoreCommand ?? (_GetMoreCommand = new DelegateCommand(() =>
                {
                    if (SelectIndex == 0)
                    {
                        LoadMention(false);
                     
                    }
                    else if (SelectIndex == 1)
                    {
                        LoadComment(false);
                    }
                }));
            }
        }
        #endregion


        /// <summary>
        /// 列表为空时读取缓存
        /// </summary>
        private void LoadMentionsCache()
        {
            // The cache path runs only when the list is empty and no mention request is in flight;
            // otherwise control falls through to the unread check below.
            if (Mentions.Count == 0)
            {
                if (!isMentionRequesting)
                {
                    isMentionRequesting = true;

                    IsBusy = true;

                    // The flag is cleared before the queued refresh runs, so LoadMention is not
                    // turned away by its own guard; IsBusy and the collection count are handled
                    // through the dispatcher.
                    mentionAdapter.FillListCache(NetDefine.ServiceType.MENTION_STATUS, (arg, result) =>
                    {
                        //缓存更新成功
                        isMentionRequesting = false;

                        Deployment.Current.Dispatcher.BeginInvoke(delegate()
                        {
                            IsBusy = false;

                            //没有缓存或者有新提醒
                            if (Mentions.Count <= 0 || ViewModelLocator.Instance.MainUserPageVM.CurrentAccount.Unread.Mentions > 0)
                            {
                                RefreshCommand.Execute(null);
                            }
                        });
                    });
                    // Returning skips the unread check below, because the callback decides about
                    // refreshing once the cache is in.
                    return;
                }
            }

            // Reached when the list already has items or a request is running; a refresh started
            // while a request runs is dropped by LoadMention's guard.
            if (ViewModelLocator.Instance.MainUserPageVM.CurrentAccount.Unread.Mentions > 0)
            {
                RefreshCommand.Execute(null);
            }
        }

        /// <summary>
        /// With isRefresh true it fetches newer items with LIST_UP and, if the account shows unread
        /// mentions, asks the service to reset that count; with false it fetches older items with
        /// LIST_DOWN and leaves the count alone. Calls made while a mention request is in flight
        /// are ignored, and the flag set here is cleared in AdapterCallBack.
        /// </summary>
        private void LoadMention(bool isRefresh)
        {
            if (isMentionRequesting == false)
            {
                isMentionRequesting = true;

                IsBusy = true;

                ListAct act = ListAct.LIST_UP;
                if (isRefresh == false)
                {
                    act = ListAct.LIST_DOWN;
                }
                else
                {
                    if (ViewModelLocator.Instance.MainUserPageVM.CurrentAccount.Unread.Mentions > 0)
                    {
                        //清除未读
                        CyneRel.Service.ResetUnreadMessage.ResetUnreadMessageCount(
                            CyneRel.Service.ResetType.mention_status, ViewModelLocator.Instance.MainUserPageVM.CurrentAccount);
                    }
                }
                mentionAdapter.ListAction(NetDefine.ServiceType.MENTION_STATUS, act);
            }
        }

        /// <summary>
        /// 加载缓存
        /// </summary>
        private void LoadCommentCacheAndRefresh()
        {
            // The cache read runs without touching isCommentRequesting; any refresh it starts
            // still goes through LoadComment's guard.
            if (Comments.Count == 0)
            {
                IsBusy = true;
                commentAdapter.FillListCache(NetDefine.ServiceType.MENTION_COMMENT, (arg, result) =>
                {
                    //缓存更新成功
                    Deployment.Current.Dispatcher.BeginInvoke(delegate()
                    {
                        IsBusy = false;
                        //没有缓存或者有新提醒
                        if (Comments.Count <= 0 || ViewModelLocator.Instance.MainUserPageVM.CurrentAccount.Unread.MentionComment > 0)
                        {
                            RefreshCommand.Execute(null);
                        }
                    });
                });
            }
            else if (ViewModelLocator.Instance.MainUserPageVM.CurrentAccount.Unread.MentionComment > 0)
            {
                // Comments are already shown, so the list is refreshed only when the account
                // reports unread mentioning comments.
                RefreshCommand.Execute(null);
            }
        }

        /// <summary>
        /// Mirrors LoadMention for the comments tab: LIST_UP plus an unread-count reset of type
        /// mention_cmt on refresh, LIST_DOWN otherwise, and nothing at all while
        /// isCommentRequesting is set.
        /// </summary>
        private void LoadComment(bool isRefresh)
        {
            if (isCommentRequesting == false)
            {
                isCommentRequesting = true;

                IsBusy = true;

                ListAct act = ListAct.LIST_UP;
                if (isRefresh == false)
                {
                    act = ListAct.LIST_DOWN;
                }
                else
                {
                    if (ViewModelLocator.Instance.MainUserPageVM.CurrentAccount.Unread.MentionComment > 0)
                    {
                        //清除未读
                        CyneRel.Service.ResetUnreadMessage.ResetUnreadMessageCount(
                            CyneRel.Service.ResetType.mention_cmt, ViewModelLocator.Instance.MainUserPageVM.CurrentAccount);
                    }
                }
                commentAdapter.ListAction(NetDefine.ServiceType.MENTION_COMMENT, act);
            }
        }

    }
}
