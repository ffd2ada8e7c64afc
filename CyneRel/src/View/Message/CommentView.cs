/*
 * Code-behind for a phone page that shows two comment lists in a pivot, one list per pivot item.
 * The constructor loads the XAML and hooks Loaded, and the first Loaded builds the application bar
 * and subscribes to the "ScrollToTop" message. That message scrolls the list of the selected pivot
 * item. App bar items forward to commands on the shared MainUserPageVM, except refresh, which uses
 * the page's CommentsViewModel from DataContext. Back first closes an open middle image overlay;
 * otherwise it drops the subscription and lets navigation go on.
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

    public class CommentView : PhoneApplicationPage
    {
        /// <summary>
        /// App bar controls are created in InitAppBar on the first Loaded and stay null until then.
        /// </summary>
        private ApplicationBarIconButton _refreshButton;

        private ApplicationBarIconButton _sendButton;

        private ApplicationBarIconButton _searchButton;

        private ApplicationBarMenuItem _settingsMenu;

        private ApplicationBarMenuItem _myProfileMenu;

        internal PhoneApplicationPage layoutPage;

        internal Grid LayoutRoot;

        internal global::Microsoft.Phone.Controls.Pivot mainPivot;

        internal ListBox lbxCommentsToMe;

        internal ListBox lbxCommentsByMe;

        internal Button btnBackTop;

        /// <summary>
        /// Guards InitializeComponent so the XAML is loaded into this page only once.
        /// </summary>
        private bool _contentLoaded;

        public CommentView()
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(this.CommentView_Loaded);
        }

        private void CommentView_Loaded(object sender, RoutedEventArgs e)
        {
            // Detaching first means the app bar is built and the message is subscribed only once,
            // even if Loaded fires again when the page re-enters the visual tree.
            this.Loaded -= new RoutedEventHandler(this.CommentView_Loaded);
            this.InitAppBar();
            // The bool payload is ignored, so only the token matters. Index 0 scrolls the
            // comments-to-me list, index 1 scrolls the comments-by-me list, and any other index
            // does nothing.
            Messenger.Default.Register<bool>(this, "ScrollToTop", delegate (bool p)
            {
                if (this.mainPivot.SelectedIndex == 0)
                {
                    this.lbxCommentsToMe.ScrollToTop();
                }
                else if (this.mainPivot.SelectedIndex == 1)
                {
                    this.lbxCommentsByMe.ScrollToTop();
                }
            });
        }

        private void InitAppBar()
        {
            // A new ApplicationBar replaces any earlier one. Buttons show in the order they are
            // added below: refresh, send, search.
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
            // Precondition: DataContext must hold a CommentsViewModel, because the as-cast result
            // is used without a null check. Unlike the other handlers, this refresh does not
            // scroll a list.
            CommentsViewModel viewModel = base.DataContext as CommentsViewModel;
            viewModel.RefreshCommand.Execute(null);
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

        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            // While the overlay is open, back only closes it and cancels navigation, so the page
            // stays and keeps its subscription.
            if (ViewModelLocator.Instance.MiddleImageVM.IsOpen)
            {
                ViewModelLocator.Instance.MiddleImageVM.Close();
                e.Cancel = true;
            }
            else
            {
                // Unregistering before leaving means later ScrollToTop messages no longer reach
                // this page's lists.
                Messenger.Default.Unregister<bool>(this, "ScrollToTop");
                base.OnBackKeyPress(e);
            }
        }

        /// <summary>
        /// Loads CommentView.xaml into this instance and binds named elements to the internal
        /// fields. A name missing from the XAML leaves its field null because of the as-cast.
        /// </summary>
        [DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (!this._contentLoaded)
            {
                this._contentLoaded = true;
                Application.LoadComponent(this, new Uri("/CyneRel;component/View/Message/CommentView.xaml",
                    UriKind.Relative));
                this.layoutPage = (this.FindName("layoutPage") as PhoneApplicationPage);
                this.LayoutRoot = (this.FindName("LayoutRoot") as Grid);
                this.mainPivot = (this.FindName("mainPivot") as global::Microsoft.Phone.Controls.Pivot);
                this.lbxCommentsToMe = (this.FindName("lbxCommentsToMe") as ListBox);
                this.lbxCommentsByMe = (this.FindName("lbxCommentsByMe") as ListBox);
                this.btnBackTop = (this.FindName("btnBackTop") as Button);
            }
        }
    }
}
