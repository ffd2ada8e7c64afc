// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Controls.RichTextBox.
using System.Windows.Documents;
using System.Windows.Markup;

namespace System.Windows.Controls
{
    /// <summary>Holds its paragraphs in Blocks; nothing is drawn.</summary>
    [ContentProperty("Blocks")]
    public partial class RichTextBox : Control
    {
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(RichTextBox), new PropertyMetadata(true));
        public static readonly DependencyProperty TextWrappingProperty = DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(RichTextBox), new PropertyMetadata(TextWrapping.Wrap));
        public static readonly DependencyProperty TextAlignmentProperty = DependencyProperty.Register("TextAlignment", typeof(TextAlignment), typeof(RichTextBox), new PropertyMetadata(TextAlignment.Left));

        public RichTextBox() { Blocks = new BlockCollection(this); }

        public BlockCollection Blocks { get; private set; }
        public bool IsReadOnly { get { return (bool)GetValue(IsReadOnlyProperty); } set { SetValue(IsReadOnlyProperty, value); } }
        public TextWrapping TextWrapping { get { return (TextWrapping)GetValue(TextWrappingProperty); } set { SetValue(TextWrappingProperty, value); } }
        public TextAlignment TextAlignment { get { return (TextAlignment)GetValue(TextAlignmentProperty); } set { SetValue(TextAlignmentProperty, value); } }

        /// <summary>The plain text of the blocks (what a host shows).</summary>
        internal string PlainText { get { return Blocks.PlainText; } }
    }
}
