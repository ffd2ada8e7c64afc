/*
 * Blacklist page whose only code-behind is its application bar of three icon buttons and two menu
 * items. Refresh acts on this page's own BlackListViewModel, while new post, search, settings and
 * SMS invite forward to commands on shared view models reached through ViewModelLocator.Instance,
 * so those actions behave as they do on the pages that own them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Utils;
using CyneRel.Common;
using CyneRel.ViewModel;
using Languages;
namespace CyneRel.View
{
    public partial class BlackListView : PhoneApplicationPage
    {
        ApplicationBarIconButton _refreshButton;
        ApplicationBarIconButton _newWeiboButton;
        ApplicationBarIconButton _searchButton;
        ApplicationBarMenuItem _settingsMenu;
        ApplicationBarMenuItem _inviteFriendMenu;

        public BlackListView()
        {
            InitializeComponent();

            InitAppbar();
        }

        #region "方法"
        private void InitAppbar()
        {
            ApplicationBar = new ApplicationBar();
            var appbar = ApplicationBar as ApplicationBar;

            _refreshButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_refresh.png", UriKind.Relative));
            _refreshButton.Text = TalnenexLanguages.Refresh;
            _refreshButton.Click += (e1, e2) =>
                {
                    // Scrolls the list's inner ScrollViewer back to the top before refreshing, so
                    // the reloaded items are seen from the start.
                    var svWeiboList = FindVisualTreeHelper.FindChildOfType<ScrollViewer>(lbxBlacklist);
                    svWeiboList.ScrollToVerticalOffset(0);

                    // Refresh is skipped silently when the DataContext is not a
                    // BlackListViewModel.
                    var vm = DataContext as BlackListViewModel;
                    if (vm != null)
                    {
                        vm.RefreshCommand.Execute(null);
                    }
                };

            _newWeiboButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_NewWeibo.png", UriKind.Relative));
            _newWeiboButton.Text = TalnenexLanguages.NewTalnenex;
            _newWeiboButton.Click += (e1, e2) =>
            {
                ViewModelLocator.Instance.MainUserPageVM.SendWeiboCommand.Execute(null);
            };

            _searchButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_Search.png", UriKind.Relative));
            _searchButton.Text = TalnenexLanguages.Search;
            _searchButton.Click += (e1, e2) =>
            {
                ViewModelLocator.Instance.MainUserPageVM.SearchCommand.Execute(null);
            };

            // The invite item routes to the profile view model's command, unlike the other
            // actions, which use the main user page view model.
            _inviteFriendMenu = new ApplicationBarMenuItem(TalnenexLanguages.SMSInviteFriend);
            _inviteFriendMenu.Click += (e1, e2) =>
                {
                    ViewModelLocator.Instance.MyProfileVM.SmsInviteFriendCommand.Execute(null);
                };

            _settingsMenu = new ApplicationBarMenuItem(TalnenexLanguages.Settings);
            _settingsMenu.Click += (e1, e2) =>
            {
                ViewModelLocator.Instance.MainUserPageVM.ViewSettingCommand.Execute(null);
            };

            // add
            appbar.Buttons.Add(_refreshButton);
            appbar.Buttons.Add(_newWeiboButton);
            appbar.Buttons.Add(_searchButton);
            // Settings is added before invite, so it appears first in the menu even though it was
            // created second.
            appbar.MenuItems.Add(_settingsMenu);
            appbar.MenuItems.Add(_inviteFriendMenu);

            // Colors come from shared resource constants so this bar matches the other pages.
            appbar.BackgroundColor = ResourceConstants.AppbarColor;
            ApplicationBar.ForegroundColor = ResourceConstants.AppbarForeground;
        }

        #endregion
    }
}
