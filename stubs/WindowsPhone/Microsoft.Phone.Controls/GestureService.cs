// Stands in for the phone toolkit (Windows Phone 7.1 toolkit): Microsoft.Phone.Controls.GestureService: one GestureListener per element, made on first use.
using System;
using System.Windows;

namespace Microsoft.Phone.Controls
{
    public static partial class GestureService
    {
        public static readonly DependencyProperty GestureListenerProperty = DependencyProperty.RegisterAttached("GestureListener", typeof(GestureListener), typeof(GestureService), new PropertyMetadata(null, OnGestureListenerChanged));

        public static GestureListener GetGestureListener(DependencyObject obj)
        {
            if (obj == null) throw new ArgumentNullException("obj");
            var listener = (GestureListener)obj.GetValue(GestureListenerProperty);
            if (listener == null)
            {
                listener = new GestureListener();
                obj.SetValue(GestureListenerProperty, listener);
            }
            return listener;
        }

        public static void SetGestureListener(DependencyObject obj, GestureListener value)
        {
            if (obj == null) throw new ArgumentNullException("obj");
            obj.SetValue(GestureListenerProperty, value);
        }

        private static void OnGestureListenerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var listener = e.NewValue as GestureListener;
            if (listener != null) listener.Owner = d;
        }
    }
}
