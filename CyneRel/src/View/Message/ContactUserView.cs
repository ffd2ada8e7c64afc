/*
 * Code-behind for a phone page that lists contacts and owns its ContactViewModel, creating one on
 * demand when nothing has set DataContext. On first Loaded it builds an app bar with refresh,
 * private-message and search buttons plus settings and profile menu items. It also subscribes to
 * "ScrollToTop" to scroll the contact list. The back key first closes an open context menu. With
 * an empty back stack it redirects to the main user view instead of leaving, and otherwise
 * unregisters the message and navigates back.
 */
namespace CyneRel.View.Message
{
    using Languages;
    using Microsoft.Phone.Controls;
    using Microsoft.Phone.Shell;
    using JalvabexUI.Messaging;
    using JalvabexUI.Sevices;
    using JalvabexUI.ViewModel;
    using CyneRel.Common;
    using CyneRel.Model;
    using CyneRel.ViewModel;
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;
    using System.Windows.Navigation;

    public class ContactUserView : PhoneApplicationPage
    {
        /// <summary>
        /// Cache for the Vm property; filled on first access.
        /// </summary>
        private ContactViewModel _Vm;

        private ApplicationBarIconButton _refreshButton;

        private ApplicationBarIconButton _searchButton;

        private ApplicationBarIconButton _chatButton;

        private ApplicationBarMenuItem _settingsMenu;

        private ApplicationBarMenuItem _myProfileMenu;

        internal PhoneApplicationPage pageLayout;

        internal Grid LayoutRoot;

        internal ListBox lbxContacts;

        internal Button btnBackTop;

        private bool _contentLoaded;

        public ContactUserView()
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(this.ContactUserView_Loaded);
        }

        /// <summary>
        /// Lazily resolves the view model. If DataContext is null, it sets a new ContactViewModel
        /// whose navigation service wraps the app's RootFrame. Any non-null DataContext is taken as
        /// is, and a value of another type yields null.
        /// </summary>
        public ContactViewModel Vm
        {
            get
            {
                if (this._Vm == null)
                {
                    if (base.DataContext == null)
                    {
                        base.DataContext = new ContactViewModel(new ApplicationFrameNavigationService((Application.Current as App).RootFrame));
                    }
                    this._Vm = (base.DataContext as ContactViewModel);
                }
                return this._Vm;
            }
        }

        private void ContactUserView_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing here keeps the app bar and the messenger registration from being set
            // up twice if Loaded fires again.
            this.Loaded -= new RoutedEventHandler(this.ContactUserView_Loaded);
            this.InitAppBar();
            Messenger.Default.Register<bool>(this, "ScrollToTop", delegate (bool p)
            {
                this.lbxContacts.ScrollToTop();
            });
        }

        private void InitAppBar()
        {
            base.ApplicationBar = new ApplicationBar();
            this._refreshButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_refresh.png",
                UriKind.Relative));
            this._refreshButton.Text = TalnenexLanguages.Refresh;
            this._refreshButton.Click += new EventHandler(this.appbar_btnRefresh_Click);
            this._searchButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_Search.png",
                UriKind.Relative));
            this._searchButton.Text = TalnenexLanguages.Search;
            this._searchButton.Click += new EventHandler(this.appbar_btnSearch_Click);
            this._chatButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_message.png",
                UriKind.Relative));
            this._chatButton.Text = TalnenexLanguages.PrivateMessage;
            // Opens the chat-user picker. The delegate given to NavigationServiceHelper builds a
            // SelectChatUserViewModel bound to MainUserPageVM's navigation service rather than
            // this page's own.
            this._chatButton.Click += delegate (object sender, EventArgs e)
            {
                NavigationServiceHelper.Navigate(base.NavigationService, new Uri("/View/SelectChatUserView.xaml",
                    UriKind.Relative), () => new SelectChatUserViewModel(ViewModelLocator.Instance.MainUserPageVM.NavigationService));
            };
            this._settingsMenu = new ApplicationBarMenuItem(TalnenexLanguages.Settings);
            this._settingsMenu.Click += new EventHandler(this.menu_Setting_Click);
            this._myProfileMenu = new ApplicationBarMenuItem(TalnenexLanguages.MyProfile);
            this._myProfileMenu.Click += new EventHandler(this._myProfileMenu_Click);
            // Add order sets the on-screen order, so the chat button sits between refresh and
            // search even though it was created last.
            base.ApplicationBar.Buttons.Add(this._refreshButton);
            base.ApplicationBar.Buttons.Add(this._chatButton);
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
            // Reads DataContext directly instead of through Vm, so it depends on DataContext
            // already holding a ContactViewModel. The list jumps to the top right after the
            // refresh command is issued.
            ContactViewModel viewModel = base.DataContext as ContactViewModel;
            viewModel.RefreshCommand.Execute(null);
            this.lbxContacts.ScrollToTop();
        }

        private void appbar_btnSearch_Click(object sender, EventArgs e)
        {
            ViewModelLocator.Instance.MainUserPageVM.SearchCommand.Execute(null);
        }

        private void menu_Setting_Click(object sender, EventArgs e)
        {
            ViewModelLocator.Instance.MainUserPageVM.ViewSettingCommand.Execute(null);
        }

        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            // An open context menu takes the back press: only the flag is cleared, and the base
            // handler is not called in this branch.
            if (this.Vm.IsContextMenuOpen)
            {
                this.Vm.IsContextMenuOpen = false;
            }
            else
            {
                // An empty journal means no page lies behind this one. For example, a count of 0
                // cancels the exit and opens MainUserView, while a count of 1 or more lets back
                // navigation continue.
                if (base.NavigationService.BackStack.Count<JournalEntry>() <= 0)
                {
                    e.Cancel = true;
                    base.NavigationService.Navigate(new Uri("/View/MainUserView.xaml",
                        UriKind.Relative));
                }
                else
                {
                    // Only the real back navigation drops the subscription. In the redirect branch
                    // the registration stays in place.
                    Messenger.Default.Unregister<bool>(this, "ScrollToTop");
                }
                base.OnBackKeyPress(e);
            }
        }

        /// <summary>
        /// Loads ContactUserView.xaml once and binds the named elements to the internal fields.
        /// </summary>
        [DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (!this._contentLoaded)
            {
                this._contentLoaded = true;
                Application.LoadComponent(this, new Uri("/CyneRel;component/View/Message/ContactUserView.xaml",
                    UriKind.Relative));
                this.pageLayout = (this.FindName("pageLayout") as PhoneApplicationPage);
                this.LayoutRoot = (this.FindName("LayoutRoot") as Grid);
                this.lbxContacts = (this.FindName("lbxContacts") as ListBox);
                this.btnBackTop = (this.FindName("btnBackTop") as Button);
            }
        }
    }
}
