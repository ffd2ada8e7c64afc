/*
 * Declares a Button with two dependency properties a style template can bind to: a Title string,
 * empty by default, and a TextWrapping setting, Wrap by default. Because of the ContentProperty
 * attribute, child content written in XAML goes to Content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace CyneRel.UserControls
{
    /// <summary>
    /// 瓷片
    /// </summary>
    [ContentProperty("Content")]
    public class Tile : Button
    {
        /// <summary>
        /// 标头
        /// </summary>
        public static readonly DependencyProperty TitleProperty
            = DependencyProperty.Register("Title", typeof(string), typeof(Tile), new PropertyMetadata(""));

        public string Title
        {
            get { return (string)GetValue(Tile.TitleProperty); }
            set { SetValue(Tile.TitleProperty, value); }
        }

        /// <summary>
        /// 文本溢出
        /// </summary>
        public static readonly DependencyProperty TextWrappingProperty
            = DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(Tile), new PropertyMetadata(TextWrapping.Wrap));

        public TextWrapping TextWrapping
        {
            get { return (TextWrapping)GetValue(Tile.TextWrappingProperty); }
            set { SetValue(Tile.TextWrappingProperty, value); }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public Tile()
        {
            // Makes the control use the default style keyed by the Tile type, which supplies the
            // template that shows Title and Content.
            DefaultStyleKey = typeof(Tile);
        }
    }
}
