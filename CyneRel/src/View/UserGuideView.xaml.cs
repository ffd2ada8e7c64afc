/*
 * Shows the user guide page with a single Finish app-bar button, and creates its
 * UserGuideViewModel on Loaded if none is bound yet. Finish, the back key and the per-item follow
 * buttons all go to commands on that view model. Orientation changes resize the description panel
 * and swap the background.
 */
using System;
using System.Windows;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using JalvabexUI.Sevices;
using CyneRel.Common;
using CyneRel.Model;
using CyneRel.ViewModel;
using Languages;
using CyneRel.UserControls;
using System.ComponentModel;
using System.Windows.Controls;

namespace CyneRel.View
{
    public partial class UserGuideView : PhoneApplicationPage
    {
        private ApplicationBarIconButton _finishButton;

        public UserGuideView()
        {
            InitializeComponent();
            initAppbar();

            this.Loaded += new RoutedEventHandler(UserGuideView_Loaded);
            this.OrientationChanged += new EventHandler<OrientationChangedEventArgs>(UserGuideView_OrientationChanged);
        }

        void UserGuideView_Loaded(object sender, RoutedEventArgs e)
        {
            // The view model is created only when nothing is bound yet, so a later Loaded keeps
            // the existing one.
            if (this.DataContext == null)
            {
                this.DataContext = new UserGuideViewModel(new ApplicationFrameNavigationService((App.Current as App).RootFrame));
            }
        }

		/// <summary>
		/// 扩展视图模型
		/// </summary>
		public UserGuideViewModel VM
		{
			get
			{
				return this.DataContext as UserGuideViewModel;
			}
		}

        /// <summary>
        /// Landscape gives the description panel a height of 120 and portrait 150, each with its
        /// own background; any other orientation value changes nothing.
        /// </summary>
        private void UserGuideView_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            switch (this.Orientation)
            {
                case PageOrientation.LandscapeLeft:
                case PageOrientation.LandscapeRight:
                case PageOrientation.Landscape:
                    this.spDescription.Height = 120;
                    this.LayoutRoot.Background = ResourceConstants.Background_Landscape;
                    break;
                case PageOrientation.PortraitUp:
                case PageOrientation.PortraitDown:
                case PageOrientation.Portrait:
                    this.spDescription.Height = 150;
                    this.LayoutRoot.Background = ResourceConstants.Background_Portrait;
                    break;
                default:
                    break;
            }
        }

        private void initAppbar()
        {
            ApplicationBar = new ApplicationBar();
            _finishButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_publish.png", UriKind.Relative)) { Text = TalnenexLanguages.Finish };
            _finishButton.Click += new EventHandler(_finishButton_Click);
            ApplicationBar.Buttons.Add(_finishButton);

            //设置appbar颜色
            ApplicationBar.BackgroundColor = ResourceConstants.AppbarColor;
            ApplicationBar.ForegroundColor = ResourceConstants.AppbarForeground;
        }

        void _finishButton_Click(object sender, EventArgs e)
        {
            // Finish and the back key share FinishCommand, so both end the guide the same way.
            VM.FinishCommand.Execute(null);
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            // Back runs the finish command first and does not set Cancel, so the default back
            // navigation still goes ahead.
            VM.FinishCommand.Execute(null);
            base.OnBackKeyPress(e);
        }

        /// <summary>
        /// Follows the topic bound to the tapped button; a sender that is not a Button, or a
        /// DataContext that is not a RecommendTrend, is ignored.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button != null)
            {
                RecommendTrend item = button.DataContext as RecommendTrend;
                if (item != null)
                {
                    VM.FollowTopicCommand.Execute(item);
                }
            }
        }
    }
}
