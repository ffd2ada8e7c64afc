/*
 * Builds the trend page's app bar with three buttons and two menu items, and applies messenger
 * visibility updates to myTopicText. Refresh reloads through the page's own DataContext view
 * model. The other buttons and menu items forward to shared view models from ViewModelLocator. The
 * visibility handler is registered per instance in the constructor and removed when the back key
 * leaves the page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using CyneRel.Common;
using Microsoft.Phone.Shell;
using JalvabexUI.Messaging;
using Languages;
using CyneRel.ViewModel;

namespace CyneRel.View
{
    public partial class MyTrendView : PhoneApplicationPage
    {
        /// <summary>
        /// The visibility registration is removed only in OnBackKeyPress.
        /// </summary>
        public MyTrendView()
        {
            InitializeComponent();
            InitAppbar();

            // Any Visibility sent with this token is written straight to myTopicText. The handler
            // uses a control that InitializeComponent has already set up, so it is registered
            // after that call.
            Messenger.Default.Register<Visibility>(this, "SearchView_MyTopicText_Visibility", new Action<Visibility>((p) =>
            {
                myTopicText.Visibility = p;
            }));
        }

        /// <summary>
        /// These fields are reassigned on each InitAppbar call and hold the items currently on the
        /// bar.
        /// </summary>
        Microsoft.Phone.Shell.ApplicationBarIconButton _refreshButton, _newWeiboButton, _searchButton;
        Microsoft.Phone.Shell.ApplicationBarMenuItem _settingsMenu, _inviteFriendMenu;
        private void InitAppbar()
        {
            // This always replaces whatever bar the page had, so each construction starts with
            // exactly three buttons and two menu items.
            this.ApplicationBar = new Microsoft.Phone.Shell.ApplicationBar();
            ApplicationBar appBar = this.ApplicationBar as ApplicationBar;
            _refreshButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_refresh.png", UriKind.Relative));
            _refreshButton.Text = TalnenexLanguages.Refresh;
            _refreshButton.Click += (e1, e2) =>
            {
                // Scrolls the topic list to the top before reloading. If DataContext is not a
                // MyTrendViewModel, only the scroll happens.
                ScrollViewer view = FindVisualTreeHelper.FindChildOfType<ScrollViewer>(lbxMyTopic);
                view.ScrollToVerticalOffset(0);
                var vm = this.DataContext as MyTrendViewModel;
                if (vm != null)
                {
                    vm.RefreshCommand.Execute(null);
                }
            };

            _newWeiboButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_NewWeibo.png", UriKind.Relative));
            _newWeiboButton.Text = TalnenexLanguages.NewTalnenex;
            _newWeiboButton.Click += (e1, e2) =>
            {
                // This command belongs to the shared MainUserPageVM, not this page's DataContext,
                // so it acts the same as the send buttons on the other pages.
                ViewModelLocator.Instance.MainUserPageVM.SendWeiboCommand.Execute(null);
            };

            _searchButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_Search.png", UriKind.Relative));
            _searchButton.Text = TalnenexLanguages.Search;
            _searchButton.Click += (e1, e2) =>
            {
                ViewModelLocator.Instance.MainUserPageVM.SearchCommand.Execute(null);
            };

            _inviteFriendMenu = new ApplicationBarMenuItem(TalnenexLanguages.SMSInviteFriend);
            _inviteFriendMenu.Click += (e1, e2) =>
            {
                // Inviting goes through MyProfileVM's command even though this page has its own
                // view model.
                ViewModelLocator.Instance.MyProfileVM.SmsInviteFriendCommand.Execute(null);
            };

            _settingsMenu = new ApplicationBarMenuItem(TalnenexLanguages.Settings);
            _settingsMenu.Click += (e1, e2) =>
            {
                ViewModelLocator.Instance.MainUserPageVM.ViewSettingCommand.Execute(null);
            };

            // The order of the Add calls sets the left-to-right order of the buttons and the
            // top-to-bottom order of the menu items.
            appBar.Buttons.Add(_refreshButton);
            appBar.Buttons.Add(_newWeiboButton);
            appBar.Buttons.Add(_searchButton);
            appBar.MenuItems.Add(_settingsMenu);
            appBar.MenuItems.Add(_inviteFriendMenu);
            appBar.BackgroundColor = ResourceConstants.AppbarColor;
            this.ApplicationBar.ForegroundColor = ResourceConstants.AppbarForeground;

        }

        /// <summary>
        /// Unregistering here stops the messenger from setting myTopicText on a page that has been
        /// left with the back key.
        /// </summary>
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            Messenger.Default.Unregister<Visibility>(this, "SearchView_MyTopicText_Visibility");
            // e.Cancel is left unchanged here, so the back press still navigates away after the
            // unregistration.
            base.OnBackKeyPress(e);
        }
    }
}
