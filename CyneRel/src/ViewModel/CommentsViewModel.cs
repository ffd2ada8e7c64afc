/*
 * Manages two comment lists: `Comments`, filled through the GETCOMMENTLIST service, and
 * `MyComments`, filled through GETCOMMSENTTO. Each list has its own `UIListAdapter`. `SelectIndex`
 * picks the active list and fills it from cache when it is empty. The refresh and get-more
 * commands ask that list's adapter for newer (LIST_UP) or older (LIST_DOWN) items.
 * `AdapterCallBack` is shared by both adapters; it clears the matching in-flight flag, updates the
 * empty-state flags, reports errors and clears `IsBusy`. Deleting sends a DEL_CMT request, and on
 * success removes the comment from both lists and both JSON caches.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CyneRel.UIAdapter;
using TalbeVo.Model.JObjectDefine;
using JalvabexUI.Command;
using System.Windows;
using JalvabexUI.ViewModel;
using JalvabexUI.Sevices;
using CyneRel.Service;
using Utils;

namespace CyneRel.ViewModel
{
    public class CommentsViewModel : ViewModelBase
    {
        /// <summary>
        /// Bound to `commentAdapter` and GETCOMMENTLIST; `MyComments` is bound to
        /// `myCommentsAdapter` and GETCOMMSENTTO.
        /// </summary>
        public ObservableCollection<JComment> Comments { get; set; }
        public ObservableCollection<JComment> MyComments { get; set; }

        /// <summary>
        /// In-flight guards, one per list: set before `ListAction` and cleared in `AdapterCallBack`
        /// by service type, so a second load of the same list is ignored until its response
        /// arrives.
        /// </summary>
        bool isCommentRequesting = false;
        bool isMyCommentRequesting = false;
        UIListAdapter<JComment, JCommentsList> commentAdapter;
        UIListAdapter<JComment, JCommentsList> myCommentsAdapter;

        /// <summary>
        /// Starts true and is only recomputed after a successful GETCOMMENTLIST response, so it
        /// reads true until then.
        /// </summary>
        private bool _isHasReceivedComment = true;
        public bool IsHasReceivedComment
        {
            get
            {
                return _isHasReceivedComment;
            }
            set
            {
                if (_isHasReceivedComment != value)
                {
                    _isHasReceivedComment = value;
                    this.RaisePropertyChanged(() => this.IsHasReceivedComment);
                }
            }
        }

        private bool _isHasSendComment = true;
        public bool IsHasSendComment
        {
            get
            {
                return _isHasSendComment;
            }
            set
            {
                if (_isHasSendComment != value)
                {
                    _isHasSendComment = value;
                    this.RaisePropertyChanged(() => this.IsHasSendComment);
                }
            }
        }

        /// <summary>
        /// Switched to StatusLoading by `RefreshCommand` and back to loading by `GetMoreCommand`.
        /// </summary>
        private string _refreshLoadingTitle = Languages.TalnenexLanguages.loading;

        public string RefreshLoadingTitle
        {
            get { return _refreshLoadingTitle; }
            set
            {
                _refreshLoadingTitle = value;
                RaisePropertyChanged("RefreshLoadingTitle");
            }
        }

        public CommentsViewModel(INavigationService nav)
            : base(nav)
        {
            Comments = new ObservableCollection<JComment>();
            // Both adapters report to the same `AdapterCallBack`, which tells them apart only by
            // the service type it receives.
            commentAdapter = new UIListAdapter<JComment, JCommentsList>(Comments, AdapterCallBack, string.Empty);

            MyComments = new ObservableCollection<JComment>();
            myCommentsAdapter = new UIListAdapter<JComment, JCommentsList>(MyComments, AdapterCallBack, string.Empty);

            // Must run after both adapters exist, because restoring `SelectIndex` goes through its
            // setter, which may start a cache fill.
            IsBeingActivated();
        }


        public override void IsBeingActivated()
        {
            // Defaults to 0 (the GETCOMMENTLIST list) when nothing was saved; the setter then
            // loads that list's cache.
            SelectIndex = Tombstoning.Load<int>("CommentViewSelectIndex", 0);
            base.IsBeingActivated();
        }

        public override void IsBeingDeactivated()
        {
            // The key must match the one read in `IsBeingActivated` for the tab to be restored.
            Tombstoning.Save("CommentViewSelectIndex", SelectIndex);
            base.IsBeingDeactivated();
        }

        public string Title
        {
            get
            {
                return string.Format("{0} ({1})", Languages.TalnenexLanguages.Message, Languages.TalnenexLanguages.Comment);
            }
        }
        private int _selectIndex;
        public int SelectIndex
        {
            get { return _selectIndex; }
            // There is no equality check, so every assignment reruns the cache load and raises the
            // change. Values other than 0 and 1 load nothing.
            set
            {
                _selectIndex = value;
                if (_selectIndex == 0)
                {
                    LoadCommentCache();
                }
                else if (_selectIndex == 1)
                {
                    LoadMyCommentsCache();
                }
                this.RaisePropertyChanged(() => this.SelectIndex);
            }
        }

        private DelegateCommand _viewNewCommentCommand;
        public DelegateCommand ViewNewCommentCommand
        {
            get
            {
                // Unlike `RefreshCommand`, a new command is built on every get and overwrites the
                // backing field.
                return _viewNewCommentCommand = new DelegateCommand(() =>
                {
                    // Switches to tab 0 first so that `RefreshCommand` targets `Comments`; the
                    // setter may also start a cache fill when the list is empty.
                    SelectIndex = 0;
                    RefreshCommand.Execute(null);

                });
            }
        }
        private DelegateCommand _scrollToTopCommand;
        public DelegateCommand ScrollToTopCommand
        {
            get
            {
                return _scrollToTopCommand = new DelegateCommand(() =>
                {
                    // Broadcast to any listener registered for the "ScrollToTop" token;
                    // `AdapterCallBack` sends the same message after a LIST_UP load.
                    JalvabexUI.Messaging.Messenger.Default.Send<bool>(true, "ScrollToTop");

                });
            }
        }

        private DelegateCommand _refreshCommand;
        public DelegateCommand RefreshCommand
        {
            get
            {
                return _refreshCommand ?? (_refreshCommand = new DelegateCommand(() =>
                {
                    this.RefreshLoadingTitle = Languages.TalnenexLanguages.StatusLoading;
                    // True means a LIST_UP request for newer items; any other `SelectIndex` value
                    // does nothing.
                    if (SelectIndex == 0)
                        LoadComment(true);
                    else if (SelectIndex == 1)
                        LoadMyComments(true);
                }));
            }
        }

        private DelegateCommand _GetMoreCommand;
        public DelegateCommand GetMoreCommand
        {
            get
            {
                return _GetMoreCommand ?? (_GetMoreCommand = new DelegateCommand(() =>
                {
                    this.RefreshLoadingTitle = Languages.TalnenexLanguages.loading;
                    if (SelectIndex == 0)
                        LoadComment(false);
                    else if (SelectIndex == 1)
                        LoadMyComments(false);
                }));
            }
        }

        private DelegateCommand<JComment> _deleteCommentCommand;
        public DelegateCommand<JComment> DeleteCommentCommand
        {
            get
            {
                // Rebuilt on every get, like `ViewNewCommentCommand`.
                return _deleteCommentCommand = new DelegateCommand<JComment>(p =>
                {
                    var result = MessageBox.Show(Languages.TalnenexLanguages.DeleteConfirmMsg,
                        Languages.TalnenexLanguages.DeleteConfirm, MessageBoxButton.OKCancel);
                    // Any result other than OK, such as Cancel, leaves the comment in place.
                    if (result != MessageBoxResult.OK) return;
                    DeleteComment(p);
                });
            }
        }

        private void DeleteComment(JComment cmt)
        {
            // The comment id is sent wrapped in a `BlogID` for the DEL_CMT request.
            var blogid = new NetDefine.BlogID();
            blogid._blogID = cmt.Id;

            var engine = new TalbeVo.NetEngine();
            // A new engine is created per delete with `NetCallback` attached; nothing here
            // detaches it.
            engine.insideCallBack+=NetCallback;
            engine.NetRequest(NetDefine.ServiceType.DEL_CMT, blogid, NetDefine.DataType.IMMEDIATELY, null);
        }

        private void NetCallback(NetDefine.ServiceType type, bool isSucess, object response, TalbeVo.ResState state)
        {
            // Only successful DEL_CMT responses matter. The comment removed is the one in the
            // response, matched by `Id`, not the argument passed to `DeleteComment`.
            if (isSucess && type == NetDefine.ServiceType.DEL_CMT)
            {
                var cmt = response as JComment;
                if (cmt!=null)
                    DeleteCommentInCacheAndUI(cmt);
            }
        }

        public void DeleteCommentInCacheAndUI(JComment cmt)
        {
            if (Comments.Count > 0)
            {
                // The lookup runs on the calling thread, but the removal is queued to the UI
                // dispatcher because bound collections must change there.
                var comment = Comments.FirstOrDefault(p => p.Id == cmt.Id);
                if(comment!=null)
                    Deployment.Current.Dispatcher.BeginInvoke(()=>Comments.Remove(comment));
            }

            // Compares with `Equals` rather than ==, and runs without the count check used for
            // `Comments`.
            var mycomment = MyComments.FirstOrDefault(p => p.Id.Equals(cmt.Id));
            if(mycomment!=null)
                Deployment.Current.Dispatcher.BeginInvoke(()=>MyComments.Remove(mycomment));

            // Drops the id from both cached list responses, so a later `FillListCache` does not
            // bring the deleted comment back.
            TalbeVo.DataMgr.Instance.DeleteSpecificDataIDFormJsonCache(NetDefine.ServiceType.GETCOMMENTLIST, cmt.Id, string.Empty);
            TalbeVo.DataMgr.Instance.DeleteSpecificDataIDFormJsonCache(NetDefine.ServiceType.GETCOMMSENTTO, cmt.Id, string.Empty);

            Deployment.Current.Dispatcher.BeginInvoke(()=>JalvabexUI.PromptControl.ToastPrompt.Show(Languages.TalnenexLanguages.DeleteSuccess));

        }

        void AdapterCallBack(NetDefine.ServiceType type, bool success, CyneRel.UIAdapter.AdapterState state, object errObject)
        {
            // Only refreshes (LIST_UP) scroll the view to the top; a get-more (LIST_DOWN) keeps
            // the position.
            bool scrollToTop = state.act == ListAct.LIST_UP;
            if (type == NetDefine.ServiceType.GETCOMMENTLIST)
            {
                // Cleared on both success and failure; otherwise a failed load would block every
                // later load of that list.
                isCommentRequesting = false;
            }
            else if (type == NetDefine.ServiceType.GETCOMMSENTTO)
            {
                isMyCommentRequesting = false;
            }



            Logger.Info("Comment back");
            if (scrollToTop)
            {
                Deployment.Current.Dispatcher.BeginInvoke(() => JalvabexUI.Messaging.Messenger.Default.Send<bool>(true, "ScrollToTop"));
            }
            if (success)
            {
                // The counts are read on the dispatcher. For example, a successful GETCOMMSENTTO
                // response with `MyComments` empty sets `IsHasSendComment` to false.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    if (type == NetDefine.ServiceType.GETCOMMENTLIST)
                    {
                        IsHasReceivedComment = Comments.Count > 0 ? true : false;
                    }
                    else if (type == NetDefine.ServiceType.GETCOMMSENTTO)
                    {
                        IsHasSendComment = MyComments.Count > 0 ? true : false;
                    }
                });
            }
            else
            {
                CyneRel.Common.ErrorHandler.DisplayError(errObject, type);
            }
            // Queued on the dispatcher so it takes effect after the updates queued above.
            Deployment.Current.Dispatcher.BeginInvoke(() => IsBusy = false);
        }

        private string _commentloadMoreTitle;

        public string CommentLoadMoreTitle
        {
            get { return _commentloadMoreTitle;}
            set 
            {
                _commentloadMoreTitle = value;
                RaisePropertyChanged("CommentLoadMoreTitle");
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
                // `CommentLoadMoreTitle` follows `IsBusy`, showing Loading while busy and LoadMore
                // otherwise. The flag is shared, so either list's load drives it.
                _isBusy = value;
                if (value)
                {
                    CommentLoadMoreTitle = CyneRel.Common.Constants.Loading;
                }
                else
                {
                    CommentLoadMoreTitle = CyneRel.Common.Constants.LoadMore;
                }
                this.RaisePropertyChanged(() => this.IsBusy);
            }
        }

        private void LoadCommentCache()
        {
            // Only fills an empty list, so returning to a tab that already has items does nothing.
            if (Comments.Count == 0)
            {
                IsBusy = true;
                this.commentAdapter.FillListCache(NetDefine.ServiceType.GETCOMMENTLIST, (type, result) => Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    this.IsBusy = false;
                    if (Comments.Count > 0)
                        Comments.Last().IsMore = true;

                    // A network refresh follows the cache fill when the cache was empty or the
                    // current account has unread comments.
                    if (Comments.Count == 0 || ViewModelLocator.Instance.MainUserPageVM.CurrentAccount.Unread.Comments > 0)
                    {
                        RefreshCommand.Execute(null);
                    }
                }));
            }
        }
        private void LoadComment(bool isRefresh)
        {
            Logger.Info("LoadMoreComment:" + isCommentRequesting);
            if (isCommentRequesting)
                return;
            this.isCommentRequesting = true;
            this.IsBusy = true;
            ListAct act = ListAct.LIST_UP;
            // Refresh maps to LIST_UP and get-more to LIST_DOWN. The unread-count reset is issued
            // only on a refresh while unread comments exist, before the request is sent.
            if (!isRefresh)
                act = ListAct.LIST_DOWN;
            else if (ViewModelLocator.Instance.MainUserPageVM.CurrentAccount.Unread.Comments > 0)
            {
                CyneRel.Service.ResetUnreadMessage.ResetUnreadMessageCount(CyneRel.Service.ResetType.cmt, ViewModelLocator.Instance.MainUserPageVM.CurrentAccount);
            }
            this.commentAdapter.ListAction(NetDefine.ServiceType.GETCOMMENTLIST, act);
        }

        private void LoadMyCommentsCache()
        {
            if (MyComments.Count == 0)
            {
                IsBusy = true;
                // Unlike `LoadCommentCache`, this ignores unread counts and refreshes only when
                // the cache yields nothing.
                this.myCommentsAdapter.FillListCache(NetDefine.ServiceType.GETCOMMSENTTO, (type, result) => Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    this.IsBusy = false;
                    if (MyComments.Count > 0)
                        MyComments.Last().IsMore = true;
                    else
                    {
                        RefreshCommand.Execute(null);
                    }
                }));
            }
        }
        private void LoadMyComments(bool isRefresh)
        {
            if (isMyCommentRequesting)
                return;
            this.isMyCommentRequesting = true;
            this.IsBusy = true;
            ListAct act = ListAct.LIST_UP;
            // Same mapping as `LoadComment`, but without resetting any unread count.
            if (!isRefresh)
                act = ListAct.LIST_DOWN;

            this.myCommentsAdapter.ListAction(NetDefine.ServiceType.GETCOMMSENTTO, act);
        }
    }
}
