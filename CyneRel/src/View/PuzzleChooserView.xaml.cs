/*
 * Runs the puzzle chooser page: a pivot picks the puzzle layout and app bar buttons confirm or
 * cancel. The PuzzleChooserViewModel is created on the first Loaded event, so the OK button and
 * pivot sync depend on Loaded having run. The pivot's index is copied into the view model's
 * SelectedIndex, and OK asks the view model to build the puzzle.
 */
using System;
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
    public partial class PuzzleChooserView : PhoneApplicationPage
    {
        private ApplicationBarIconButton _okButton;

        private ApplicationBarIconButton _cancelButton;

        public PuzzleChooserView()
        {
            InitializeComponent();

            // The app bar is built now, but the view model is only attached in this handler.
            this.Loaded += PuzzleChooserView_Loaded;
            this.InitAppbar();

        }

        private void PuzzleChooserView_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext == null)
            {
                this.DataContext = new PuzzleChooserViewModel(new ApplicationFrameNavigationService((Application.Current as App).RootFrame));
            }
        }

        private void InitAppbar()
        {
            // An app bar that already exists is reused, and the buttons are added to it.
            if (this.ApplicationBar == null)
                ApplicationBar = new ApplicationBar();

            _okButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_publish.png", UriKind.Relative));
            _okButton.Text = Languages.TalnenexLanguages.OK;
            _okButton.Click += new EventHandler(_okButton_Click);

            _cancelButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_cancel.png", UriKind.Relative));
            _cancelButton.Text = Languages.TalnenexLanguages.Cancel;
            _cancelButton.Click += (e1, e2) =>
            {
                // Going back only when the journal allows it means cancel does nothing if this is
                // the first page.
                if (NavigationService.CanGoBack)
                    NavigationService.GoBack();

            };
            ApplicationBar.Buttons.Add(_okButton);
            ApplicationBar.Buttons.Add(_cancelButton);
            ApplicationBar.BackgroundColor = ResourceConstants.AppbarColor;
            ApplicationBar.ForegroundColor = ResourceConstants.AppbarForeground;
        }

        /// <summary>
        /// Building the puzzle is left to the view model, which uses its current SelectedIndex.
        /// </summary>
        void _okButton_Click(object sender, EventArgs e)
        {
            var vm = this.DataContext as PuzzleChooserViewModel;
            vm.DoPuzzle();
        }

        private void Pivot_LoadedPivotItem(object sender, PivotItemEventArgs e)
        {
            var vm = this.DataContext as PuzzleChooserViewModel;
            // The index is written only when it differs, so loading the same item again does not
            // reassign it.
            if (vm != null && vm.SelectedIndex != pivot.SelectedIndex)
            {
                vm.SelectedIndex = pivot.SelectedIndex;
            }
        }
    }
}
