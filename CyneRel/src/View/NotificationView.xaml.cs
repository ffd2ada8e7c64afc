/*
 * Notification list page. Its first Loaded handler unhooks itself, builds the application bar and
 * subscribes to "ScrollToTop", so both happen once per page instance. Refresh treats the
 * DataContext as a generic view model of AppNotice and AppNoticeList, runs its refresh command and
 * scrolls the list to the top. The other buttons and menu items hand their work to commands on
 * shared view models from ViewModelLocator. On back, the page unregisters the ScrollToTop message
 * before the default handling.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using JalvabexUI.Messaging;
using CyneRel.ViewModel;
using TalbeVo.Model.JObjectDefine;
using Languages;
using CyneRel.Common;
using CyneRel.Model;

namespace CyneRel.View
{
    public partial class NotificationView : PhoneApplicationPage
    {
        public NotificationView()
        {
            InitializeComponent();

            this.Loaded += NotificationView_Loaded;
        }

        Microsoft.Phone.Shell.ApplicationBarIconButton _refreshButton, _sendButton, _searchButton;
        Microsoft.Phone.Shell.ApplicationBarMenuItem _settingsMenu, _myProfileMenu;

        void InitAppBar()
        {
            // Always replaces the bar with a new one. No clearing is needed because the Loaded
            // handler calls this only once.
            this.ApplicationBar = new ApplicationBar();

            _refreshButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_refresh.png", UriKind.Relative));
            _refreshButton.Text = TalnenexLanguages.Refresh;
            _refreshButton.Click += appbar_btnRefresh_Click;

            _sendButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_NewWeibo.png", UriKind.Relative));
            _sendButton.Text = TalnenexLanguages.NewTalnenex;
            _sendButton.Click += appbar_btnSendWeibo_Click;

            _searchButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_Search.png", UriKind.Relative));
            _searchButton.Text = TalnenexLanguages.Search;
            _searchButton.Click += appbar_btnSearch_Click;

            _settingsMenu = new ApplicationBarMenuItem(TalnenexLanguages.Settings);
            _settingsMenu.Click += menu_Setting_Click;

            _myProfileMenu = new ApplicationBarMenuItem(TalnenexLanguages.MyProfile);
            _myProfileMenu.Click += _myProfileMenu_Click;

            this.ApplicationBar.Buttons.Add(_refreshButton);
            this.ApplicationBar.Buttons.Add(_sendButton);
            this.ApplicationBar.Buttons.Add(_searchButton);

            this.ApplicationBar.MenuItems.Add(_settingsMenu);
            this.ApplicationBar.MenuItems.Add(_myProfileMenu);

            this.ApplicationBar.BackgroundColor = ResourceConstants.AppbarColor;
            this.ApplicationBar.ForegroundColor = ResourceConstants.AppbarForeground;
        }

        void _myProfileMenu_Click(object sender, EventArgs e)
        {
            // Passes the signed-in account's user, so the profile command opens the current user's
            // own profile.
            ViewModelLocator.Instance.MainUserPageVM.ViewProfileCommand.Execute(UserAccount.CurrentUser.User);
        }

        private void appbar_btnRefresh_Click(object sender, EventArgs e)
        {
            // An as-cast, so the command call depends on DataContext being exactly this generic
            // view model type.
            var vm = DataContext as GenericViewModel<AppNotice, AppNoticeList>;
            vm.RefreshCommand.Execute(null);
            lbxNotification.ScrollToTop();
        }

        private void appbar_btnSendWeibo_Click(object sender, EventArgs e)
        {
            ViewModelLocator.Instance.MainUserPageVM.SendWeiboCommand.Execute(null);
        }

        private void appbar_btnSearch_Click(object sender, EventArgs e)
        {
            ViewModelLocator.Instance.MainUserPageVM.SearchCommand.Execute(null);
        }

        private void menu_Setting_Click(object sender, EventArgs e)
        {
            ViewModelLocator.Instance.MainUserPageVM.ViewSettingCommand.Execute(null);
        }

        void NotificationView_Loaded(object sender, RoutedEventArgs e)
        {
            // Detaching first means later Loaded events, such as on returning to the page, do not
            // rebuild the bar or register the message a second time.
            this.Loaded -= NotificationView_Loaded;
            InitAppBar();
            // The bool payload is ignored; any message on this token scrolls the list to the top.
            Messenger.Default.Register<bool>(this, "ScrollToTop", new Action<bool>((p) =>
            {
                this.lbxNotification.ScrollToTop();
            }));
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            Messenger.Default.Unregister<bool>(this, "ScrollToTop");
            base.OnBackKeyPress(e);
        }
    }
}
