// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Controls.PhoneApplicationFrame: the application's Frame. A host presses the back key and turns the phone through the public hooks.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Phone.Controls
{
    public partial class PhoneApplicationFrame : Frame
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(PageOrientation), typeof(PhoneApplicationFrame), new PropertyMetadata(PageOrientation.PortraitUp));

        public PageOrientation Orientation
        {
            get { return (PageOrientation)GetValue(OrientationProperty); }
            internal set { SetValue(OrientationProperty, value); }
        }

        public event EventHandler<OrientationChangedEventArgs> OrientationChanged;
        public event EventHandler<ObscuredEventArgs> Obscured;
        public event EventHandler Unobscured;
        public event EventHandler<CancelEventArgs> BackKeyPress;

        /// <summary>Host hook (not phone API): the app closes. As on the phone, its page is first left for
        /// outside (OnNavigatedFrom, going back to app://external/).</summary>
        public void RaiseLeavingApp()
        {
            var page = Content as Page;
            if (page != null) page.InternalNavigatedFrom(new System.Windows.Navigation.NavigationEventArgs(null, new Uri("app://external/"), System.Windows.Navigation.NavigationMode.Back, true));
        }

        /// <summary>Host hook (not phone API): the user presses the back key. The page may cancel it;
        /// otherwise the frame goes back. Returns false when there is nothing to go back to (the
        /// phone would close the app).</summary>
        public bool RaiseBackKeyPress()
        {
            var e = new CancelEventArgs();
            var page = Content as PhoneApplicationPage;
            if (page != null) page.InternalBackKeyPress(e);
            var h = BackKeyPress;
            if (h != null) h(this, e);
            if (e.Cancel) return true;
            if (!CanGoBack) return false;
            GoBack();
            return true;
        }

        /// <summary>Host hook (not phone API): the phone is turned. Only a page that supports the new
        /// orientation follows it.</summary>
        public void RaiseOrientationChanged(PageOrientation orientation)
        {
            var page = Content as PhoneApplicationPage;
            if (page != null)
            {
                bool landscape = (orientation & PageOrientation.Landscape) != 0;
                var supported = page.SupportedOrientations;
                if (landscape ? supported == SupportedPageOrientation.Portrait : supported == SupportedPageOrientation.Landscape)
                    return;
            }
            Orientation = orientation;
            var h = OrientationChanged;
            if (h != null) h(this, new OrientationChangedEventArgs(orientation));
            if (page != null) page.InternalOrientationChanged(orientation);
        }

        /// <summary>Host hook (not phone API): the lock screen or a call covers the app, or goes away.</summary>
        public void RaiseObscured(bool obscured, bool isLocked = false)
        {
            if (obscured)
            {
                var h = Obscured;
                if (h != null) h(this, new ObscuredEventArgs(isLocked));
            }
            else
            {
                var h = Unobscured;
                if (h != null) h(this, EventArgs.Empty);
            }
        }
    }
}
