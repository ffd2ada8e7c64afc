/*
 * Keeps two user lists for a searchable user picker: AllUsers holds the full address book and
 * AllUsersBind holds what the view shows. Load fills both from AddressBookService, FilterUsers
 * rebuilds AllUsersBind from the AllUsers entries that match a key, and Reset restores the full
 * list when the key is cleared. Tapping a user either requests adding that user to the group
 * selected in UserGroupVM or opens the user's profile, depending on IsAddToGroup.
 * AddRemoveGroupUser and UpdateGroupUser let other pages keep both lists in step.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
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
    public class UserGroupSearchViewModel : ViewModelBase
    {
        /// <summary>
        /// Private and never replaced by filtering, so each filter searches the full set rather
        /// than the previous result.
        /// </summary>
        private ObservableCollection<JUser> AllUsers { get; set; }
        private ObservableCollection<JUser> _allUsersBind;
        /// <summary>
        /// Filtering and Reset assign a new collection rather than refilling this one, so the
        /// setter raises PropertyChanged to make the view rebind.
        /// </summary>
        public ObservableCollection<JUser> AllUsersBind
        {
            get
            {
                return _allUsersBind;
            }
            set
            {
                _allUsersBind = value;
                this.RaisePropertyChanged(() => AllUsersBind);
            }
        }

        private Visibility _userResultsVisibility = Visibility.Collapsed;

        public Visibility UserResultsVisibility
        {
            get
            {
                return _userResultsVisibility;
            }
            set
            {
                _userResultsVisibility = value;
                this.RaisePropertyChanged(() => UserResultsVisibility);
            }
        }

        /// <summary>
        /// When true, SelectUserCommand adds the tapped user to the selected group; it is set back
        /// to false once a request is sent.
        /// </summary>
        public bool IsAddToGroup { get; set; }
        public JUser SelectUser { get; set; }
        public bool IsAdded { get; set; }
        /// <summary>
        /// isRequesting blocks a second add while one is pending; previousGroupId keeps
        /// SelectUser's GroupId from before the change so netCallback can restore it on failure.
        /// </summary>
        private bool isRequesting;
        private string previousGroupId;

        public UserGroupSearchViewModel(INavigationService nav)
            : base(nav)
        {
            AllUsers = new ObservableCollection<JUser>();
            AllUsersBind = new ObservableCollection<JUser>();
        }

        /// <summary>
        /// 直接把搜索框置空时，重置AllUsersBind的值
        /// </summary>
        public void Reset()
        {
            // Runs on the UI dispatcher because it replaces the bound collection; the old one is
            // cleared first, then a fresh full list is loaded and visibility recomputed.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                AllUsersBind.Clear();
                AllUsersBind = new ObservableCollection<JUser>(AddressBookService.GetAllUsers());
                SetVisibility();
            });
        }

        private void SetVisibility()
        {
            // An empty or null list makes UserResultsVisibility Visible; a non-empty list
            // collapses it only when it is currently Visible, so no change is raised otherwise.
            if (AllUsersBind == null || AllUsersBind.Count() == 0)
            {
                UserResultsVisibility = Visibility.Visible;
            }
            else
            {
                if (UserResultsVisibility == Visibility.Visible)
                {
                    UserResultsVisibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Empties both lists in place; Load afterwards refills them because it treats an empty
        /// list like a missing one.
        /// </summary>
        public void Clear()
        {
            if (AllUsersBind != null)
            {
                AllUsersBind.Clear();
            }

            if (AllUsers != null)
            {
                AllUsers.Clear();
            }
        }

        public void Load()
        {
            // Each list is fetched only when null or empty, so a repeat Load keeps a filtered
            // AllUsersBind.
            if (AllUsersBind == null || AllUsersBind.Count == 0)
            {
                AllUsersBind = new ObservableCollection<JUser>(AddressBookService.GetAllUsers());
            }
            if (AllUsers == null || AllUsers.Count == 0)
            {
                AllUsers = new ObservableCollection<JUser>(AddressBookService.GetAllUsers());
            }

            SetVisibility();
        }

        private string preKey = "";

        /// <summary>
        /// 过滤结果
        /// </summary>
        public void FilterUsers(string key)
        {
            // An empty key also forgets the previous key, so typing the same text again after
            // clearing still filters.
            if (String.IsNullOrEmpty(key))
            {
                preKey = "";
                Reset();
                return;
            }

            // Repeating the previous key skips the work; the comparison is case-sensitive, so "Li"
            // after "li" filters again.
            if (String.Compare(key, preKey) == 0)
            {
                return;
            }
            else
            {
                preKey = key;
            }

            // A user matches when the key appears anywhere in ScreenName, Remark or Spelling,
            // ignoring case; for key "an", ScreenName "Dan" matches, as does Spelling "zhangwei".
            // The query is deferred, so Count below and the dispatched list creation each evaluate
            // it.
            var result = AllUsers.Where(user =>
            {
                if (user != null)
                {
                    if (user.ScreenName.IndexOf(key, 0, StringComparison.OrdinalIgnoreCase) >= 0
                        || (!String.IsNullOrEmpty(user.Remark) && user.Remark.IndexOf(key, 0, StringComparison.OrdinalIgnoreCase) >= 0)
                        || (!String.IsNullOrEmpty(user.Spelling) && user.Spelling.IndexOf(key, 0, StringComparison.OrdinalIgnoreCase) >= 0))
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
            });

            // Visibility is set at once from the match count, while the list itself is swapped
            // later on the UI thread.
            if (result == null || result.Count() == 0)
            {
                UserResultsVisibility = Visibility.Visible;
            }
            else
            {
                if (UserResultsVisibility == Visibility.Visible)
                {
                    UserResultsVisibility = Visibility.Collapsed;
                }
            }

            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                AllUsersBind.Clear();
                AllUsersBind = new ObservableCollection<JUser>(result);
            });
        }



        private void AddGroup(string uid, string groupId)
        {
            var npi = new NetEngine();
            npi.insideCallBack = new NetEngine.NetCallback(netCallback);
            npi.NetRequest(ServiceType.GroupAct_Create, new GroupAct() { userId = uid, groupid = groupId });
        }

        /// <summary>
        /// isRequesting is cleared first so another selection can be sent. On success, on the UI
        /// thread, SelectUser goes to the group edit page and AddressBookService, IsAdded is set
        /// and the page navigates back; on failure GroupId is rolled back and the error shown.
        /// </summary>
        private void netCallback(ServiceType type, bool isSucess, Object response, ResState state)
        {
            isRequesting = false;
            if (isSucess)
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    ViewModelLocator.Instance.UserGroupEditVM.InsertNewUser(SelectUser);
                    AddressBookService.UpdateUser(SelectUser);
                    IsAdded = true;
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

        /// <summary>
        /// Removal drops the entry with the same Id and addition puts the user at the front, in
        /// each list that is non-empty; a null or empty list is left untouched.
        /// </summary>
        public void AddRemoveGroupUser(JUser user, bool isRemove)
        {
            if (AllUsers != null && AllUsers.Count > 0)
            {
                if (isRemove)
                {
                    JUser result = AllUsers.FirstOrDefault(x => x.Id == user.Id);
                    if (result != null)
                    {
                        AllUsers.Remove(result);
                    }
                }
                else
                {
                    AllUsers.Insert(0, user);
                }
            }

            if (AllUsersBind != null && AllUsersBind.Count > 0)
            {
                if (isRemove)
                {
                    JUser result = AllUsersBind.FirstOrDefault(x => x.Id == user.Id);
                    if (result != null)
                    {
                        AllUsersBind.Remove(result);
                    }
                }
                else
                {
                    AllUsersBind.Insert(0, user);
                }

                if (AllUsersBind.Count > 0)
                {
                    UserResultsVisibility = Visibility.Collapsed;
                }
                else
                {
                    UserResultsVisibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Copies only Remark onto the entry with the same Id in each non-empty list.
        /// </summary>
        public void UpdateGroupUser(JUser user)
        {
            if (AllUsers != null && AllUsers.Count > 0)
            {
                JUser result = AllUsers.FirstOrDefault(x => x.Id == user.Id);
                if (result != null)
                {
                    result.Remark = user.Remark;
                }
            }

            if (AllUsersBind != null && AllUsersBind.Count > 0)
            {
                JUser result = AllUsersBind.FirstOrDefault(x => x.Id == user.Id);
                if (result != null)
                {
                    result.Remark = user.Remark;
                }

                if (AllUsersBind.Count > 0)
                {
                    UserResultsVisibility = Visibility.Collapsed;
                }
                else
                {
                    UserResultsVisibility = Visibility.Visible;
                }
            }
        }

        private DelegateCommand<JUser> _selectUserCommand;
        public DelegateCommand<JUser> SelectUserCommand
        {
            get
            {
                return _selectUserCommand ?? (_selectUserCommand = new DelegateCommand<JUser>(p =>
                {
                    if (IsAddToGroup)
                    {
                        // A user already in the group is refused with a message before any state
                        // changes.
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
                        // After one request this command switches to opening profiles.
                        IsAddToGroup = false;
                        SelectUser = p;
                        // GroupId is a comma-separated list changed before the request: "g1" plus
                        // group "g2" gives "g1,g2", and an empty value becomes "g2".
                        previousGroupId = p.GroupId;
                        string groupId = ViewModelLocator.Instance.UserGroupVM.SelectedGroup.Id;
                        if (String.IsNullOrEmpty(SelectUser.GroupId))
                        {
                            SelectUser.GroupId = groupId;
                        }
                        else
                        {
                            SelectUser.GroupId = SelectUser.GroupId + "," + groupId;
                        }
                        AddGroup(p.Id, groupId);
                    }
                    else
                    {
                        ViewModelLocator.Instance.MainUserPageVM.ViewProfileCommand.Execute(p);
                    }
                }));
            }
        }
    }
}
