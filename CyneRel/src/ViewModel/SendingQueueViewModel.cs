/*
 * Backs a two-tab page that shows outgoing send requests and saved drafts. Tab 0 binds to the
 * shared RequestQueue.XRequestItems collection and tab 1 binds to drafts read from DataMgr, each
 * loaded the first time its tab is selected while empty. The queue commands move items between
 * send states through RequestQueue.ChangeState, and they adjust GlobalSending.Instance.TotalCount
 * so it tracks how many items are still due to be sent. The draft commands delete through DataMgr
 * and then update Drafts on the dispatcher. The edit and select commands navigate to the send view
 * and hand the item to SendWeiBoViewModel through ViewModelLocator.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Resources;
using System.Windows.Threading;
using Languages;
using CyneRel.Model;
using NetDefine;
using Newtonsoft.Json;
using JalvabexUI.Command;
using JalvabexUI.Messaging;
using JalvabexUI.PromptControl;
using JalvabexUI.Sevices;
using JalvabexUI.ViewModel;
using CyneRel.DataBase;
using System.Windows.Controls;
using CyneRel.Service;
using Utils;
using TalbeVo.Model.JObjectDefine;

using TalbeVo;

namespace CyneRel.ViewModel
{
    public class SendingQueueViewModel : ViewModelBase
    {
        /// <summary>
        /// Replacing the collection raises a change notification so the bound list rebinds. The
        /// setter receives the RequestQueue collection object itself, so state changes made there
        /// show up without copying.
        /// </summary>
        public ObservableCollection<QueueItem> QueueData
        {
            get { return _queueData; }
            set
            {
                _queueData = value;
                RaisePropertyChanged("QueueData");
            }
        }

        private ObservableCollection<QueueItem> _queueData;

        /// <summary>
        /// Has no change notification, so loadDrafts clears and refills the existing instance
        /// rather than replacing it whenever it is non-null.
        /// </summary>
        public ObservableCollection<DraftItem> Drafts { get; set; }

        /// <summary>
        /// Filled by SetCurrentCount with the number of queue items that are neither Finished nor
        /// Deleted.
        /// </summary>
        public int CurrentCount
        {
            get { return _currentCount; }
            set
            {
                _currentCount = value;
                RaisePropertyChanged("CurrentCount");
            }
        }

        private int _currentCount;

        /// <summary>
        /// Index 0 is the queue tab and 1 is the drafts tab. Each tab loads only when its data is
        /// null or empty, so returning to a populated tab does not reload it. RefreshCommand forces
        /// a reload of the drafts.
        /// </summary>
        public int SelectIndex
        {
            get { return _selectIndex; }
            set
            {
                _selectIndex = value;

                if (value == 0)
                {
                    if (QueueData == null || QueueData.Count == 0)
                    {
                        QueueData = RequestQueue.XRequestItems;
                    }
                }
                if (value == 1)
                {
                    if (Drafts == null || Drafts.Count == 0)
                    {
                        loadDrafts();
                    }
                }

                RaisePropertyChanged("SelectIndex");
                // Sends the new index under the "SendingQueue_RebuildAppBar" token, so listeners
                // registered on that token can rebuild the app bar for the selected tab.
                Messenger.Default.Send(value, "SendingQueue_RebuildAppBar");
            }
        }

        private int _selectIndex;

        /// <summary>
        /// Read from the current user on every get. It never raises a change notification.
        /// </summary>
        public string Title
        {
            get { return UserAccount.CurrentUser.ScreenName; }
        }

        #region 命令定义

        private DelegateCommand<QueueItem> _queueClickCommand;
        private DelegateCommand<QueueItem> _editCommand;
        private DelegateCommand<QueueItem> _deleteCommand;
        private DelegateCommand<QueueItem> _cancelCommand;
        private DelegateCommand _sendAllCommand;
        private DelegateCommand<DraftItem> _selectDraftCommand;
        private DelegateCommand<DraftItem> _deleteDraftCommand;
        private DelegateCommand _deleteAllDraftCommand;
        private DelegateCommand _refreshCommand;


        #endregion

        #region 命令实现

        /// <summary>
        /// The constructor never assigns QueueData, so it stays null until tab 0 is selected.
        /// </summary>
        public SendingQueueViewModel(INavigationService nav)
            : base(nav)
        {
            IsBeingActivated();

            Drafts = new ObservableCollection<DraftItem>();
        }

        public override void IsBeingActivated()
        {
            base.IsBeingActivated();
        }

        public override void IsBeingDeactivated()
        {
            base.IsBeingDeactivated();
        }


        /// <summary>
        /// 队列单击进行，重发/发送/取消
        /// </summary>
        public DelegateCommand<QueueItem> QueueClickCommand
        {
            get
            {
                // Acts as a toggle. A Stop or Faild item is requeued as Waitting and TotalCount
                // goes up by one, for example from 3 to 4. A Waitting item is paused to Stop and
                // TotalCount goes down by one. Sending items are ignored, and any other state
                // falls through with no change.
                return _queueClickCommand ?? (_queueClickCommand = new DelegateCommand<QueueItem>(p =>
                {
                    if (p == null||p.State == SendState.Sending)
                        return;

                    if (p.State == SendState.Stop || p.State == SendState.Faild)
                    {
                        //重发
                        GlobalSending.Instance.TotalCount += 1;
                        Logger.Info("Action:Resend,TotalCount++ ---TotalCount:"+GlobalSending.Instance.TotalCount + ",SendedCount:"+GlobalSending.Instance.SendedCount);

                        RequestQueue.ChangeState(p.Id, SendState.Waitting);
                    }
                    else if (p.State == SendState.Waitting)
                    {
                        //取消
                        GlobalSending.Instance.TotalCount -= 1;
                        Logger.Info("Action:Pause ---TotalCount:" + GlobalSending.Instance.TotalCount + ",SendedCount:" + GlobalSending.Instance.SendedCount); 
                        RequestQueue.ChangeState(p.Id, SendState.Stop);
                    }
                }));
            }
        }

        /// <summary>
        /// 编辑草稿
        /// </summary>
        public DelegateCommand<QueueItem> EditCommand
        {
            get
            {
                // Navigates first and then fills SendWeiBoViewModel. SendingQueueId links the
                // editor to this queue entry, and the item's text and user name are wrapped in a
                // JStatus used as RetweetStatus.
                return _editCommand ?? (_editCommand = new DelegateCommand<QueueItem>(p =>
                {
                    NavigationService.Navigate(new Uri("/View/SendWeiboView.xaml", UriKind.Relative));

                    ViewModelLocator.Instance.SendWeiBoViewModel.SendingQueueId = p.Id;

                    var tempStatus = new JStatus
                    {
                        Text = p.Content,
                        User = new JUser()
                        {
                            ScreenName = p.UserName
                        }
                    };
                    ViewModelLocator.Instance.SendWeiBoViewModel.RetweetStatus = tempStatus;
                    // Removes every occurrence of the localized Comment word followed by a space
                    // from Prefix, leaving the name of the user being replied to.
                    ViewModelLocator.Instance.SendWeiBoViewModel.CommentForReplyCommentUser = p.Prefix.Replace(TalnenexLanguages.Comment + " ", "");

                    // Rebuilds the original request from the queue item so the editor can restore
                    // its fields.
                    ViewModelLocator.Instance.SendWeiBoViewModel.RestoreQueueCommand.Execute(RequestQueue.GetCmdBase(p));

                }));
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        public DelegateCommand<QueueItem> DeleteCommand
        {
            get
            {
                return _deleteCommand ?? (_deleteCommand = new DelegateCommand<QueueItem>(p =>
                {
                    // Nothing changes unless the user confirms with OK.
                    if (MessageBox.Show(TalnenexLanguages.DeleteConfirmMsg, TalnenexLanguages.DeleteConfirm, MessageBoxButton.OKCancel) !=
                        MessageBoxResult.OK)
                        return;

                    // Stop and Faild items were already taken out of TotalCount, so only other
                    // states decrement it. Deleting a Waitting item takes the count from 5 to 4,
                    // while deleting a failed one leaves it at 5.
                    if (p.State != SendState.Stop && p.State != SendState.Faild)
                    {
                        GlobalSending.Instance.TotalCount -= 1;
                        Logger.Info("Action:Delete, ---TotalCount:" + GlobalSending.Instance.TotalCount + ",SendedCount:" + GlobalSending.Instance.SendedCount);
                    }

                    RequestQueue.ChangeState(p.Id, SendState.Deleted);
                }));
            }
        }

        /// <summary>
        /// 取消
        /// </summary>
        public DelegateCommand<QueueItem> CancelCommand
        {
            get
            {
                // Unlike delete, this asks for no confirmation and leaves the item in the queue as
                // Stop.
                return _cancelCommand ?? (_cancelCommand = new DelegateCommand<QueueItem>(p =>
                {
                    // Subtracts one only for items still counted, like DeleteCommand.
                    if (p.State != SendState.Stop && p.State != SendState.Faild)
                    {
                        GlobalSending.Instance.TotalCount -= 1;
                        Logger.Info("Action:Cancel, ---TotalCount:" + GlobalSending.Instance.TotalCount + ",SendedCount:" + GlobalSending.Instance.SendedCount);
                    }
                    RequestQueue.ChangeState(p.Id, SendState.Stop);
                }));
            }
        }

        /// <summary>
        /// 全部发送
        /// </summary>
        public DelegateCommand SendAllCommand
        {
            get
            {
                return _sendAllCommand ?? (_sendAllCommand = new DelegateCommand(() =>
                {
                    // QueueData is still null if the queue tab has never been selected.
                    if (QueueData == null)
                    {
                        Logger.Info("release queue queuedata is null");
                        return;
                    }

                    if (QueueData.Count == 0)
                    {
                        Logger.Info("release queue queuedata is empty");
                        return;
                    }

                    // Recomputes the total from scratch instead of adding to it. With 6 items of
                    // which 1 is Finished and 1 is Deleted, TotalCount becomes 4.
                    GlobalSending.Instance.TotalCount = QueueData.Count(x=>x.State!=SendState.Deleted&&x.State!=SendState.Finished);

                    // Requests the Waitting state for the whole queue.
                    RequestQueue.DealAllQueue(SendState.Waitting);

                }));
            }

        }

        /// <summary>
        /// 选择草稿箱草稿
        /// </summary>
        public DelegateCommand<DraftItem> SelectDraftCommand
        {
            get
            {
                return _selectDraftCommand ?? (_selectDraftCommand = new DelegateCommand<DraftItem>(p =>
                {
                    // Like EditCommand, this navigates before handing over data, here the draft's
                    // stored data passed to RestoreDraftCommand.
                    NavigationService.Navigate(new Uri("/View/SendWeiboView.xaml", UriKind.Relative));
                    ViewModelLocator.Instance.SendWeiBoViewModel.RestoreDraftCommand.Execute(p.data);
                }));
            }
        }

        /// <summary>
        /// 删除选择草稿箱草稿
        /// </summary>
        public DelegateCommand<DraftItem> DeleteDraftCommand
        {
            get
            {
                return _deleteDraftCommand ?? (_deleteDraftCommand = new DelegateCommand<DraftItem>(p =>
                {
                    if (MessageBox.Show(TalnenexLanguages.DeleteConfirmMsg, TalnenexLanguages.DeleteConfirm,
                                        MessageBoxButton.OKCancel) != MessageBoxResult.OK)
                        return;

                    // Removes the draft from storage and from Drafts by its queue id. The success
                    // toast is queued on the dispatcher after that removal is queued.
                    DeleteDraft(p.data._queueId);

                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        ToastPrompt.Show(TalnenexLanguages.DeleteSuccess);
                    });
                }));

            }
        }

        /// <summary>
        /// 删除所有草稿箱草稿
        /// </summary>
        public DelegateCommand DeleteAllDraftCommand
        {
            get
            {
                return _deleteAllDraftCommand ?? (_deleteAllDraftCommand = new DelegateCommand(() =>
                {
                    // An empty list returns before the confirmation dialog is shown.
                    if (Drafts.Count == 0)
                        return;

                    if (MessageBox.Show(TalnenexLanguages.DeleteConfirmMsg, TalnenexLanguages.DeleteConfirm,
                                    MessageBoxButton.OKCancel) != MessageBoxResult.OK)
                        return;

                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            // Drafts is cleared and the toast is shown only when DataMgr reports
                            // success, so a failed delete leaves the list as it was.
                            if (DataMgr.Instance.DeleteAllDraft(fileState.Draft))
                            {
                                Drafts.Clear();
                                ToastPrompt.Show(TalnenexLanguages.DeleteSuccess);
                            }
                        });

                }));
            }
        }

        /// <summary>
        /// 刷新草稿箱
        /// </summary>
        public DelegateCommand RefreshCommand
        {
            get
            {
                return _refreshCommand ?? (_refreshCommand = new DelegateCommand(() =>
                {
                    // Clears the list and rereads all drafts from storage, even if the list
                    // already has items.
                    loadDrafts();
                }));
            }
        }

        #endregion

        /// <summary>
        /// Does nothing when QueueData is null, so CurrentCount keeps its previous value.
        /// </summary>
        public void SetCurrentCount()
        {
            if (QueueData != null)
            {
                CurrentCount = QueueData.Count(x => x.State != SendState.Finished&&x.State!=SendState.Deleted);
            }
        }

        /// <summary>
        /// Deletes from storage synchronously, then removes the matching item from the bound list
        /// on the dispatcher. Only the first item with that queue id is removed, and an unknown id
        /// leaves Drafts unchanged.
        /// </summary>
        public void DeleteDraft(string queueId)
        {
            DataMgr.Instance.DeleteDraftByQueueID(queueId, fileState.Draft);

            Deployment.Current.Dispatcher.BeginInvoke(delegate
                                                      {
                                                          var foundOne =
                                                              Drafts.FirstOrDefault(item => item.data._queueId == queueId);
                                                          if (foundOne != null)
                                                          {
                                                              Drafts.Remove(foundOne);
                                                          }
                                                      });
        }

        /// <summary>
        /// Clearing and the storage read run synchronously, but adding the items is queued on the
        /// dispatcher, so Drafts is briefly empty. A null or empty result leaves the list empty.
        /// </summary>
        private void loadDrafts()
        {
            if (Drafts != null && Drafts.Count > 0)
                Drafts.Clear();
            if (Drafts == null)
                Drafts = new ObservableCollection<DraftItem>();

            var tmp = DataMgr.Instance.GetDraftList(fileState.Draft);
            if (tmp != null && tmp.Count > 0)
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    foreach (var item in tmp)
                    {
                        Drafts.Add(item);
                    }
                });
        }
    }
}
