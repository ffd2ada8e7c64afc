/*
 * Contact picker page. Loaded creates the view model if needed and defers loading contacts to the
 * first layout pass, and the confirm and refresh app-bar buttons forward to view-model commands.
 * On each navigation to the page it listens for "ScrollToTop" and leaves at once if the
 * originating screen already has a selected user. Back closes the contact list's group view when
 * it is open; otherwise the page navigates back itself.
 */
using System;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using CyneRel.ViewModel;
using JalvabexUI.Sevices;
using Microsoft.Phone.Shell;
using CyneRel.Common;
using CyneRel.Model;
using JalvabexUI.Messaging;
using System.Windows.Controls;
using System.Windows.Input;


namespace CyneRel.View
{
    public partial class SearchContactView : PhoneApplicationPage
    {
        /// <summary>
        /// Set by GroupViewOpened and cleared by GroupViewClosing, so Back can close the group view
        /// instead of leaving the page.
        /// </summary>
        bool isGroupOpened;
        public SearchContactView()
        {
            InitializeComponent();
            wtbKeword.KeyUp+=new KeyEventHandler(wtbKeword_KeyUp);
            this.Loaded+=new RoutedEventHandler(SearchContactView_Loaded);
            this.OrientationChanged+=new EventHandler<OrientationChangedEventArgs>(SearchContactView_OrientationChanged);
            InitAppbar();
        }

        private void InitAppbar()
        {
            // A fresh bar replaces any existing one, so only these two buttons appear.
            this.ApplicationBar = new ApplicationBar();

            var confirmButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_loginConfirm.png", UriKind.Relative));
            confirmButton.Text = Languages.TalnenexLanguages.Confirm;
            // VM is read when the button is clicked, so the handler uses whichever view model
            // Loaded installed.
            confirmButton.Click += (s, e) => { VM.ConfirmCommand.Execute(null); };

            var update = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_refresh.png", UriKind.Relative));
            update.Text = Languages.TalnenexLanguages.Update;
            update.Click += new EventHandler(_refreshButton_Click);
            this.ApplicationBar.Buttons.Add(confirmButton);
            this.ApplicationBar.Buttons.Add(update);
            this.ApplicationBar.BackgroundColor = ResourceConstants.AppbarColor;
            this.ApplicationBar.ForegroundColor = ResourceConstants.AppbarForeground;
        }

        void _refreshButton_Click(object sender, EventArgs e)
        {
            VM.UpdateCommand.Execute(null);
        }

        public SearchContactViewModel VM
        {
            // Null when DataContext is unset or is not a SearchContactViewModel; OnNavigatedTo
            // returns early in that case.
            get { return this.DataContext as SearchContactViewModel; }
        }

        void SearchContactView_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            switch (base.Orientation)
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

        void SearchContactView_Loaded(object sender, RoutedEventArgs e)
        {
            // Detaching the handler limits this setup to the first Loaded, even if the page is
            // loaded again later.
            this.Loaded -= SearchContactView_Loaded;
            if (DataContext == null)
                DataContext = new SearchContactViewModel(new ApplicationFrameNavigationService((App.Current as App).RootFrame));
            // Contacts load on the first LayoutUpdated after Loaded. That handler removes itself,
            // so LoadContact runs only once.
            this.LayoutUpdated += SearchContactView_LayoutUpdated;
        }

        void SearchContactView_LayoutUpdated(object sender, EventArgs e)
        {
            this.LayoutUpdated -= SearchContactView_LayoutUpdated;
            VM.LoadContact();
        }

        void wtbKeword_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Enter moves focus off the keyword box to the search button.
                searchContactButton.Focus();
            }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            if (VM == null)
                return;
            // The bool payload is ignored; the handler scrolls the first ScrollViewer found inside
            // lls_contacts back to offset 0.
            Messenger.Default.Register<bool>(this, "ScrollToTop", (p) =>
            {
                var scrollViewer = FindVisualTreeHelper.FindChildOfType<ScrollViewer>(lls_contacts);
                if (scrollViewer != null)
                    scrollViewer.ScrollToVerticalOffset(0);
            });
            // The selected user is read from the send view model when the page was opened from
            // SendWeiboView, and from the direct-message view model otherwise. A non-empty value
            // makes the page go straight back.
            if(VM.FromViewTp==FromViewType.SendWeiboView)
            {
               if (!string.IsNullOrEmpty(ViewModelLocator.Instance.SendWeiBoViewModel.SelectAtUser))
                    if (NavigationService.CanGoBack)
                        NavigationService.GoBack();
            }
            else
            {
                   if (!string.IsNullOrEmpty(VM.DirectMessageVM.SelectAtUser))
                    if (NavigationService.CanGoBack)
                        NavigationService.GoBack();
            }
        }
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            // Default Back handling is always cancelled, so leaving happens only through the
            // explicit GoBack below.
            e.Cancel = true;
            if (isGroupOpened)
            {
                lls_contacts.CloseGroupView();
                return;
            }
            if (this.NavigationService.CanGoBack)
            {
                // The CanGoBack check uses the page's own service, but navigation goes through the
                // view model's service, which wraps the app's root frame.
                VM.NavigationService.GoBack();
            }
            base.OnBackKeyPress(e);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            Utils.Logger.Info("From "+ToString()+" To "+e.Uri);
            base.OnNavigatedFrom(e);
        }
       
        private void lls_contacts_GroupViewOpened(object sender, GroupViewOpenedEventArgs e)
        {
            isGroupOpened = true;
        }

        private void lls_contacts_GroupViewClosing(object sender, GroupViewClosingEventArgs e)
        {
            isGroupOpened = false;
        }

    }
}
