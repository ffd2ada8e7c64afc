/*
 * Code-behind for the nearby-people page, which only builds its application bar in code. Refresh
 * scrolls the user list to the top and runs the view model's refresh command, and the
 * hide-position button asks the view model to hide the user's position. Both act only when the
 * data context is a NearByPersonViewModel. New post, search, profile and settings are forwarded to
 * the shared main user page view model.
 */
using System;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Languages;
using CyneRel.Common;
using CyneRel.ViewModel;
using ScrollViewer = System.Windows.Controls.ScrollViewer;

namespace CyneRel.View.Square
{
    public partial class NearByPersonView : PhoneApplicationPage
    {
        /// <summary>
        /// Unlike the hot-topic page, no messenger registration is made here, so there is nothing
        /// to unregister when the page is left.
        /// </summary>
        public NearByPersonView()
        {
            InitializeComponent();
            InitAppbar();
        }   

        #region Appbar Button及Menu
        ApplicationBarIconButton _refreshButton;
        ApplicationBarIconButton _isSharePositionButton;
        ApplicationBarIconButton _newWeiboButton;
        ApplicationBarIconButton _searchButton;
        ApplicationBarMenuItem _settingsMenu;
        ApplicationBarMenuItem _profileMenu;
        /// <summary>
        /// The bar shows four icon buttons in Add order: refresh, hide position, new post and
        /// search. The menu items are settings, then profile.
        /// </summary>
        private void InitAppbar()
        {
            this.ApplicationBar = new ApplicationBar();
            var appBar = this.ApplicationBar as ApplicationBar;
            this._refreshButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_refresh.png", UriKind.Relative));
            this._refreshButton.Text = TalnenexLanguages.Refresh;
            this._refreshButton.Click += (e1, e2) =>
            {
                // Resets the list's inner ScrollViewer to the top before reloading, so the
                // refreshed list starts at its first item.
                var scrollViewer = FindVisualTreeHelper.FindChildOfType<ScrollViewer>(lbxNearByUser);
                scrollViewer.ScrollToVerticalOffset(0);
                var datainfo = DataContext as NearByPersonViewModel;
                if (null != datainfo)
                {
                    datainfo.RefreshCommand.Execute(null);
                }
            };

            this._newWeiboButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_NewWeibo.png", UriKind.Relative));
            this._newWeiboButton.Text = TalnenexLanguages.NewTalnenex;
            this._newWeiboButton.Click += (e1, e2) =>
            {
                ViewModelLocator.Instance.MainUserPageVM.SendWeiboCommand.Execute(null);
            };

            // Only the icon and the hide-position label are set, and this code never changes
            // either of them after a click.
            this._isSharePositionButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_invisible.png", UriKind.Relative));
            this._isSharePositionButton.Text = TalnenexLanguages.HidePosition;
            this._isSharePositionButton.Click += (e1, e2) =>
            {
                // Uses the same data-context check as refresh; without the view model the click
                // does nothing.
                var datainfo = DataContext as NearByPersonViewModel;
                if (null != datainfo)
                {
                    datainfo.HidePosition();
                }
            };

            this._searchButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_Search.png", UriKind.Relative));
            this._searchButton.Text = TalnenexLanguages.Search;
            this._searchButton.Click += (e1, e2) =>
            {
                ViewModelLocator.Instance.MainUserPageVM.SearchCommand.Execute(null);
            };

            this._profileMenu = new ApplicationBarMenuItem(TalnenexLanguages.MyProfile);
            this._profileMenu.Click += (e1, e2) =>
            {
                ViewModelLocator.Instance.MainUserPageVM.ViewProfileCommand.Execute(null);
            };

            this._settingsMenu = new ApplicationBarMenuItem(TalnenexLanguages.Settings);
            this._settingsMenu.Click += (e1, e2) =>
            {
                ViewModelLocator.Instance.MainUserPageVM.ViewSettingCommand.Execute(null);
            };

            appBar.Buttons.Add(this._refreshButton);
            appBar.Buttons.Add(this._isSharePositionButton);
            appBar.Buttons.Add(this._newWeiboButton);
            appBar.Buttons.Add(this._searchButton);

            appBar.MenuItems.Add(this._settingsMenu);
            appBar.MenuItems.Add(this._profileMenu);
            // The colors come from the shared resource constants, the same ones the hot-topic
            // page's bar uses.
            appBar.BackgroundColor = ResourceConstants.AppbarColor;
            this.ApplicationBar.ForegroundColor = ResourceConstants.AppbarForeground;
        }
        #endregion
    }
}
