/*
 * Code-behind for a page that builds its application bar in code and handles the back key. The
 * refresh button scrolls the lbxNearByWeibo list back to the top and then runs the refresh command
 * of the page's own view model. The other buttons and both menu items ignore that view model and
 * forward to commands on the shared MainUserPageVM from ViewModelLocator.Instance. Pressing back
 * closes the middle image viewer if it is open and otherwise leaves navigation to the base page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using CyneRel.Common;
using CyneRel.ViewModel;

namespace CyneRel.View.Square
{
    public partial class NearByWeiboView : PhoneApplicationPage
    {
        #region 按钮
        /// <summary>
        /// These fields hold the bar items created in InitAppbar; their click handlers are attached
        /// there rather than in XAML.
        /// </summary>
        ApplicationBarIconButton _refreshButton;        //刷新按钮
        ApplicationBarIconButton _newWeiboButton;       //发微薄按钮
        ApplicationBarIconButton _searchButton;         //搜索按钮

        ApplicationBarMenuItem _settingsMenu;           //设置菜单
        ApplicationBarMenuItem _profileMenu;            //个人资料菜单
        #endregion

        public NearByWeiboView()
        {
            InitializeComponent();
            InitAppbar();
        }

        /// <summary>
        /// 创建按钮
        /// </summary>
        private void InitAppbar()
        {
            // Assigning a new ApplicationBar replaces any bar the page already had, so this page's
            // bar is defined only here.
            this.ApplicationBar = new ApplicationBar();
            // The property is typed as IApplicationBar; the cast gives the concrete bar, and both
            // names refer to the same object.
            var bar = this.ApplicationBar as ApplicationBar;
            _refreshButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_refresh.png", UriKind.Relative));
            _refreshButton.Text = Languages.TalnenexLanguages.Refresh;
            _refreshButton.Click += new EventHandler((e1, e2) =>
            {
                // The ScrollViewer sits inside the list's template, so it is found by walking the
                // visual tree; resetting it to offset 0 puts the top of the list in view before
                // refreshing.
                ScrollViewer scrollViewer = FindVisualTreeHelper.FindChildOfType<ScrollViewer>(lbxNearByWeibo);
                scrollViewer.ScrollToVerticalOffset(0.0);
                // The as-cast yields null when the DataContext is not a NearByWeiboViewModel; the
                // refresh is then skipped, but the scroll has already happened.
                NearByWeiboViewModel VM = this.DataContext as NearByWeiboViewModel;
                if (VM != null)
                {
                    VM.RefreshCommand.Execute(null);
                }
            });

            _newWeiboButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_NewWeibo.png", UriKind.Relative));
            _newWeiboButton.Text = Languages.TalnenexLanguages.NewTalnenex;
            _newWeiboButton.Click += new EventHandler((e1, e2) =>
            {
                // Always uses the shared MainUserPageVM, with a null command parameter, so this
                // page and the other pages that do the same open the same compose flow.
                ViewModelLocator.Instance.MainUserPageVM.SendWeiboCommand.Execute(null);
            });

            _searchButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_Search.png", UriKind.Relative));
            _searchButton.Text = Languages.TalnenexLanguages.Search;
            _searchButton.Click += new EventHandler((e1, e2) =>
            {
                ViewModelLocator.Instance.MainUserPageVM.SearchCommand.Execute(null);
            });

            _profileMenu = new ApplicationBarMenuItem(Languages.TalnenexLanguages.MyProfile);
            _profileMenu.Click += new EventHandler((e1, e2) =>
            {
                ViewModelLocator.Instance.MainUserPageVM.ViewProfileCommand.Execute(null);
            });

            _settingsMenu = new ApplicationBarMenuItem(Languages.TalnenexLanguages.Settings);
            _settingsMenu.Click += new EventHandler((e1, e2) =>
            {
                ViewModelLocator.Instance.MainUserPageVM.ViewSettingCommand.Execute(null);
            });

            // The order of insertion sets the order on screen: refresh, new post, search; in the
            // menu, settings comes before profile even though profile is created first.
            bar.Buttons.Add(_refreshButton);
            bar.Buttons.Add(_newWeiboButton);
            bar.Buttons.Add(_searchButton);
            bar.MenuItems.Add(_settingsMenu);
            bar.MenuItems.Add(_profileMenu);

            bar.BackgroundColor = ResourceConstants.AppbarColor;
            this.ApplicationBar.ForegroundColor = ResourceConstants.AppbarForeground;
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            // While the image viewer is open, back only closes it and cancels the navigation, so
            // the user stays on this page.
            if (ViewModelLocator.Instance.MiddleImageVM.IsOpen == true)
            {
                ViewModelLocator.Instance.MiddleImageVM.Close();
                e.Cancel = true;
            }
            else
            {
                base.OnBackKeyPress(e);
            }
        }
    }
}
