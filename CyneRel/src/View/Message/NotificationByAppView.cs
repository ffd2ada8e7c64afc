/*
 * Code-behind for a phone page that lists app notifications in a single list. The constructor
 * loads the XAML and subscribes to Loaded. The first Loaded builds the application bar and
 * registers for "ScrollToTop", which scrolls the notification list. Refresh runs the generic
 * AppNotice view model held in DataContext and jumps to the top. Send, search, settings and
 * profile go to MainUserPageVM commands. Every back press unregisters the message before the base
 * handling runs.
 */
namespace CyneRel.View.Message
{
    using Languages;
    using Microsoft.Phone.Controls;
    using Microsoft.Phone.Shell;
    using JalvabexUI.Messaging;
    using CyneRel.Common;
    using CyneRel.Model;
    using CyneRel.ViewModel;
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;
    using TalbeVo.Model.JObjectDefine;

    public class NotificationByAppView : PhoneApplicationPage
    {
        /// <summary>
        /// App bar controls stay null until InitAppBar runs from the first Loaded.
        /// </summary>
        private ApplicationBarIconButton _refreshButton;

        private ApplicationBarIconButton _sendButton;

        private ApplicationBarIconButton _searchButton;

        private ApplicationBarMenuItem _settingsMenu;

        private ApplicationBarMenuItem _myProfileMenu;

        internal PhoneApplicationPage layoutPage;

        internal Grid LayoutRoot;

        internal ListBox lbxNotification;

        internal Button btnBackTop;

        /// <summary>
        /// Set on the first InitializeComponent call, so later calls do nothing.
        /// </summary>
        private bool _contentLoaded;

        public NotificationByAppView()
        {
            this.InitializeComponent();
            // The handler detaches itself on its first run, so the app bar and subscription are
            // created once.
            this.Loaded += new RoutedEventHandler(this.NotificationView_Loaded);
        }

        private void InitAppBar()
        {
            base.ApplicationBar = new ApplicationBar();
            this._refreshButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_refresh.png",
                UriKind.Relative));
            this._refreshButton.Text = TalnenexLanguages.Refresh;
            this._refreshButton.Click += new EventHandler(this.appbar_btnRefresh_Click);
            this._sendButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_NewWeibo.png",
                UriKind.Relative));
            this._sendButton.Text = TalnenexLanguages.NewTalnenex;
            this._sendButton.Click += new EventHandler(this.appbar_btnSendWeibo_Click);
            this._searchButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_Search.png",
                UriKind.Relative));
            this._searchButton.Text = TalnenexLanguages.Search;
            this._searchButton.Click += new EventHandler(this.appbar_btnSearch_Click);
            this._settingsMenu = new ApplicationBarMenuItem(TalnenexLanguages.Settings);
            this._settingsMenu.Click += new EventHandler(this.menu_Setting_Click);
            this._myProfileMenu = new ApplicationBarMenuItem(TalnenexLanguages.MyProfile);
            this._myProfileMenu.Click += new EventHandler(this._myProfileMenu_Click);
            base.ApplicationBar.Buttons.Add(this._refreshButton);
            base.ApplicationBar.Buttons.Add(this._sendButton);
            base.ApplicationBar.Buttons.Add(this._searchButton);
            base.ApplicationBar.MenuItems.Add(this._settingsMenu);
            base.ApplicationBar.MenuItems.Add(this._myProfileMenu);
            base.ApplicationBar.BackgroundColor = ResourceConstants.AppbarColor;
            base.ApplicationBar.ForegroundColor = ResourceConstants.AppbarForeground;
        }

        private void _myProfileMenu_Click(object sender, EventArgs e)
        {
            ViewModelLocator.Instance.MainUserPageVM.ViewProfileCommand.Execute(UserAccount.CurrentUser.User);
        }

        private void appbar_btnRefresh_Click(object sender, EventArgs e)
        {
            // Precondition: DataContext must be a GenericViewModel of AppNotice and AppNoticeList
            // with exactly these type arguments. Any other type gives null from the as-cast, and
            // the next line dereferences it.
            GenericViewModel<AppNotice, AppNoticeList> viewModel = base.DataContext as
                GenericViewModel<AppNotice, AppNoticeList>;
            viewModel.RefreshCommand.Execute(null);
            // The view jumps to the top right after the refresh command is issued.
            this.lbxNotification.ScrollToTop();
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

        private void NotificationView_Loaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= new RoutedEventHandler(this.NotificationView_Loaded);
            this.InitAppBar();
            // The payload is unused. With a single list, every ScrollToTop message scrolls
            // lbxNotification.
            Messenger.Default.Register<bool>(this, "ScrollToTop", delegate (bool p)
            {
                this.lbxNotification.ScrollToTop();
            });
        }

        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            // This page has no overlay or menu check, so the subscription is always removed when
            // back is pressed.
            Messenger.Default.Unregister<bool>(this, "ScrollToTop");
            base.OnBackKeyPress(e);
        }

        /// <summary>
        /// Loads NotificationByAppView.xaml into this page and binds the named elements to the
        /// internal fields.
        /// </summary>
        [DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (!this._contentLoaded)
            {
                this._contentLoaded = true;
                Application.LoadComponent(this, new Uri("/CyneRel;component/View/Message/NotificationByAppView.xaml",
                    UriKind.Relative));
                this.layoutPage = (this.FindName("layoutPage") as PhoneApplicationPage);
                this.LayoutRoot = (this.FindName("LayoutRoot") as Grid);
                this.lbxNotification = (this.FindName("lbxNotification") as ListBox);
                this.btnBackTop = (this.FindName("btnBackTop") as Button);
            }
        }
    }
}
