/*
 * Extension method that navigates through a new ApplicationFrameNavigationService over the app's
 * root frame, passing a view-model factory; the receiving NavigationService is not used.
 */
using System;
using System.Windows.Navigation;
using JalvabexUI.Sevices;
using JalvabexUI.ViewModel;

namespace CyneRel
{
    public static class NavigationServiceHelper
    {
        public static void Navigate(this NavigationService service, Uri uri, Func<ViewModelBase> data)
        {
            var navigateService = new ApplicationFrameNavigationService((App.Current as App).RootFrame);
            navigateService.Navigate(uri, data);
        }
    }
}
