/*
 * Code-behind for a page whose application bar is built in code when the page is constructed. The
 * refresh button scrolls the lbxStarUsers list to the top and runs the refresh command of the
 * page's StarUserViewModel when that is the DataContext. The new-post, search, profile and
 * settings items all forward to commands on the shared MainUserPageVM. The back key gets no
 * special handling here.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using CyneRel.Common;
using CyneRel.ViewModel;

namespace CyneRel.View.Square
{
    public partial class StarUserView : PhoneApplicationPage
    {
        #region 按钮
        /// <summary>
        /// Kept as fields after construction; each gets its click handler in InitAppbar.
        /// </summary>
        ApplicationBarIconButton _refreshButton;        //刷新按钮
        ApplicationBarIconButton _newWeiboButton;       //发微薄按钮
        ApplicationBarIconButton _searchButton;         //搜索按钮

        ApplicationBarMenuItem _settingsMenu;           //设置菜单
        ApplicationBarMenuItem _profileMenu;            //个人资料菜单
        #endregion

        public StarUserView()
        {
            InitializeComponent();
            InitAppbar();
        }

        /// <summary>
        /// 创建按钮
        /// </summary>
        private void InitAppbar()
        {
            this.ApplicationBar = new ApplicationBar();
            var bar = this.ApplicationBar as ApplicationBar;
            // Icons are relative URIs to image files packaged with the app.
            _refreshButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_refresh.png", UriKind.Relative));
            _refreshButton.Text = Languages.TalnenexLanguages.Refresh;
            _refreshButton.Click += new EventHandler((e1, e2) =>
            {
                // The list's ScrollViewer is not a named element, so the visual tree helper
                // searches the list for it; scrolling to 0 shows the newest items after the
                // refresh.
                ScrollViewer scrollViewer = FindVisualTreeHelper.FindChildOfType<ScrollViewer>(lbxStarUsers);
                scrollViewer.ScrollToVerticalOffset(0.0);
                // When the DataContext is not a StarUserViewModel, the cast gives null and only
                // the scroll takes place.
                StarUserViewModel VM = this.DataContext as StarUserViewModel;
                if (VM != null)
                {
                    VM.RefreshCommand.Execute(null);
                }
            });

            _newWeiboButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_NewWeibo.png", UriKind.Relative));
            _newWeiboButton.Text = Languages.TalnenexLanguages.NewTalnenex;
            _newWeiboButton.Click += new EventHandler((e1, e2) =>
            {
                // These handlers go through ViewModelLocator.Instance instead of this page's
                // DataContext, so they behave the same whatever view model the page has.
                ViewModelLocator.Instance.MainUserPageVM.SendWeiboCommand.Execute(null);
            });

            _searchButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_Search.png", UriKind.Relative));
            _searchButton.Text = Languages.TalnenexLanguages.Search;
            _searchButton.Click += new EventHandler((e1, e2) =>
            {
                ViewModelLocator.Instance.MainUserPageVM.SearchCommand.Execute(null);
            });

            _profileMenu = new ApplicationBarMenuItem(Languages.TalnenexLanguages.MyProfile);
            _profileMenu.Click += new EventHandler((e1, e2) =>
            {
                ViewModelLocator.Instance.MainUserPageVM.ViewProfileCommand.Execute(null);
            });

            _settingsMenu = new ApplicationBarMenuItem(Languages.TalnenexLanguages.Settings);
            _settingsMenu.Click += new EventHandler((e1, e2) =>
            {
                ViewModelLocator.Instance.MainUserPageVM.ViewSettingCommand.Execute(null);
            });

            // Buttons appear in the order they are added; settings is listed in the menu before
            // profile.
            bar.Buttons.Add(_refreshButton);
            bar.Buttons.Add(_newWeiboButton);
            bar.Buttons.Add(_searchButton);
            bar.MenuItems.Add(_settingsMenu);
            bar.MenuItems.Add(_profileMenu);

            // Background and foreground colours come from ResourceConstants, as on the other
            // pages.
            bar.BackgroundColor = ResourceConstants.AppbarColor;
            this.ApplicationBar.ForegroundColor = ResourceConstants.AppbarForeground;
        }
    }
}
