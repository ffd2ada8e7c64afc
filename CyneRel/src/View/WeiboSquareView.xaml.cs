/*
 * Code-behind for the square page, which shows a pivot of lists and an application bar whose
 * contents depend on whether a user is signed in. The view model is created lazily through VM and
 * is also read straight from DataContext by most handlers. Each navigation in sets isNavigatedIn
 * and registers an AppbarVisible message listener. The first layout pass after that builds the app
 * bar, applies the signed-in or guest state and restores the pivot index, and navigating away
 * removes the listener. The back key closes an open image viewer first; for a guest it may ask
 * before leaving and then clears the back stack.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using CyneRel.Common;
using CyneRel.ViewModel;
using Languages;


using Microsoft.Phone.Shell;
using Microsoft.Phone.Net.NetworkInformation;
using CyneRel.Model;
using JalvabexUI;
using JalvabexUI.Sevices;
using JalvabexUI.Messaging;
using System.ComponentModel;
using System.Windows.Resources;
using System.Windows.Controls.Primitives;
using Utils;

namespace CyneRel.View
{
    public partial class WeiboSquareView : PhoneApplicationPage
    {
        /// <summary>
        /// Returns the page's view model; the first time DataContext isn't a WeiboSquareViewModel,
        /// it creates one bound to the app's root frame and stores it as DataContext, so later
        /// calls return that same instance.
        /// </summary>
        public WeiboSquareViewModel VM
        {
            get
            {
                WeiboSquareViewModel vm = DataContext as WeiboSquareViewModel;
                if (vm == null)
                {
                    DataContext = vm = new WeiboSquareViewModel(new ApplicationFrameNavigationService((Application.Current as App).RootFrame));
                }
                return vm;
            }
        }

        public WeiboSquareView()
        {
            InitializeComponent();

            // All three handlers are attached once for the life of the page; only the layout
            // handler later detaches itself.
            this.OrientationChanged += new EventHandler<OrientationChangedEventArgs>(WeiboSquareView_OrientationChanged);
            this.LayoutUpdated += new EventHandler(WeiboSquareView_LayoutUpdated);
            Loaded += new RoutedEventHandler(WeiboSquareView_Loaded);
        }

        /// <summary>
        /// Does its work on the first layout pass after OnNavigatedTo sets isNavigatedIn, so the
        /// page has been laid out before the app bar and pivot are touched.
        /// </summary>
        private void WeiboSquareView_LayoutUpdated(object sender, EventArgs e)
        {
            if (this.isNavigatedIn)
            {
                // Detaching and clearing the flag stop the block from running on every layout
                // pass; because the handler is never reattached, the block runs at most once per
                // page instance even if the page is navigated to again.
                this.LayoutUpdated -= new EventHandler(WeiboSquareView_LayoutUpdated);
                this.isNavigatedIn = false;

                PersistData.AddOrUpdateValueNeedMenuSave("IsStartedSucceed", true);

                //initial appbar-
                InitAppbar();
                // InitAppbar always installs the signed-in buttons; for a guest the bar is hidden
                // instead and the back element is shown.
                if (UserAccount.CurrentUser != null)
                {
                    this.ApplicationBar.IsVisible = true; //广场页面 显示appBar
                    SquareAppbarBack.Visibility = Visibility.Collapsed;
                    weiboSquareTitle.Text = TalnenexLanguages.TalnenexSquare.ToUpper();
                }
                else
                {
                    this.ApplicationBar.IsVisible = false;
                    SquareAppbarBack.Visibility = Visibility.Visible;
                }

                // The pivot handler is attached before SelectedIndex is set, so the restored
                // item's load is also written back to VM.SelectIndex; index 0 is skipped because
                // it is the pivot's default selection.
                squarePivot.LoadedPivotItem += new EventHandler<PivotItemEventArgs>(squarePivot_LoadedPivotItem);
                if (VM.SelectIndex != 0)
                {
                    squarePivot.SelectedIndex = VM.SelectIndex;
                }
            }
        }

        /// <summary>
        /// Keeps VM.SelectIndex in step with the visible pivot item, which the refresh button and
        /// the restore step in the layout handler both read.
        /// </summary>
        void squarePivot_LoadedPivotItem(object sender, PivotItemEventArgs e)
        {
            var viewModel = this.DataContext as WeiboSquareViewModel;
            viewModel.SelectIndex = squarePivot.SelectedIndex;
        }

        #region 方向

        /// <summary>
        /// Reads the page's current Orientation rather than the event args; the three portrait
        /// values share one background, the three landscape values share another, and any other
        /// value keeps the current background.
        /// </summary>
        private void WeiboSquareView_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            switch (Orientation)
            {
                case PageOrientation.Portrait:
                case PageOrientation.PortraitDown:
                case PageOrientation.PortraitUp:
                    LayoutRoot.Background = ResourceConstants.Background_Portrait;
                    break;
                case PageOrientation.Landscape:
                case PageOrientation.LandscapeLeft:
                case PageOrientation.LandscapeRight:
                    LayoutRoot.Background = ResourceConstants.Background_Landscape;
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region BackKey
        /// <summary>
        /// Handles the back key in priority order: an open image viewer is closed and navigation
        /// canceled; otherwise the exit prompt and back-stack clearing apply only when no user is
        /// signed in, and a signed-in user gets the default back behavior.
        /// </summary>
        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            //#图片查看 处理
            if (ViewModelLocator.Instance.MiddleImageVM.IsOpen)
            {
                ViewModelLocator.Instance.MiddleImageVM.Close();

                //如果在图片大图显示状态， 退出大图 显示 广场引导页
                if (UserAccount.CurrentUser == null)
                {
                    // For a guest the bar is put back to hidden, the same state the layout handler
                    // sets when no user is present.
                    this.ApplicationBar.IsVisible = false;
                }
                e.Cancel = true;
                return;
            }

            //未登陆，在显示广场页面
            WeiboSquareViewModel hvm = this.DataContext as WeiboSquareViewModel;

            if (UserAccount.CurrentUser == null)
            {
                if (ViewModelLocator.Instance.SettingVM.IsExitConfirm)
                {
                    //Exit confirm
                    MessageBoxResult result = MessageBoxResult.Cancel;
                    // The result starts as Cancel, so if the message box throws, the failure is
                    // logged and the back press is canceled, keeping the user on the page.
                    try
                    {
                        result = MessageBox.Show(TalnenexLanguages.SureToExitTalnenex, "", MessageBoxButton.OKCancel);
                    }
                    catch (Exception ex)
                    {
                        Logger.Fatal("messagebox:" + ex.Message);
                        Logger.Fatal(ex.StackTrace);
                    }

                    // Cancel keeps the page; OK clears the back stack without setting e.Cancel, so
                    // the default back navigation then proceeds.
                    if (result == MessageBoxResult.Cancel)
                    {
                        e.Cancel = true;
                    }
                    else
                    {
                        //Back navigation
                        try
                        {
                            // If clearing the back stack throws, the app is quit instead.
                            hvm.NavigationService.ClearBackStack();
                        }
                        catch
                        {
                            App.Quit();
                        }
                    }
                }
                else
                {
                    //Back navigation
                    try
                    {
                        // Same clearing as the confirmed path, used when exit confirmation is
                        // turned off in settings.
                        hvm.NavigationService.ClearBackStack();
                    }
                    catch
                    {
                        App.Quit();
                    }
                }
            }
        }
        #endregion

        #region Appbar

        /// <summary>
        /// These items are kept in fields after InitAppbar builds them, so MaintainAppbar can test
        /// for a set with Contains and re-add the same instances when swapping.
        /// </summary>
        private ApplicationBarIconButton _refreshButton;
        //寫微博
        private ApplicationBarIconButton _newWeiboButton;
        //搜索
        private ApplicationBarIconButton _searchButton;

        //登錄
        private ApplicationBarIconButton _loginButton;
        //注册
        private ApplicationBarIconButton _registerButton;

        private ApplicationBarMenuItem _settingsMenu;
        private ApplicationBarMenuItem _profileMenu;

        /// <summary>
        /// Replaces any existing bar with a new one and rebuilds every item, dropping item
        /// references from an earlier call; login and register buttons are created, but only the
        /// three signed-in buttons and two menu items are added.
        /// </summary>
        private void InitAppbar()
        {
            //ApplicationBar
            this.ApplicationBar = new ApplicationBar();
            var appBar = this.ApplicationBar as ApplicationBar;

            _refreshButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_refresh.png", UriKind.Relative));
            _refreshButton.Text = TalnenexLanguages.Refresh;
            _refreshButton.Click += new EventHandler(_refreshButton_Click);

            //發微博
            _newWeiboButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_NewWeibo.png", UriKind.Relative));
            _newWeiboButton.Text = TalnenexLanguages.NewTalnenex;
            _newWeiboButton.Click += new EventHandler(_newWeiboButton_Click);

            //搜索－
            _searchButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_Search.png", UriKind.Relative));
            _searchButton.Text = TalnenexLanguages.Search;
            _searchButton.Click += new EventHandler(_searchButton_Click);

            _profileMenu = new ApplicationBarMenuItem();
            _profileMenu.Text = TalnenexLanguages.MyProfile;
            _profileMenu.Click += new EventHandler(_profileMenu_Click);
            _settingsMenu = new ApplicationBarMenuItem();
            _settingsMenu.Text = TalnenexLanguages.Settings;
            _settingsMenu.Click += new EventHandler(_settingsMenu_Click);

            _loginButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_login.png", UriKind.Relative));
            _loginButton.Text = TalnenexLanguages.Login;
            _loginButton.Click += new EventHandler(_loginButton_Click);

            _registerButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_register.png", UriKind.Relative));
            _registerButton.Text = TalnenexLanguages.Register;
            _registerButton.Click += new EventHandler(_registerButton_Click);

            //AppBar
            appBar.Buttons.Add(_refreshButton);
            appBar.Buttons.Add(_newWeiboButton);
            appBar.Buttons.Add(_searchButton);

            appBar.MenuItems.Add(_settingsMenu);
            appBar.MenuItems.Add(_profileMenu);

            appBar.BackgroundColor = ResourceConstants.AppbarColor;
            this.ApplicationBar.ForegroundColor = ResourceConstants.AppbarForeground;


        }

        /// <summary>
        /// Goes through VM, which creates the view model if DataContext does not hold one yet.
        /// </summary>
        private void _loginButton_Click(object sender, EventArgs e)
        {
            VM.LoginCommand.Execute(null);
        }

        /// <summary>
        /// Profile, search and new-post actions run commands on the shared MainUserPageVM from
        /// ViewModelLocator, not on this page's view model.
        /// </summary>
        private void _profileMenu_Click(object sender, EventArgs e)
        {
            ViewModelLocator.Instance.MainUserPageVM.ViewProfileCommand.Execute(null);
        }

        /// <summary>
        /// Applies the view model's AutoOrientation setting to the page's supported orientations
        /// once the page has loaded; nothing changes if DataContext isn't a WeiboSquareViewModel.
        /// </summary>
        private void WeiboSquareView_Loaded(object sender, RoutedEventArgs e)
        {
            var viewModel = this.DataContext as WeiboSquareViewModel;
            if (viewModel != null)
            {
                this.SupportedOrientations = viewModel.AutoOrientation;
            }
        }

        /// <summary>
        /// 保持页面Appbar的状态（用户登陆 / 用户注销）
        /// </summary>
        private void MaintainAppbar()
        {
            //#保持appbar状态
            if (UserAccount.CurrentUser != null)
            {
                // The Contains check swaps the set only when the bar holds the other one, so
                // repeated calls with an unchanged sign-in state leave it alone; it relies on
                // InitAppbar having created the bar and the items.
                if (!this.ApplicationBar.Buttons.Contains(_refreshButton))
                {
                    this.ApplicationBar.Buttons.Clear();
                    this.ApplicationBar.MenuItems.Clear();
                    this.ApplicationBar.Buttons.Add(_refreshButton);
                    this.ApplicationBar.Buttons.Add(_newWeiboButton);
                    this.ApplicationBar.Buttons.Add(_searchButton);

                    this.ApplicationBar.MenuItems.Add(_settingsMenu);
                    this.ApplicationBar.MenuItems.Add(_profileMenu);
                }
            }
            else
            {
                // Guests get the login and register buttons and only the settings menu; the
                // profile entry is left out.
                if (!this.ApplicationBar.Buttons.Contains(_loginButton))
                {
                    this.ApplicationBar.Buttons.Clear();
                    this.ApplicationBar.MenuItems.Clear();
                    this.ApplicationBar.Buttons.Add(_loginButton);
                    this.ApplicationBar.Buttons.Add(_registerButton);
                    this.ApplicationBar.MenuItems.Add(_settingsMenu);
                }
            }
        }

        void _settingsMenu_Click(object sender, EventArgs e)
        {
            WeiboSquareViewModel hvm = this.DataContext as WeiboSquareViewModel;
            hvm.SettingCommand.Execute(null);
        }

        void _searchButton_Click(object sender, EventArgs e)
        {
            ViewModelLocator.Instance.MainUserPageVM.SearchCommand.Execute(null);
        }

        void _newWeiboButton_Click(object sender, EventArgs e)
        {
            ViewModelLocator.Instance.MainUserPageVM.SendWeiboCommand.Execute(null);
        }

        /// <summary>
        /// Runs the same settings command as the settings menu item.
        /// </summary>
        void _settingButton_Click(object sender, EventArgs e)
        {
            WeiboSquareViewModel hvm = this.DataContext as WeiboSquareViewModel;
            hvm.SettingCommand.Execute(null);
        }

        void _registerButton_Click(object sender, EventArgs e)
        {
            WeiboSquareViewModel hvm = this.DataContext as WeiboSquareViewModel;
            hvm.RegisterCommand.Execute(null);
        }

        /// <summary>
        /// 刷新当前显示页面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void _refreshButton_Click(object sender, EventArgs e)
        {
            WeiboSquareViewModel hvm = this.DataContext as WeiboSquareViewModel;
            ScrollViewer sv;
            // Picks the list for the current pivot index and scrolls its inner ScrollViewer to the
            // top before refreshing; for example, SelectIndex 1 scrolls lbxFreesee to offset 0.
            // Index 3 and any other value only refresh.
            switch(hvm.SelectIndex)
            {
                case 0:
                    // The found ScrollViewer is used without a null check, so each list must
                    // already contain one in its visual tree when refresh is tapped.
                    sv = FindVisualTreeHelper.FindChildOfType<ScrollViewer>(lbxHotRepost);
                    sv.ScrollToVerticalOffset(0);
                    break;
                case 1:
                    sv = FindVisualTreeHelper.FindChildOfType<ScrollViewer>(lbxFreesee);
                    sv.ScrollToVerticalOffset(0);
                    break;
                case 2:
                    sv = FindVisualTreeHelper.FindChildOfType<ScrollViewer>(lbxStarUsers);
                    sv.ScrollToVerticalOffset(0);
                    break;
                case 3:
                    break;
            }

            // The refresh command runs for every index, after any scrolling.
            hvm.RefreshCommand.Execute(null);
        }

        /// <summary>
        /// 登录|加载主页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void appbar_login_Click(object sender, EventArgs e)
        {
            WeiboSquareViewModel hvm = this.DataContext as WeiboSquareViewModel;
            // Does nothing when DataContext isn't a WeiboSquareViewModel; otherwise runs the same
            // login command as the login button.
            if (hvm != null)
            {
                hvm.LoginCommand.Execute(null);
            }
        }
        #endregion

        #region 导航

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            // Removes the AppbarVisible listener registered in OnNavigatedTo, so the page reacts
            // to that message only while it is the current page, and the next navigation in
            // registers it again.
            Messenger.Default.Unregister<bool>(this, "AppbarVisible");

            Logger.Info("From " + this.ToString() + " To " + e.Uri.ToString());
            base.OnNavigatedFrom(e);
        }

        //用来辨别页面第一次导航
        private bool isNavigatedIn = false;

        /// <summary>
        /// 每次导航进入该页面都会执行
        /// </summary>
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            // Arms the one-time setup in the layout handler, which clears the flag once that setup
            // has run.
            isNavigatedIn = true;

            // A true message hides the app bar and false shows it; the null check covers messages
            // that arrive before InitAppbar has created the bar.
            Messenger.Default.Register<bool>(this,
                  "AppbarVisible",
                  (p) =>
                  {
                      if (this.ApplicationBar != null)
                      {
                          this.ApplicationBar.IsVisible = !p;
                      }
                  });

            base.OnNavigatedTo(e);
        }
        #endregion

    }

}
