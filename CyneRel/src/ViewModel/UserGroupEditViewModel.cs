/*
 * Edits one contact group: holds its name and member list, adds members without duplicates, and
 * renames the group through a JALVABEX_GROUPEDIT request. setCurrentGroup loads the group to edit.
 * CheckGroupName sends the rename, and netCallback handles the reply. A successful reply updates
 * the address book store, UserGroupVM.SelectedGroup, MainUserPageVM.ContactGroups and
 * GroupPickerVM on the dispatcher.
 */
using System;
using System.Collections.ObjectModel;
using System.Data.Linq;
using System.Linq;
using Microsoft.Phone.Tasks;
using JalvabexUI.Command;
using JalvabexUI.Sevices;
using JalvabexUI.ViewModel;
using TalbeVo;
using TalbeVo.Model.JObjectDefine;
using CyneRel.Service;
using System.Windows;

namespace CyneRel.ViewModel
{
    public class UserGroupEditViewModel : ViewModelBase
    {
        public UserGroupEditViewModel(INavigationService nav)
            : base(nav)
        {
        }

        private DelegateCommand _addUserCommand;

        public DelegateCommand AddUserCommand
        {
            get
            {
                // The command is created once on first read and cached. It opens the page where
                // users are chosen for the group.
                return _addUserCommand ??
                       (_addUserCommand =
                        new DelegateCommand(() => NavigationService.Navigate(new Uri("/View/UserGroupSelectView.xaml", UriKind.Relative))));
            }
        }

        private string _groupName;
        public string GroupName
        {
            get
            {
                return _groupName;
            }
            set
            {
                _groupName = value;
                RaisePropertyChanged(() => GroupName);
            }
        }

        /// <summary>
        /// True when the group has no members; the view uses it to show an empty state.
        /// </summary>
        private bool _isHasNoResult;
        public bool IsHasNoResult
        {
            get
            {
                return _isHasNoResult;
            }
            set
            {
                _isHasNoResult = value;
                RaisePropertyChanged(() => IsHasNoResult);
            }
        }

        public ObservableCollection<JUser> GroupUsers { get; set; }

       /// <summary>
       /// Must be called before InsertNewUser, because that method inserts into GroupUsers. The
       /// list is kept as the same reference, so inserts are seen by whoever passed it in.
       /// </summary>
       public void setCurrentGroup(string groupName,ObservableCollection<JUser> groupUsers)
       {
           this.GroupName = groupName;
           this.GroupUsers = groupUsers;
           this.IsHasNoResult = groupUsers.Count == 0;
       }

        public void CheckGroupName()
        {
            // The rename sends the current GroupName together with the id of the group selected in
            // UserGroupVM.
            this.editGroupName(this.GroupName, ViewModelLocator.Instance.UserGroupVM.SelectedGroup.Id);
        }

        /// <summary>
        /// 当前组中是否有该用户
        /// </summary>
        /// <param name="uid"></param>
        /// <returns></returns>
        public bool IsUserExists(string uid)
        {
            // Matches by Id alone. A null or empty list returns false.
            if (this.GroupUsers != null && this.GroupUsers.Count > 0)
            {
                var myUsre = GroupUsers.FirstOrDefault(x => x.Id == uid);

                if (myUsre != null)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 插入新成员
        /// </summary>
        /// <param name="user"></param>
        public void InsertNewUser(JUser user)
        {
            // Duplicates by Id are ignored. A new member goes to the top of the list, and the
            // group page's no-record view is refreshed.
            if (!IsUserExists(user.Id))
            {
                IsHasNoResult = false;
                this.GroupUsers.Insert(0, user);
                ViewModelLocator.Instance.UserGroupVM.SetNoRecordVisibility();
            }
        }

        /// <summary>
        /// Set while a rename request is in flight so a second CheckGroupName sends nothing;
        /// netCallback clears it.
        /// </summary>
        bool isRequesting = false;

        /// <summary>
        /// 请求服务
        /// </summary>
        /// <param name="gname"></param>
        private void editGroupName(string gname,string groupId)
        {

            if (this.isRequesting == false)
            {
                this.isRequesting = true;
                NetEngine netEngine = new NetEngine();
                NetDefine.CreateGroupCmd command = new NetDefine.CreateGroupCmd();
                command.groupId = groupId;
                command.name = gname;
                // A plain assignment on a fresh engine, so this callback is the only handler.
                netEngine.insideCallBack = this.netCallback;
                netEngine.NetRequest(NetDefine.ServiceType.JALVABEX_GROUPEDIT, command, NetDefine.DataType.UnityRes, null);
            }
        }

        private void netCallback(NetDefine.ServiceType type, bool isSucess, object response, ResState state)
        {
            // Cleared before the success check, so a failed rename can be tried again.
            this.isRequesting = false;
            if (isSucess)
            {
                var temObject = response as JGroup;
                if(temObject!=null)
                {
                    Deployment.Current.Dispatcher.BeginInvoke(delegate
                    {
                        AddressBookService.UpdateGroupName(temObject);
                        ViewModelLocator.Instance.UserGroupVM.SelectedGroup = temObject;
                        // The main page's group is found by the same Id as the returned group.
                        var temGroup = ViewModelLocator.Instance.MainUserPageVM.ContactGroups.FirstOrDefault(x => x.Id == temObject.Id);
                        if (temGroup != null)
                        {
                            var indexTemp = ViewModelLocator.Instance.MainUserPageVM.ContactGroups.IndexOf(temGroup);
                        // Removing and reinserting the found entry at the same index raises
                        // collection-change events, so lists bound to ContactGroups redraw that
                        // entry.
                        ViewModelLocator.Instance.MainUserPageVM.ContactGroups.RemoveAt(indexTemp);
                        ViewModelLocator.Instance.MainUserPageVM.ContactGroups.Insert(indexTemp,temGroup);
                        }
                        ViewModelLocator.Instance.GroupPickerVM.EditGroup(temObject);

                    });
                }
            }
            else
            {
            // Failed renames are only reported, and no local group data is changed.
            CyneRel.Common.ErrorHandler.DisplayError(response, type);
            }
        }

    }
}
