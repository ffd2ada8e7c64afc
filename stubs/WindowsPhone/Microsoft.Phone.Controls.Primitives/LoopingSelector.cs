// Stands in for the phone toolkit (Windows Phone 7.1 toolkit): Microsoft.Phone.Controls.Primitives.LoopingSelector: keeps its data source and expanded state.
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Phone.Controls.Primitives
{
    public partial class LoopingSelector : Control
    {
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register("DataSource", typeof(ILoopingSelectorDataSource), typeof(LoopingSelector), new PropertyMetadata(null));
        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(LoopingSelector), new PropertyMetadata(null));
        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register("IsExpanded", typeof(bool), typeof(LoopingSelector), new PropertyMetadata(false));

        public ILoopingSelectorDataSource DataSource { get { return (ILoopingSelectorDataSource)GetValue(DataSourceProperty); } set { SetValue(DataSourceProperty, value); } }
        public DataTemplate ItemTemplate { get { return (DataTemplate)GetValue(ItemTemplateProperty); } set { SetValue(ItemTemplateProperty, value); } }
        public bool IsExpanded { get { return (bool)GetValue(IsExpandedProperty); } set { SetValue(IsExpandedProperty, value); } }
        public Size ItemSize { get; set; }
        public Thickness ItemMargin { get; set; }
    }
}
