/*
 * Registration completion page. On load it focuses the nickname box with its text selected, and
 * its layout background switches between landscape and portrait brushes as the device turns. A
 * single save button runs the OK command of a lazily created CompleteRegistrationViewModel, and
 * the back key is routed through that view model's navigation service instead of the page's
 * default handling.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Languages;
using CyneRel.Common;
using CyneRel.ViewModel;
namespace CyneRel.View
{
    public partial class CompleteRegistrationView : PhoneApplicationPage
    {
        ApplicationBarIconButton _saveButton;
        public CompleteRegistrationView()
        {
            InitializeComponent();

            InitAppBar();
            Loaded += CompleteRegistrationView_Loaded;

            OrientationChanged += new EventHandler<OrientationChangedEventArgs>(CompleteRegistrationView_OrientationChanged);
        }
        /// <summary>
        /// Builds the view model with a root-frame navigation service the first time it is needed
        /// while DataContext is empty.
        /// </summary>
        public CompleteRegistrationViewModel VM
        {
            get
            {
                if (DataContext == null)
                {
                    DataContext = new CompleteRegistrationViewModel(new JalvabexUI.Sevices.ApplicationFrameNavigationService((Application.Current as App).RootFrame));
                }
                return DataContext as CompleteRegistrationViewModel;
            }
        }
        private void CompleteRegistrationView_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            // Switches on the page's Orientation property rather than the event argument; all
            // three landscape values share one brush and all three portrait values share the
            // other.
            switch (Orientation)
            {
                case PageOrientation.Landscape:
                case PageOrientation.LandscapeLeft:
                case PageOrientation.LandscapeRight:
                    {
                        LayoutRoot.Background = ResourceConstants.Background_Landscape;

                        break;

                    }
                case PageOrientation.Portrait:
                case PageOrientation.PortraitDown:
                case PageOrientation.PortraitUp:
                    {
                        LayoutRoot.Background = ResourceConstants.Background_Portrait;

                        break;

                    }
            }
        }

        void CompleteRegistrationView_Loaded(object sender, RoutedEventArgs e)
        {
            // Selecting the whole nickname lets the user replace a prefilled value just by typing.
            wtbkNickname.Focus();
            wtbkNickname.SelectAll();
        }

        private void InitAppBar()
        {
            // Reuses a bar that may already exist and clears its buttons and menu items first, so
            // calling this again does not add a second save button.
            if (ApplicationBar == null)
            {
                ApplicationBar = new ApplicationBar();
            }
            var appbar = ApplicationBar as ApplicationBar;
            appbar.Buttons.Clear();
            appbar.MenuItems.Clear();

            // 保存
            _saveButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_publish.png", UriKind.Relative));
            _saveButton.Text = TalnenexLanguages.Save;
            _saveButton.Click += _saveButton_Click;

            appbar.Buttons.Add(_saveButton);

            ApplicationBar.BackgroundColor = ResourceConstants.AppbarColor;
            ApplicationBar.ForegroundColor = ResourceConstants.AppbarForeground;
        }

        
        private void _saveButton_Click(object sender, EventArgs e)
        {
            VM.OKCommand.Execute(null);
        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            Utils.Logger.Info("From " + ToString() + " To " + e.Uri.ToString());
            base.OnNavigatedFrom(e);
        }
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            // Default back is cancelled; going back happens only when the frame has history,
            // otherwise the key press does nothing.
            e.Cancel = true;
            if (NavigationService.CanGoBack)
            {
                VM.NavigationService.GoBack();
            }
            base.OnBackKeyPress(e);
        }
    }
}
