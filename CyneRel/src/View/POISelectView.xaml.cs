/*
 * Shows the POI selection page and binds it to a POISelectViewModel. The view model is created on
 * the first navigation to the page, with a navigation service over the app's root frame.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using JalvabexUI.Sevices;
using CyneRel.Common;
using CyneRel.ViewModel;

namespace CyneRel.View
{
    public partial class POISelectView : PhoneApplicationPage
    {
        public POISelectView()
        {
            InitializeComponent();
        }
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            // A DataContext that is already set is kept, so later navigations reuse the same view
            // model and its state.
            if (this.DataContext == null)
            {
                this.DataContext = new POISelectViewModel(new ApplicationFrameNavigationService((Application.Current as App).RootFrame));
            }
            base.OnNavigatedTo(e);
        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
        }
    }
}
