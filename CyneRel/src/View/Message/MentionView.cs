/*
 * Code-behind for a phone page with a pivot of two lists, mentions and comments. The constructor
 * loads the XAML and hooks Loaded. The first Loaded creates the application bar and subscribes to
 * "ScrollToTop", which scrolls the list of the selected pivot item. Refresh runs the
 * MentionViewModel found in DataContext, and the other app bar items run commands on
 * MainUserPageVM. An open middle image overlay intercepts the back key; otherwise the subscription
 * is removed before navigating away.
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

    public class MentionView : PhoneApplicationPage
    {
        private ApplicationBarIconButton _refreshButton;

        private ApplicationBarIconButton _sendButton;

        private ApplicationBarIconButton _searchButton;

        private ApplicationBarMenuItem _settingsMenu;

        private ApplicationBarMenuItem _myProfileMenu;

        internal PhoneApplicationPage layoutPage;

        internal Grid LayoutRoot;

        /// <summary>
        /// Its SelectedIndex picks which list the ScrollToTop handler scrolls.
        /// </summary>
        internal global::Microsoft.Phone.Controls.Pivot mainPivot;

        internal ListBox lbxMentions;

        internal ListBox lbxComments;

        internal Button btnBackTop;

        private bool _contentLoaded;

        public MentionView()
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(this.MentionView_Loaded);
        }

        private void MentionView_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing the handler before work makes setup run once per page instance, even when
            // Loaded is raised again.
            this.Loaded -= new RoutedEventHandler(this.MentionView_Loaded);
            this.InitAppBar();
            // Index 0 scrolls lbxMentions and index 1 scrolls lbxComments. Other indices are
            // ignored, and so is the bool payload.
            Messenger.Default.Register<bool>(this, "ScrollToTop", delegate (bool p)
            {
                if (this.mainPivot.SelectedIndex == 0)
                {
                    this.lbxMentions.ScrollToTop();
                }
                else if (this.mainPivot.SelectedIndex == 1)
                {
                    this.lbxComments.ScrollToTop();
                }
            });
        }

        private void InitAppBar()
        {
            // Replaces any existing app bar. Buttons appear as refresh, send, search, and the menu
            // as settings, then profile.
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
            // DataContext must be a MentionViewModel, because the cast result is dereferenced
            // without a check.
            MentionViewModel viewModel = base.DataContext as MentionViewModel;
            viewModel.RefreshCommand.Execute(null);
            // Always scrolls the mentions list, whatever pivot item is selected when refresh is
            // pressed.
            this.lbxMentions.ScrollToTop();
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
            // With the overlay open, the press only closes it and cancels navigation, so the
            // subscription stays.
            if (ViewModelLocator.Instance.MiddleImageVM.IsOpen)
            {
                ViewModelLocator.Instance.MiddleImageVM.Close();
                e.Cancel = true;
            }
            else
            {
                // Once unregistered, later ScrollToTop messages no longer scroll this page.
                Messenger.Default.Unregister<bool>(this, "ScrollToTop");
                base.OnBackKeyPress(e);
            }
        }

        /// <summary>
        /// Loads MentionView.xaml once, guarded by _contentLoaded, and fills the internal fields
        /// through FindName. A missing name yields null.
        /// </summary>
        [DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (!this._contentLoaded)
            {
                this._contentLoaded = true;
                Application.LoadComponent(this, new Uri("/CyneRel;component/View/Message/MentionView.xaml",
                    UriKind.Relative));
                this.layoutPage = (this.FindName("layoutPage") as PhoneApplicationPage);
                this.LayoutRoot = (this.FindName("LayoutRoot") as Grid);
                this.mainPivot = (this.FindName("mainPivot") as global::Microsoft.Phone.Controls.Pivot);
                this.lbxMentions = (this.FindName("lbxMentions") as ListBox);
                this.lbxComments = (this.FindName("lbxComments") as ListBox);
                this.btnBackTop = (this.FindName("btnBackTop") as Button);
            }
        }
    }
}
