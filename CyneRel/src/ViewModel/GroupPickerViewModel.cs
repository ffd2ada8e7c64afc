/*
 * Lets the user pick a content category and a group for the main timeline, then navigates back.
 * LoadData builds five fixed categories and fetches groups through GroupService, starting from two
 * fixed groups with ids "-1000" and "-2". Both lists are held in looping selector data sources.
 * preCategory and preGroup remember the last applied choice: SelectGroup compares the selection
 * with them to tell MainUserPageVM whether anything changed, and ResetGroup restores them.
 * AddGroup, EditGroup and ReloadGroupsAndCategory update the loaded lists, and Clear drops
 * everything so the next LoadData starts over.
 */
using Languages;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Controls.Primitives;
using JalvabexUI.Command;
using JalvabexUI.Messaging;
using JalvabexUI.Sevices;
using JalvabexUI.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using CyneRel.Service;
using CyneRel.Model;
using TalbeVo.Model.JObjectDefine;


namespace CyneRel.ViewModel
{
    public class GroupPickerViewModel : ViewModelBase
    {
        /// <summary>
        /// The last applied selection. LoadData seeds these with the "All" category (Feature "0")
        /// and the all-groups entry (Id "-1000"). Those match the first item of each list but are
        /// separate objects created by LoadData.
        /// </summary>
        private WeiboCategory preCategory;
        private JGroup preGroup;

        public GroupPickerViewModel(INavigationService nav)
            : base(nav)
        {
        }

        private string _refreshLoadingTitle = TalnenexLanguages.loading;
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

        private ListLoopingDataSource<WeiboCategory> _categoryCollection;
        public ListLoopingDataSource<WeiboCategory> CategoryCollection
        {
            get
            {
                return _categoryCollection;
            }
            set
            {
                _categoryCollection = value;
                RaisePropertyChanged(() => CategoryCollection);
            }
        }

        private ListLoopingDataSource<JGroup> _groupCollection;

        public ListLoopingDataSource<JGroup> GroupCollection
        {
            get
            {
                return _groupCollection;
            }
            set
            {
                _groupCollection = value;
                RaisePropertyChanged(() => GroupCollection);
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
                RaisePropertyChanged(() => IsBusy);
            }
        }

        public string Title
        {
            get
            {
                if (UserAccount.CurrentUser != null)
                {
                    return UserAccount.CurrentUser.ScreenName;
                }
                else return TalnenexLanguages.AppTitle.ToUpper();
            }
        }

        /// <summary>
        /// Each part is built only when missing, so repeated calls keep the current lists and
        /// selections. The categories are ready when this returns. GroupCollection stays null until
        /// the group fetch calls back, and until then the methods below that need both lists return
        /// early.
        /// </summary>
        public void LoadData()
        {
            if (CategoryCollection == null)
            {
                InitWeiboCategory();
            }

            if (GroupCollection == null)
            {
                LoadGroups();
            }

            if (preCategory == null)
            {
                preCategory = new WeiboCategory() { Name = TalnenexLanguages.All, Feature = "0", Icon = Application.Current.Resources["S_Class_All"] as BitmapImage };
            }
            if (preGroup == null)
            {
                preGroup = new TalbeVo.Model.JObjectDefine.JGroup { Name = TalnenexLanguages.AllGroup, Id = "-1000" };
            }
 
        }

        /// <summary>
        /// Features "0" to "4" are the codes later passed to MainUserPageVM._feature, and the first
        /// one, "All", starts selected. Each icon comes from an application resource and is null if
        /// that resource is not a BitmapImage.
        /// </summary>
        private void InitWeiboCategory()
        {

            List<WeiboCategory> categoryList = new List<WeiboCategory>();
            categoryList.Add(new WeiboCategory() { Name = TalnenexLanguages.All, Feature = "0", Icon = Application.Current.Resources["S_Class_All"] as BitmapImage });
            categoryList.Add(new WeiboCategory() { Name = TalnenexLanguages.Talnenex_Orign, Feature = "1", Icon = Application.Current.Resources["S_Class_Orign"] as BitmapImage });
            categoryList.Add(new WeiboCategory() { Name = TalnenexLanguages.Talnenex_Pic, Feature = "2", Icon = Application.Current.Resources["S_Class_Pic"] as BitmapImage });
            categoryList.Add(new WeiboCategory() { Name = TalnenexLanguages.Talnenex_Video, Feature = "3", Icon = Application.Current.Resources["S_Class_Video"] as BitmapImage });
            categoryList.Add(new WeiboCategory() { Name = TalnenexLanguages.Talnenex_Music, Feature = "4", Icon = Application.Current.Resources["S_Class_Music"] as BitmapImage });


            CategoryCollection = new ListLoopingDataSource<WeiboCategory> { Comparer = new WeiboCategoryComparer(), Items = categoryList, SelectedItem = categoryList[0] };
        }

        private void LoadGroups()
        {
            List<JGroup> groupList = new List<JGroup>();
            // The two fixed entries come first, so the all-groups entry is groupList[0] and starts
            // selected.
            groupList.Add(new JGroup { Name = TalnenexLanguages.AllGroup, Id = "-1000" });
            groupList.Add(new TalbeVo.Model.JObjectDefine.JGroup { Name = TalnenexLanguages.MyTalnenex, Id = "-2" });
            IsBusy = true;
            // The data source is built from the same groupList instance that was passed to
            // GetAllGroup, so it holds whatever that list contains when the callback runs. The
            // callback switches to the UI thread, clears IsBusy and sends true under the
            // "Expanded" token through Messenger.
            GroupService.GetAllGroup(groupList,(p)=>
            {
                Deployment.Current.Dispatcher.BeginInvoke(()=>
                {
                    GroupCollection = new ListLoopingDataSource<JGroup> { Comparer = new GroupComparer(), Items = groupList, SelectedItem = groupList[0] };
                    IsBusy = false;
                    Messenger.Default.Send(true, "Expanded");
                });
            },true);
            
        }

        /// <summary>
        /// Does nothing until both lists are loaded. Items is replaced with a new list that has the
        /// group appended, rather than changed in place.
        /// </summary>
        public void AddGroup(JGroup group)
        {

            if ((CategoryCollection == null) || (GroupCollection == null))
            {
                return;
            }
            var sourceGroupList = GroupCollection.Items.ToList<JGroup>();
            sourceGroupList.Add(group);

            GroupCollection.Items = sourceGroupList.AsEnumerable<JGroup>();
        }

        /// <summary>
        /// Renames the group with the same Id in place. An unknown Id renames nothing, but Items is
        /// still reassigned and the main page's timeline title is still refreshed.
        /// </summary>
        public void EditGroup(JGroup group)
        {
            if ((CategoryCollection == null) || (GroupCollection == null))
            {
                return;
            }
            var sourceGroupList = GroupCollection.Items.ToList<JGroup>();
            var srcGroup = sourceGroupList.FirstOrDefault((x) =>
                {
                    return x.Id == group.Id;
                });
            if (srcGroup != null)
            {
                srcGroup.Name = group.Name;
            }
            GroupCollection.Items = sourceGroupList.AsEnumerable<JGroup>();

            ViewModelLocator.Instance.MainUserPageVM.SetTimelineTitle();
        }

        /// <summary>
        /// Applies the picker choice to MainUserPageVM. Example: if Feature "0" with group "-1000"
        /// was applied before, choosing "2" with the same group sets IsFeatureGroupChanged true,
        /// _feature "2" and SelectGroup, and stores both as the new previous choice. Choosing the
        /// same pair again only sets _feature and sets IsFeatureGroupChanged false. After either
        /// branch it navigates back when it can.
        /// </summary>
        public void SelectGroup()
        {
            if ((CategoryCollection == null) || (GroupCollection == null))
            {
                return;
            }
            WeiboCategory selectedCate = CategoryCollection.SelectedItem as WeiboCategory;
            JGroup selectedGroup = GroupCollection.SelectedItem as JGroup;

            if (selectedCate == null || selectedGroup == null)
            {
                return;
            }

            // Features and group Ids are compared as strings, so a different group object with the
            // same Id counts as unchanged.
            if ((selectedCate.Feature != preCategory.Feature) || (selectedGroup.Id != preGroup.Id))
            {
                ViewModelLocator.Instance.MainUserPageVM.IsFeatureGroupChanged = true;
                ViewModelLocator.Instance.MainUserPageVM._feature = selectedCate.Feature;
                ViewModelLocator.Instance.MainUserPageVM.SelectGroup = selectedGroup;
                preGroup = selectedGroup;
                preCategory = selectedCate;
            }
            else
            {
                ViewModelLocator.Instance.MainUserPageVM._feature = selectedCate.Feature;
                ViewModelLocator.Instance.MainUserPageVM.IsFeatureGroupChanged = false;
            }

            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }

        }

        /// <summary>
        /// Discards an unapplied selection by putting preCategory and preGroup back, and leaves a
        /// list alone if nothing is selected in it. The restored category can be a different object
        /// from the matching list item, since LoadData creates its own.
        /// </summary>
        public void ResetGroup()
        {
            if (CategoryCollection != null && CategoryCollection.SelectedItem != null)
            {
                CategoryCollection.SelectedItem = preCategory;
            }

            if (GroupCollection != null && GroupCollection.SelectedItem != null)
            {
                GroupCollection.SelectedItem = preGroup;
            }
        }

        /// <summary>
        /// Reloads display names from TalnenexLanguages. Categories are rebuilt, and groups are
        /// renamed in place by their fixed ids, because fetched groups keep their own names.
        /// </summary>
        public void ReloadGroupsAndCategory()
        {
            if ((CategoryCollection == null) || (GroupCollection == null))
            {
                return;
            }

            // The selected Feature is kept so the matching category can be reselected in the
            // rebuilt list. This requires a category to be selected.
            string currentCategoryFeature = (CategoryCollection.SelectedItem as WeiboCategory).Feature;

            // The old source is dropped and a new one is built with fresh names and icons. Its
            // default first selection is then replaced by the category with the kept Feature.
            CategoryCollection = null;

            InitWeiboCategory();

            foreach (WeiboCategory item in CategoryCollection.Items)
            {
                if (item.Feature == currentCategoryFeature)
                {
                    CategoryCollection.SelectedItem = item;
                }
            }

            // Only the fixed ids "-1000" and "-2" take names from TalnenexLanguages. Fetched
            // groups keep their own names.
            foreach (JGroup item in GroupCollection.Items)
            {
                if (item.Id == "-1000")
                {
                    item.Name = TalnenexLanguages.AllGroup;
                }
                else if (item.Id == "-2")
                {
                    item.Name = TalnenexLanguages.MyTalnenex;
                }
            }
            // The selected group is renamed by the same Id rule, so it must not be null.
            var currenGroup = (GroupCollection.SelectedItem as JGroup);
            if (currenGroup.Id == "-1000")
            {
                currenGroup.Name = TalnenexLanguages.AllGroup;
            }
            else if (currenGroup.Id == "-2")
            {
                currenGroup.Name = TalnenexLanguages.MyTalnenex;
            }

            // preCategory is not part of the rebuilt list, so its Name is updated from its Feature
            // code, using the same mapping as InitWeiboCategory.
            if (preCategory != null)
            {
                if (preCategory.Feature == "0")
                {
                    preCategory.Name = TalnenexLanguages.All;
                }
                else if (preCategory.Feature == "1")
                {
                    preCategory.Name = TalnenexLanguages.Talnenex_Orign;
                }
                else if (preCategory.Feature == "2")
                {
                    preCategory.Name = TalnenexLanguages.Talnenex_Pic;
                }
                else if (preCategory.Feature == "3")
                {
                    preCategory.Name = TalnenexLanguages.Talnenex_Video;
                }
                else if (preCategory.Feature == "4")
                {
                    preCategory.Name = TalnenexLanguages.Talnenex_Music;
                }
            }
        }

        /// <summary>
        /// Drops both lists and the previous choice and resets GroupService. The next LoadData
        /// therefore rebuilds the categories and fetches the groups again.
        /// </summary>
        public void Clear()
        {
            CategoryCollection = null;
            GroupCollection = null;
            preCategory = null;
            preGroup = null;

            GroupService.ResetGroup();
        }
    }

    /// <summary>
    /// Feature is the code passed on as the timeline feature, while Name and Icon are what the
    /// picker displays.
    /// </summary>
    public class WeiboCategory
    {
        public string Name { get; set; }
        public string Feature { get; set; }

        public BitmapImage Icon { get; set; }
    }

    /// <summary>
    /// Orders by display name with string.CompareTo, which is culture-sensitive. Both Names must be
    /// non-null.
    /// </summary>
    public class WeiboCategoryComparer : IComparer<WeiboCategory>
    {
        public int Compare(WeiboCategory x, WeiboCategory y)
        {
            return x.Name.CompareTo(y.Name);
        }
    }

    /// <summary>
    /// Orders by Id as strings rather than numbers, using string.CompareTo.
    /// </summary>
    public class GroupComparer : IComparer<JGroup>
    {
        public int Compare(JGroup x, JGroup y)
        {
            return x.Id.CompareTo(y.Id);
        }
    }

    /// <summary>
    /// Base for selector data sources. Subclasses supply GetNext and GetPrevious to step through
    /// items, and this class holds the selected item and raises SelectionChanged.
    /// </summary>
    public abstract class LoopingDataSourceBase : ILoopingSelectorDataSource
    {
        private object selectedItem;
        public abstract object GetNext(object relativeTo);
        public abstract object GetPrevious(object relativeTo);

        public object SelectedItem
        {
            get
            {
                return this.selectedItem;
            }
            set
            {
                // object.Equals handles null on either side, so assigning the current value again,
                // including null over null, raises no event.
                if (!object.Equals(this.selectedItem, value))
                {
                    object old = this.selectedItem;
                    this.selectedItem = value;
                    this.OnSelectionChanged(old, this.selectedItem);
                }
            }
        }
        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;
        protected virtual void OnSelectionChanged(object oldSelectedItem, object newSelectedItem)
        {
            if (this.SelectionChanged != null)
            {
                // The event carries one-item arrays, with the old item as removed and the new item
                // as added; either may be null.
                this.SelectionChanged(this, new SelectionChangedEventArgs(new object[]
                                                                          {
                                                                              oldSelectedItem
                                                                          }
                                                                        , new object[]
                                                                          {
                                                                              newSelectedItem
                                                                          }));
            }
        }
    }




}
