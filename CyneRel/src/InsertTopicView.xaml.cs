/*
 * Page where the user picks or types a topic: on load it asks its view model for hot topics if it
 * has none, and while the user types it swaps the default panel for the match panel and runs the
 * match command. The view model is created on first read of VM and stored as DataContext, so every
 * handler works on the same instance. When the text box gets focus while empty, it is filled with
 * a localized prompt. The TextChanged handler treats that prompt as no input.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using JalvabexUI.Sevices;
using CyneRel.Common;
using Languages;
using Utils;

namespace CyneRel
{
    public partial class InsertTopicView : PhoneApplicationPage
    {
        public InsertTopicView()
        {
            InitializeComponent();

            this.wtbTopic.GotFocus += wtbTopic_GotFocus;
            this.wtbTopic.TextChanged += wtbTopic_TextChanged;
            this.Loaded += InsertTopicView_Loaded;
            this.OrientationChanged += InsertTopicView_OrientationChanged;
        }

        public InsertTopicViewModel VM
        {
            get
            {
                if (this.DataContext == null)
                {
                    // The navigation service wraps the application's root frame, reached by
                    // casting Application.Current to App.
                    this.DataContext = new InsertTopicViewModel(new ApplicationFrameNavigationService((Application.Current as App).RootFrame));
                }
                return this.DataContext as InsertTopicViewModel;
            }
        }

        /// <summary>
        /// The three landscape values map to the landscape brush and the three portrait values to
        /// the portrait brush; any other orientation value leaves the background unchanged.
        /// </summary>
        void InsertTopicView_OrientationChanged(object sender, OrientationChangedEventArgs e)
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

        private void InsertTopicView_Loaded(object sender, RoutedEventArgs e)
        {
            // The short-circuit keeps Trends from being read when HotTopics is null; a page that
            // already holds trends does not fetch them again when Loaded fires.
            if (this.VM.HotTopics == null || this.VM.HotTopics.Trends.Count == 0)
            {
                this.VM.GetHotTopicsCommand.Execute(null);
            }
        }

        private void wtbTopic_GotFocus(object sender, RoutedEventArgs e)
        {
            // Setting Text here raises TextChanged, which returns early because the text equals
            // the prompt. SelectAll then lets the first keystroke replace the prompt.
            if (String.IsNullOrEmpty(this.wtbTopic.Text))
            {
                this.wtbTopic.Text = TalnenexLanguages.InsertCustomizedTopic;
                this.wtbTopic.SelectAll();
            }
        }

        private void wtbTopic_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The handler detaches itself on entry and reattaches on every exit path, so text
            // changes made while it runs do not re-enter it; a new return path that skips the
            // reattach stops all later typing from being handled. Example: typing "a" is neither
            // the prompt nor empty, so the match panel shows and MatchCommand runs; deleting back
            // to "" restores the default panel without matching.
            this.wtbTopic.TextChanged -= this.wtbTopic_TextChanged;
            if (this.wtbTopic.Text == TalnenexLanguages.InsertCustomizedTopic)
            {
                this.wtbTopic.TextChanged += this.wtbTopic_TextChanged;
                return;
            }
            if (String.IsNullOrEmpty(this.wtbTopic.Text))
            {
                this.RestoreVisibility();
                this.wtbTopic.TextChanged += this.wtbTopic_TextChanged;
                return;
            }
            this.ChangeVisibilty();
            this.VM.MatchCommand.Execute(null);
            this.wtbTopic.TextChanged += this.wtbTopic_TextChanged;
        }

        /// <summary>
        /// Hides the default panel and shows the match panel; each check skips the assignment when
        /// that panel is already in the wanted state.
        /// </summary>
        private void ChangeVisibilty()
        {
            if (svDefault.Visibility == Visibility.Visible)
            {
                svDefault.Visibility = Visibility.Collapsed;
            }
            if (svMatch.Visibility == Visibility.Collapsed)
            {
                svMatch.Visibility = Visibility.Visible;
            }
        }

        private void RestoreVisibility()
        {
            if (svDefault.Visibility == Visibility.Collapsed)
            {
                svDefault.Visibility = Visibility.Visible;
            }
            if (svMatch.Visibility == Visibility.Visible)
            {
                svMatch.Visibility = Visibility.Collapsed;
            }
        }

        #region override

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Records the page and target URI before the base navigation handling runs.
            Logger.Info("From " + this.ToString() + " To " + e.Uri.ToString());
            base.OnNavigatedFrom(e);
        }
        #endregion override
    }
}
