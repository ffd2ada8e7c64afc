/*
 * Base content control that holds back loading its profile image and second image until three
 * things are true: the item is on screen inside its enclosing ScrollViewer, scrolling has stopped,
 * and the reading mode is not NoImage. On Loaded it finds the parent ScrollViewer and subscribes
 * to the ScrollStates visual state group of that viewer's first visual child. Each state change
 * updates IsScrolling, and leaving the Scrolling state retries the loads. Subclasses supply the
 * actual loading and the downloaded checks through the virtual methods, and Unloaded detaches the
 * handler so the next Loaded hooks again.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using JalvabexUI.Helpers;
using CyneRel.Common;
using CyneRel.ViewModel;
using System.Windows.Media.Imaging;

namespace CyneRel.UserControls
{
    public abstract class BaseWithImageContent : ContentControl
    {
        #region props: IsNoImage & IsScrolling

        public bool IsNoImage
        {
            get
            {
                // Read from the shared settings on every call, so a reading-mode change takes
                // effect at the next check without notifying this control.
                if (ViewModelLocator.Instance.SettingVM.SelectReadMode.Value == ReadingMode.NoImage) return true;
                return false;
            }
        }

        public bool IsScrolling
        {
            get;
            set;
        }

        #endregion

        #region Hook Scrolling Events
        private const string ScrollingVisualStateName = "Scrolling";
        private const string ScrollingVisualStateGroupName = "ScrollStates";

        
        private System.Windows.Controls.ScrollViewer scrollViewer;
        private VisualStateGroup scrollViewerVisualStateGroup;

        private void HookScrollingEvents()
        {
            // The scroll states live on the template root, so the ScrollViewer's first visual
            // child is searched. If getting that child fails, it is not a FrameworkElement, or the
            // group is absent, nothing is hooked. This control then starts loads only from Loaded
            // and the path setters.
            if (DesignerProperties.IsInDesignTool) return;

            FrameworkElement child = null;
            try
            {
                child = VisualTreeHelper.GetChild(scrollViewer, 0) as FrameworkElement;

            }
            catch (Exception ex)
            {
            }
            if (child == null) return;
            scrollViewerVisualStateGroup = child.GetVisualStateGroup(ScrollingVisualStateGroupName);
            if (scrollViewerVisualStateGroup != null)
                scrollViewerVisualStateGroup.CurrentStateChanged += new EventHandler<VisualStateChangedEventArgs>(scrollViewerVisualStateGroup_CurrentStateChanging);
        }

        private void scrollViewerVisualStateGroup_CurrentStateChanging(object sender, VisualStateChangedEventArgs e)
        {
            // Only a transition out of Scrolling triggers loading, so loads are deferred while the
            // list moves. Each image is loaded only if the subclass reports it not yet downloaded
            // and IsVisible finds it overlapping the viewport.
            IsScrolling = e.NewState.Name == ScrollingVisualStateName;
            if (!IsScrolling && !IsNoImage)
            {
                if (!IsProfileImageDownloaded() && IsVisible(ProfileImage))
                {
                    if (GetUrlOfImage(ProfileImage) == null || GetUrlOfImage(ProfileImage) != WeiboImagePath)
                        LoadProfileImage();
                }
                if (WeiboImage != null && !IsWeiboImageDownloaded() && IsVisible(WeiboImage))
                {
                    if (GetUrlOfImage(WeiboImage) == null || GetUrlOfImage(WeiboImage) != WeiboImagePath)
                        LoadWeiboImage();
                }
            }
        }

        protected virtual bool IsProfileImageDownloaded()
        {
            return false;
        }

        protected virtual bool IsWeiboImageDownloaded()
        {
            return false;
        }

        /// <summary>
        /// Returns only the path part of an absolute BitmapImage UriSource, so host and query are
        /// dropped. A null image, another kind of source, or a relative URI gives null, which
        /// callers treat as nothing shown yet.
        /// </summary>
        private string GetUrlOfImage(Image img)
        {
            if (img == null) return null;
            var obj = img.Source as BitmapImage;
            if (obj != null && obj.UriSource != null && obj.UriSource.IsAbsoluteUri)
                return obj.UriSource.AbsolutePath;

            return null;
        }
        #endregion

        protected virtual void LoadProfileImage()
        {
        }

        protected virtual void LoadWeiboImage()
        {
        }

        public Image WeiboImage
        {
            get;
            set;
        }

        private String _weiboImagePath;
        public String WeiboImagePath
        {
            get { return _weiboImagePath; }
            set
            {
                if (_weiboImagePath != value)
                {
                    _weiboImagePath = value;

                    // Clearing Source drops the old picture at once, and WeiboImage must already
                    // be assigned or this line throws. The new image loads immediately only when
                    // visible; otherwise it waits for scrolling to stop or for Loaded.
                    WeiboImage.Source = null;
                    if (IsVisible(WeiboImage))
                    {
                        LoadWeiboImage();
                    }
                }
            }
        }

        public Image ProfileImage
        {
            get;
            set;
        }

        private String _profileImageUrl;
        protected String ProfileImageUrl
        {
            get { return _profileImageUrl; }
            set
            {
                // While ProfileImage is null the new value is discarded, not stored. A load starts
                // only after Loaded has run, because isLoaded gates it.
                if (_profileImageUrl != value && ProfileImage != null)
                {
                    _profileImageUrl = value;

                    ProfileImage.Source = null;
                    if (isLoaded && IsVisible(ProfileImage))
                    {
                        LoadProfileImage();
                    }
                }
            }
        }

        public BaseWithImageContent()
        {
            HorizontalContentAlignment = HorizontalAlignment.Stretch;
            VerticalContentAlignment = VerticalAlignment.Stretch;

            Loaded += new RoutedEventHandler(BaseWithImageContent_Loaded);
            Unloaded += new RoutedEventHandler(BaseWithImageContent_Unloaded);
        }

        private void BaseWithImageContent_Unloaded(object sender, RoutedEventArgs e)
        {
            // Clearing the group and IsScrolling means the next Loaded finds the ScrollViewer
            // again, hooks afresh and starts from a non-scrolling state.
            if (scrollViewerVisualStateGroup != null)
                scrollViewerVisualStateGroup.CurrentStateChanged -= scrollViewerVisualStateGroup_CurrentStateChanging;
            scrollViewerVisualStateGroup = null;
            IsScrolling = false;
        }

        private bool isLoaded;
        private void BaseWithImageContent_Loaded(object sender, RoutedEventArgs e)
        {
            // Set first so that ProfileImageUrl changes from here on can start a load.
            isLoaded = true;
            if (scrollViewerVisualStateGroup == null)
            {
                scrollViewer = this.GetParent<System.Windows.Controls.ScrollViewer>();
                HookScrollingEvents();
            }

            if (!IsNoImage && IsVisible(ProfileImage))
            {
                // An empty ProfileImageUrl means there is nothing to fetch, so no load is
                // attempted.
                if (!IsProfileImageDownloaded() && !String.IsNullOrEmpty(ProfileImageUrl))
                {
                    LoadProfileImage();
                }
            }
            if (WeiboImage != null && !IsWeiboImageDownloaded() && IsVisible(WeiboImage) && !IsNoImage)
            {
                // The load is skipped when the shown image's path already equals WeiboImagePath.
                if (GetUrlOfImage(WeiboImage) == null || GetUrlOfImage(WeiboImage) != WeiboImagePath)
                    LoadWeiboImage();
            }
        }

        private bool IsVisible(Image img)
        {
            // A missing viewer, or one with zero height because it is not laid out yet, counts as
            // visible, so the images still load.
            if (scrollViewer == null || scrollViewer.ActualHeight == 0)
                return true;
            try
            {
                if (img == null || ActualWidth == 0 || ActualHeight == 0 || (img.ActualHeight == 0 && img.ActualWidth == 0))
                    return false;
                var transform = img.TransformToVisual(scrollViewer);
                var topLeft = transform.Transform(new Point(0, 0));
                var bottomRight = transform.Transform(
                    new System.Windows.Point(img.ActualWidth, img.ActualHeight));
                // Only vertical overlap is tested: the bottom edge must be below the viewer's top
                // and the top edge above its bottom. Example: with viewer height 800, an image
                // whose top is at -30 and height is 50 has its bottom at 20 > 0 and -30 < 800, so
                // it is visible; a top at 810 is not. Any exception in the transform gives false.
                var x = topLeft.Y + img.ActualHeight;
                if (x > 0 && topLeft.Y < scrollViewer.ActualHeight)
                    return true;
                return false;
            }
            catch (Exception ex)
            {
            }
            return false;
        }
    }
}
