/*
 * Profile editing page with a single Save button in the application bar. The bar is built in the
 * constructor, and the view model is created on Loaded only when no DataContext is set yet. After
 * that the nickname box gets focus with its text selected. Enter in the nickname box moves focus
 * to the description box, and Save runs the view model's SaveCommand.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using JalvabexUI.Sevices;
using CyneRel.Common;
using CyneRel.ViewModel;

namespace CyneRel.View
{
    public partial class EditProfileView : PhoneApplicationPage
    {
        #region field

        /// <summary>
        /// Save button created in initAppBar; its Click runs the view model's save command.
        /// </summary>
        private ApplicationBarIconButton _saveButton;

        #endregion field

        public EditProfileViewModel VM
        {
            get
            {
                // Only casts DataContext and creates nothing, so it returns null until Loaded or
                // something else has set a matching DataContext.
                return DataContext as EditProfileViewModel;
            }
        }

        public EditProfileView()
        {
            InitializeComponent();

            this.initAppBar();

            this.Loaded += EditProfileView_Loaded;
            this.wtbNickname.KeyUp += wtbNickname_KeyUp;
            this.OrientationChanged += EditProfileView_OrientationChanged;
        }

        #region event handler

        private void EditProfileView_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext == null)
            {
                // The view model gets a navigation service over the app's root frame, taken from
                // Application.Current cast to App.
                this.DataContext = new EditProfileViewModel(new ApplicationFrameNavigationService((Application.Current as App).RootFrame));
            }
            // Focus followed by SelectAll lets the user's first keystroke replace the current
            // nickname.
            this.wtbNickname.Focus();
            this.wtbNickname.SelectAll();
        }

        private void EditProfileView_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            switch (this.Orientation)
            {
                case PageOrientation.Landscape:
                case PageOrientation.LandscapeRight:
                case PageOrientation.LandscapeLeft:
                    this.LayoutRoot.Background = ResourceConstants.Background_Landscape;
                    break;

                case PageOrientation.PortraitDown:
                case PageOrientation.Portrait:
                case PageOrientation.PortraitUp:
                    this.LayoutRoot.Background = ResourceConstants.Background_Portrait;
                    break;
            }
        }

        private void wtbNickname_KeyUp(object sender, KeyEventArgs e)
        {
            // Enter does not submit the form; it only moves on to the description field.
            if (e.Key == Key.Enter)
            {
                this.wtbDesc.Focus();
            }
        }

        private void initAppBar()
        {
            // An existing bar is reused and its buttons and menu items are cleared, so calling
            // this again does not add a second Save button.
            if (this.ApplicationBar == null)
            {
                this.ApplicationBar = new ApplicationBar();
            }
            ApplicationBar appBar = this.ApplicationBar as ApplicationBar;
            appBar.Buttons.Clear();
            appBar.MenuItems.Clear();

            this._saveButton = new ApplicationBarIconButton(new System.Uri("/Skins/Image/Common/appbar_Save.png", System.UriKind.Relative));
            this._saveButton.Text = Languages.TalnenexLanguages.Save;
            this._saveButton.Click += this._saveButton_Click;
            this.ApplicationBar.Buttons.Add(this._saveButton);

            // appBar and this.ApplicationBar are the same object, so both colors land on one bar.
            appBar.BackgroundColor = ResourceConstants.AppbarColor;
            this.ApplicationBar.ForegroundColor = ResourceConstants.AppbarForeground;
        }

        private void _saveButton_Click(object sender, System.EventArgs e)
        {
            // Runs SaveCommand with a null parameter; this depends on VM being non-null, so it
            // depends on DataContext being set.
            this.VM.SaveCommand.Execute(null);
        }

        #endregion event handler
    }
}
