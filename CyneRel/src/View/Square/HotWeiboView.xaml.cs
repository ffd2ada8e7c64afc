/*
 * Builds this page's application bar in code and routes its buttons to view models. The
 * constructor loads the markup, then runs InitAppbar, which creates three icon buttons and two
 * menu items. Refresh scrolls the page's own list to the top and runs the page view model's
 * RefreshCommand. Compose, search, profile and settings run commands on the shared MainUserPageVM.
 * The Back key first closes an open image viewer held by MiddleImageVM, and only otherwise leaves
 * the page.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using CyneRel.Common;
using CyneRel.ViewModel;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Languages;

namespace CyneRel.View.Square
{
    public partial class HotWeiboView : PhoneApplicationPage
    {
        public HotWeiboView()
        {
            InitializeComponent();
            // Assigning ApplicationBar here replaces any bar set by the markup loaded just before,
            // so the page shows the bar built in code.
            InitAppbar();
        }

        #region Appbar Button及Menu
        ApplicationBarIconButton _refreshButton;
        ApplicationBarIconButton _newWeiboButton;
        ApplicationBarIconButton _searchButton;
        ApplicationBarMenuItem _settingsMenu;
        ApplicationBarMenuItem _profileMenu;
        private void InitAppbar()
        {
            this.ApplicationBar = new ApplicationBar();
            // The property is typed as the IApplicationBar interface; the cast recovers the
            // instance created on the line above, so it is not null.
            var appBar = this.ApplicationBar as ApplicationBar;
            this._refreshButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_refresh.png", UriKind.Relative));
            this._refreshButton.Text = TalnenexLanguages.Refresh;
            // The handlers are lambdas that capture this page, so they read DataContext and the
            // list when clicked, not when the bar is built.
            this._refreshButton.Click += (e1, e2) =>
            {
                // The list is scrolled to the top before the refresh, so new items appear in view.
                var scrollViewer = FindVisualTreeHelper.FindChildOfType<ScrollViewer>(lbxHotRepost);
                scrollViewer.ScrollToVerticalOffset(0);
                // The refresh runs only when the DataContext is a HotWeiboViewModel.
                var datainfo = DataContext as HotWeiboViewModel;
                if (null != datainfo)
                {
                    datainfo.RefreshCommand.Execute(null);
                }
            };

            this._newWeiboButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_NewWeibo.png", UriKind.Relative));
            this._newWeiboButton.Text = TalnenexLanguages.NewTalnenex;
            this._newWeiboButton.Click += (e1, e2) =>
            {
                // Compose, search, profile and settings go through MainUserPageVM commands shared
                // with the main page.
                ViewModelLocator.Instance.MainUserPageVM.SendWeiboCommand.Execute(null);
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

            // Buttons and menu items appear in the order they are added.
            appBar.Buttons.Add(this._refreshButton);
            appBar.Buttons.Add(this._newWeiboButton);
            appBar.Buttons.Add(this._searchButton);

            // Menu items also show in Add order: settings first, then profile.
            appBar.MenuItems.Add(this._settingsMenu);
            appBar.MenuItems.Add(this._profileMenu);
            appBar.BackgroundColor = ResourceConstants.AppbarColor;

            // The foreground is set through the page property rather than appBar, but both refer
            // to the same bar object.
            this.ApplicationBar.ForegroundColor = ResourceConstants.AppbarForeground;
        }
        #endregion

        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            // While the image viewer is open, Back only closes it and the page stays.
            if (ViewModelLocator.Instance.MiddleImageVM.IsOpen)
            {
                ViewModelLocator.Instance.MiddleImageVM.Close();
                e.Cancel = true;
                return;
            }
            // When no viewer is open, e.Cancel stays at its default of false, so the frame
            // performs the normal back navigation.
            base.OnBackKeyPress(e);
        }
    }
}
