/*
 * Shows a chosen photo, lets the user rotate it in 90-degree steps, and hands the final angle to
 * the view model when the user confirms. The view model comes from the DataContext, which must be
 * set before the page loads. The page's Loaded handler shows VM.SelectedImage. A message
 * registered under "Applied_Effect" later swaps in VM.HandledImage. Rotation is only a visual
 * transform here; the angle is passed on at send time.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.ComponentModel;
using Microsoft.Phone.Shell;
using CyneRel.Common;
using CyneRel.ViewModel;
using JalvabexUI.Messaging;
using CyneRel.Filter;

namespace CyneRel.View
{
    public partial class PhotoEffectsView : PhoneApplicationPage
    {
        public PhotoEffectsViewModel VM { get { return this.DataContext as PhotoEffectsViewModel; } }

        /// <summary>
        /// Sum of every rotation step so far; it is never wrapped, so it can grow past ±360.
        /// </summary>
        private double initialAngle; // the total rotated angle

        /// <summary>
        /// initialAngle reduced modulo 360; it keeps the sign of initialAngle, so it ranges from
        /// -270 to 270.
        /// </summary>
        private int rotatedAngle; // the rotated angle from applying the rotate effect.

        /// <summary>
        /// Makes sure the first image is set only once, even if Loaded fires again.
        /// </summary>
        private bool _isLoaded;

        private ApplicationBarIconButton _sendButton;

        private ApplicationBarIconButton _rotateLeftButton;

        private ApplicationBarIconButton _rotateRightButton;

        private ApplicationBarIconButton _frameButton;

        // Constructor
        public PhotoEffectsView()
        {
            InitializeComponent();
            this.InitAppBar();

            // The bool payload is ignored; any such message just shows the view model's processed
            // image.
            Messenger.Default.Register<bool>(this, "Applied_Effect", (p) =>
            {
                this.ImgInput.Source = VM.HandledImage;
            });
            this.Loaded += PhotoEffectsView_Loaded;
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            // The registration made in the constructor is removed on this path, and the image
            // chosen on the posting view model is cleared.
            Messenger.Default.Unregister<bool>(this, "Applied_Effect");
            ViewModelLocator.Instance.SendWeiBoViewModel.ChoseImg = null;
            base.OnBackKeyPress(e);
        }

        void PhotoEffectsView_Loaded(object sender, RoutedEventArgs e)
        {
            // Without a view model there is nothing to show, so the page leaves at once.
            if (this.DataContext == null)
            {
                NavigationService.GoBack();
                return;
            }

            // Running InitImage again would put back SelectedImage over an image that an applied
            // effect had swapped in.
            if (!_isLoaded)
            {
                _isLoaded = true;
                this.InitImage();
            }
        }

        private void InitImage()
        {
            ImgInput.Source = VM.SelectedImage;
        }

        /// <summary>
        /// 构造应用程序bar和图标按钮
        /// </summary>
        private void InitAppBar()
        {
            ApplicationBar = new ApplicationBar();

            _sendButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_publish.png", UriKind.Relative));
            _sendButton.Text = Languages.TalnenexLanguages.OK;
            _sendButton.Click += (e1, e2) =>
            {
                // A negative angle becomes its positive match, e.g. three left turns give -270,
                // which is sent as 90.
                if (rotatedAngle < 0)
                    rotatedAngle = 360 + rotatedAngle;
                VM.SendPicutre(rotatedAngle);
            };

            _frameButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_repost.png", UriKind.Relative));
            _frameButton.Text = Languages.TalnenexLanguages.Frame;
            _frameButton.Click += _frameButton_Click;

            _rotateLeftButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_turnleft.png", UriKind.Relative));
            _rotateLeftButton.Text = Languages.TalnenexLanguages.RotateLeft;
            _rotateLeftButton.Click += (e1, e2) =>
            {
                ApplyRotateEffect(-90);

            };
            _rotateRightButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_turnright.png", UriKind.Relative));
            _rotateRightButton.Text = Languages.TalnenexLanguages.RotateRight;
            _rotateRightButton.Click += (e1, e2) =>
            {
                ApplyRotateEffect(90);

            };
            ApplicationBar.Buttons.Add(_sendButton);
            ApplicationBar.Buttons.Add(_rotateLeftButton);
            ApplicationBar.Buttons.Add(_rotateRightButton);
            ApplicationBar.BackgroundColor = ResourceConstants.AppbarColor;
            ApplicationBar.ForegroundColor = ResourceConstants.AppbarForeground;
        }
        private void _frameButton_Click(object sender, EventArgs e)
        {
           
        }

        private void ApplyRotateEffect(double angle)
        {
            initialAngle += angle;

            // Four right turns: 360 % 360 = 0. One left turn: -90 % 360 = -90 (later sent as 270).
            // C# % keeps the sign of the left operand.
            rotatedAngle = (int)(initialAngle % 360);

            rotateForm.Angle = rotatedAngle;

        }
    }
}
