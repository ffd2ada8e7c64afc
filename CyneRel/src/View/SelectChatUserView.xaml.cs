/*
 * Shows a page for choosing a chat user. The view model is created lazily from the root frame on
 * first access. On arrival, the page registers a no-record visibility token and calls
 * SwitchAccount. On leaving, it drops every registration it holds.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using CyneRel.ViewModel;
using JalvabexUI.Messaging;
using System.Windows.Navigation;
using JalvabexUI.Sevices;

namespace CyneRel.View
{
    public partial class SelectChatUserView : PhoneApplicationPage
    {
        public SelectChatUserView()
        {
            InitializeComponent();
        }

        public SelectChatUserViewModel VM
        {
            get
            {
                // The first read of VM builds the view model, so OnNavigatedTo can rely on it.
                if (this.DataContext == null)
                {
                    this.DataContext = new SelectChatUserViewModel(new ApplicationFrameNavigationService(((App)Application.Current).RootFrame));
                }
                return this.DataContext as SelectChatUserViewModel;
            }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            Messenger.Default.Register<Visibility>(this, "SelectChat_IsNoRecord", p => tbk_noRecord.Visibility = p);
            VM.SwitchAccount();
            base.OnNavigatedTo(e);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // This removes all of this page's registrations, so the no-record handler stops
            // between visits.
            Messenger.Default.Unregister(this);
            base.OnNavigatedFrom(e);
        }
    }
}
