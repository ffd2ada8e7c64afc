/*
 * Drives a user profile page whose view model is built lazily from the frame URI the first time VM
 * is read. OnNavigatedTo registers messenger handlers that keep the app bar and follow button in
 * step with view-model state, and OnNavigatedFrom unregisters the same tokens, so the two lists
 * must stay paired. Loaded runs once: it builds the app bar, then adds the group and
 * private-message buttons and the pin menu item according to the selected user's flags. The back
 * key first closes any open overlay panel and only then navigates back through the view model's
 * navigation service.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using JalvabexUI.Messaging;
using CyneRel.Common;
using CyneRel.Model;
using CyneRel.UserControls;
using CyneRel.ViewModel;
using TalbeVo.Model.JObjectDefine;
using TalnenexLanguages = Languages.TalnenexLanguages;
using JalvabexUI.Sevices;
using System.Collections.Generic;
using System.ComponentModel;
using CyneRel;

namespace CyneRel.View
{
	public partial class UserProfileView : PhoneApplicationPage
    {
        /// <summary>
        /// InitAppBar creates these buttons and menu items once; the edit-group, message, pin and
        /// remove-follower items are later added to or removed from the bar, never recreated, so
        /// these references must stay valid across state changes.
        /// </summary>
        private ApplicationBarIconButton _editGroupButton;
        private ApplicationBarIconButton _refreshButton;
        private ApplicationBarIconButton _mentionButton;
        private ApplicationBarIconButton _messageButton;
        private ApplicationBarMenuItem _settingsMenu;
        private ApplicationBarMenuItem _recommendMenu;
        private ApplicationBarMenuItem _backToIndexMenu;
        private ApplicationBarMenuItem _pinToStartMenu;
        private ApplicationBarMenuItem _removeFollowerMenu;
        private ApplicationBarMenuItem _dropBlackListMenu;

        public UserProfileView()
        {
            InitializeComponent();
            // The orientation handler only swaps backgrounds; Loaded does the one-time setup.
            Loaded += UserProfileView_Loaded;
            OrientationChanged += UserProfileView_OrientationChanged;
        }

		/// <summary>
		/// 扩展视图模型
		/// </summary>
		public UserProfileViewModel VM
		{
			get
			{
                // Built on first access from the current frame URI; later reads return the same
                // DataContext.
                if (DataContext == null)
                {
                    string uriString = ((App)App.Current).RootFrame.CurrentSource.ToString();
                    UserProfileViewModel newVM = new UserProfileViewModel(new ApplicationFrameNavigationService((App.Current as App).RootFrame), uriString);
                    // When the view model finds no user in the URI, the uid is everything after
                    // the first "uid=". indexBegin points just past that text and the substring
                    // runs to the end, so "...xaml?uid=123" yields "123".
                    if (newVM.SelectUser == null)
                    {
                        int indexBegin = uriString.IndexOf("uid=") + 4;
                        int totalLength = uriString.Length;
                        string uid = uriString.ToString().Substring(indexBegin, totalLength - indexBegin);
                        // Only the Id is filled in; this path also selects tab 1 and raises the
                        // static IsFromPin flag.
                        newVM.SelectUser = new JUser { Id = uid };
                        newVM.UserProfileSelectIndex = 1;
                        UserProfileViewModel.IsFromPin = true;
                    }
                    this.DataContext = newVM;
                }
                return this.DataContext as UserProfileViewModel;
			}
		}

		/// <summary>
        /// 修改“关注”属性
		/// </summary>
		/// <param name="isFollowing">是否关注</param>
        private void UpdateIsFollowing(bool isFollowing)
        {
            // Following shows the edit-group button and gives the follow button the unfollow
            // style; not following removes the group button and restores the follow style.
            UpdateSelectGroupBar(isFollowing);
            if (isFollowing)
            {
                btnFollowUnFollow.Style = Application.Current.Resources["S_Btn_UnFollow"] as Style;
            }
            else
            {
                btnFollowUnFollow.Style = Application.Current.Resources["S_Btn_Follow"] as Style;
            }
        }

        /// <summary>
        /// 消息注册处理
        /// </summary>
        private void RegisterMessage()
        {
            // ScrollToTop resets only list tabs 1 to 3 (timelines, friends, fans); tab 0 and any
            // other index have no list here and are left as they are.
            Messenger.Default.Register<bool>(this, "ScrollToTop", new Action<bool>((p) =>
            {
                ListBox currentListBox = null;
                switch (VM.UserProfileSelectIndex)
                {
                    case 1:
                        currentListBox = lbxTimelines;
                        break;
                    case 2:
                        currentListBox = lbxFriends;
                        break;
                    case 3:
                        currentListBox = lbxFans;
                        break;
                    default:
                        break;
                }

                if (currentListBox != null)
                {
                    ScrollViewer viewer = FindVisualTreeHelper.FindChildOfType<ScrollViewer>(currentListBox);
                    if (viewer != null)
                    {
                        viewer.ScrollToVerticalOffset(0);
                    }
                }
            }));

            // 修改备注名称
            Messenger.Default.Register<string>(VM.EditRemarkNameVM.ToString(), new Action<string>((p) =>
            {
                // This handler is registered with the remark view model's string form as
                // recipient, and the dialog view is built only when the payload equals that same
                // string.
                if (p == VM.EditRemarkNameVM.ToString())
                {
                    EditRemarkNameView componet = new EditRemarkNameView(VM.EditRemarkNameVM);
                }
            }));

            // 修改关注属性
            Messenger.Default.Register<bool>(this, "IsFollowing", new Action<bool>((p) =>
            {
                UpdateIsFollowing(p);
            }));

			// 直接发消息
			Messenger.Default.Register<bool>(this, "IsDMVisible", new Action<bool>((p) =>
			{
				UpdateDirectMessageAppbar(p);
			}));

			// 设置置顶按钮菜单
			Messenger.Default.Register<bool>(this, "CurrentUserPined", new Action<bool>((p) =>
			{
				// The payload is ignored; the menu is recomputed from VM.IsCurrentUserPinned.
				UpdatePinToStartMenu();
			}));

			// 设置置顶菜单是否可用
			Messenger.Default.Register<bool>(this, "IsHeaderDownloaded", new Action<bool>((p) =>
			{
                // These handlers can run before Loaded has built the app bar, so they check the
                // bar or item for null first.
                if (_pinToStartMenu != null)
                {
                    _pinToStartMenu.IsEnabled = p;
                }
			}));

			// 设置appbar的可见性
			Messenger.Default.Register<bool>(this, "AppbarVisible", new Action<bool>((p) =>
			{
				if (ApplicationBar != null)
				{
					// Inverted: a true payload hides the app bar.
					ApplicationBar.IsVisible = !p;
				}
			}));

            // 更改性别
            Messenger.Default.Register<string>(this, "UserProfile_ChangeGender", new Action<string>((p) =>
            {
                if (_mentionButton != null)
                {
                    // Either of the two male strings selects the "at him" text; any other value,
                    // including an empty or unknown gender, falls back to "at her".
                    if (p == Constants.MaleString[0] || p == Constants.MaleString[1])
 
	                {
                        _mentionButton.Text = TalnenexLanguages.AtHim;
	                }
                    else
                    {
                        _mentionButton.Text = TalnenexLanguages.AtHer;
                    }
                }
            }));

            // 设置是否被好友关注
            Messenger.Default.Register<bool>(this, "IsFollowedBy", new Action<bool>((p) =>
            {
                if (_removeFollowerMenu != null && ApplicationBar != null)
                {
                    // The Contains checks make repeated messages harmless: the remove-follower
                    // item is added once when the payload is true and removed when it is false.
                    if (p && !ApplicationBar.MenuItems.Contains(_removeFollowerMenu))
                    {
                        ApplicationBar.MenuItems.Add(_removeFollowerMenu);
                    }
                    else if (!p && ApplicationBar.MenuItems.Contains(_removeFollowerMenu))
                    {
                        ApplicationBar.MenuItems.Remove(_removeFollowerMenu);
                    }
                }
            }));

            // 设置是否在黑名单中
            Messenger.Default.Register<bool>(this, "IsInBlackList", new Action<bool>((p) =>
            {
                if (_dropBlackListMenu != null && ApplicationBar != null)
                {
                    // The drop-blacklist item is enabled only when the payload is false.
                    _dropBlackListMenu.IsEnabled = !p;
                }
            }));
        }

		/// <summary>
        /// 更改私信appbar
		/// </summary>
        /// <param name="isDmVisible">是否允许发私信</param>
		private void UpdateDirectMessageAppbar(bool isDmVisible)
        {
            // The message button is appended at the end of the bar when allowed and removed when
            // not; the Contains checks keep it from being added twice.
            if (ApplicationBar != null)
            {
                if (isDmVisible)
                {
                    if (!ApplicationBar.Buttons.Contains(_messageButton))
                    {
                        ApplicationBar.Buttons.Add(_messageButton);
                    }
                }
                else
                {
                    if (ApplicationBar.Buttons.Contains(_messageButton))
                    {
                        ApplicationBar.Buttons.Remove(_messageButton);
                    }
                }
            }
		}

		/// <summary>
		/// 更改关注appbar样式
		/// </summary>
        /// <param name="isFollow">是否已关注</param>
		private void UpdateSelectGroupBar(bool isFollow)
		{
            if (ApplicationBar != null)
            {
                if (isFollow)
                {
                    if (!ApplicationBar.Buttons.Contains(_editGroupButton))
                    {
                        // Keeps the group button third. With refresh, mention and message present
                        // it is inserted at index 2, before message; with only two buttons,
                        // appending also puts it at index 2.
                        if (ApplicationBar.Buttons.Count > 2)
                        {
                            ApplicationBar.Buttons.Insert(2, _editGroupButton);
                        }
                        else
                        {
                            ApplicationBar.Buttons.Add(_editGroupButton);
                        }
                    }
                }
                else
                {
                    if (ApplicationBar.Buttons.Contains(_editGroupButton))
                    {
                        ApplicationBar.Buttons.Remove(_editGroupButton);
                    }
                }
            }
		}

        public void UnregisterMessage()
        {
            // The tokens here mirror RegisterMessage one for one, so any registration added there
            // needs a matching line here.
            Messenger.Default.Unregister<bool>(this, "ScrollToTop");
            // Unregisters by the same string recipient used for the remark-name registration, so
            // the view model's string form must match the one used then.
            Messenger.Default.Unregister<string>(VM.EditRemarkNameVM.ToString());
            Messenger.Default.Unregister<bool>(this, "IsFollowing");
            Messenger.Default.Unregister<bool>(this, "IsDMVisible");
            Messenger.Default.Unregister<bool>(this, "CurrentUserPined");
            Messenger.Default.Unregister<bool>(this, "IsHeaderDownloaded");
            Messenger.Default.Unregister<bool>(this, "AppbarVisible");
            Messenger.Default.Unregister<string>(this, "UserProfile_ChangeGender");
            Messenger.Default.Unregister<bool>(this, "IsInBlackList");
            Messenger.Default.Unregister<bool>(this, "IsFollowedBy");
        }

		void UserProfileView_Loaded(object sender, RoutedEventArgs e)
		{
            // Detaches itself, so the setup below runs only on the first Loaded.
            this.Loaded -= UserProfileView_Loaded;
            // The app bar is built before the user check, so the refresh, mention and menu items
            // exist even with no selected user; InitAppBar reads VM, which also creates the view
            // model if needed.
            InitAppBar();
            JUser user = VM.SelectUser;
            // With no selected user, the rest of the setup, including IsPageLoaded, is skipped.
            if (user == null)
            {
                return;
            }
            GlobalSending.Instance.Initialize(Application.Current.RootVisual as PhoneApplicationFrame);
            if (user.Following)
            {
                UpdateSelectGroupBar(true);
            }
            // The direct-message button follows the relation only once it has been fetched; it is
            // shown when IsFollowedBy or AllowAllAtMsg is set and removed otherwise.
            if (user.HasGetRelation)
            {
                if (user.IsFollowedBy || user.AllowAllAtMsg)
                {
                    UpdateDirectMessageAppbar(true);
                }
                else
                {
                    UpdateDirectMessageAppbar(false);
                }
            }
            UpdatePinToStartMenu();
            // Set last, after the app bar reflects the user's state.
            VM.IsPageLoaded = true;
		}

        private void UpdatePinToStartMenu()
        {
            // The pin item is offered only while the current user is not pinned; the Contains
            // checks make repeated calls idempotent.
            if (VM.IsCurrentUserPinned)
            {
                if (ApplicationBar.MenuItems.Contains(_pinToStartMenu))
                {
                    ApplicationBar.MenuItems.Remove(_pinToStartMenu);
                }
            }
            else
            {
                if (!ApplicationBar.MenuItems.Contains(_pinToStartMenu))
                {
                    ApplicationBar.MenuItems.Add(_pinToStartMenu);
                }
            }
        }

        private void UserProfileView_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            // Landscape and portrait use separate background brushes; other orientation values
            // leave it unchanged.
            switch (Orientation)
            {
                case PageOrientation.LandscapeLeft:
                case PageOrientation.LandscapeRight:
                case PageOrientation.Landscape:
                    LayoutRoot.Background = ResourceConstants.Background_Landscape;
                    break;
                case PageOrientation.PortraitUp:
                case PageOrientation.PortraitDown:
                case PageOrientation.Portrait:
                    LayoutRoot.Background = ResourceConstants.Background_Portrait;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 初始化AppBar
        /// </summary>
        private void InitAppBar()
        {
            // Returns early if a bar already exists, so the items and their handlers are created
            // once per page instance.
            if (ApplicationBar != null)
            {
                return;
            }
            ApplicationBar = new ApplicationBar();

            ApplicationBar appBar = ApplicationBar as ApplicationBar;
            appBar.Buttons.Clear();
            appBar.MenuItems.Clear();

            _refreshButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_refresh.png", UriKind.Relative))
                             {
                                 Text = TalnenexLanguages.Refresh
                             };
            _refreshButton.Click += _refreshButton_Click;

            _mentionButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_mention.png", UriKind.Relative));
            // Gender picks the mention text; with no selected user the text defaults to "at her".
            if (VM.SelectUser != null)
            {
                if (VM.SelectUser.Gender == Constants.MaleString[0] || VM.SelectUser.Gender == Constants.MaleString[1])
                {
                    _mentionButton.Text = TalnenexLanguages.AtHim;
                }
                else
                {
                    _mentionButton.Text = TalnenexLanguages.AtHer;
                }
            }
            else
            {
                _mentionButton.Text = TalnenexLanguages.AtHer;
            }
            _mentionButton.Click += (e1, e2) => { VM.MentionCommand.Execute(null); };

            _editGroupButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_Group.png", UriKind.Relative))
                                   {
                                       Text = TalnenexLanguages.SelectGroup
                                   };
            _editGroupButton.Click += (e1, e2) => { VM.GetGroup(); };

            _messageButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_message.png", UriKind.Relative))
            {
                Text = TalnenexLanguages.PrivateMessage
            };
            _messageButton.Click += (e1, e2) => { VM.SendMessageCommand.Execute(null); };

            _settingsMenu = new ApplicationBarMenuItem(TalnenexLanguages.Settings);
            _settingsMenu.Click += (e1, e2) => { ViewModelLocator.Instance.MainUserPageVM.ViewSettingCommand.Execute(null); };

            _removeFollowerMenu = new ApplicationBarMenuItem(TalnenexLanguages.RemoveFollower);
            _removeFollowerMenu.Click += (e1, e2) =>
            {
                // Removing a follower asks for OK/Cancel confirmation first; Cancel does nothing.
                if (MessageBox.Show(TalnenexLanguages.RemoveFollowerConfirm, string.Empty, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    VM.RemoveFollowerCommand.Execute(null);
                }
            };

            _dropBlackListMenu = new ApplicationBarMenuItem(TalnenexLanguages.DropBlackList);
            _dropBlackListMenu.Click += (e1, e2) => { VM.DropBlackListCommand.Execute(null); };

            _recommendMenu = new ApplicationBarMenuItem(TalnenexLanguages.RecommendUser);
            _recommendMenu.Click += (e1, e2) => { VM.RecommandCommand.Execute(null); };

            _backToIndexMenu = new ApplicationBarMenuItem(TalnenexLanguages.BackToIndexPage);
            _backToIndexMenu.Click += (e1, e2) => { VM.BackToIndexPageCommand.Execute(null); };

            _pinToStartMenu = new ApplicationBarMenuItem(TalnenexLanguages.PinToStart);
            _pinToStartMenu.Click += (e1, e2) => { VM.PinToStartCommand.Execute(null); };

            // Only refresh and mention start on the bar; UpdateSelectGroupBar and
            // UpdateDirectMessageAppbar add the edit-group and message buttons later. The menu
            // order fixed here is settings, remove follower, blacklist, recommend, pin, back to
            // index.
            ApplicationBar.Buttons.Add(_refreshButton);
            ApplicationBar.Buttons.Add(_mentionButton);
            ApplicationBar.MenuItems.Add(_settingsMenu);
            ApplicationBar.MenuItems.Add(_removeFollowerMenu);
            ApplicationBar.MenuItems.Add(_dropBlackListMenu);
            ApplicationBar.MenuItems.Add(_recommendMenu);
            ApplicationBar.MenuItems.Add(_pinToStartMenu);
            ApplicationBar.MenuItems.Add(_backToIndexMenu);

            // 设置appbar颜色
            appBar.BackgroundColor = ResourceConstants.AppbarColor;
            ApplicationBar.ForegroundColor = ResourceConstants.AppbarForeground;
        }

        private void _refreshButton_Click(object sender, EventArgs e)
        {
            ScrollViewer viewer = null;
            // Scrolls the visible tab to the top before refreshing: index 0 uses the profile pivot
            // item, and 1 to 3 use the timeline, friends and fans lists.
            switch (VM.UserProfileSelectIndex)
            {
                case 0:
                    viewer = FindVisualTreeHelper.FindChildOfType<ScrollViewer>(profilePivotItem);
                    viewer.ScrollToVerticalOffset(0);
                    break;
                case 1:
                    viewer = FindVisualTreeHelper.FindChildOfType<ScrollViewer>(lbxTimelines);
                    viewer.ScrollToVerticalOffset(0);
                    break;
                case 2:
                    viewer = FindVisualTreeHelper.FindChildOfType<ScrollViewer>(lbxFriends);
                    viewer.ScrollToVerticalOffset(0);
                    break;
                case 3:
                    viewer = FindVisualTreeHelper.FindChildOfType<ScrollViewer>(lbxFans);
                    viewer.ScrollToVerticalOffset(0);
                    break;
                default:
                    break;
            }
            // The refresh runs for every index, including ones with no scroll target.
            VM.RefreshCommand.Execute(null);
        }

        /// <summary>
        /// PROFILE特殊处理，附属页面的BackPresed不会传递到主页面
        /// </summary>
        /// <param name="e"></param>
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            #region 处理特殊情况

            // Overlays are checked in a fixed order and only the first open one is handled. Each
            // one cancels the back navigation, so one press closes one layer.
            if (ViewModelLocator.Instance.CreateGroupVM.IsOpen)
            {
                // Closing the create-group panel returns to the edit-group panel rather than to
                // the page.
                ViewModelLocator.Instance.CreateGroupVM.Close();
                ViewModelLocator.Instance.EditGroupVM.Open();
                e.Cancel = true;
                return;
            }
            if (ViewModelLocator.Instance.EditGroupVM.IsOpen)
            {
                ViewModelLocator.Instance.EditGroupVM.Close();
                ViewModelLocator.Instance.EditGroupVM.SyncDataBase("-1", false);
                e.Cancel = true;
                return;
            }
            if (ViewModelLocator.Instance.MiddleImageVM.IsOpen)
            {
                ViewModelLocator.Instance.MiddleImageVM.Close();
                e.Cancel = true;
                return;
            }
            if (ViewModelLocator.Instance.MainUserPageVM.IsContextMenuOpen)
            {
                ViewModelLocator.Instance.MainUserPageVM.IsContextMenuOpen = false;
                e.Cancel = true;
                return;
            }
            if (VM.EditRemarkNameVM.IsOpen)
            {
                VM.EditRemarkNameVM.Close();
                e.Cancel = true;
                return;
            }
            #endregion

            UserProfileViewModel uvm = this.DataContext as UserProfileViewModel;
            // With pages behind this one, the default back is cancelled and navigation goes
            // through the view model's service; with an empty back stack the default behaviour
            // goes ahead.
            if (NavigationService.BackStack.Any())
            {
                e.Cancel = true;
                if (uvm != null)
                {
                    uvm.NavigationService.GoBack();
                }
            }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Registering on each arrival pairs with unregistering on each departure in
            // OnNavigatedFrom.
            RegisterMessage();
            base.OnNavigatedTo(e);
        }
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            UnregisterMessage();
            // Logs this page and the destination URI of the departure.
            Utils.Logger.Info("From " + this.ToString() + " To " + e.Uri.ToString());
            base.OnNavigatedFrom(e);
        }
	}
}
