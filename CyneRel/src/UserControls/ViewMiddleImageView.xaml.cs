/*
 * Shows an image dialog that grows out of a point on screen, lets the user pan and pinch-zoom the
 * image, and shrinks back toward that point when it closes. The constructor turns the view model's
 * origin position into a normalized RenderTransformOrigin. OnOpened then scales the dialog from
 * that pivot and binds the GIF source. Drag and pinch handlers move imgTransform and
 * animateTransform in lockstep. A tap either undoes the zoom or closes the dialog, and OnClosing
 * can defer the real close until a shrink storyboard finishes.
 */
using Microsoft.Phone.Controls;
using JalvabexUI.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using JalvabexUI.UserControls;

namespace CyneRel.UserControls
{
    public partial class ViewMiddleImageView : DialogBase
    {
        private const Int32 maxTranslateX = 200;
        private const Int32 maxTranslateY = 400;

        /// <summary>
        /// Scale captured when a pinch starts; PinchDelta multiplies it by the gesture's distance
        /// ratio, so each event sets the scale from the pinch's starting value rather than from the
        /// previous event's value.
        /// </summary>
        private Double _initialScale;

        public ViewMiddleImageView(DialogViewModelBase viewModel)
            : base(viewModel)
        {
            InitializeComponent();

            // Hidden until the grow-in storyboard started in OnOpened completes, which makes it
            // visible again.
            btnViewBigImage.Visibility = Visibility.Collapsed;

            // A fresh CompositeTransform is installed so both storyboards can resolve their
            // (UIElement.RenderTransform).(CompositeTransform.…) property paths against it.
            this.RenderTransform = new CompositeTransform();
            // OriginPosition is read through .Value below, so it has to be set before this dialog
            // is constructed.
            var center = ViewModelLocator.Instance.MiddleImageVM.OriginPosition;
            var rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
            var page = rootFrame.Content as PhoneApplicationPage;

            // Falls back to Portrait when the frame is not currently showing a
            // PhoneApplicationPage.
            var m_defaultOrientation = PageOrientation.Portrait;
            if (page != null)
            {
                m_defaultOrientation = page.Orientation;
            }

            Point x;
            Double xH, xW;

            var size = Application.Current.RootVisual.DesiredSize;
            xH = size.Height;
            xW = Application.Current.RootVisual.DesiredSize.Width;
            // Converts the origin from root-visual pixels into the 0..1 RenderTransformOrigin
            // range. For example, with a 480x800 root in Portrait, a center of (240, 200) gives
            // (0.5, 0.25). In LandscapeLeft the axes swap, so a center of (120, 400) gives
            // (400/800, 360/480) = (0.5, 0.75); any other orientation mirrors the other way.
            switch (m_defaultOrientation)
            {
                case PageOrientation.Portrait:
                case PageOrientation.PortraitDown:
                case PageOrientation.PortraitUp:
                    x = new Point(center.Value.X / xW, center.Value.Y / xH);
                    break;
                case PageOrientation.LandscapeLeft:
                    x = new Point(center.Value.Y / xH, (xW - center.Value.X) / xW);
                    break;
                default:
                    x = new Point((xH - center.Value.Y) / xH, center.Value.X / xW);
                    break;
            }
            // Makes the open and close scale animations pivot on the origin point instead of the
            // dialog's top-left corner.
            this.RenderTransformOrigin = x;

            // Marking every manipulation event handled stops the routed events from reaching
            // elements beneath the dialog while the user pans or pinches.
            this.ManipulationCompleted += ViewMiddleImageView_ManipulationCompleted;
            this.ManipulationStarted += ViewMiddleImageView_ManipulationStarted;
            this.ManipulationDelta += ViewMiddleImageView_ManipulationDelta;
        }

        private void ViewMiddleImageView_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            e.Handled = true;
        }

        private void ViewMiddleImageView_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            e.Handled = true;
        }

        private void ViewMiddleImageView_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            e.Handled = true;
        }

        protected override void OnTap(System.Windows.Input.GestureEventArgs e)
        {
            // Any translation or non-unit scale on either transform counts as zoomed; in that case
            // the tap only restores the image, and a second tap closes the dialog.
            if (imgTransform.TranslateX != 0 || imgTransform.TranslateY != 0 || imgTransform.ScaleX != 1 || imgTransform.ScaleY != 1 ||
                animateTransform.TranslateX != 0 || animateTransform.TranslateY != 0 || animateTransform.ScaleX != 1 || animateTransform.ScaleY != 1)
            {
                Reset();
            }
            else
            {
                ViewModelLocator.Instance.MiddleImageVM.Close();
            }
        }

        private void Reset()
        {
            // Both transforms are always written together so the image and its animated layer
            // never drift apart.
            imgTransform.TranslateX = imgTransform.TranslateY = 0;
            imgTransform.ScaleX = imgTransform.ScaleY = 1;
            animateTransform.TranslateX = animateTransform.TranslateY = 0;
            animateTransform.ScaleX = animateTransform.ScaleY = 1;
        }

        private void GestureListener_DragDelta(object sender, DragDeltaGestureEventArgs e)
        {
            // Each axis is clamped on its own, so a drag that would overshoot horizontally still
            // moves vertically. The limit is half the scaled image size: a 400-wide image at scale
            // 1.5 gives halfWidth 300, and a step from 290 by +20 to 310 is rejected, leaving
            // TranslateX at 290.
            var newTranslateX = imgTransform.TranslateX + e.HorizontalChange;
            var scale = imgTransform.ScaleX;

            var halfWidth = 0d;
            var halfHeight = 0d;
            // The JEP image is measured when it has been laid out; otherwise the GIF control
            // supplies the size. If both are zero, both limits are zero and no drag moves the
            // image.
            if (imgJEP.ActualHeight > 0)
            {
                halfWidth = scale * imgJEP.ActualWidth / 2;
                halfHeight = scale * imgJEP.ActualHeight / 2;
            }
            else
            {
                halfWidth = scale * imgGif.ActualWidth / 2;
                halfHeight = scale * imgGif.ActualHeight / 2;
            }
            if (Math.Abs(newTranslateX) < halfWidth)
            {
                imgTransform.TranslateX = newTranslateX;
                animateTransform.TranslateX = newTranslateX;
            }

            var newTranslateY = imgTransform.TranslateY + e.VerticalChange;
            if (Math.Abs(newTranslateY) < halfHeight)
            {
                imgTransform.TranslateY = newTranslateY;
                animateTransform.TranslateY = newTranslateY;
            }
        }

        private void GestureListener_PinchStarted(object sender, PinchStartedGestureEventArgs e)
        {
            _initialScale = imgTransform.ScaleX;
        }

        private void GestureListener_PinchDelta(object sender, PinchGestureEventArgs e)
        {
            // Only scales above 1 are applied, so the image can't shrink below its fitted size. A
            // pinch that would go under 1 is ignored, and the scale stays at the last accepted
            // value rather than snapping to 1.
            var newScale = _initialScale * e.DistanceRatio;
            if (newScale > 1)
            {
                imgTransform.ScaleX = imgTransform.ScaleY = newScale;
                animateTransform.ScaleX = animateTransform.ScaleY = newScale;

                if (e.DistanceRatio < 1)
                {
                    // While pinching in, the offset is multiplied by the ratio on every delta
                    // event, pulling the image back toward center. Two events at ratio 0.9 leave
                    // 0.81 of the original offset.
                    imgTransform.TranslateX *= e.DistanceRatio;
                    imgTransform.TranslateY *= e.DistanceRatio;
                    animateTransform.TranslateX *= e.DistanceRatio;
                    animateTransform.TranslateY *= e.DistanceRatio;
                }
            }
        }

        /// <summary>
        /// Builds the open animation: ScaleX and ScaleY go from 0 to 1 over 0.3 s around
        /// RenderTransformOrigin, while LayoutRoot's background fades from transparent black to
        /// alpha 220 over 0.4 s. The color path resolves only if LayoutRoot's Background is a
        /// SolidColorBrush.
        /// </summary>
        private Storyboard CreateScaleStoryboard()
        {
            var scaleX = new DoubleAnimationUsingKeyFrames
            {
                KeyFrames = { new EasingDoubleKeyFrame { KeyTime = TimeSpan.FromMilliseconds(0), Value = 0 } , 
                    new EasingDoubleKeyFrame() { KeyTime = TimeSpan.FromSeconds(0.3), Value = 1 } }
            };

            Storyboard.SetTarget(scaleX, this);
            Storyboard.SetTargetProperty(scaleX, new PropertyPath("(UIElement.RenderTransform).(CompositeTransform.ScaleX)"));

            var scaleY = new DoubleAnimationUsingKeyFrames
            {
                KeyFrames = { new EasingDoubleKeyFrame { KeyTime = TimeSpan.FromMilliseconds(0), Value = 0 } , 
                    new EasingDoubleKeyFrame() { KeyTime = TimeSpan.FromSeconds(0.3), Value = 1 } }
            };

            Storyboard.SetTarget(scaleY, this);
            Storyboard.SetTargetProperty(scaleY, new PropertyPath("(UIElement.RenderTransform).(CompositeTransform.ScaleY)"));

            var background = new ColorAnimationUsingKeyFrames
            {
                KeyFrames = { new EasingColorKeyFrame {          KeyTime = TimeSpan.FromMilliseconds(0),  Value = new Color() {R = 0,  G=0,  B=0, A = 0}},
                new EasingColorKeyFrame {          KeyTime = TimeSpan.FromSeconds(0.4),  Value = new Color() {R = 0,  G=0,  B=0, A = 220}}}
            };

            Storyboard.SetTarget(background, LayoutRoot);
            Storyboard.SetTargetProperty(background, new PropertyPath("(Panel.Background).(SolidColorBrush.Color)"));

            var sb = new Storyboard();
            sb.Children.Add(scaleX);
            sb.Children.Add(scaleY);
            sb.Children.Add(background);

            return sb;
        }

        /// <summary>
        /// Builds the close animation, which scales the dialog from 1 down to the origin's size and
        /// slides it toward the origin point over 0.3 s. The background is cleared immediately
        /// rather than animated.
        /// </summary>
        private Storyboard CreateCloseStoryboard()
        {
            var time = 0.3;
            btnViewBigImage.Visibility = Visibility.Collapsed;

            LayoutRoot.Background = new SolidColorBrush(Colors.Transparent);

            // The two image widths are summed, so whichever control has been laid out supplies the
            // width; when both are zero the dialog's own width is used. For example, OriginWidth
            // 120 over a 480-wide image gives scaleX 0.25.
            var scaleX = (imgGif.ActualWidth + imgJEP.ActualWidth) == 0 ? ViewModelLocator.Instance.MiddleImageVM.OriginWidth / ActualWidth : ViewModelLocator.Instance.MiddleImageVM.OriginWidth / (imgGif.ActualWidth + imgJEP.ActualWidth);
            var scaleY = (imgJEP.ActualHeight + imgGif.ActualHeight) == 0 ? ViewModelLocator.Instance.MiddleImageVM.OriginHeight / ActualHeight : ViewModelLocator.Instance.MiddleImageVM.OriginHeight / (imgJEP.ActualHeight + imgGif.ActualHeight);
            var doubleX = new DoubleAnimationUsingKeyFrames
            {
                KeyFrames = { new EasingDoubleKeyFrame { KeyTime = TimeSpan.FromMilliseconds(0), Value = 1 } , 
                    new EasingDoubleKeyFrame() { KeyTime = TimeSpan.FromSeconds(time), Value = scaleX } }
            };

            Storyboard.SetTarget(doubleX, this);
            Storyboard.SetTargetProperty(doubleX, new PropertyPath("(UIElement.RenderTransform).(CompositeTransform.ScaleX)"));

            var doulbeY = new DoubleAnimationUsingKeyFrames
            {
                KeyFrames = { new EasingDoubleKeyFrame { KeyTime = TimeSpan.FromMilliseconds(0), Value = 1 } , 
                    new EasingDoubleKeyFrame() { KeyTime = TimeSpan.FromSeconds(time), Value = scaleY } }
            };

            Storyboard.SetTarget(doulbeY, this);
            Storyboard.SetTargetProperty(doulbeY, new PropertyPath("(UIElement.RenderTransform).(CompositeTransform.ScaleY)"));

            var background = new ColorAnimationUsingKeyFrames
            {
                KeyFrames = { new EasingColorKeyFrame {          KeyTime = TimeSpan.FromMilliseconds(50),  Value = new Color() {R = 0,  G=0,  B=0, A = 220}},
                new EasingColorKeyFrame {          KeyTime = TimeSpan.FromMilliseconds(0),  Value = new Color() {R = 0,  G=0,  B=0, A = 0}}}
            };

            Storyboard.SetTarget(background, LayoutRoot);
            Storyboard.SetTargetProperty(background, new PropertyPath("(Panel.Background).(SolidColorBrush.Color)"));

            var point = this.RenderTransformOrigin;
            // The offset of the pivot from the center, in root pixels, times the end scale. A
            // pivot X of 0.25 on a 480-wide root with scaleX 0.25 gives (0.25 − 0.5) × 480 × 0.25
            // = −30.
            var translateX = (point.X - 0.5) * Application.Current.RootVisual.DesiredSize.Width * scaleX;
            var translateX_Animation = new DoubleAnimationUsingKeyFrames
            {
                KeyFrames = { new EasingDoubleKeyFrame { KeyTime = TimeSpan.FromMilliseconds(0), Value = 0 } , 
                    new EasingDoubleKeyFrame() { KeyTime = TimeSpan.FromSeconds(time), Value = translateX } }
            };

            Storyboard.SetTarget(translateX_Animation, this);
            Storyboard.SetTargetProperty(translateX_Animation, new PropertyPath("(UIElement.RenderTransform).(CompositeTransform.TranslateX)"));

            var translateY = (this.RenderTransformOrigin.Y - 0.5) * Application.Current.RootVisual.DesiredSize.Height * scaleY;
            var translateY_Animation = new DoubleAnimationUsingKeyFrames
            {
                KeyFrames = { new EasingDoubleKeyFrame { KeyTime = TimeSpan.FromMilliseconds(0), Value = 0 } , 
                    new EasingDoubleKeyFrame() { KeyTime = TimeSpan.FromSeconds(time), Value = translateY } }
            };

            Storyboard.SetTarget(translateY_Animation, this);
            Storyboard.SetTargetProperty(translateY_Animation, new PropertyPath("(UIElement.RenderTransform).(CompositeTransform.TranslateY)"));

            var sb = new Storyboard();
            sb.Children.Add(doubleX);
            sb.Children.Add(doulbeY);
            sb.Children.Add(translateX_Animation);
            sb.Children.Add(translateY_Animation);

            return sb;
        }

        protected override void OnClosing()
        {
            // When IsAnimate is set, base.OnClosing runs only from the storyboard's Completed
            // handler, so the dialog stays up until the shrink finishes. Otherwise it closes at
            // once.
            if (ViewModelLocator.Instance.MiddleImageVM.IsAnimate)
            {
                var storyboard = CreateCloseStoryboard();
                storyboard.Completed += (obj, arg) =>
                {
                    base.OnClosing();
                };
                storyboard.Begin();
            }
            else
            {
                base.OnClosing();
            }
        }

        protected override void OnOpened()
        {
            // The base open step runs before the grow-in animation starts.
            base.OnOpened();

            var storyboard = CreateScaleStoryboard();
            storyboard.Completed += (obj, arg) =>
                    {
                        btnViewBigImage.Visibility = Visibility.Visible;
                    };
            storyboard.Begin();

            // The GIF source is bound to the DataContext's GifImageSource on each open. OnClosed
            // assigns null locally, which replaces this binding, so it has to be recreated here
            // every time.
            var binding = new Binding("GifImageSource");
            binding.Source = DataContext;
            imgGif.SetBinding(ImageTools.Controls.AnimatedImage.SourceProperty, binding);
        }

        protected override void OnClosed()
        {
            // Resetting here means a reopened instance starts unzoomed and centered.
            Reset();
            imgJEP.ImageOpened -= imgJEP_ImageOpened;
            // Stops the fade-in, drops the reference and clears the resources, so the handler
            // below does nothing once the dialog has closed.
            if (SB_FadeIn != null)
            {
                SB_FadeIn.Stop();
                SB_FadeIn = null;
                Resources.Clear();
            }
            imgGif.Source = null;
        }

        /// <summary>
        /// Plays the fade-in once the JEP image has loaded, unless OnClosed has already dropped the
        /// storyboard.
        /// </summary>
        void imgJEP_ImageOpened(object sender, RoutedEventArgs e)
        {
            if (SB_FadeIn != null)
            {
                SB_FadeIn.Begin();
            }
        }
    }
}
