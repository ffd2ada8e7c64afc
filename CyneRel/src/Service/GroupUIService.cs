/*
 * Pushes a changed user to the three view models that list grouped users, so the group page, the
 * main user page and the group search stay in step.
 */
using CyneRel.Model;
using CyneRel.ViewModel;
using CyneRel.Common;
using System;
using TalbeVo.Model.JObjectDefine;


namespace CyneRel.Service
{
    public class GroupUIService
    {
        /// <summary>
        /// isRemove picks removal or addition, and the same choice is passed to all three view
        /// models.
        /// </summary>
        public static void SyncUIAddressBook(JUser user, bool isRemove)
        {
            ViewModelLocator.Instance.UserGroupVM.AddRemoveGroupUser(user, isRemove);
            ViewModelLocator.Instance.MainUserPageVM.AddRemoveGroupUser(user, isRemove);
            ViewModelLocator.Instance.UserGroupSearchVM.AddRemoveGroupUser(user, isRemove);
        }

        public static void UpdateUIAddressBook(JUser user)
        {
            ViewModelLocator.Instance.UserGroupVM.UpdateGroupUser(user);
            ViewModelLocator.Instance.MainUserPageVM.UpdateGroupUser(user);
            ViewModelLocator.Instance.UserGroupSearchVM.UpdateGroupUser(user);
        }
    }
}
