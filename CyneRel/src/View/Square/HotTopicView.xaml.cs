/*
 * Code-behind for the hot-topic page; it builds the application bar in code and shows or hides the
 * hot-topic text when the messenger asks. Refresh scrolls the list to the top and runs the view
 * model's refresh command. New post, search, profile and settings are forwarded to the shared main
 * user page view model. The messenger registration made in the constructor is dropped when the
 * page is left.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using CyneRel.Common;
using CyneRel.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Languages;
using JalvabexUI.Messaging;

namespace CyneRel.View.Square
{
    public partial class HotTopicView : PhoneApplicationPage
    {
        public HotTopicView()
        {
            InitializeComponent();
            InitAppbar();
            // Visibility messages sent with this token set the hot-topic text's visibility. The
            // registration is keyed by this page, so Unregister(this) can remove it.
            Messenger.Default.Register<Visibility>(this, "HotTopicView_HotTopicText_Visibility", (p) => this.hotTopicText.Visibility = p);
        }


        #region Appbar Button及Menu
        ApplicationBarIconButton _refreshButton;
        ApplicationBarIconButton _newWeiboButton;
        ApplicationBarIconButton _searchButton;
        ApplicationBarMenuItem _settingsMenu;
        ApplicationBarMenuItem _profileMenu;
        /// <summary>
        /// The bar's order follows the Add calls below, not the order of creation, so the settings
        /// menu item comes before profile.
        /// </summary>
        private void InitAppbar()
        {
            this.ApplicationBar = new ApplicationBar();
            var appBar = this.ApplicationBar as ApplicationBar;
            this._refreshButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_refresh.png", UriKind.Relative));
            this._refreshButton.Text = TalnenexLanguages.Refresh;
            this._refreshButton.Click += (e1, e2) =>
            {
                // Finds the ScrollViewer inside the list box so the scroll position can be reset
                // before the data reloads.
                var scrollViewer = FindVisualTreeHelper.FindChildOfType<ScrollViewer>(lbxHotTopic);
                scrollViewer.ScrollToVerticalOffset(0);
                // The data context is not set in this code. If it is not a HotTopicViewModel, the
                // refresh is skipped, but the scroll reset still happens.
                var datainfo = DataContext as HotTopicViewModel;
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
            appBar.Buttons.Add(this._newWeiboButton);
            appBar.Buttons.Add(this._searchButton);

            appBar.MenuItems.Add(this._settingsMenu);
            appBar.MenuItems.Add(this._profileMenu);
            appBar.BackgroundColor = ResourceConstants.AppbarColor;

            this.ApplicationBar.ForegroundColor = ResourceConstants.AppbarForeground;
        }
        #endregion

        /// <summary>
        /// Removes every registration this page holds on the default messenger before the base
        /// handling runs.
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            Messenger.Default.Unregister(this);
            base.OnNavigatedFrom(e);
        }
    }
}
