/*
 * Topic results page that builds its application bar in code and keeps the follow button in step
 * with messages. The constructor registers two Messenger handlers: one shows or hides
 * weiboResultsText, and one switches the follow button between the follow and unfollow states. On
 * Loaded, a fallback TopicResultViewModel is created if the page has no DataContext, and the
 * button shows unfollow when TopicFromId is 1. Back closes the image viewer, or else closes the
 * context menu, or else cancels the default back, unregisters both handlers and goes back through
 * the view model's navigation service.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Shell;
using CyneRel.Common;
using CyneRel.ViewModel;
using JalvabexUI.Sevices;
using JalvabexUI.Messaging;

namespace CyneRel.View
{
    public partial class TopicResultView : PhoneApplicationPage
    {
        #region 按钮
        ApplicationBarIconButton _refreshButton;        //刷新按钮
        ApplicationBarIconButton _sendButton;           //发微博按钮
        ApplicationBarIconButton _followTopicButton;    //关注话题按钮

        ApplicationBarMenuItem _settingsMenu;           //设置菜单
        ApplicationBarMenuItem _profileMenu;            //个人资料菜单
        #endregion

        public TopicResultView()
        {
            InitializeComponent();
            InitAppbar();
            // Both handlers are registered with this page as recipient and a string token; they
            // are unregistered only in OnBackKeyPress, on the path where CanGoBack is true.
            Messenger.Default.Register<Visibility>(this, "WeiboResultsTextVisibility", p =>
            {
                weiboResultsText.Visibility = p;
            });

            Messenger.Default.Register<bool>(this, "SearchIsFollowedTopic", p =>
            {
                // The button text serves as the current state. For example, true while the text is
                // AddFollow swaps in the unfollow icon and label; true again leaves the button
                // untouched.
                if (p == true)
                {
                    if (_followTopicButton.Text != Languages.TalnenexLanguages.UnFollow)
                    {
                        _followTopicButton.IconUri = new Uri("/Skins/Image/Common/appbar_UnFollowTopic.png", UriKind.Relative);
                        _followTopicButton.Text = Languages.TalnenexLanguages.UnFollow;
                    }
                }
                else
                {
                    if (_followTopicButton.Text != Languages.TalnenexLanguages.AddFollow)
                    {
                        _followTopicButton.IconUri = new Uri("/Skins/Image/Common/appbar_FollowTopic.png", UriKind.Relative);
                        _followTopicButton.Text = Languages.TalnenexLanguages.AddFollow;
                    }
                }
            });
            Loaded += new RoutedEventHandler(TopicResultView_Loaded);
        }

        void TopicResultView_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext == null)
            {
                // Used when the page is reached with no view model: the navigation service wraps
                // the application's RootFrame, and the second argument is an empty string.
                this.DataContext = new TopicResultViewModel(new ApplicationFrameNavigationService(((App)Application.Current).RootFrame), "");
            }

            // A TopicFromId of 1 starts the page in the unfollow state; any other value keeps the
            // AddFollow state set in InitAppbar until a SearchIsFollowedTopic message changes it.
            if (VM.TopicFromId == 1)
            {
                _followTopicButton.IconUri = new Uri("/Skins/Image/Common/appbar_UnFollowTopic.png", UriKind.Relative);
                _followTopicButton.Text = Languages.TalnenexLanguages.UnFollow;
            }
        }

        /// <summary>
        /// Reads DataContext on every access, so it gives null until the DataContext is a
        /// TopicResultViewModel.
        /// </summary>
        public TopicResultViewModel VM
        {
            get { return this.DataContext as TopicResultViewModel; }
        }

        /// <summary>
        /// 创建按钮
        /// </summary>
        private void InitAppbar()
        {
            this.ApplicationBar = new ApplicationBar();

            _refreshButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_refresh.png", UriKind.Relative));
            _refreshButton.Text = Languages.TalnenexLanguages.Refresh;
            _refreshButton.Click += new EventHandler((e1, e2) =>
            {
                ScrollViewer scrollViewer = FindVisualTreeHelper.FindChildOfType<ScrollViewer>(lbxSearchWeibo);
                scrollViewer.ScrollToVerticalOffset(0.0);
                // Refreshes through this page's view model after scrolling the list to the top.
                VM.RefreshCommand.Execute(null);
            });

            _sendButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_NewWeibo.png", UriKind.Relative));
            _sendButton.Text = Languages.TalnenexLanguages.NewTalnenex;
            _sendButton.Click += new EventHandler((e1, e2) =>
            {
                // Starts a new post through AttendTopic on this page's view model, not the shared
                // SendWeiboCommand used by the square pages.
                VM.AttendTopic();
            });

            // Created in the AddFollow state; Loaded and the SearchIsFollowedTopic handler switch
            // its icon and text.
            _followTopicButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_FollowTopic.png", UriKind.Relative));
            _followTopicButton.Text = Languages.TalnenexLanguages.AddFollow;
            _followTopicButton.Click += new EventHandler((e1, e2) =>
            {
                VM.FollowTopic();
            });

            _settingsMenu = new ApplicationBarMenuItem(Languages.TalnenexLanguages.Settings);
            _settingsMenu.Click += new EventHandler((e1, e2) =>
            {
                ViewModelLocator.Instance.MainUserPageVM.ViewSettingCommand.Execute(null);
            });

            _profileMenu = new ApplicationBarMenuItem(Languages.TalnenexLanguages.MyProfile);
            _profileMenu.Click += new EventHandler((e1, e2) =>
            {
                ViewModelLocator.Instance.MainUserPageVM.ViewProfileCommand.Execute(null);
            });

            // The order on screen is send, follow, refresh, which differs from the order of
            // creation.
            this.ApplicationBar.Buttons.Add(_sendButton);
            this.ApplicationBar.Buttons.Add(_followTopicButton);
            this.ApplicationBar.Buttons.Add(_refreshButton);

            this.ApplicationBar.MenuItems.Add(_settingsMenu);
            this.ApplicationBar.MenuItems.Add(_profileMenu);

            this.ApplicationBar.BackgroundColor = ResourceConstants.AppbarColor;
            this.ApplicationBar.ForegroundColor = ResourceConstants.AppbarForeground;
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            // The image viewer is reached through MainUserPageVM here; closing it and cancelling
            // keeps the page open.
            if (ViewModelLocator.Instance.MainUserPageVM.MiddleImageVM.IsOpen == true)
            {
                ViewModelLocator.Instance.MainUserPageVM.MiddleImageVM.Close();
                e.Cancel = true;
                return;
            }
            // Only the flag is cleared here; e.Cancel is left as it came in.
            if (ViewModelLocator.Instance.MainUserPageVM.IsContextMenuOpen == true)
            {
                ViewModelLocator.Instance.MainUserPageVM.IsContextMenuOpen = false;
            }
            else
            {
                // The default back is always cancelled on this path; when CanGoBack is false the
                // page simply stays, and otherwise the handlers are removed before the view
                // model's service navigates back.
                e.Cancel = true;
                if (this.NavigationService.CanGoBack)
                {
                    Messenger.Default.Unregister<Visibility>(this, "WeiboResultsTextVisibility");
                    Messenger.Default.Unregister<bool>(this, "SearchIsFollowedTopic");
                    VM.NavigationService.GoBack();
                }
                base.OnBackKeyPress(e);
            }
        }
    }
}
