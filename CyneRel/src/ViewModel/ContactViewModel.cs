/*
 * Keeps the list of direct-message contacts for the current account, loaded page by page through a
 * cursor. The constructor, RefreshCommand and GetMoreCommand each build a ContactListArg and go
 * through LoadDMUser, which lets only one list request run at a time. DeleteContactCommand asks
 * for confirmation and then sends a delete request. Both kinds of request are answered in
 * NetCallback, off the UI thread; it updates the cursor and posts changes to the collection and
 * flags to the dispatcher. A refresh is tagged with refreshRequestID, so its callback clears the
 * list before the new page is appended and then scrolls back to the top.
 */
using Microsoft.Phone.Tasks;
using JalvabexUI.Command;
using JalvabexUI.Messaging;
using JalvabexUI.PromptControl;
using JalvabexUI.Sevices;
using JalvabexUI.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using TalbeVo;
using TalbeVo.Model.JObjectDefine;

namespace CyneRel.ViewModel
{
    public class ContactViewModel : ViewModelBase
    {
        #region Private fields
        /// <summary>
        /// Sent as requestId on refresh requests. NetCallback compares the echoed request id with
        /// it to tell a refresh apart from the initial load or a paging load.
        /// </summary>
        private const int refreshRequestID = 1;
        private string _refreshLoadingTitle = Languages.TalnenexLanguages.loading;
        private bool _isHasRecords = true;
        /// <summary>
        /// Guard that drops a second list request while one is pending. It is cleared at the top of
        /// NetCallback for any response, including a delete response.
        /// </summary>
        private bool isContactRequesting;
        /// <summary>
        /// Cursor for the next page. The constructor's first request does not set Cursor. Refresh
        /// resets it to 0, and each list response replaces it with NextCursor.
        /// </summary>
        private int contactCursor = 1;
        private DelegateCommand _viewNewMessageCommand;
        private DelegateCommand _scrollToTopCommand;
        private DelegateCommand _refreshCommand;
        private DelegateCommand<ContactUser> _deleteContactCommand;
        private DelegateCommand _GetMoreCommand;
        private string _dmMoreTitle;
        private bool _isBusy;
        private bool _isDMMore;
        #endregion

        #region constructor
        /// <summary>
        /// Starts loading the first page at once. PageSize comes from the shared settings view
        /// model, so ViewModelLocator.Instance.SettingVM must already exist.
        /// </summary>
        public ContactViewModel(INavigationService nav)
            : base(nav)
        {
            ContactUsers = new ObservableCollection<ContactUser>();
            NetDefine.ContactListArg dm = new NetDefine.ContactListArg()
            {
                PageSize = ViewModelLocator.Instance.SettingVM.DataCount
            };
            LoadDMUser(dm);

        }
        #endregion

        #region Public method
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

        public bool IsContextMenuOpen { get; set; }

        public string Title
        {
            get
            {
                return Languages.TalnenexLanguages.Message;
            }
        }

        public bool IsHasRecords
        {
            get
            {
                return _isHasRecords;
            }
            set
            {
                // Notifies only when the value actually changes.
                if (_isHasRecords != value)
                {
                    _isHasRecords = value;
                    RaisePropertyChanged(() => IsHasRecords);
                }
            }
        }
        #endregion

        #region Command
        public DelegateCommand ViewNewMessageCommand
        {
            get
            {
                // Builds a new command object on every get; it only forwards to RefreshCommand.
                return _viewNewMessageCommand = new DelegateCommand(() =>
                {
                    RefreshCommand.Execute(null);
                });
            }
        }

        public DelegateCommand ScrollToTopCommand
        {
            get
            {
                return _scrollToTopCommand = new DelegateCommand(() =>
                {
                    // Sends a message under the "ScrollToTop" token to any view that listens for
                    // it.
                    JalvabexUI.Messaging.Messenger.Default.Send(true, "ScrollToTop");
                });
            }
        }

        public DelegateCommand RefreshCommand
        {
            get
            {
                return _refreshCommand
                    ?? (_refreshCommand = new DelegateCommand(() =>
                    {
                        RefreshLoadingTitle = Languages.TalnenexLanguages.StatusLoading;
                        Messenger.Default.Send(true, "ScrollToTop");
                        // Cursor 0 together with the refresh request id asks for the first page
                        // again. If a list request is already running, LoadDMUser drops this one,
                        // but the title change and the scroll message have already been applied.
                        contactCursor = 0;
                        NetDefine.ContactListArg dm = new NetDefine.ContactListArg()
                        {
                            PageSize = ViewModelLocator.Instance.SettingVM.DataCount,
                            Cursor = contactCursor,
                            requestId = refreshRequestID.ToString(),
                        };
                        LoadDMUser(dm);
                    }));
            }
        }

        public DelegateCommand<ContactUser> DeleteContactCommand
        {
            get
            {
                return _deleteContactCommand
                    ?? (_deleteContactCommand = new DelegateCommand<ContactUser>(p =>
                {
                    // A modal confirmation on the calling thread. The delete proceeds only on OK,
                    // and p.User.Id becomes the request id later used to find the row.
                    if (MessageBox.Show(Languages.TalnenexLanguages.DeleteConfirmMsg, Languages.TalnenexLanguages.DeleteConfirm, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                    {
                        DeleteUserDM(p.User.Id);
                    }
                }));
            }
        }

        public DelegateCommand GetMoreCommand
        {
            get
            {
                if (_GetMoreCommand == null)
                {
                    _GetMoreCommand = new DelegateCommand(() =>
                    {
                        // Paging is possible only after a response has reported NextCursor > 0.
                        if (IsDMMore)
                        {
                            RefreshLoadingTitle = Languages.TalnenexLanguages.loading;
                            NetDefine.ContactListArg dm = new NetDefine.ContactListArg()
                            {
                                PageSize = ViewModelLocator.Instance.SettingVM.DataCount,
                                Cursor = contactCursor
                            };
                            LoadDMUser(dm);
                        }
                    });
                }
                return _GetMoreCommand;
            }
        }
        #endregion

        #region Properties
        public ObservableCollection<ContactUser> ContactUsers
        {
            get;
            set;
        }

        public string DMLoadMoreTitle
        {
            get
            {
                return _dmMoreTitle;
            }
            set
            {
                _dmMoreTitle = value;
                RaisePropertyChanged("DMLoadMoreTitle");
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (_isBusy != value)
                {
                    _isBusy = value;
                    // The load-more label follows the busy flag, switching between the loading
                    // constant and the load-more constant.
                    DMLoadMoreTitle = value ? CyneRel.Common.Constants.Loading : CyneRel.Common.Constants.LoadMore;
                    RaisePropertyChanged(() => IsBusy);
                }
            }
        }

        public bool IsDMMore
        {
            get
            {
                return _isDMMore;
            }
            set
            {
                _isDMMore = value;
                // Marks the last loaded contact so its row can show the load-more item. Setting
                // false does not unmark it here; AppendToDMUser clears the old marker.
                if (_isDMMore && ContactUsers.Count > 0)
                {
                    ContactUsers.Last().IsMore = true;
                }
                RaisePropertyChanged("IsDMMore");
            }
        }

        #endregion

        #region Private method
        private void LoadDMUser(NetDefine.ContactListArg data)
        {
            // A request made while another is pending is dropped silently, not queued.
            if (!isContactRequesting)
            {
                isContactRequesting = true;
                IsBusy = true;
                NetEngine engine = new NetEngine();
                // List responses and delete responses share NetCallback, which tells them apart by
                // type.
                engine.insideCallBack += new NetEngine.NetCallback(NetCallback);
                engine.NetRequest(NetDefine.ServiceType.FriendList, data, NetDefine.DataType.JSON, null);
            }
        }

        private void DeleteUserDM(string uid)
        {
            NetEngine engine = new NetEngine();
            IsBusy = true;
            engine.insideCallBack += new NetEngine.NetCallback(NetCallback);
            // The uid is also sent as requestId so that the response state carries it back and the
            // contact can be found.
            NetDefine.DealID dm = new NetDefine.DealID()
            {
                _uid = uid,
                requestId = uid
            };
            engine.NetRequest(NetDefine.ServiceType.FriendshipsDestroy, dm, NetDefine.DataType.JSON, null);
        }

        /// <summary>
        /// Runs off the UI thread. Dispatcher posts run in order, so the clear posted here runs
        /// before the adds posted later by AppendToDMUser.
        /// </summary>
        private void NetCallback(NetDefine.ServiceType type, bool isSucess, object response, ResState state)
        {
            isContactRequesting = false;
            if (isSucess)
            {
                if (type == NetDefine.ServiceType.FriendList)
                {
                    if (state.requestID == refreshRequestID.ToString())
                    {
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            ContactUsers.Clear();
                        });
                    }
                    // When the account has unread direct messages, loading the list resets that
                    // unread counter.
                    if (ViewModelLocator.Instance.MainUserPageVM.CurrentAccount.Unread.Dm > 0)
                    {
                        Service.ResetUnreadMessage.ResetUnreadMessageCount(Service.ResetType.dm, ViewModelLocator.Instance.MainUserPageVM.CurrentAccount);
                    }
                    ContactUserList dms = response as ContactUserList;
                    AppendToDMUser(dms);
                    // The next page starts at the server's NextCursor. A value of 0 or less ends
                    // paging, as decided in AppendToDMUser.
                    contactCursor = dms.NextCursor;
                    if (state.requestID == refreshRequestID.ToString())
                    {
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            JalvabexUI.Messaging.Messenger.Default.Send(true, "ScrollToTop");
                        });
                    }
                    this.InformCallbackCompleted();
                }
                else if (type == NetDefine.ServiceType.FriendshipsDestroy)
                {
                    JResult jResult = response as JResult;
                    // A delete is applied locally only when the server reports success and the
                    // echoed request id is present.
                    if (jResult != null && jResult.ResultValue && !string.IsNullOrEmpty(state.requestID))
                    {
                        System.Action action = null;
                        // Finds the row whose user id equals the echoed request id. If there is no
                        // such row, nothing is removed, no cache is cleared and no toast appears.
                        ContactUser user = this.ContactUsers.FirstOrDefault(x => x.User.Id.Equals(state.requestID));
                        if (user != null)
                        {
                            UIAdapter.MessageListAdapter.DeleteUserCache(state.requestID);
                            Deployment.Current.Dispatcher.BeginInvoke(action ?? (action = () =>
                            {
                                ContactUsers.Remove(user);
                                JalvabexUI.PromptControl.ToastPrompt.Show(Languages.TalnenexLanguages.DeleteSuccess);
                                // Recomputed after the removal, so deleting the last contact
                                // switches the view to its empty state.
                                IsHasRecords = ContactUsers.Count > 0 ? true : false;
                            }));
                        }
                    }
                }

            }
            else
            {
                Common.ErrorHandler.DisplayError(response, type);
            }
            // Runs for every response, success or failure, list or delete, so the busy state
            // always ends.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                IsBusy = false;
            });
        }

        /// <summary>
        /// 添加用户
        /// </summary>
        /// <param name="msgs"></param>
        private void AppendToDMUser(ContactUserList msgs)
        {
            // The old last item loses its load-more marker before new items are added. IsDMMore
            // later marks the new last item if more pages remain.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                if (ContactUsers.Count > 0)
                {
                    ContactUsers.Last().IsMore = false;
                }
            });
            if (msgs != null && msgs.ContactUsers != null)
            {
                for (int i = 0; i < msgs.ContactUsers.Length; i++)
                {
                    ContactUser user = msgs.ContactUsers[i];
                    DataBase.MsgDBItem msg = Service.AttachmentsMgr.GetSpecificUserDbItem(TalbeVo.DataMgr.Instance.CurrentUserID, msgs.ContactUsers[i].User.Id);
                    // When the local message store holds an entry for this contact that is newer
                    // than the server's last message, the preview shows the queued-send-failed
                    // text instead. The time is taken from the local entry and formatted with
                    // invariant culture in the shown pattern.
                    if (msg != null && msg.Date > TalbeVo.WeiboTool.ConvertStringToDateTime(user.Message.Time))
                    {
                        user.Message.DisplayContentShort = Languages.TalnenexLanguages.QueueSendFailed;
                        user.Message.Time = msg.Date.ToString("ddd MMM dd HH':'mm':'ss zzzz yyyy", System.Globalization.CultureInfo.InvariantCulture);//ddd MMM dd HH':'mm':'ss zzzz yyyy
                    }
                    // Each contact is added in its own dispatcher post, so the list fills in the
                    // order of the response array.
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        ContactUsers.Add(user);
                    });
                }
            }
            // NextCursor > 0 means more pages remain. For example, NextCursor 0 sets IsDMMore to
            // false and leaves no row marked.
            bool isDmHasMore = msgs.NextCursor > 0;
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                IsDMMore = isDmHasMore;
                // This post is queued after every add for this page, so the count already includes
                // them.
                IsHasRecords = ContactUsers.Count > 0 ? true : false;
            });
        }
        #endregion
    }
}
