// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Documents.TextElement.
using System.Windows.Media;

namespace System.Windows.Documents
{
    public abstract partial class TextElement : DependencyObject
    {
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register("Foreground", typeof(Brush), typeof(TextElement), new PropertyMetadata(null));
        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register("FontSize", typeof(double), typeof(TextElement), new PropertyMetadata(20.0));
        public static readonly DependencyProperty FontFamilyProperty = DependencyProperty.Register("FontFamily", typeof(FontFamily), typeof(TextElement), new PropertyMetadata(null));
        public static readonly DependencyProperty FontWeightProperty = DependencyProperty.Register("FontWeight", typeof(FontWeight), typeof(TextElement), new PropertyMetadata(FontWeights.Normal));
        public static readonly DependencyProperty FontStyleProperty = DependencyProperty.Register("FontStyle", typeof(FontStyle), typeof(TextElement), new PropertyMetadata(FontStyles.Normal));

        public Brush Foreground { get { return (Brush)GetValue(ForegroundProperty); } set { SetValue(ForegroundProperty, value); } }
        public double FontSize { get { return (double)GetValue(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }
        public FontFamily FontFamily { get { return (FontFamily)GetValue(FontFamilyProperty); } set { SetValue(FontFamilyProperty, value); } }
        public FontWeight FontWeight { get { return (FontWeight)GetValue(FontWeightProperty); } set { SetValue(FontWeightProperty, value); } }
        public FontStyle FontStyle { get { return (FontStyle)GetValue(FontStyleProperty); } set { SetValue(FontStyleProperty, value); } }
        public string Name { get; set; }

        /// <summary>The text block, span or paragraph that holds this element.</summary>
        internal DependencyObject Holder { get; set; }

        /// <summary>Tells the holder that the text changed.</summary>
        internal void NotifyTextChanged()
        {
            var h = Holder;
            var te = h as TextElement;
            if (te != null) te.NotifyTextChanged();
            var tb = h as System.Windows.Controls.TextBlock;
            if (tb != null) tb.OnInlinesChanged();
        }

        internal virtual string PlainText { get { return ""; } }
    }
}
