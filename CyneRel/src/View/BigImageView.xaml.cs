/*
 * Shows one image full-screen with touch pan and pinch zoom, plus an app bar whose refresh and
 * save buttons forward to commands on a lazily created BigImageViewModel. Every gesture handler
 * writes the same values to two transforms, imgTransform and animateTransform, so the two stay in
 * step. HTML content arrives through the messenger under the "ViewBigImage" token. That token is
 * registered when the page is navigated to and unregistered when it is left. The content is
 * rendered in a web browser control that becomes visible once loading completes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using ImageTools.IO;
using System.ComponentModel;
using CyneRel.Common;
using ImageTools;
using Microsoft.Phone.Shell;
using Languages;
using System.Windows.Resources;
using JalvabexUI.Messaging;
using CyneRel.ViewModel;
namespace CyneRel.View
{
    /// <summary>
    /// 查看大图界面
    /// </summary>
    public partial class BigImageView : PhoneApplicationPage
    {
        ApplicationBarIconButton _refreshButton;
        ApplicationBarIconButton _saveButton;

        private const int maxTranslateX = 200;
        private const int maxTranslateY = 400;

        public BigImageView()
        {
            InitializeComponent();
            InitAppBar();
        }

        /// <summary>
        /// Creates the view model on first access when no DataContext is set, wiring it to a
        /// navigation service over the app's root frame; if DataContext holds some other type the
        /// cast yields null.
        /// </summary>
        public BigImageViewModel VM
        {
            get
            {
                if (DataContext == null)
                {
                    DataContext = new BigImageViewModel(new JalvabexUI.Sevices.ApplicationFrameNavigationService((Application.Current as App).RootFrame));
                }
                return DataContext as BigImageViewModel;
            }
        }

        private void InitAppBar()
        {
            ApplicationBar = new ApplicationBar();
            
            // 刷新
            _refreshButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_refresh.png", UriKind.Relative));
            _refreshButton.Text = TalnenexLanguages.Refresh;
            _refreshButton.Click += _refreshButton_Click;

            // 保存
            _saveButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_Save.png", UriKind.Relative));
            _saveButton.Text = TalnenexLanguages.Save;
            _saveButton.Click += _saveButton_Click;

            ApplicationBar.Buttons.Add(_refreshButton);
            ApplicationBar.Buttons.Add(_saveButton);
            ApplicationBar.BackgroundColor = ResourceConstants.AppbarColor;
            ApplicationBar.ForegroundColor = ResourceConstants.AppbarForeground;
            // Minimized mode keeps the bar collapsed to a thin strip until the user expands it.
            ApplicationBar.Mode = ApplicationBarMode.Minimized;
        }

       
        private void _saveButton_Click(object sender, EventArgs e)
        {
            VM.SaveCommand.Execute(null);
        }

        private void _refreshButton_Click(object sender, EventArgs e)
        {
            VM.RefreshCommand.Execute(null);
        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            Utils.Logger.Info("From " + ToString() + " To " + e.Uri.ToString());

            // Drops the image source on leaving so the page no longer holds the displayed picture.
            imgGif.Source = null;

            // Pairs with the registration in OnNavigatedTo, so messages sent while another page is
            // shown do not reach this one.
            Messenger.Default.Unregister<string>(this, "ViewBigImage");
            base.OnNavigatedFrom(e);
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            // The default back navigation is cancelled and replaced by going back through the view
            // model's navigation service, after which the view model's state is cleared; with no
            // page to go back to, the key press does nothing.
            e.Cancel = true;
            if (NavigationService.CanGoBack)
            {
                VM.NavigationService.GoBack();
                VM.Clear();
            }
            base.OnBackKeyPress(e);
        }

        //放大缩小
        private void GestureListener_DoubleTap(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
        {
            // Double tap resets both transforms to zero offset and scale 1, returning the image to
            // its original fit.
            imgTransform.TranslateX = imgTransform.TranslateY = 0;
            imgTransform.ScaleX = imgTransform.ScaleY = 1;

            animateTransform.TranslateX = animateTransform.TranslateY = 0;
            animateTransform.ScaleX = animateTransform.ScaleY = 1;
        }

        //拖动
        private void GestureListener_DragDelta(object sender, DragDeltaGestureEventArgs e)
        {
            double tempTranslateX = imgTransform.TranslateX + e.HorizontalChange;
            double tempScaleX = imgTransform.ScaleX;
            double maxTransitionX = 0;
            double maxTransitionY = 0;
            // Bounds come from imgJEP when it has been laid out with a height, otherwise from
            // imgGif. Half the scaled size is the limit: at scale 2 and width 480 the horizontal
            // offset must stay under 480. ScaleX serves both axes because pinching always sets X
            // and Y scale together.
            if (imgJEP.ActualHeight > 0)
            {
                maxTransitionX = tempScaleX * imgJEP.ActualWidth / 2;
                maxTransitionY = tempScaleX * imgJEP.ActualHeight / 2;
            }
            else
            {
                maxTransitionX = tempScaleX * imgGif.ActualWidth / 2;
                maxTransitionY = tempScaleX * imgGif.ActualHeight / 2;
            }            
            // A step that would reach or pass the limit is dropped entirely rather than clamped,
            // so the offset stays where it was.
            if (Math.Abs(tempTranslateX) < maxTransitionX)
            {
                imgTransform.TranslateX = tempTranslateX;
                animateTransform.TranslateX = tempTranslateX;
            }

            double tempTranslateY = imgTransform.TranslateY + e.VerticalChange;
            if (Math.Abs(tempTranslateY) < maxTransitionY)
            {
                imgTransform.TranslateY = tempTranslateY;
                animateTransform.TranslateY = tempTranslateY;
            }
        }

        private double _initialScale;

        private void GestureListener_PinchStarted(object sender, PinchStartedGestureEventArgs e)
        {
            // Stores the scale at pinch start because DistanceRatio in later events is measured
            // against the finger distance at the start of the pinch.
            _initialScale = imgTransform.ScaleX;
        }

        //缩放
        private void GestureListener_PinchDelta(object sender, PinchGestureEventArgs e)
        {
            double scale = _initialScale * e.DistanceRatio;
            // Scales of 1 or less are ignored, so pinching never shrinks the image below its
            // original size; a start of 2 with ratio 0.4 gives 0.8 and leaves the transforms
            // unchanged.
            if (scale > 1)
            {              
                    imgTransform.ScaleX = imgTransform.ScaleY = scale;
                    
                    animateTransform.ScaleX = animateTransform.ScaleY = scale;

                // While the fingers are closer than at the start, the current offsets are
                // multiplied by the ratio so the image drifts back toward the centre; offset 100
                // at ratio 0.75 becomes 75, and this repeats on every delta event.
                if (e.DistanceRatio < 1)
                {
                    imgTransform.TranslateX = imgTransform.TranslateX * e.DistanceRatio;
                    imgTransform.TranslateY = imgTransform.TranslateY * e.DistanceRatio;

                    animateTransform.TranslateX = animateTransform.TranslateX * e.DistanceRatio;
                    animateTransform.TranslateY = animateTransform.TranslateY * e.DistanceRatio;                    
                }
            }
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            // Each message string is loaded into the web browser as HTML; an
            // InvalidOperationException from the browser is swallowed, leaving the page as it was.
            // The LoadCompleted handler shows the browser only once the content has loaded.
            Messenger.Default.Register<string>(this, "ViewBigImage", p =>
            {
                try
                {
                    webBrowser.NavigateToString(p);
                    webBrowser.LoadCompleted += (s, arg) =>
                    {
                        webBrowser.Visibility = Visibility.Visible;
                    };
                }
                catch (InvalidOperationException)
                {
                }
            });            
            base.OnNavigatedTo(e);
        }
    }
}
