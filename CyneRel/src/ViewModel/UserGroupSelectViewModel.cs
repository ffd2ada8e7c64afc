/*
 * Lets the user tap a contact to add them to the group selected in UserGroupVM. The command
 * refuses existing members and a second tap while a request is pending, appends the group id to
 * the user's GroupId ahead of the reply, and sends a GroupAct_Create request. netCallback then
 * either adds the user to the edit page, saves it and navigates back, or restores the old GroupId
 * and shows the error.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using JalvabexUI;
using JalvabexUI.Sevices;
using JalvabexUI.ViewModel;
using JalvabexUI.Command;
using TalbeVo.Model.JObjectDefine;
using Languages;
using TalbeVo;
using NetDefine;
using CyneRel.Service;
using CyneRel.Common;

namespace CyneRel.ViewModel
{
    public class UserGroupSelectViewModel : ViewModelBase
    {
        public JUser SelectUser { get; set; }
        /// <summary>
        /// isRequesting blocks overlapping adds until netCallback clears it; previousGroupId is the
        /// GroupId to restore if the request fails.
        /// </summary>
        private bool isRequesting;
        private string previousGroupId;

        public UserGroupSelectViewModel(INavigationService nav)
            : base(nav)
        {
        }

        private DelegateCommand<JUser> _selectUserCommand;
        public DelegateCommand<JUser> SelectUserCommand
        {
            get
            {
                return _selectUserCommand ?? (_selectUserCommand = new DelegateCommand<JUser>(p =>
                {
                    if (ViewModelLocator.Instance.UserGroupEditVM.IsUserExists(p.Id))
                    {
                        MessageBox.Show(TalnenexLanguages.UserExitsInGroup);
                        return;
                    }

                    if (isRequesting)
                    {
                        return;
                    }
                    isRequesting = true;
                    SelectUser = p;
                    previousGroupId = p.GroupId;
                    string groupId = ViewModelLocator.Instance.UserGroupVM.SelectedGroup.Id;
                    if (String.IsNullOrEmpty(SelectUser.GroupId))
                    {
                        SelectUser.GroupId = groupId;
                    }
                    else
                    {
                        // Appends with a comma, so "g1" becomes "g1,g2"; an empty GroupId becomes
                        // just the new id.
                        SelectUser.GroupId = SelectUser.GroupId + "," + groupId;
                    }
                    AddGroup(p.Id, groupId);
                }));
            }
        }

        private void AddGroup(string uid, string groupId)
        {
            var npi = new NetEngine();
            npi.insideCallBack = new NetEngine.NetCallback(netCallback);
            npi.NetRequest(ServiceType.GroupAct_Create, new GroupAct() { userId = uid, groupid = groupId });
        }

        private void netCallback(ServiceType type, bool isSucess, Object response, ResState state)
        {
            // Cleared before either branch so a failed request does not block later selections.
            isRequesting = false;
            if (isSucess)
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    ViewModelLocator.Instance.UserGroupEditVM.InsertNewUser(SelectUser);
                    AddressBookService.UpdateUser(SelectUser);
                    if (NavigationService.CanGoBack)
                    {
                        NavigationService.GoBack();
                    }
                });
            }
            else
            {
                SelectUser.GroupId = previousGroupId;
                ErrorHandler.DisplayError(response, type);
            }
        }
    }
}
