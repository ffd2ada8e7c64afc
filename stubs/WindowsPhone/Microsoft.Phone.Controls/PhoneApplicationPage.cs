// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Controls.PhoneApplicationPage: a Page with the application bar, state, orientations and the back key.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls
{
    public partial class PhoneApplicationPage : Page
    {
        public static readonly DependencyProperty SupportedOrientationsProperty = DependencyProperty.Register("SupportedOrientations", typeof(SupportedPageOrientation), typeof(PhoneApplicationPage), new PropertyMetadata(SupportedPageOrientation.Portrait));
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(PageOrientation), typeof(PhoneApplicationPage), new PropertyMetadata(PageOrientation.PortraitUp));
        public static readonly DependencyProperty ApplicationBarProperty = DependencyProperty.Register("ApplicationBar", typeof(IApplicationBar), typeof(PhoneApplicationPage), new PropertyMetadata(null));

        private readonly Dictionary<string, object> state = new Dictionary<string, object>();

        public SupportedPageOrientation SupportedOrientations
        {
            get { return (SupportedPageOrientation)GetValue(SupportedOrientationsProperty); }
            set { SetValue(SupportedOrientationsProperty, value); }
        }

        public PageOrientation Orientation
        {
            get { return (PageOrientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public IApplicationBar ApplicationBar
        {
            get { return (IApplicationBar)GetValue(ApplicationBarProperty); }
            set { SetValue(ApplicationBarProperty, value); }
        }

        /// <summary>Kept for the life of the page instance (the stand-in never tombstones).</summary>
        public IDictionary<string, object> State { get { return state; } }

        public event EventHandler<CancelEventArgs> BackKeyPress;
        public event EventHandler<OrientationChangedEventArgs> OrientationChanged;

        protected virtual void OnBackKeyPress(CancelEventArgs e)
        {
            var h = BackKeyPress;
            if (h != null) h(this, e);
        }

        protected virtual void OnOrientationChanged(OrientationChangedEventArgs e)
        {
            var h = OrientationChanged;
            if (h != null) h(this, e);
        }

        internal void InternalBackKeyPress(CancelEventArgs e) { OnBackKeyPress(e); }

        internal void InternalOrientationChanged(PageOrientation orientation)
        {
            Orientation = orientation;
            OnOrientationChanged(new OrientationChangedEventArgs(orientation));
        }
    }
}
