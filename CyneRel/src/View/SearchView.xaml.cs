/*
 * Runs a search page with two pivot tabs: index 0 lists topic results and index 1 lists user
 * results. The code-behind keeps the application bar in step with the search box and with a
 * SearchViewModel. The constructor subscribes to three messenger tokens, builds the bar and hooks
 * text changes, and Loaded supplies a view model if none was set. Enter and refresh start searches
 * through the view model, and a tab change copies the keyword and tab index into it. The back key
 * unregisters the tokens before leaving.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using CyneRel.Common;
using CyneRel.ViewModel;
using JalvabexUI.Messaging;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Languages;
using JalvabexUI.Sevices;


namespace CyneRel.View
{
    public partial class SearchView : PhoneApplicationPage
    {
        public SearchView()
        {
            InitializeComponent();

            // These handlers write straight into page controls and stay registered until the back
            // key unregisters them.
            Messenger.Default.Register<Visibility>(this, "TalnenexResultsTextVisibility", p => talnenexResultsText.Visibility = p);

            Messenger.Default.Register<Visibility>(this, "UserResultsTextVisibility", p => userResultsText.Visibility = p);

            // The label is compared first, so repeating the current state reassigns nothing. For
            // example, true while the label reads AddFollow switches to the unfollow icon and
            // text, and a second true is ignored.
            Messenger.Default.Register<bool>(this, "SearchIsFollowedTopic", p =>
            {
                if (p)
                {
                    if (_followTopicButton.Text != TalnenexLanguages.UnFollow)
                    {
                        _followTopicButton.IconUri = new Uri("/Skins/Image/Common/appbar_UnFollowTopic.png", UriKind.Relative);
                        _followTopicButton.Text = TalnenexLanguages.UnFollow;
                    }
                }
                else
                {
                    if (_followTopicButton.Text != TalnenexLanguages.AddFollow)
                    {
                        _followTopicButton.IconUri = new Uri("/Skins/Image/Common/appbar_FollowTopic.png", UriKind.Relative);
                        _followTopicButton.Text = TalnenexLanguages.AddFollow;
                    }
                }
            });

            InitAppbar();
            wtbSearchTxt.TextChanged += wtbSearchTxt_TextChanged;
            this.Loaded += new RoutedEventHandler(SearchView_Loaded);
        }

        private void wtbSearchTxt_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Text present enables refresh, and enables follow only on tab 0. Empty text disables
            // both, so neither can run without a keyword.
            if (!string.IsNullOrEmpty(wtbSearchTxt.Text))
            {
                if (!_refreshButton.IsEnabled) _refreshButton.IsEnabled = true;
                if (!_followTopicButton.IsEnabled && pivot.SelectedIndex == 0) _followTopicButton.IsEnabled = true;
            }
            else
            {
                if (_refreshButton.IsEnabled) _refreshButton.IsEnabled = false; 
                if (_followTopicButton.IsEnabled) _followTopicButton.IsEnabled = false;
            }
            this.VM.ResetTopicState();
        }

        void SearchView_Loaded(object sender, RoutedEventArgs e)
        {
            // Only when no DataContext exists is a view model built here, with the root frame
            // wrapped as its navigation service and an empty string as its second argument.
            if (this.DataContext == null)
            { this.DataContext = new SearchViewModel(new ApplicationFrameNavigationService(((App)Application.Current).RootFrame), ""); }
            wtbSearchTxt.Focus();
        }

        /// <summary>
        /// Returns null while DataContext is missing or holds another type.
        /// </summary>
        public SearchViewModel VM { get { return this.DataContext as SearchViewModel; } }

        /// <summary>
        /// These are kept as fields so the text, pivot and messenger handlers can toggle IsEnabled
        /// and swap icon and label after the bar is built.
        /// </summary>
        private ApplicationBarIconButton _refreshButton, _sendButton, _followTopicButton;

        private ApplicationBarMenuItem _settingsMenu, _profileMenu;

        private void InitAppbar()
        {
            this.ApplicationBar = new ApplicationBar();

            _refreshButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_refresh.png", UriKind.Relative));
            _refreshButton.Text = TalnenexLanguages.Refresh;
            _refreshButton.Click += new EventHandler(appbar_btnRefresh_Click);

            _sendButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_NewTalnenex.png", UriKind.Relative));
            _sendButton.Text = TalnenexLanguages.NewTalnenex;
            _sendButton.Click += (e1, e2) =>
            {
                this.VM.AttendTopic();
            };

            _followTopicButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_FollowTopic.png", UriKind.Relative));
            _followTopicButton.Text = TalnenexLanguages.AddFollow;
            _followTopicButton.Click += (e1, e2) =>
            {
                this.VM.FollowTopic();
            };

            // Both start disabled because the search box starts empty.
            _refreshButton.IsEnabled = false;
            _followTopicButton.IsEnabled = false;

            _settingsMenu = new ApplicationBarMenuItem(TalnenexLanguages.Settings);
            _settingsMenu.Click += (e1, e2) =>
            {
                // Settings and profile run the main user page's commands, taken from the shared
                // locator.
                ViewModelLocator.Instance.MainUserPageVM.ViewSettingCommand.Execute(null);
            };
            _profileMenu = new ApplicationBarMenuItem(TalnenexLanguages.MyProfile);
            _profileMenu.Click += (e1, e2) =>
            {
                ViewModelLocator.Instance.MainUserPageVM.ViewProfileCommand.Execute(null);
            };

            this.ApplicationBar.Buttons.Add(_sendButton);
            this.ApplicationBar.Buttons.Add(_followTopicButton);
            this.ApplicationBar.Buttons.Add(_refreshButton);
            this.ApplicationBar.MenuItems.Add(_settingsMenu);
            this.ApplicationBar.MenuItems.Add(_profileMenu);

            this.ApplicationBar.BackgroundColor = ResourceConstants.AppbarColor;
            this.ApplicationBar.ForegroundColor = ResourceConstants.AppbarForeground;
        }

        private void appbar_btnRefresh_Click(object sender, EventArgs e)
        {
            // 为防止Appbar的按钮获得焦点导致WatermarkedTextBox失去焦点
            this.searchButton.Focus();

            // Scrolls the active tab's list back to the top before refreshing. Any other index
            // skips the scrolling but still refreshes.
            switch (VM.SearchSelectIndex)
            {
                case 0:
                    FindVisualTreeHelper.FindChildOfType<ScrollViewer>(lbxSearchTalnenex).ScrollToVerticalOffset(0);
                    break;
                case 1:
                    FindVisualTreeHelper.FindChildOfType<ScrollViewer>(lbxSearchUser).ScrollToVerticalOffset(0);
                    break;
            }
            VM.RefreshCommand.Execute(null);
        }

        private void WatermarkedTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                this.searchButton.Focus();
                // The keyword is trimmed here, so " abc " is searched as "abc". The pivot handler
                // copies the text untrimmed.
                VM.Keyword = wtbSearchTxt.Text.Trim();
                VM.DoSearch(true);
            };
        }

        private void Pivot_LoadedPivotItem(object sender, PivotItemEventArgs e)
        {
            // This acts only when the shown tab differs from the view model's index. Tab 0 with
            // text enables follow and tab 1 disables it. Tab 0 with an empty box leaves follow
            // unchanged.
            if (VM.SearchSelectIndex != pivot.SelectedIndex)
            {
                VM.Keyword = wtbSearchTxt.Text;
                VM.SearchSelectIndex = pivot.SelectedIndex;
                if (!string.IsNullOrEmpty(wtbSearchTxt.Text))
                {
                    this.searchButton.Focus();
                }
                if (pivot.SelectedIndex == 0 && this.ApplicationBar != null && _followTopicButton != null && !string.IsNullOrEmpty(wtbSearchTxt.Text))
                {//话题
                    _followTopicButton.IsEnabled = true;
                }
                else if (pivot.SelectedIndex == 1 && this.ApplicationBar != null && _followTopicButton != null)//用户
                {
                    _followTopicButton.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// 截取Back键
        /// </summary>
        /// <param name="e"></param>
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            // Back is handled in layers: an open image viewer is closed first and the navigation
            // is cancelled, then an open context menu is dismissed, and only after that does the
            // page go back.
            if (ViewModelLocator.Instance.MainUserPageVM.MiddleImageVM.IsOpen)
            {
                ViewModelLocator.Instance.MainUserPageVM.MiddleImageVM.Close();
                e.Cancel = true;
                return;
            };
            if (ViewModelLocator.Instance.MainUserPageVM.IsContextMenuOpen)
            {
                //当正在长按菜单中
                ViewModelLocator.Instance.MainUserPageVM.IsContextMenuOpen = false;
                return;
            };
            //截取Back导航
            e.Cancel = true;
            // If no back entry exists, the press is consumed and the page stays open. Otherwise
            // the tokens are unregistered so their handlers stop touching this page, and the view
            // model's service navigates back.
            if (this.NavigationService.CanGoBack)
            {
                Messenger.Default.Unregister<Visibility>(this, "TalnenexResultsTextVisibility");
                Messenger.Default.Unregister<Visibility>(this, "UserResultsTextVisibility");
                Messenger.Default.Unregister<bool>(this, "SearchIsFollowedTopic");
                this.VM.NavigationService.GoBack();
            }
            base.OnBackKeyPress(e);
        }

        private void wtbSearchTxt_GotFocus(object sender, RoutedEventArgs e)
        {
            // Selecting all the text lets the next keystroke replace the previous keyword.
            wtbSearchTxt.SelectAll();
        }
    }
}
