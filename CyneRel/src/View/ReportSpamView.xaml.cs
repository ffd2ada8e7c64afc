/*
 * Page for filing a spam report. Loaded creates the view model if none was supplied, and a single
 * OK app-bar button sends the report and returns to the previous page. On orientation change it
 * resizes the scroll area and swaps the background. Back first collapses an expanded list picker,
 * then asks the user to confirm before leaving.
 */
using System;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using CyneRel.Common;
using CyneRel.ViewModel;
using JalvabexUI.Sevices;
using Microsoft.Phone.Shell;
using System.Windows.Controls;


namespace CyneRel.View
{
    public partial class ReportSpamView : PhoneApplicationPage
    {
        private ApplicationBarIconButton _okButton;

        public ReportSpamView()
        {
            InitializeComponent();
            InitAppbar();
            Loaded += ReportSpamView_Loaded;
            this.OrientationChanged+=new EventHandler<OrientationChangedEventArgs>(ReportSpamView_OrientationChanged);
        }

        void ReportSpamView_Loaded(object sender, RoutedEventArgs e)
        {
            // An existing DataContext is kept; only a missing one is replaced with a new view
            // model bound to the app's root frame.
            if (this.DataContext==null)
                DataContext = new ReportSpamViewModel(new ApplicationFrameNavigationService((App.Current as App).RootFrame));
        }

        void ReportSpamView_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            switch (base.Orientation)
            {
                case PageOrientation.Landscape:
                case PageOrientation.LandscapeLeft:
                case PageOrientation.LandscapeRight:
                        // Landscape gets a wider, shorter scroll area (690 x 145) than portrait
                        // (460 x 212).
                        sv.Width = 690;
                        sv.Height = 145;
                        LayoutRoot.Background = ResourceConstants.Background_Landscape;
                    break;
                case PageOrientation.Portrait:
                case PageOrientation.PortraitDown:
                case PageOrientation.PortraitUp:
                        sv.Width = 460;
                        sv.Height = 212;
                        LayoutRoot.Background = ResourceConstants.Background_Portrait;
                    break;
            }
        }

        private void InitAppbar()
        {
            // An application bar that already exists is reused, so the OK button is added after
            // any buttons it already holds.
            if (this.ApplicationBar == null)
            {
                this.ApplicationBar = new ApplicationBar();
            }

            _okButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_publish.png", UriKind.Relative));
            _okButton.Text = Languages.TalnenexLanguages.OK;
            _okButton.Click += new EventHandler(_okButton_Click);

            this.ApplicationBar.Buttons.Add(_okButton);
            this.ApplicationBar.BackgroundColor = ResourceConstants.AppbarColor;
            this.ApplicationBar.ForegroundColor = ResourceConstants.AppbarForeground;
        }

        void _okButton_Click(object sender, EventArgs e)
        {
            var vm = this.DataContext as ReportSpamViewModel;
            // The report is sent before leaving. When there is no back entry, GoBack is skipped
            // and the user stays on this page.
            vm.SendReport();
            if(NavigationService.CanGoBack)
                NavigationService.GoBack();
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            // In Full mode the picker shows its full-screen selection list, so Back collapses it
            // to Normal and cancels page navigation.
            if (lp_spam.ListPickerMode == ListPickerMode.Full)
            {
                lp_spam.ListPickerMode = ListPickerMode.Normal;
                e.Cancel = true;
                return;
            }
            // Cancel in the dialog keeps the user here; OK falls through to the base handler and
            // leaves the page.
            if (MessageBox.Show(Languages.TalnenexLanguages.AbandonSend, Languages.TalnenexLanguages.Tip, MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
            {
                e.Cancel = true;
                return;
            }
            base.OnBackKeyPress(e);
        }

        private void tbxStatus_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Pushes each change into the bound source at once rather than waiting for focus loss,
            // so SendReport sees the current text.
            var exp=tbxStatus.GetBindingExpression(TextBox.TextProperty);
            if (exp != null)
                exp.UpdateSource();
        }
    }
}
