/*
 * Fan search page. While it is the current page, "SearchFans_IsNoRecord" messages set the
 * visibility of its no-record text. When it navigates to the direct-message view, it prunes two
 * entries from the back stack.
 */
using System;
using System.Windows.Navigation;
using JalvabexUI.Messaging;
using System.Windows;

namespace CyneRel.View
{
    public partial class SearchFansView :Microsoft.Phone.Controls.PhoneApplicationPage
    {
        public SearchFansView()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            Messenger.Default.Register<Visibility>(this, "SearchFans_IsNoRecord", (p) =>
            {
                tbk_noRecord.Visibility = p;
            });
            base.OnNavigatedTo(e);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            if (e.Uri!=null&&e.Uri.ToString().Contains("/View/DirectMessageView.xaml"))
            {
                // Queued on the dispatcher so the two most recent back entries are removed after
                // navigation completes; any exception is logged rather than thrown.
                Deployment.Current.Dispatcher.BeginInvoke(()=>
                    {  
                        try
                        {
                            NavigationService.RemoveBackEntry();
                            NavigationService.RemoveBackEntry();
                        }
                        catch (Exception ex)
                        {
                            Utils.Logger.LogException(ex);
                        }
                    });
            }
            // Removes the registration made in OnNavigatedTo, so messages stop reaching this page
            // once it is no longer shown.
            Messenger.Default.Unregister(this);
            base.OnNavigatedFrom(e);
        }
    }
}
