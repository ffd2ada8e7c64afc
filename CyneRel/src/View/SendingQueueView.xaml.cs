/*
 * Shows the sending queue with an application bar whose button depends on the selected index: 0
 * shows send-all and 1 shows new-post. The bar is built in the constructor with only send-all.
 * RebuildAppBar then adjusts it on Loaded and whenever the SendingQueue_RebuildAppBar token
 * arrives, which is only while the page is navigated to. Orientation changes swap the page
 * background between its landscape and portrait brushes.
 */
#region

using System;
using Microsoft.Phone.Controls;
using CyneRel.Common;
using Microsoft.Phone.Shell;
using CyneRel.ViewModel;
using Languages;
using System.Windows.Navigation;
using JalvabexUI.Messaging;

#endregion

namespace CyneRel.View
{
    public partial class SendingQueueView : PhoneApplicationPage
    {
        public SendingQueueView()
        {
            InitializeComponent();

            initAppbar();
            this.OrientationChanged += SendingQueueView_OrientationChanged;
            this.Loaded += SendingQueueView_Loaded;
        }

        void SendingQueueView_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            RebuildAppBar(ViewModelLocator.Instance.SendingQueueVM.SelectIndex);
        }

        ApplicationBarIconButton _sendAllButton;
        ApplicationBarIconButton _sendButton;

        /// <summary>
        /// The Contains checks keep each button on the bar at most once, so repeated calls with the
        /// same index change nothing. Any index other than 0 or 1 leaves the bar as it is.
        /// </summary>
        private void RebuildAppBar(int index)
        {
            if (index == 0)
            {
                if (!this.ApplicationBar.Buttons.Contains(_sendAllButton))
                {
                    this.ApplicationBar.Buttons.Add(_sendAllButton);
                }
                if (this.ApplicationBar.Buttons.Contains(_sendButton))
                {
                    this.ApplicationBar.Buttons.Remove(_sendButton);
                }
            }
            else if (index == 1)
            {
                if (this.ApplicationBar.Buttons.Contains(_sendAllButton))
                {
                    this.ApplicationBar.Buttons.Remove(_sendAllButton);
                }
                if (!this.ApplicationBar.Buttons.Contains(_sendButton))
                {
                    this.ApplicationBar.Buttons.Add(_sendButton);
                }
            }
        }

        private void SendingQueueView_OrientationChanged(object sender, Microsoft.Phone.Controls.OrientationChangedEventArgs e)
        {
            // The combined Landscape and Portrait values are listed next to their specific
            // directions, so every orientation value sets a background.
            switch (Orientation)
            {
                case PageOrientation.Landscape:
                case PageOrientation.LandscapeLeft:
                case PageOrientation.LandscapeRight:
                    this.LayoutRoot.Background = ResourceConstants.Background_Landscape;
                    break;
                case PageOrientation.Portrait:
                case PageOrientation.PortraitDown:
                case PageOrientation.PortraitUp:
                    this.LayoutRoot.Background = ResourceConstants.Background_Portrait;
                    break;
            }
        }

        private void initAppbar()
        {
            // Only send-all is added here, and the new-post button waits for RebuildAppBar to
            // switch to index 1.
            this.ApplicationBar = new ApplicationBar();

            _sendAllButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_sendall.png", UriKind.Relative));
            _sendAllButton.Text = TalnenexLanguages.SendAll;
            _sendAllButton.Click += (e1, e2) =>
            {
                ViewModelLocator.Instance.SendingQueueVM.SendAllCommand.Execute(null);
            };

            _sendButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_NewTalnenex.png", UriKind.Relative));
            _sendButton.Text = TalnenexLanguages.NewTalnenex;
            _sendButton.Click += (e1, e2) =>
            {
                // This button runs the main user page's send command, not a command on the sending
                // queue's view model.
                ViewModelLocator.Instance.MainUserPageVM.SendWeiboCommand.Execute(null);
            };

            this.ApplicationBar.Buttons.Add(_sendAllButton);
            this.ApplicationBar.BackgroundColor = ResourceConstants.AppbarColor;
            this.ApplicationBar.ForegroundColor = ResourceConstants.AppbarForeground;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // The view model can ask for a rebuild through this token, but only between arrival
            // and departure, because OnNavigatedFrom unregisters it.
            Messenger.Default.Register<int>(this, "SendingQueue_RebuildAppBar", p => RebuildAppBar(p));
            base.OnNavigatedTo(e);
        }
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            Messenger.Default.Unregister<int>(this, "SendingQueue_RebuildAppBar");
            base.OnNavigatedFrom(e);
        }
    }
}
