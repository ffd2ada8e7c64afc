/*
 * Code-behind for a profile page built on a pivot, whose application bar changes with the selected
 * section. The constructor builds the bar, subscribes to two messenger tokens, and hooks the
 * pivot, orientation and Loaded events. The selected pivot index is kept in the view model,
 * restored on Loaded and written back each time a pivot item loads. Bar buttons and menu items
 * hand their work to commands on view models from ViewModelLocator. On back, the page first closes
 * an open image view or context menu; otherwise it unregisters its messages, marks the index for
 * reset to 0 and navigates back itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using CyneRel.Common;
using JalvabexUI.Messaging;
using Microsoft.Phone.Shell;
using JalvabexUI.Sevices;
using Languages;

namespace CyneRel.View
{
    public partial class MyProfileView : PhoneApplicationPage
    {
        public MyProfileView()
        {
            InitializeComponent();
            // InitAppBar runs before RegisterMessage because the message handler inserts and
            // removes the _EditProfileButton instance that InitAppBar creates.
            InitAppBar();
            RegisterMessage();
            pivotProfile.LoadedPivotItem += new EventHandler<PivotItemEventArgs>(pivotProfile_LoadedPivotItem);
            this.OrientationChanged += new EventHandler<OrientationChangedEventArgs>(MyProfileView_OrientationChanged);
            this.Loaded += new RoutedEventHandler(MyProfileView_Loaded);
        }
        /// <summary>
        /// Lazily creates the view model when no DataContext is set, wiring it to a navigation
        /// service over the app's root frame. If DataContext holds another type, the as-cast yields
        /// null.
        /// </summary>
        public CyneRel.ViewModel.MyProfileViewModel VM
        {
            get
            {
                if (DataContext == null)
                {
                    DataContext = new ViewModel.MyProfileViewModel(new ApplicationFrameNavigationService((Application.Current as App).RootFrame));
                }
                return DataContext as CyneRel.ViewModel.MyProfileViewModel;
            }
        }

        private void RegisterMessage()
        {
            // Section index 0 shows the edit button and any other index hides it. Insert at
            // position 1 puts it back right after refresh, the same order InitAppBar uses. The
            // Contains checks stop a second copy from being added and skip removing a button that
            // is not there.
            Messenger.Default.Register<int>(this, "MyProfile_SelectIndex", (p) =>
           {
               if (ApplicationBar != null)
               {
                   if (p == 0)
                   {
                       if (!ApplicationBar.Buttons.Contains(_EditProfileButton))
                       {
                           ApplicationBar.Buttons.Insert(1, _EditProfileButton);
                       }
                   }
                   else
                   {
                       if (ApplicationBar.Buttons.Contains(_EditProfileButton))
                       {
                           ApplicationBar.Buttons.Remove(_EditProfileButton);
                       }
                   }
                   // The pivot selection only changes inside the ApplicationBar null check, so
                   // with no bar the message has no effect.
                   pivotProfile.SelectedIndex = p;
               }
           });

            Messenger.Default.Register<bool>(this, "AppbarVisible", (p) =>
            {
                if (ApplicationBar != null)
                {
                    // The payload is inverted: true hides the bar and false shows it.
                    ApplicationBar.IsVisible = !p;
                }
            });
        }

        void MyProfileView_Loaded(object sender, RoutedEventArgs e)
        {
            // Restores the section saved in the view model. For example, after swiping to index 2
            // and leaving, the page reopens on index 2 unless the back path has reset it to 0.
            pivotProfile.SelectedIndex = VM.MyProfileSelectIndex;
        }

        void pivotProfile_LoadedPivotItem(object sender, PivotItemEventArgs e)
        {
            // Saves the index each time a pivot item finishes loading, which keeps the view model
            // in step with swipes as well as with message-driven changes.
            VM.MyProfileSelectIndex = pivotProfile.SelectedIndex;
        }

        void MyProfileView_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            // Every landscape and portrait value maps to its own background; any other orientation
            // value leaves the background unchanged.
            switch (this.Orientation)
            {
                case PageOrientation.Landscape:
                case PageOrientation.LandscapeLeft:
                case PageOrientation.LandscapeRight:
                    LayoutRoot.Background = ResourceConstants.Background_Landscape;
                    break;
                case PageOrientation.Portrait:
                case PageOrientation.PortraitDown:
                case PageOrientation.PortraitUp:
                    LayoutRoot.Background = ResourceConstants.Background_Portrait;
                    break;
            }
        }
        /// <summary>
        /// These are kept as fields so that later calls reach the same button instances, above all
        /// the edit button, which the message handler adds and removes.
        /// </summary>
        Microsoft.Phone.Shell.ApplicationBarIconButton _refreshButton,
           _EditProfileButton;
        Microsoft.Phone.Shell.ApplicationBarMenuItem _settingsMenu;

        Microsoft.Phone.Shell.ApplicationBarIconButton _sendButton, _searchButton;
        Microsoft.Phone.Shell.ApplicationBarMenuItem _inviteFriendMenu;

        /// <summary>
        /// Reuses an existing bar but clears it first, so calling this again does not duplicate
        /// items. It then adds refresh, edit, send and search in that order, plus settings and
        /// invite menu items. The edit button starts visible, which matches section 0.
        /// </summary>
        private void InitAppBar()
        {
            if (this.ApplicationBar == null)
            {
                this.ApplicationBar = new ApplicationBar();
            }

            var appBar = ApplicationBar as ApplicationBar;
            appBar.Buttons.Clear();
            appBar.MenuItems.Clear();

            _refreshButton = new Microsoft.Phone.Shell.ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_refresh.png", UriKind.Relative));
            _refreshButton.Text = TalnenexLanguages.Refresh;
            _refreshButton.Click += _refreshButton_Click;

            _EditProfileButton = new Microsoft.Phone.Shell.ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_editProfile.png", UriKind.Relative));
            _EditProfileButton.Text = TalnenexLanguages.Edit;
            _EditProfileButton.Click += _EditProfileButton_Click;

            _settingsMenu = new Microsoft.Phone.Shell.ApplicationBarMenuItem(TalnenexLanguages.Settings);
            _settingsMenu.Click += _settingsMenu_Click;

            _sendButton = new Microsoft.Phone.Shell.ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_NewWeibo.png", UriKind.Relative));
            _sendButton.Text = TalnenexLanguages.NewTalnenex;
            _sendButton.Click += _sendButton_Click;

            _searchButton = new Microsoft.Phone.Shell.ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_Search.png", UriKind.Relative));
            _searchButton.Text = TalnenexLanguages.Search;
            _searchButton.Click += _searchButton_Click;

            this.ApplicationBar.Buttons.Add(_refreshButton);
            this.ApplicationBar.Buttons.Add(_EditProfileButton);
            this.ApplicationBar.Buttons.Add(_sendButton);
            this.ApplicationBar.Buttons.Add(_searchButton);

            _inviteFriendMenu = new ApplicationBarMenuItem(TalnenexLanguages.SMSInviteFriend);
            _inviteFriendMenu.Click += _inviteFriendMenu_Click;

            this.ApplicationBar.MenuItems.Add(_settingsMenu);
            this.ApplicationBar.MenuItems.Add(_inviteFriendMenu);
            appBar.BackgroundColor = ResourceConstants.AppbarColor;
            this.ApplicationBar.ForegroundColor = ResourceConstants.AppbarForeground;
        }

        void _inviteFriendMenu_Click(object sender, EventArgs e)
        {
            ViewModelLocator.Instance.MyProfileVM.SmsInviteFriendCommand.Execute(null);
        }

        void _EditProfileButton_Click(object sender, EventArgs e)
        {
            VM.EditProfileCommand.Execute(null);
        }

        void _searchButton_Click(object sender, EventArgs e)
        {
            ViewModelLocator.Instance.MainUserPageVM.SearchCommand.Execute(null);
        }

        void _sendButton_Click(object sender, EventArgs e)
        {
            ViewModelLocator.Instance.MainUserPageVM.SendWeiboCommand.Execute(null);
        }

        /// <summary>
        /// Scrolls the current section's list to the top, then runs the refresh command. The index
        /// is read from the locator's profile view model. For example, index 3 scrolls lbxFans.
        /// Indexes outside 0 to 4 skip scrolling and only refresh.
        /// </summary>
        void _refreshButton_Click(object sender, EventArgs e)
        {
            switch (ViewModelLocator.Instance.MyProfileVM.MyProfileSelectIndex)
            {
                case 0:
                    CyneRel.Common.FindVisualTreeHelper.FindChildOfType<ScrollViewer>(profilePivotItem).ScrollToVerticalOffset(0);
                    break;
                case 1:
                    CyneRel.Common.FindVisualTreeHelper.FindChildOfType<ScrollViewer>(lbxTimelines).ScrollToVerticalOffset(0);
                    break;
                case 2:
                    CyneRel.Common.FindVisualTreeHelper.FindChildOfType<ScrollViewer>(lbxFriends).ScrollToVerticalOffset(0);
                    break;
                case 3:
                    CyneRel.Common.FindVisualTreeHelper.FindChildOfType<ScrollViewer>(lbxFans).ScrollToVerticalOffset(0);
                    break;
                case 4:
                    CyneRel.Common.FindVisualTreeHelper.FindChildOfType<ScrollViewer>(lbxFavorites).ScrollToVerticalOffset(0);
                    break;
                default:
                    break;
            }
            ViewModelLocator.Instance.MyProfileVM.RefreshCommand.Execute(null);
        }

        void _settingsMenu_Click(object sender, EventArgs e)
        {
            ViewModelLocator.Instance.MainUserPageVM.ViewSettingCommand.Execute(null);
        }

        /// <summary>
        /// Only the back key sets this, so moving forward to another page keeps the selected
        /// section. Backing out resets it to 0 the next time the page is left.
        /// </summary>
        bool isBack = false;
        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            if (isBack)
            {
                ViewModelLocator.Instance.MyProfileVM.MyProfileSelectIndex = 0;
                isBack = false;
            }
            Utils.Logger.Info("OnNavigatingFrom Method:From:" + this.ToString() + " To:" + e.Uri.ToString());
            base.OnNavigatedFrom(e);
        }


        /// <summary>
        /// The checks run in order: an open image view is closed first, then an open context menu.
        /// Each of these cancels the back press so the page stays.
        /// </summary>
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            if (ViewModelLocator.Instance.MiddleImageVM.IsOpen)
            {
                ViewModelLocator.Instance.MiddleImageVM.Close();
                e.Cancel = true;
                return;
            }
            if (ViewModelLocator.Instance.MainUserPageVM.IsContextMenuOpen)
            {
                ViewModelLocator.Instance.MainUserPageVM.IsContextMenuOpen = false;
                e.Cancel = true;
                return;
            }
            isBack = true;
            Messenger.Default.Unregister<int>(this, "MyProfile_SelectIndex");
            Messenger.Default.Unregister<bool>(this, "AppbarVisible");
            // From here the default back navigation is always cancelled. Going back is done
            // through the view model's navigation service, and only when the frame has history.
            e.Cancel = true;
            if (NavigationService.CanGoBack)
            {
                ViewModelLocator.Instance.MyProfileVM.NavigationService.GoBack();
            }
            base.OnBackKeyPress(e);
        }
    }
}
