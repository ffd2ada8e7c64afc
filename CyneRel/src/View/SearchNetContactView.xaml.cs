/*
 * Network contact search page. It creates its own view model on load when none was provided and
 * switches its background between landscape and portrait images as the orientation changes. It
 * logs each navigation away and handles Back by calling GoBack itself.
 */
using System;
using System.Windows;
using Microsoft.Phone.Controls;
using CyneRel.Common;
using CyneRel.ViewModel;
using JalvabexUI.Sevices;


namespace CyneRel.View
{
    public partial class SearchNetContactView : PhoneApplicationPage
    {
        public SearchNetContactView()
        {
            InitializeComponent();
            this.OrientationChanged += new EventHandler<OrientationChangedEventArgs>(SearchPanoramaView_OrientationChanged);
            this.Loaded += SearchNetContactView_Loaded;
        }

        void SearchNetContactView_Loaded(object sender, RoutedEventArgs e)
        {
            // An existing DataContext is kept; only a missing one is replaced by a view model
            // using the app's root frame.
            if (DataContext == null)
                DataContext = new SearchNetContactViewModel(new ApplicationFrameNavigationService((App.Current as App).RootFrame));
        }

        void SearchPanoramaView_OrientationChanged(object sender, OrientationChangedEventArgs e)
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
        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            // Records the destination URI of every navigation away from this page.
            Utils.Logger.Info("From " + ToString() + " To " + e.Uri);
            base.OnNavigatedFrom(e);
        }
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            // Default Back handling is cancelled first, and the page navigates back only when a
            // back entry exists. On the first page in the stack, Back therefore does nothing.
            e.Cancel = true;
            if (this.NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
            base.OnBackKeyPress(e);
        }
    }
}
