// Stands in for the phone toolkit (Windows Phone 7.1 toolkit): Microsoft.Phone.Controls.ListPicker: a selector whose mode (closed, expanded or full-screen) is kept.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Microsoft.Phone.Controls
{
    public partial class ListPicker : Selector
    {
        public static readonly DependencyProperty ListPickerModeProperty = DependencyProperty.Register("ListPickerMode", typeof(ListPickerMode), typeof(ListPicker), new PropertyMetadata(ListPickerMode.Normal));
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(ListPicker), new PropertyMetadata(null));
        public static readonly DependencyProperty FullModeHeaderProperty = DependencyProperty.Register("FullModeHeader", typeof(object), typeof(ListPicker), new PropertyMetadata(null));
        public static readonly DependencyProperty FullModeItemTemplateProperty = DependencyProperty.Register("FullModeItemTemplate", typeof(DataTemplate), typeof(ListPicker), new PropertyMetadata(null));
        /// <summary>
        /// Nothing here reads this value, whereas the toolkit ListPicker opens full mode when the
        /// items exceed it.
        /// </summary>
        public static readonly DependencyProperty ItemCountThresholdProperty = DependencyProperty.Register("ItemCountThreshold", typeof(int), typeof(ListPicker), new PropertyMetadata(5));

        public ListPickerMode ListPickerMode { get { return (ListPickerMode)GetValue(ListPickerModeProperty); } set { SetValue(ListPickerModeProperty, value); } }
        public object Header { get { return GetValue(HeaderProperty); } set { SetValue(HeaderProperty, value); } }
        public object FullModeHeader { get { return GetValue(FullModeHeaderProperty); } set { SetValue(FullModeHeaderProperty, value); } }
        public DataTemplate FullModeItemTemplate { get { return (DataTemplate)GetValue(FullModeItemTemplateProperty); } set { SetValue(FullModeItemTemplateProperty, value); } }
        public int ItemCountThreshold { get { return (int)GetValue(ItemCountThresholdProperty); } set { SetValue(ItemCountThresholdProperty, value); } }
    }
}
