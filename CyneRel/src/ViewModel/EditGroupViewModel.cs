/*
 * Drives the dialog that sets which groups a chosen user belongs to. Open(items, user) loads every
 * group through GroupService and builds one EditGroupModel per group, checked when the user is
 * already in that group, then shows the dialog once loading finishes. SaveCommand runs AddGroup,
 * which compares the checked models with the user's current groups, sends a GROUP_MEMBERS_ADD or
 * GROUP_QUIT request for each change and closes at once. As replies arrive, NetCallback updates
 * the local address book through SyncDataBase. CreateGroupCommand hands off to
 * CreateGroupViewModel, which returns the new group through AddNewGroup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
namespace CyneRel.ViewModel
{
    #region Using Directives
    using System.Collections.ObjectModel;
    using GestureEventArgs = System.Windows.Input.GestureEventArgs;
    using Languages;
    using Microsoft.Phone.Controls;
    using Microsoft.Phone.Shell;
    using JalvabexUI.Command;
    using JalvabexUI.Sevices;
    using JalvabexUI.ViewModel;
    using CyneRel;
    using CyneRel.Model;
    using CyneRel.Service;
    using CyneRel.Utility;
    using TalbeVo;
    using System.Windows.Threading;
    using TalbeVo.Model.JObjectDefine;
    using NetDefine;
    using Utils;
    using JalvabexUI.PromptControl;
    using Utility;
    #endregion

    public class EditGroupViewModel : DialogViewModelBase
    {
        /// <summary>
        /// Invoked from Closed when it is set.
        /// </summary>
        public Action ClosedAction;
        /// <summary>
        /// Lock object taken around the SyncDataBase calls made from NetCallback.
        /// </summary>
        private object _obj = new object();

        public EditGroupViewModel(INavigationService service)
            : base(service)
        {
            Groups = new ObservableCollection<EditGroupModel>();
        }

        private Visibility _hasGroupVisible;
        /// <summary>
        /// Has Group Visible
        /// </summary>
        public Visibility HasGroupVisible
        {
            get { return _hasGroupVisible; }
            set
            {
                _hasGroupVisible = value;
                RaisePropertyChanged(() => HasGroupVisible);
            }
        }

        /// <summary>
        /// is Create Group Visible
        /// </summary>
        public Visibility IsCreateGroupVisible
        {
            get
            {
                // At 20 or more groups the create option is hidden. The value is computed, so
                // Opened raises its change notification.
                if (Groups.Count >= 20)
                    return Visibility.Collapsed;

                return Visibility.Visible;
            }
        }

        private bool _isBusy;
        /// <summary>
        /// Is Busy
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
                RaisePropertyChanged(() => IsBusy);
            }
        }
        public string Title { get { return TalnenexLanguages.EditGroupTitle; } }
        public ObservableCollection<EditGroupModel> Groups { get; set; }

        private EditGroupModel _selectGroup;
        public EditGroupModel SelectGroup
        {
            get
            {
                // When nothing is selected, the first group is returned without being stored. An
                // empty list gives null.
                if (_selectGroup == null)
                {
                    if (Groups.Count > 0)
                        return Groups[0];
                }
                return _selectGroup;
            }
            set
            {
                _selectGroup = value;
                RaisePropertyChanged(() => SelectGroup);
            }
        }

        DelegateCommand<JGroup> _saveCommand;
        public DelegateCommand<JGroup> SaveCommand
        {
            get
            {
                return _saveCommand ?? (_saveCommand = new DelegateCommand<JGroup>(p =>
                {
                    AddGroup();
                }));
            }
        }

        DelegateCommand _cancelCommand;
        public DelegateCommand CancelCommand
        {
            get
            {
                return _cancelCommand ?? (_cancelCommand = new DelegateCommand(() =>
                {
                    // Records group id "-1" for the selected user through SyncDataBase before
                    // closing. It is appended to the user's id list when absent, or set as the
                    // only id for a user not yet in the address book.
                    SyncDataBase("-1", false);
                    this.Close();
                }));
            }
        }

        DelegateCommand _createGroupCommand;
        public DelegateCommand CreateGroupCommand
        {
            get
            {
                return _createGroupCommand ?? (_createGroupCommand = new DelegateCommand(() =>
                {
                    // CreateGroupViewModel.Open closes this dialog first. AddNewGroup or
                    // CreateGroupViewModel.Closed opens it again.
                    ViewModelLocator.Instance.CreateGroupVM.Open(this); ;
                }));
            }
        }

        /// <summary>
        /// Set by Open once the groups have loaded. The requests and SyncDataBase still read it
        /// after this dialog has closed.
        /// </summary>
        private JUser selectUser;
        /// <summary>
        /// Makes the success toast appear once per save, however many add replies succeed.
        /// </summary>
        private bool _isToastShowed;
        /// <summary>
        /// Requests only the differences. A checked group not already in inGroups gets an add
        /// request, and a group in inGroups that is no longer checked gets a quit request, except
        /// id "0". When inGroups is null, every checked group gets an add request. For example,
        /// inGroups {1,2} with {2,3} checked sends an add for 3 and a quit for 1. IsBusy is not set
        /// here, and the dialog closes without waiting for replies.
        /// </summary>
        private void AddGroup()
        {
            _isToastShowed = false;
            var checkedGroups = new List<JGroup>();
            foreach (EditGroupModel item in Groups)
            {
                if (item.IsChecked)
                {
                    if (inGroups != null)
                    {
                        JGroup alreadyIn = inGroups.FirstOrDefault(p => p.Id.Equals(item.Group.Id));
                        if (alreadyIn == null)
                        {
                            RequestAddToGroup(item);
                        }
                    }
                    else
                    {
                        RequestAddToGroup(item);
                    }
                    checkedGroups.Add(item.Group);
                }
            }
            if (inGroups != null)
            {
                foreach (JGroup group in inGroups)
                {
                    var itemGroup = checkedGroups.FirstOrDefault(p => p.Id.Equals(group.Id));
                    if (itemGroup == null && !group.Id.Equals("0"))
                    {
                        NetEngine service = new NetEngine();
                        service.insideCallBack = new NetEngine.NetCallback(NetCallback);
                        // The group id is also sent as requestId, and NetCallback reads
                        // state.requestID as the group id to sync.
                        service.NetRequest(NetDefine.ServiceType.GROUP_QUIT, new NetDefine.GroupAct
                        {
                            userId = selectUser.Id,
                            groupid = group.Id,
                            requestId = group.Id
                        },
                        NetDefine.DataType.BASIC);
                    }
                }
            }
            this.Close();
        }

        private void RequestAddToGroup(EditGroupModel item)
        {
            NetEngine service = new NetEngine();
            service.insideCallBack = new NetEngine.NetCallback(NetCallback);
            service.NetRequest(NetDefine.ServiceType.GROUP_MEMBERS_ADD, new NetDefine.GroupAct
            {
                userId = selectUser.Id,
                groupid = item.Group.Id,
                requestId = item.Group.Id
            },
            NetDefine.DataType.BASIC);
        }

        /// <summary>
        /// Edits the user's comma-separated GroupId list and saves it. A stored user is reloaded
        /// first, so the change builds on the saved list: adding "9" to "3,7" gives "3,7,9", and
        /// removing "7" from "3,7" gives "3". Adding an id already present, or removing one that is
        /// absent, leaves the list unchanged. An empty list takes the id on add and stays empty on
        /// remove. Returns early when no user is selected.
        /// </summary>
        public void SyncDataBase(string groupId, bool isRemove)
        {
            if (selectUser == null)
                return;

            if (AddressBookService.IsUserExits(selectUser.Id))
            {
                selectUser = AddressBookService.GetUser(selectUser.Id);
                if (!string.IsNullOrEmpty(selectUser.GroupId))
                {
                    List<string> temGrpIds = selectUser.GroupId.Split(',').ToList();
                    if (isRemove && temGrpIds.Contains(groupId))
                    {
                        temGrpIds.Remove(groupId);
                    }
                    else if (!isRemove && !temGrpIds.Contains(groupId))
                    {
                        temGrpIds.Add(groupId);
                    }

                    string[] grps = temGrpIds.ToArray();
                    selectUser.GroupId = string.Join(",", grps);
                }
                else
                {
                    if (!isRemove)
                        selectUser.GroupId = groupId;
                }
                AddressBookService.UpdateUser(selectUser);
            }
            else
            {
                // A user not yet in the address book is stored with groupId as its only group, or
                // with no group on removal.
                selectUser.GroupId = isRemove ? string.Empty : groupId;
                AddressBookService.AddUser(selectUser);
            }
            // The UI copy of the address book is updated on the dispatcher after the stored record
            // has changed.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                GroupUIService.SyncUIAddressBook(selectUser, isRemove);
            });
        }

        /// <summary>
        /// Successful replies are handled on the dispatcher. Adds sync state.requestID with
        /// isRemove false and quits with isRemove true. Failures go to ErrorHandler without
        /// touching the address book.
        /// </summary>
        private void NetCallback(ServiceType type, bool isSucess, object response, ResState state)
        {
            if (isSucess)
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    if (type == ServiceType.GROUP_MEMBERS_ADD)
                    {
                        lock (_obj)
                        {
                            SyncDataBase(state.requestID, false);
                        }
                        if (!_isToastShowed)
                        {
                            _isToastShowed = true;
                            ToastPrompt.Show(TalnenexLanguages.SavedSuccessfully);
                        }
                    }
                    else if (type == ServiceType.GROUP_QUIT)
                    {
                        lock (_obj)
                        {
                            SyncDataBase(state.requestID, true);
                        }
                    }
                });
            }
            else
            {
                Common.ErrorHandler.DisplayError(response, type);
            }

            // Queued after every reply, whether it succeeded or failed.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                IsBusy = false;
            });
        }

        /// <summary>
        /// Called when a group has been created from this dialog. The new group is added checked,
        /// so the next save sends an add request for it, and then the dialog reopens.
        /// </summary>
        public void AddNewGroup(JGroup g)
        {
            if (g != null)
            {
                EditGroupModel model = new EditGroupModel(g);
                model.IsChecked = true;
                Groups.Add(model);
            }

            this.Open();
        }

        JGroup[] inGroups;

        /// <summary>
        /// The dialog opens only inside the GetAllGroup callback, so Groups is complete when it is
        /// shown. Groups is cleared first, so each opening starts from a fresh list.
        /// </summary>
        public void Open(JGroup[] items, JUser user)
        {
            Groups.Clear();
            inGroups = items;
            List<JGroup> allGroup = new List<JGroup>();
            GroupService.GetAllGroup(allGroup, (filled) =>
            {
                var list = allGroup;
                foreach (var g in list)
                {
                    EditGroupModel model = new EditGroupModel(g);
                    Groups.Add(model);
                    // inGroups was just set to items, so this is a null check on items.
                    if (inGroups != null)
                    {
                        foreach (JGroup item in items)
                        {
                            // Checked state is matched by id, as in the pass below.
                            if (item.Id.Equals(g.Id))
                            {
                                model.IsChecked = true;
                            }
                        }
                    }
                }
                // Groups the user is in but that are missing from the full list are still shown,
                // checked, so saving keeps them. Id "0" is left out.
                if (items != null)
                {
                    foreach (JGroup ingroup in items)
                    {
                        var item = allGroup.FirstOrDefault(p => p.Id.Equals(ingroup.Id));
                        if (item == null && ingroup.Id != "0")
                        {
                            EditGroupModel model = new EditGroupModel(ingroup);
                            model.IsChecked = true;
                            Groups.Add(model);
                        }
                    }
                }
                selectUser = user;
                base.Open();
            }, false);
        }

        /// <summary>
        /// Shows the empty-list hint only when there are no groups.
        /// </summary>
        public override void Opened()
        {
            if (Groups.Count > 0)
            {
                HasGroupVisible = Visibility.Collapsed;
            }
            else
            {
                HasGroupVisible = Visibility.Visible;
            }
            RaisePropertyChanged(() => IsCreateGroupVisible);
        }

        public override void Closed()
        {
            if (ClosedAction != null)
                ClosedAction();
        }


    }
}
