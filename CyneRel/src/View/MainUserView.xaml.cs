/*
 * Drives the app's main pivot page. It builds the application bar and swaps its buttons for each
 * pivot item, and it forwards taps to commands on the shared main view model. It also runs a
 * full-screen mode for the timeline list. That mode is kept in two flags, isFullScreen and isClip.
 * Swipe gestures call GoFullScreen to hide the title and bar, and GoNormal to bring them back,
 * which leaves the list clipped until a downward drag or a scroll to the top plays a slide-down
 * storyboard. The margins of mainPivot and mainContent follow those flags in the selection and
 * storyboard handlers, message handlers are registered in OnNavigatedTo and removed in
 * OnNavigatedFrom, and one-time wiring waits for the first Loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using JalvabexUI.Messaging;
using System.ComponentModel;
using Microsoft.Phone.Shell;
using TalbeVo;
using Utils;
using JalvabexUI.Sevices;
using CyneRel.UserControls;
using CyneRel.Helper;
using CyneRel.Common;
using CyneRel.ViewModel;
using System.Windows.Threading;

namespace CyneRel.View
{
    public partial class MainUserView : PhoneApplicationPage
    {
        /// <summary>
        /// Event wiring happens once here. The "InitNokiaAd" message can come from any thread, so
        /// the container is checked and the ad created through the dispatcher on the UI thread. The
        /// empty-container check keeps repeated messages from stacking a second banner.
        /// </summary>
        public MainUserView()
        {
            InitializeComponent();
            this.Loaded += MainUserView_Loaded;
            this.OrientationChanged += MainUserView_OrientationChanged;
            mainPivot.LoadedPivotItem += mainPivot_LoadedPivotItem;
            mainPivot.SelectionChanged += mainPivot_SelectionChanged;
            lbxStatus.Loaded += lbxStatus_Loaded;
            lbxStatus.ManipulationCompleted += lbxStatus_ManipulationCompleted;

            Messenger.Default.Register<bool>(this, "InitNokiaAd", p =>
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    if (grdAdContainer != null && grdAdContainer.Children.Count == 0)
                    {
                        InitNokiaAd();
                    }
                });
            });
        }

        /// <summary>
        /// Only the update button moves: it sits flush at the top in any landscape orientation and
        /// 135 pixels down in portrait. Any other value, such as None, leaves its margin as it was.
        /// </summary>
        private void MainUserView_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            switch (base.Orientation)
            {
                case PageOrientation.Landscape:
                case PageOrientation.LandscapeLeft:
                case PageOrientation.LandscapeRight:
                    btn_update.Margin = new Thickness(0, 0, 0, 0);
                    break;
                case PageOrientation.Portrait:
                case PageOrientation.PortraitUp:
                case PageOrientation.PortraitDown:
                    btn_update.Margin = new Thickness(0, 135, 0, 0);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Builds a 320x50 banner ad control from the ids and key in Constants and adds it to
        /// grdAdContainer. The constructor's message handler calls this only while the container is
        /// still empty.
        /// </summary>
        private void InitNokiaAd()
        {
            try
            {
                var nokAd = new Nokia.Ads.Silverlight.AdControl
                {
                    Height = 72,
                    AppId = Constants.GetNokiaAppID(),
                    AdSpaceId = Constants.GetNokiaAdSpaceId(),
                    SecretAccessKey = Constants.GetNokiaAppSecert(),
                    AutoFetchAd = true,
                    AdType = Nokia.Ads.Silverlight.AdType.Banner,
                    AdSizeBanner = Nokia.Ads.Silverlight.AdSizeBanner.Nokia320x50,
                };

                // The Updated callback reserves room under the tile list. On success lbxSquareTile
                // gets a 72-pixel bottom margin, matching the banner height, so the list ends
                // above the ad. Any other result resets the margin to 0. Both changes go through
                // the dispatcher because they touch UI elements.
                nokAd.Updated += (result) =>
                    {
                        Logger.Info("NOKIA AD, result:" + result);
                        if (result == Nokia.Ads.Silverlight.Result.Success)
                        {
                            Deployment.Current.Dispatcher.BeginInvoke(() =>
                                                                          {
                                                                              lbxSquareTile.Margin = new Thickness(0,
                                                                                                                   0, 0,
                                                                                                                   72);
                                                                          });
                        }
                        else
                        {
                            Deployment.Current.Dispatcher.BeginInvoke(() =>
                                                                          {
                                                                              lbxSquareTile.Margin = new Thickness(0,
                                                                                                                   0, 0,
                                                                                                                   0);
                                                                          });
                        }
                    };

                 grdAdContainer.Children.Add(nokAd); 
            }
            catch (Exception)
            {
                throw;
            }


        }

        public double listboxVetical;

        /// <summary>
        /// Guards the one-time setup in MainUserView_Loaded, since Loaded fires again each time the
        /// page is shown.
        /// </summary>
        bool isInited = false;
        /// <summary>
        /// True while the timeline fills the screen with the title and application bar hidden.
        /// GoFullScreen sets it, and it is cleared only when the title-appear storyboard started by
        /// GoNormal completes.
        /// </summary>
        bool isFullScreen = false;
        private ScrollViewer svStatus = null;
        /// <summary>
        /// True after leaving full screen while the pivot still carries the negative bottom margin.
        /// A downward drag, or scrolling back to the top, plays a slide-down storyboard and clears
        /// it.
        /// </summary>
        private bool isClip = false;
        /// <summary>
        /// Last seen vertical offset of the timeline scroller, kept so the scroll callback can tell
        /// an upward scroll (offset shrinking) from a downward one.
        /// </summary>
        private double voffset = 0d;
        /// <summary>
        /// Distance in pixels used as a negative bottom margin, which stretches mainContent or
        /// mainPivot 180 pixels past the page bottom in the full-screen and clipped states.
        /// </summary>
        private double transLen = 180d;

        #region ScrollViewer.VerticalOffset绑定特性属性
        /// <summary>
        /// Raised from the change callback of the attached VerticalOffset property registered in
        /// lbxStatus_Loaded, so it fires on every scroll of the timeline.
        /// </summary>
        public event EventHandler VerticalScrollChanged;
        #endregion

        /// <summary>
        /// Finds the ScrollViewer inside the timeline list once its template exists, hooks scroll
        /// tracking to it and restores the offset saved before a theme switch.
        /// </summary>
        void lbxStatus_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes at once, so the attached property is registered and bound only on the
            // first load of the list.
            lbxStatus.Loaded -= lbxStatus_Loaded;
            // Get the scrollviewer.
            var sv = FindVisualTreeHelper.FindChildOfType<System.Windows.Controls.ScrollViewer>(lbxStatus);
            // Slide-down rule: the normal slide-down plays when the offset drops (scrolling up) to
            // within 0.5 of the top while the list is clipped outside full screen. A move from 3.0
            // to 0.2 triggers it; a move from 0.2 to 3.0 does not. The field is updated after each
            // check.
            this.VerticalScrollChanged += (ss, ee) =>
            {
                if (sv.VerticalOffset < voffset && sv.VerticalOffset < .5 && !isFullScreen && isClip)
                {
                    S_lbxDownNormal.Begin();
                    isClip = false;
                }
                voffset = sv.VerticalOffset;
            };
            if (sv != null)
            {
                this.svStatus = sv;
                // ScrollViewer的绑定扩展属性
                var verticalOffsetProperty = DependencyProperty.RegisterAttached("VerticalOffset", typeof(double), this.GetType(),
                    new PropertyMetadata((d, er) =>
                    {
                        if (VerticalScrollChanged != null)
                        {
                            VerticalScrollChanged(this, EventArgs.Empty);
                        }
                    }));
                // Binding the attached property to the scroller's VerticalOffset makes its
                // property-changed callback run on every offset change, and that callback raises
                // VerticalScrollChanged.
                this.SetBinding(verticalOffsetProperty, new Binding("VerticalOffset") { Source = sv });
                // This local shadows the voffset field. It reads the offset saved by
                // _changeModeMenu_Click, defaulting to 0, so a list loaded without a theme switch
                // starts at the top.
                var voffset = Tombstoning.Load<double>("VerticalOffsetBeforeChange", 0);
                sv.ScrollToVerticalOffset(voffset);
            }
        }

        /// <summary>
        /// A manipulation that starts with the list at the very top (offset at most 0.005) asks the
        /// view model to refresh its current time.
        /// </summary>
        void lbxStatus_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            if (svStatus != null && svStatus.VerticalOffset <= 0.005)
            {
                ViewModelLocator.Instance.MainUserPageVM.RefreshCurrentTime();
            }
        }

        /// <summary>
        /// Loaded fires every time the page becomes visible. The block guarded by isInited does
        /// once-only work, while the code after it re-applies settings on each visit.
        /// </summary>
        void MainUserView_Loaded(object sender, RoutedEventArgs e)
        {
            if (!isInited)
            {
                // Records through PersistData that startup reached the main page.
                PersistData.AddOrUpdateValueNeedMenuSave("IsStartedSucceed", true);
                isInited = true;
                // When no user is in memory and none can be restored, the page navigates to the
                // square view; the rest of the setup still runs.
                if (CyneRel.Model.UserAccount.CurrentUser == null)
                {
                    if (!CyneRel.Model.UserAccount.GetCurrentUser())
                    {
                        this.NavigationService.Navigate(new Uri("/View/WeiboSquareView.xaml", UriKind.Relative));
                    }
                }

                // The bar is built hidden and shown only here, after every button and menu item
                // exists.
                InitAppBar();
                ApplicationBar.IsVisible = true;

                // The view model is initialised before its saved pivot index is read and applied.
                ViewModelLocator.Instance.MainUserPageVM.Init();
                if (ViewModelLocator.Instance.MainUserPageVM.MainUserSelectIndex != 0)
                {
                    this.mainPivot.SelectedIndex = ViewModelLocator.Instance.MainUserPageVM.MainUserSelectIndex;
                }

                ViewModelLocator.Instance.MainUserPageVM.ClearTile();
                // The query string can override the saved pivot index. A value such as "2" selects
                // item 2, negative values are ignored, and Convert.ToInt32 throws on non-numeric
                // text.
                if (NavigationContext.QueryString.ContainsKey("SelectIndex"))
                {
                    int targetIndex = Convert.ToInt32(NavigationContext.QueryString["SelectIndex"]);
                    if (targetIndex >= 0)
                        ViewModelLocator.Instance.MainUserPageVM.MainUserSelectIndex = targetIndex;
                }
                RebuiltAppbarBySelectIndex(ViewModelLocator.Instance.MainUserPageVM.MainUserSelectIndex);

                // These handlers are attached inside the once-only block, so repeated loads do not
                // stack duplicate subscriptions.
                lbxStatus.ManipulationStarted += lbxStatus_ManipulationStarted;


                lbxStatus.MouseLeftButtonUp += lbxStatus_MouseLeftButtonUp;
                lbxStatus.MouseLeftButtonDown += lbxStatus_MouseLeftButtonDown;
                plTimeLine.ManipulationStarted += plTimeLine_ManipulationStarted;
                plTimeLine.ManipulationDelta += plTimeLine_ManipulationDelta;
                plTimeLine.ManipulationCompleted += plTimeLine_ManipulationCompleted;
                S_TitleAppear.Completed += S_TitleAppear_Completed;
                // Both slide-down storyboards share one completion handler, which restores the
                // pivot margin.
                S_lbxDownSlow.Completed += S_lbxDown_Completed;
                S_lbxDownNormal.Completed += S_lbxDown_Completed;



            }
            // Runs on every load, because the root frame is needed by the global sending helper
            // each time the page returns.
            GlobalSending.Instance.Initialize(Application.Current.RootVisual as PhoneApplicationFrame);


            // An interval of 0 turns automatic message fetching off. Any other value is taken as
            // seconds, so 60 fetches once a minute.
            var interval = ViewModelLocator.Instance.SettingVM.Interval;
            if (interval == 0)
            {
                DataMgr.Instance.StopMsgAuto();
            }
            else
            {
                DataMgr.Instance.StartMsgAuto(TimeSpan.FromSeconds(interval), false);
            }
            DataMgr.Instance.notify = new DataMgr.MsgsNotify(CyneRel.Service.ResetUnreadMessage.UnreadCallback);

            ViewModelLocator.Instance.MainUserPageVM.RaiseUserChanged();
            // Re-applies the selected item on every load, picking up any index changed by the
            // query string or by messages while the page was away.
            this.mainPivot.SelectedIndex = ViewModelLocator.Instance.MainUserPageVM.MainUserSelectIndex;
            DisplayNightTextForMenu();
        }

        System.Nullable<Point> startPoint = null;
        /// <summary>
        /// Records the press position in root coordinates; MouseLeftButtonUp compares against it to
        /// classify the swipe.
        /// </summary>
        void lbxStatus_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            startPoint = e.GetPosition(null);
        }
        void lbxStatus_MouseLeftButtonUp(object sender, MouseEventArgs e)
        {
            // A release without a recorded press is ignored.
            if (!startPoint.HasValue) return;
            Point point = e.GetPosition(null);
            double offsetY = point.Y - startPoint.Value.Y;
            double offsetX = point.X - startPoint.Value.X;
            // The pivot's ItemsPresenter carries the horizontal translate used while flipping
            // items. Any nonzero X means the pivot is mid-swipe, so the gesture is left to the
            // pivot.
            var ip = mainPivot.GetVisualDescendants().Where(d => d is ItemsPresenter).FirstOrDefault() as ItemsPresenter;
            TranslateTransform translateTransform = null;
            TransformGroup renderTransform = ip.RenderTransform as TransformGroup;
            if (renderTransform != null)
            {
                translateTransform = renderTransform.Children.FirstOrDefault(o => o is TranslateTransform) as TranslateTransform;
            }
            else
            {
                translateTransform = ip.RenderTransform as TranslateTransform;
            }

            if (Math.Abs(translateTransform.X) > 0) return;
            // Portrait tests the vertical delta. The landscape cases test the horizontal delta
            // instead, with opposite signs for LandscapeRight and for Landscape/LandscapeLeft.
            switch (base.Orientation)
            {
                case PageOrientation.LandscapeRight:

                    // Outside full screen, a drag that is dominant on the tested axis in the "up"
                    // direction enters full screen. A drag the other way on a clipped list plays
                    // the slow slide-down.
                    if (!isFullScreen)
                    {
                        if (offsetX < 0 && Math.Abs(offsetX) > Math.Abs(offsetY))
                        {
                            GoFullScreen();
                        }
                        if (offsetX > 0 && isClip)
                        {
                            S_lbxDownSlow.Begin();
                            isClip = false;
                        }
                    }
                    else
                        if (offsetX > 0 && Math.Abs(offsetX) > Math.Abs(offsetY))
                        {
                            // In full screen, a "down" drag refreshes the timeline when the list
                            // is exactly at the top and leaves full screen anywhere else.
                            if (this.svStatus.VerticalOffset == 0)
                            {
                                RefreshTimeLine();
                            }
                            else
                                GoNormal();
                        }
                    break;
                case PageOrientation.Landscape:
                case PageOrientation.LandscapeLeft:
                    if (!isFullScreen)
                    {
                        if (offsetX > 0 && Math.Abs(offsetX) > Math.Abs(offsetY))
                        {
                            GoFullScreen();
                        }
                        if (offsetX < 0 && isClip)
                        {
                            S_lbxDownSlow.Begin();
                            isClip = false;
                        }
                    }
                    else
                        if (offsetX < 0 && Math.Abs(offsetX) > Math.Abs(offsetY))
                        {
                            if (this.svStatus.VerticalOffset == 0)
                            {
                                RefreshTimeLine();
                            }
                            else
                                GoNormal();
                        }
                    break;
                case PageOrientation.Portrait:
                case PageOrientation.PortraitUp:
                case PageOrientation.PortraitDown:
                    // Portrait example: a press at (100, 400) and release at (110, 250) gives
                    // offsetY -150 and offsetX 10, so the upward test passes and GoFullScreen
                    // runs. A release at (250, 350) gives offsetX 150, which fails the dominance
                    // check.
                    if (!isFullScreen)
                    {
                        if (offsetY < 0 && Math.Abs(offsetY) > Math.Abs(offsetX))
                        {
                            GoFullScreen();
                        }
                        if (offsetY > 0 && isClip)
                        {
                            S_lbxDownSlow.Begin();
                            isClip = false;
                        }
                    }
                    else
                        if (offsetY > 0 && Math.Abs(offsetY) > Math.Abs(offsetX))
                        {
                            if (this.svStatus.VerticalOffset == 0)
                            {
                                RefreshTimeLine();
                            }
                            else
                                GoNormal();
                        }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// After the title reappears, mainContent gets its full margin back. On the timeline item
        /// the pivot keeps the -transLen bottom margin, so the list stays clipped until a
        /// slide-down.
        /// </summary>
        void S_TitleAppear_Completed(object sender, EventArgs e)
        {
            mainContent.Margin = new Thickness(0, 0, 0, 0);
            if (this.mainPivot.SelectedIndex == 0)
                this.mainPivot.Margin = new Thickness(0, 52, 0, -transLen);
            else
                this.mainPivot.Margin = new Thickness(0, 52, 0, 0);
        }

        void S_lbxDown_Completed(object sender, EventArgs e)
        {

            // The pivot margin is reset only when the list has fully settled: not full screen, not
            // clipped, and the list's TranslateY back at 0.
            if (!isFullScreen
                && !isClip
                && (lbxStatus.RenderTransform as CompositeTransform).TranslateY == 0)
            {
                mainPivot.Margin = new Thickness(0, 52, 0, 0);
            }
        }

        void lbxStatus_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            // Only full screen reacts here; in normal mode these gestures are handled by
            // MouseLeftButtonUp.
            if (!isFullScreen) return;

            var ip = mainPivot.GetVisualDescendants().Where(d => d is ItemsPresenter).FirstOrDefault() as ItemsPresenter;
            TranslateTransform translateTransform = null;
            TransformGroup renderTransform = ip.RenderTransform as TransformGroup;
            if (renderTransform != null)
            {
                translateTransform = renderTransform.Children.FirstOrDefault(o => o is TranslateTransform) as TranslateTransform;
            }
            else
            {
                translateTransform = ip.RenderTransform as TranslateTransform;
            }

            var x = e.TotalManipulation.Translation.X;
            var y = e.TotalManipulation.Translation.Y;

            // In full screen, a mostly horizontal gesture whose vertical travel stays under 40
            // pixels returns to normal. An x of 120 with a y of 10 qualifies; an x of 120 with a y
            // of 50 does not.
            if (base.Orientation != PageOrientation.None && Math.Abs(y) < 40 && Math.Abs(x) > Math.Abs(y))
            {
                GoNormal();
            }

        }

        void plTimeLine_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            // Marking the event handled in full screen stops it from bubbling to ancestors such as
            // the pivot, so the page does not flip items while the timeline fills the screen.
            if (isFullScreen)
            {
                e.Handled = true;
            }
        }

        void plTimeLine_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            // Delta events are swallowed the same way while in full screen.
            if (isFullScreen)
            {
                e.Handled = true;
            }
        }

        void plTimeLine_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            // Completion events are swallowed as well, so no part of the gesture reaches the pivot
            // in full screen.
            if (isFullScreen)
            {
                e.Handled = true;
            }
        }

        void mainPivot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var pivot = sender as Pivot;
            // Full screen pins the pivot to the timeline item. Changing SelectedIndex here raises
            // SelectionChanged again with index 0.
            if (isFullScreen)
            {
                pivot.SelectedIndex = 0;
            }
            if (pivot.SelectedIndex == 0)
            {
                // On item 0, full screen stretches mainContent 180 pixels below the bottom, while
                // a clipped list stretches the pivot instead. Every other item gets zero bottom
                // margins.
                if (isFullScreen)
                {
                    mainContent.Margin = new Thickness(0, 0, 0, -transLen);
                    this.mainPivot.Margin = new Thickness(0, 52, 0, 0);
                }
                else
                {
                    mainContent.Margin = new Thickness(0, 0, 0, 0);
                    if (isClip)
                        this.mainPivot.Margin = new Thickness(0, 52, 0, -transLen);
                    else
                        this.mainPivot.Margin = new Thickness(0, 52, 0, 0);
                }

            }
            else
            {
                mainContent.Margin = new Thickness(0, 0, 0, 0);
                this.mainPivot.Margin = new Thickness(0, 52, 0, 0);
            }
        }

        void mainPivot_LoadedPivotItem(object sender, PivotItemEventArgs e)
        {
            // After a theme switch, the flag saved by _changeModeMenu_Click makes the pivot follow
            // the view model's index. Otherwise the loaded item is written back to the view model,
            // so the two stay equal.
            bool changeTheme = Tombstoning.Load("IsChangeTheme", false);
            MainUserViewModel mainUserViewModel = this.DataContext as MainUserViewModel;
            if (changeTheme)
            {
                this.mainPivot.SelectedIndex = mainUserViewModel.MainUserSelectIndex;
            }
            else
            {
                if (mainUserViewModel.MainUserSelectIndex != mainPivot.SelectedIndex)
                {
                    mainUserViewModel.MainUserSelectIndex = mainPivot.SelectedIndex;
                }
            }

            ChangeVisibleWhenPivotChange();
        }

        void lls_contacts_GroupViewClosing(object sender, GroupViewClosingEventArgs e)
        {
            // Cleared when the contacts list closes its group view, so the back key works normally
            // again.
            isGroupViewOpened = false;
        }

        void lls_contacts_GroupViewOpened(object sender, GroupViewOpenedEventArgs e)
        {
            // Makes OnBackKeyPress cancel back presses while the group view is showing.
            isGroupViewOpened = true;
        }

        #region register & unregister message

        private void RegisterMessage()
        {
            // Removing each string-token handler before registering it keeps repeated navigations
            // to this page from adding a second handler for the same token.
            Messenger.Default.Unregister<string>(MessageConstants.RemarkVM);
            Messenger.Default.Register<string>(MessageConstants.RemarkVM, (p) =>
            {
                if (p == MessageConstants.RemarkVM)
                {
                    // The view instance is not kept; creating it with the remark view model is the
                    // whole response to the message.
                    RemarkView view = new RemarkView(ViewModelLocator.Instance.MainUserPageVM.RemarkVM);
                }
            });


            Messenger.Default.Unregister<string>(MessageConstants.WeiboGroupVM);
            Messenger.Default.Register<string>(MessageConstants.WeiboGroupVM, (p) =>
            {
                if (p == MessageConstants.WeiboGroupVM)
                {
                    WeiboGroupView view = new WeiboGroupView(ViewModelLocator.Instance.WeiboGroupVM);
                }
            });

            // Another page can switch this page's pivot item by sending the index. The bar is
            // rebuilt first so its buttons match the new item.
            Messenger.Default.Register<int>(this, "MainUserViewSelectIndex", p =>
            {
                RebuiltAppbarBySelectIndex(p);
                mainPivot.SelectedIndex = p;
            });

            //滚动到顶部
            Messenger.Default.Register<bool>(this, "ScrollToTop", p =>
            {
                // Needs the scroller found in lbxStatus_Loaded. Item 0 scrolls the timeline to the
                // top and clears any list translate, item 2 jumps the contacts list to its header,
                // and other items ignore the message.
                if (svStatus == null) return;
                if (mainPivot.SelectedIndex == 0)
                {
                    svStatus.ScrollToVerticalOffset(0);
                    ListBoxTransformZero(lbxStatus);
                }
                else if (mainPivot.SelectedIndex == 2)
                {
                    lls_contacts.ScrollTo(lls_contacts.ListHeader);
                }
            });

            // A true payload hides the bar; false shows it.
            Messenger.Default.Register<bool>(this, "AppbarVisible", p =>
            {
                if (this.ApplicationBar != null)
                {
                    this.ApplicationBar.IsVisible = !p;
                }
            });
        }

        private void UnregisterMessage()
        {
            Messenger.Default.Unregister<string>((ViewModelLocator.Instance.MainUserPageVM.RemarkVM).ToString());
            Messenger.Default.Unregister<string>((ViewModelLocator.Instance.WeiboGroupVM).ToString());
            Messenger.Default.Unregister<bool>(this, "ScrollToTop");
            Messenger.Default.Unregister<bool>(this, "AppbarVisible");

        }

        #endregion

        #region AppBar

        private ApplicationBarIconButton _refreshButton;
        private ApplicationBarIconButton _sendButton;
        private ApplicationBarIconButton _groupButton;
        private ApplicationBarIconButton _searchButton;
        private ApplicationBarIconButton _chatButton;
        private ApplicationBarIconButton _addressBookButton;

        private ApplicationBarMenuItem _settingsMenu;
        private ApplicationBarMenuItem _myProfileMenu;
        private ApplicationBarMenuItem _sendingQueueMenu;

        private ApplicationBarMenuItem _draftMenu;
        private ApplicationBarMenuItem _changeModeMenu;


        /// <summary>
        /// 初始化AppBar,菜单.
        /// </summary>
        private void InitAppBar()
        {
            // Built hidden; MainUserView_Loaded shows it once setup finishes.
            base.ApplicationBar = new ApplicationBar();
            base.ApplicationBar.IsVisible = false;
            this._refreshButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_refresh.png", UriKind.Relative))
            {
                Text = Languages.TalnenexLanguages.Refresh,
            };
            this._refreshButton.Click += appbar_btnRefresh_Click;

            this._sendButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_NewWeibo.png", UriKind.Relative))
            {
                Text = Languages.TalnenexLanguages.NewTalnenex,
            };
            this._sendButton.Click += appbar_btnSendWeibo_Click;


            this._groupButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_Group.png", UriKind.Relative))
            {
                Text = Languages.TalnenexLanguages.OpenGroup,
            };
            this._groupButton.Click += _profileButton_Click;

            this._searchButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_Search.png", UriKind.Relative))
            {
                Text = Languages.TalnenexLanguages.Search,
            };
            this._searchButton.Click += appbar_btnSearch_Click;

            // The chat and address book buttons are created here but not placed.
            // RebuiltAppbarBySelectIndex inserts the address book button for item 2.
            this._chatButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_message.png", UriKind.Relative))
            {
                Text = Languages.TalnenexLanguages.PrivateMessage,
            };
            this._chatButton.Click += (e1, e2) =>
            {
                NavigationServiceHelper.Navigate(this.NavigationService, new Uri("/View/SelectChatUserView.xaml", UriKind.Relative),
                                                 () => { return new SelectChatUserViewModel(ViewModelLocator.Instance.MainUserPageVM.NavigationService); });
            };

            this._addressBookButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_AddressBook.png", UriKind.Relative))
            {
                Text = Languages.TalnenexLanguages.Addressbook,
            };
            this._addressBookButton.Click += (e1, e2) =>
            {
                ViewModelLocator.Instance.MainUserPageVM.ViewAddressbookCommand.Execute(null);
            };


            this._settingsMenu = new ApplicationBarMenuItem(Languages.TalnenexLanguages.Settings);
            this._settingsMenu.Click += menu_Setting_Click;

            this._sendingQueueMenu = new ApplicationBarMenuItem(Languages.TalnenexLanguages.SendingQueue);
            this._sendingQueueMenu.Click += _sendingQueueMenu_Click;

            this._draftMenu = new ApplicationBarMenuItem(Languages.TalnenexLanguages.Drafts);
            this._draftMenu.Click += _draftMenu_Click;

            this._myProfileMenu = new ApplicationBarMenuItem(Languages.TalnenexLanguages.MyProfile);
            this._myProfileMenu.Click += _myProfileMenu_Click;

            this._changeModeMenu = new ApplicationBarMenuItem(Languages.TalnenexLanguages.NightMode);
            this._changeModeMenu.Click += _changeModeMenu_Click;

            // The starting layout (refresh, group, send, search) matches pivot item 0 and fills
            // all four icon-button slots the platform allows.
            ApplicationBar.Buttons.Add(_refreshButton);
            ApplicationBar.Buttons.Add(this._groupButton);
            ApplicationBar.Buttons.Add(this._sendButton);
            ApplicationBar.Buttons.Add(this._searchButton);

            ApplicationBar.MenuItems.Add(this._settingsMenu);
            ApplicationBar.MenuItems.Add(this._myProfileMenu);
            ApplicationBar.MenuItems.Add(this._changeModeMenu);
            ApplicationBar.MenuItems.Add(this._draftMenu);
            ApplicationBar.MenuItems.Add(this._sendingQueueMenu);

            base.ApplicationBar.BackgroundColor = ResourceConstants.AppbarColor;
            base.ApplicationBar.ForegroundColor = ResourceConstants.AppbarForeground;

        }

        /// <summary>
        /// The menu text names the mode that a tap would switch to, based on the current night-mode
        /// setting.
        /// </summary>
        private void DisplayNightTextForMenu()
        {
            if (ViewModelLocator.Instance.SettingVM.IsNightMode())
            {
                _changeModeMenu.Text = Languages.TalnenexLanguages.DaytimeMode;
            }
            else
            {
                _changeModeMenu.Text = Languages.TalnenexLanguages.NightMode;
            }
        }

        private void _changeModeMenu_Click(object sender, EventArgs e)
        {
            if (ViewModelLocator.Instance.SettingVM.IsNightMode())
            {
                _changeModeMenu.Text = Languages.TalnenexLanguages.DaytimeMode;
                ThemeHelper.ChangeToDaytimeMode();
            }
            else
            {
                _changeModeMenu.Text = Languages.TalnenexLanguages.NightMode;
                ThemeHelper.ChangeToNightMode();
            }
            // Both saved values are read back after the theme change: IsChangeTheme by
            // mainPivot_LoadedPivotItem and the scroll offset by lbxStatus_Loaded.
            Tombstoning.Save("IsChangeTheme", true);
            if (svStatus != null)
            {
                Tombstoning.Save("VerticalOffsetBeforeChange", svStatus.VerticalOffset);
            }
        }

        private void _myProfileMenu_Click(object sender, EventArgs e)
        {
            MainUserViewModel mainUserViewModel = this.DataContext as MainUserViewModel;
            mainUserViewModel.ViewProfileCommand.Execute(CyneRel.Model.UserAccount.CurrentUser.User);
        }

        private void _draftMenu_Click(object sender, EventArgs e)
        {
            // The drafts and sending-queue menus open the same page. The index set first picks the
            // item that page opens on: 1 here, 0 for the sending queue.
            ViewModelLocator.Instance.SendingQueueVM.SelectIndex = 1;
            this.NavigationService.Navigate(new Uri("/View/SendingQueueView.xaml", UriKind.Relative));
        }

        private void _sendingQueueMenu_Click(object sender, EventArgs e)
        {
            ViewModelLocator.Instance.SendingQueueVM.SelectIndex = 0;
            this.NavigationService.Navigate(new Uri("/View/SendingQueueView.xaml", UriKind.Relative));
        }

        /// <summary>
        /// This handler is wired to _groupButton and runs the group selection command.
        /// </summary>
        private void _profileButton_Click(object sender, EventArgs e)
        {
            MainUserViewModel mainUserViewModel = this.DataContext as MainUserViewModel;
            mainUserViewModel.SelectWeiboGroupCommand.Execute(null);
        }

        /// <summary>
        /// appbar refresh button handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void appbar_btnRefresh_Click(object sender, EventArgs e)
        {
            ListBoxTransformZero(lbxStatus);
            RefreshTimeLine();
        }

        /// <summary>
        /// appbar send button handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void appbar_btnSendWeibo_Click(object sender, EventArgs e)
        {
            // On item 2 the send button carries the add-group label and icon (see
            // RebuiltAppbarBySelectIndex), so it opens the group creation view instead of
            // composing a post.
            if (ViewModelLocator.Instance.MainUserPageVM.MainUserSelectIndex == 2)
            {
                ViewModelLocator.Instance.MainUserPageVM.DisplayCreateGroupView();
                return;
            }
            MainUserViewModel mainUserViewModel = this.DataContext as MainUserViewModel;
            mainUserViewModel.SendWeiboCommand.Execute(null);
        }

        /// <summary>
        /// appbar search button handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void appbar_btnSearch_Click(object sender, EventArgs e)
        {
            // On item 2 the search button opens the user-group search page; on other items it runs
            // the view model's search command.
            if (ViewModelLocator.Instance.MainUserPageVM.MainUserSelectIndex == 2)
            {
                this.NavigationService.Navigate(new Uri("/View/UserGroupSearchView.xaml", UriKind.Relative));
                return;
            }
            MainUserViewModel mainUserViewModel = this.DataContext as MainUserViewModel;
            mainUserViewModel.SearchCommand.Execute(null);
        }

        /// <summary>
        /// menu setting handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menu_Setting_Click(object sender, EventArgs e)
        {
            MainUserViewModel mainUserViewModel = this.DataContext as MainUserViewModel;
            mainUserViewModel.ViewSettingCommand.Execute(null);
        }

        /// <summary>
        /// Layouts by index: 0 gives refresh, group, send, search; 2 gives refresh, address book,
        /// send, search; 1 and 3 leave only send and search. The address book button is always
        /// pulled out first so it can be reinserted at position 1.
        /// </summary>
        private void RebuiltAppbarBySelectIndex(int index)
        {
            if (this.ApplicationBar == null)
            {
                return;
            }
            if (ApplicationBar.Buttons.Contains(_addressBookButton))
            {
                ApplicationBar.Buttons.Remove(_addressBookButton);
            }

            if (index == 0 || index == 2)
            {
                if (!ApplicationBar.Buttons.Contains(_refreshButton))
                {
                    ApplicationBar.Buttons.Insert(0, this._refreshButton);
                }
            }
            else
            {
                if (ApplicationBar.Buttons.Contains(_refreshButton))
                {
                    ApplicationBar.Buttons.Remove(_refreshButton);
                }
            }

            // The group button goes out before the address book comes in, so switching from item 0
            // to item 2 never passes through five buttons.
            if (index == 0)
            {
                if (!ApplicationBar.Buttons.Contains(_groupButton))
                {
                    ApplicationBar.Buttons.Insert(1, this._groupButton);
                }
                // Item 0 never shows the chat button.
                AddRemoveButton(false, this._chatButton);
            }
            else
            {
                if (ApplicationBar.Buttons.Contains(_groupButton))
                {
                    ApplicationBar.Buttons.Remove(_groupButton);
                }
            }
            if (index == 2)
            {
                // The send and refresh buttons are relabelled rather than replaced, so their click
                // handlers stay the same and branch on the selected index instead.
                this._sendButton.Text = Languages.TalnenexLanguages.AddGroup;
                this._sendButton.IconUri = new Uri("/Skins/Image/Common/appbar_add_group.png", UriKind.Relative);
                this._refreshButton.Text = Languages.TalnenexLanguages.UpdateContacts;
                if (!ApplicationBar.Buttons.Contains(_addressBookButton))
                {
                    ApplicationBar.Buttons.Insert(1, this._addressBookButton);
                }
            }
            else
            {
                this._sendButton.Text = Languages.TalnenexLanguages.NewTalnenex;
                this._sendButton.IconUri = new Uri("/Skins/Image/Common/appbar_NewWeibo.png", UriKind.Relative);
                this._refreshButton.Text = Languages.TalnenexLanguages.Refresh;
                if (ApplicationBar.Buttons.Contains(_addressBookButton))
                {
                    ApplicationBar.Buttons.Remove(_addressBookButton);
                }
            }
        }

        /// <summary>
        /// Adds only when the button is missing and removes only when it is present, so repeated
        /// calls leave at most one copy.
        /// </summary>
        private void AddRemoveButton(bool isAdd, ApplicationBarIconButton button)
        {

            if (isAdd == true && !ApplicationBar.Buttons.Contains(button))
            {
                ApplicationBar.Buttons.Add(button);
            }
            else
                if (isAdd == false && ApplicationBar.Buttons.Contains(button))
                {
                    ApplicationBar.Buttons.Remove(button);
                }
        }

        #endregion


        /// <summary>
        /// Back presses are consumed step by step: open overlays first, then full screen, then an
        /// open group view. Only when none of these applies does the page offer to exit.
        /// </summary>
        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            Logger.Info("back");
            MainUserViewModel mainUserViewModel = this.DataContext as MainUserViewModel;
            if (mainUserViewModel.IsContextMenuOpen ||
                    mainUserViewModel.RemarkVM.IsOpen ||
                    mainUserViewModel.MiddleImageVM.IsOpen ||
                    mainUserViewModel.CreateGroupVM.IsOpen)
            {
                mainUserViewModel.IsContextMenuOpen = false;
                mainUserViewModel.RemarkVM.Close();
                mainUserViewModel.MiddleImageVM.Close();
                mainUserViewModel.CreateGroupVM.Close();
                // Closing the overlays keeps the page in full screen by calling GoFullScreen
                // again.
                if (isFullScreen) GoFullScreen();
                e.Cancel = true;
                return;
            }
            else if (isFullScreen)
            {
                Logger.Info("isFullScreen");
                GoNormal();
                e.Cancel = true;
                return;
            }
            else if (isGroupViewOpened)
            {
                Logger.Info("group opened");
                e.Cancel = true;
                return;
            }
            else
            {
                if (ViewModelLocator.Instance.SettingVM.IsExitConfirm)
                {
                    // Defaulting to Cancel means that if MessageBox.Show throws, the back press is
                    // cancelled and the app stays open.
                    MessageBoxResult mbr = MessageBoxResult.Cancel;
                    try
                    {
                        mbr = MessageBox.Show(Languages.TalnenexLanguages.SureToExitTalnenex, "", MessageBoxButton.OKCancel);
                    }
                    catch
                    {

                    }
                    if (mbr != MessageBoxResult.Cancel)
                    {
                        // Exit leaves e.Cancel unset, so the back navigation goes ahead after the
                        // back stack is cleared.
                        Exit();
                        return;
                    }
                    else
                    {
                        e.Cancel = true;
                    }
                }
                else
                {
                    Exit();
                    return;
                }
            }
        }

        /// <summary>
        /// Stops pending network requests, then clears the tile and the navigation back stack. If
        /// either step throws, the message is logged and App.Quit is called.
        /// </summary>
        private void Exit()
        {
            Logger.Info("User Want to Quit.");

            ViewModelLocator.Instance.MainUserPageVM.StopNetRequest();
            try
            {

                ViewModelLocator.Instance.MainUserPageVM.ClearTile();
                ViewModelLocator.Instance.MainUserPageVM.NavigationService.ClearBackStack();
            }
            catch (Exception ex)
            {
                Logger.Warn(ex.Message);
                App.Quit();
            }
        }

        /// <summary>
        /// lbxStatus is visible only on item 0 and grdFriendlist only on item 2. Both are hidden on
        /// items 1 and 3, and any other index changes nothing.
        /// </summary>
        private void ChangeVisibleWhenPivotChange()
        {
            switch (mainPivot.SelectedIndex)
            {
                case 0:
                    this.lbxStatus.Visibility = Visibility.Visible;
                    this.grdFriendlist.Visibility = Visibility.Collapsed;
                    break;
                case 1:
                    this.lbxStatus.Visibility = Visibility.Collapsed;
                    this.grdFriendlist.Visibility = Visibility.Collapsed;
                    break;
                case 2:
                    this.lbxStatus.Visibility = Visibility.Collapsed;
                    this.grdFriendlist.Visibility = Visibility.Visible;
                    break;
                case 3:
                    this.lbxStatus.Visibility = Visibility.Collapsed;
                    this.grdFriendlist.Visibility = Visibility.Collapsed;
                    break;
                default:
                    break;
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            this.UnregisterMessage();
            if ("app://external/" == e.Uri.ToString())
            {
                Logger.Info("We StopMsgAuto!");
                DataMgr.Instance.StopMsgAuto();
            }

            Logger.Info("From " + this.ToString() + " To " + e.Uri.ToString());
            base.OnNavigatedFrom(e);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // DataContext must be set before the message handlers and the later Loaded work, which
            // cast it to MainUserViewModel.
            this.DataContext = ViewModelLocator.Instance.MainUserPageVM;
            base.SupportedOrientations = ViewModelLocator.Instance.MainUserPageVM.AutoOrientation;

            lbxStatus.Visibility = System.Windows.Visibility.Visible;
            // Registration runs on every arrival, matching the unregistration in OnNavigatedFrom.
            RegisterMessage();
            base.OnNavigatedTo(e);
        }

        /// <summary>
        /// Tapping the timeline title refreshes only while item 0 is selected, resetting any list
        /// translate first.
        /// </summary>
        private void tbTimeLine_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (ViewModelLocator.Instance.MainUserPageVM.MainUserSelectIndex == 0)
            {
                ListBoxTransformZero(lbxStatus);
                RefreshTimeLine();
            }
        }


        /// <summary>
        /// Does nothing unless full screen is enabled in the detail settings and the timeline item
        /// is selected. The pivot margin is reset and mainContent stretched 180 pixels below the
        /// page before the storyboards start.
        /// </summary>
        private void GoFullScreen()
        {
            if (ViewModelLocator.Instance.DetailSettingVM.IsFullScreenEnabled
                && mainPivot.SelectedIndex == 0)
            {
                mainPivot.Margin = new Thickness(0, 52, 0, 0);
                mainContent.Margin = new Thickness(0, 0, 0, -transLen);
                S_TitleDispear.Begin();
                isFullScreen = true;
                ApplicationBar.IsVisible = false;
                S_lbxDown.Begin();
            }
        }

        /// <summary>
        /// Unlike GoFullScreen, the flags change only when the title storyboard finishes. A
        /// one-shot handler removes itself, marks the list clipped and leaves full screen, so
        /// gestures made during the animation still see the full-screen state.
        /// </summary>
        private void GoNormal()
        {
            S_TitleAppear.Begin();
            EventHandler eh = null;
            eh = (obj, arg) =>
            {
                this.S_TitleAppear.Completed -= eh;
                isClip = true;
                isFullScreen = false;
            };

            this.S_TitleAppear.Completed += eh;
            ApplicationBar.IsVisible = true;
            // If IsSyncingAB is set, its visibility flag is switched back on now that the bar is
            // showing again.
            if (ViewModelLocator.Instance.MainUserPageVM.IsSyncingAB)
            { ViewModelLocator.Instance.MainUserPageVM.IsSyncingABVisible = true; }
        }



        /// <summary>
        /// Forwards to the view model's refresh command, so DataContext must already be the main
        /// view model.
        /// </summary>
        private void RefreshTimeLine()
        {
            MainUserViewModel mainUserViewModel = this.DataContext as MainUserViewModel;
            mainUserViewModel.RefreshCommand.Execute(null);
        }

        /// <summary>
        /// Resets a CompositeTransform's vertical translate so the list sits at its resting
        /// position. A null list or any other transform type is left alone.
        /// </summary>
        private static void ListBoxTransformZero(ListBox lbx)
        {
            if (lbx != null)
            {
                CompositeTransform ct = lbx.RenderTransform as CompositeTransform;
                if (ct != null)
                {
                    ct.TranslateY = 0;
                }
            }
        }


        /// <summary>
        /// Set while the contacts list's group view is open; OnBackKeyPress cancels back presses in
        /// that state.
        /// </summary>
        bool isGroupViewOpened = false;

    }
}
