/*
 * Holds the members of one selected group for display. LoadUsers fetches them asynchronously from
 * AddressBookService and fills GroupUsers on the UI thread, after which SetNoRecordVisibility
 * updates this page's empty indicator and UserGroupEditVM.IsHasNoResult. EditGroup passes the
 * group name and GroupUsers to the edit page, and AddRemoveGroupUser and UpdateGroupUser let other
 * pages keep the list in step.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using JalvabexUI;
using JalvabexUI.Sevices;
using JalvabexUI.ViewModel;
using CyneRel.Common;
using CyneRel.Service;
using TalbeVo.Model.JObjectDefine;
using Languages;
using JalvabexUI.Command;

namespace CyneRel.ViewModel
{
    public class UserGroupViewModel : ViewModelBase
    {
        public ObservableCollection<JUser> GroupUsers { get; set; }

        private JGroup _selectedGroup;
        public JGroup SelectedGroup
        {
            get
            {
                return _selectedGroup;
            }
            set
            {
                _selectedGroup = value;
                this.RaisePropertyChanged(() => SelectedGroup);
            }
        }
        private Visibility _noRecordVisibility = Visibility.Collapsed;

        public Visibility NoRecordVisibility
        {
            get
            {
                return _noRecordVisibility;
            }
            set
            {
                _noRecordVisibility = value;
                this.RaisePropertyChanged(() => NoRecordVisibility);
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
                _isBusy = value;
                this.RaisePropertyChanged(() => IsBusy);
            }
        }

        private string _refreshLoadingTitle;
        public string RefreshLoadingTitle
        {
            get
            {
                return _refreshLoadingTitle;
            }
            set
            {
                _refreshLoadingTitle = value;
                this.RaisePropertyChanged(() => RefreshLoadingTitle);
            }
        }

        public UserGroupViewModel(INavigationService nav)
            : base(nav)
        {
            GroupUsers = new ObservableCollection<JUser>();
        }

        public void LoadUsers(JGroup group)
        {
            // Cleared before the fetch so users of a previously shown group are not displayed
            // while loading; IsBusy stays true until the callback runs.
            GroupUsers.Clear();
            SelectedGroup = group;
            IsBusy = true;
            RefreshLoadingTitle = Constants.Loading;
            AddressBookService.GetGroupUsers(group.Id, (isSuccess, obj) =>
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    IsBusy = false;
                    if (isSuccess)
                    {
                        // The result may be a JUserList, whose Entities are used, or a plain
                        // List<JUser>; any other type, or a failure, leaves the list empty and the
                        // no-record indicator shown.
                        if (obj is JUserList)
                        {
                            foreach (JUser user in (obj as JUserList).Entities)
                            {
                                GroupUsers.Add(user);
                            }
                        }
                        else if (obj is List<JUser>)
                        {
                            foreach (JUser user in (obj as List<JUser>))
                            {
                                GroupUsers.Add(user);
                            }
                        }
                    }

                    SetNoRecordVisibility();
                });
            });
        }

        public void SetNoRecordVisibility()
        {
            // Dispatched so it can be called from any thread; an empty list shows
            // NoRecordVisibility and sets the edit page's IsHasNoResult.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                NoRecordVisibility = GroupUsers.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
                ViewModelLocator.Instance.UserGroupEditVM.IsHasNoResult = GroupUsers.Count == 0 ? true : false;
            });
        }

        public void EditGroup()
        {
            // Navigates first, then hands the selected group's name and GroupUsers to the edit
            // view model; SelectedGroup must already be set, as LoadUsers does.
            NavigationService.Navigate(new Uri("/View/UserGroupEditView.xaml", UriKind.Relative));
            ViewModelLocator.Instance.UserGroupEditVM.setCurrentGroup(SelectedGroup.Name, GroupUsers);
        }

        /// <summary>
        /// Acts only once a group is selected and the list is non-empty. Removal needs a matching
        /// Id and addition needs none, so this method never inserts a user twice; added users go to
        /// the front.
        /// </summary>
        public void AddRemoveGroupUser(JUser user, bool isRemove)
        {
            if (SelectedGroup != null && GroupUsers != null && GroupUsers.Count > 0)
            {
                JUser result = GroupUsers.FirstOrDefault(x => x.Id == user.Id);
                if (result != null && isRemove == true)
                {
                    GroupUsers.Remove(result);
                }
                else if (result == null && !isRemove)
                {
                    GroupUsers.Insert(0, user);
                }
                SetNoRecordVisibility();
            }
        }

        /// <summary>
        /// Copies only Remark onto the member with the same Id, then rechecks the empty indicator.
        /// </summary>
        public void UpdateGroupUser(JUser user)
        {
            if (SelectedGroup != null && GroupUsers != null && GroupUsers.Count > 0)
            {
                JUser result = GroupUsers.FirstOrDefault(x => x.Id == user.Id);
                if (result != null)
                {
                    result.Remark = user.Remark;
                }
                SetNoRecordVisibility();
            }
        }
    }
}
