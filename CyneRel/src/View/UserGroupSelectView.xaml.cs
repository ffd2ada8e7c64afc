/*
 * Page with one search button that opens the group search page in add-to-group mode. When the user
 * comes back and the search view model reports that a user was added, the page clears that flag
 * and goes back once more, so both pages close after a successful add.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using CyneRel.Common;
using CyneRel.ViewModel;

namespace CyneRel.View
{
    public partial class UserGroupSelectView : PhoneApplicationPage
    {
        /// <summary>
        /// Created and wired in initAppbar.
        /// </summary>
        ApplicationBarIconButton _searchButton;

        public UserGroupSelectView()
        {
            InitializeComponent();
            initAppbar();
        }

        private void initAppbar()
        {
            this.ApplicationBar = new ApplicationBar();
            _searchButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_Search.png", UriKind.Relative));
            _searchButton.Text = Languages.TalnenexLanguages.Search;
            _searchButton.Click += new EventHandler((e1, e2) =>
                {
                    // The flag is set before navigating so the search page is already in add mode
                    // when it loads.
                    ViewModelLocator.Instance.UserGroupSearchVM.IsAddToGroup = true;
                    this.NavigationService.Navigate(new Uri("/View/UserGroupSearchView.xaml", UriKind.Relative));
                });
            this.ApplicationBar.Buttons.Add(_searchButton);
            this.ApplicationBar.BackgroundColor = ResourceConstants.AppbarColor;
            this.ApplicationBar.ForegroundColor = ResourceConstants.AppbarForeground;
        }

        /// <summary>
        /// 添加后返回
        /// </summary>
        /// <param name="e"></param>
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            // The flag is cleared before going back, so arriving here again later does not trigger
            // another GoBack.
            if (ViewModelLocator.Instance.UserGroupSearchVM.IsAdded == true)
            {
                ViewModelLocator.Instance.UserGroupSearchVM.IsAdded = false;
                if (this.NavigationService.CanGoBack)
                {
                    this.NavigationService.GoBack();
                }
            }
            base.OnNavigatedTo(e);
        }
    }
}
