// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Controls.TextBox.
using System.Windows.Input;
using System.Windows.Media;

namespace System.Windows.Controls
{
    /// <summary>Text with a caret/selection; TextChanged fires (queued on the UI thread) on every change of Text.</summary>
    public partial class TextBox : Control
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBox), new PropertyMetadata("", OnTextPropertyChanged));
        public static readonly DependencyProperty MaxLengthProperty = DependencyProperty.Register("MaxLength", typeof(int), typeof(TextBox), new PropertyMetadata(0));
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(TextBox), new PropertyMetadata(false));
        public static readonly DependencyProperty AcceptsReturnProperty = DependencyProperty.Register("AcceptsReturn", typeof(bool), typeof(TextBox), new PropertyMetadata(false));
        public static readonly DependencyProperty TextWrappingProperty = DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(TextBox), new PropertyMetadata(TextWrapping.NoWrap));
        public static readonly DependencyProperty TextAlignmentProperty = DependencyProperty.Register("TextAlignment", typeof(TextAlignment), typeof(TextBox), new PropertyMetadata(TextAlignment.Left));
        public static readonly DependencyProperty InputScopeProperty = DependencyProperty.Register("InputScope", typeof(InputScope), typeof(TextBox), new PropertyMetadata(null));
        public static readonly DependencyProperty SelectionForegroundProperty = DependencyProperty.Register("SelectionForeground", typeof(Brush), typeof(TextBox), new PropertyMetadata(null));
        public static readonly DependencyProperty SelectionBackgroundProperty = DependencyProperty.Register("SelectionBackground", typeof(Brush), typeof(TextBox), new PropertyMetadata(null));
        public static readonly DependencyProperty CaretBrushProperty = DependencyProperty.Register("CaretBrush", typeof(Brush), typeof(TextBox), new PropertyMetadata(null));
        public static readonly DependencyProperty VerticalScrollBarVisibilityProperty = DependencyProperty.Register("VerticalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(TextBox), new PropertyMetadata(ScrollBarVisibility.Hidden));
        public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty = DependencyProperty.Register("HorizontalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(TextBox), new PropertyMetadata(ScrollBarVisibility.Hidden));

        int selectionStart;
        int selectionLength;

        public string Text { get { return (string)GetValue(TextProperty) ?? ""; } set { SetValue(TextProperty, value ?? ""); } }
        public int MaxLength { get { return (int)GetValue(MaxLengthProperty); } set { SetValue(MaxLengthProperty, value); } }
        public bool IsReadOnly { get { return (bool)GetValue(IsReadOnlyProperty); } set { SetValue(IsReadOnlyProperty, value); } }
        public bool AcceptsReturn { get { return (bool)GetValue(AcceptsReturnProperty); } set { SetValue(AcceptsReturnProperty, value); } }
        public TextWrapping TextWrapping { get { return (TextWrapping)GetValue(TextWrappingProperty); } set { SetValue(TextWrappingProperty, value); } }
        public TextAlignment TextAlignment { get { return (TextAlignment)GetValue(TextAlignmentProperty); } set { SetValue(TextAlignmentProperty, value); } }
        public InputScope InputScope { get { return (InputScope)GetValue(InputScopeProperty); } set { SetValue(InputScopeProperty, value); } }
        public Brush SelectionForeground { get { return (Brush)GetValue(SelectionForegroundProperty); } set { SetValue(SelectionForegroundProperty, value); } }
        public Brush SelectionBackground { get { return (Brush)GetValue(SelectionBackgroundProperty); } set { SetValue(SelectionBackgroundProperty, value); } }
        public Brush CaretBrush { get { return (Brush)GetValue(CaretBrushProperty); } set { SetValue(CaretBrushProperty, value); } }
        public ScrollBarVisibility VerticalScrollBarVisibility { get { return (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); } set { SetValue(VerticalScrollBarVisibilityProperty, value); } }
        public ScrollBarVisibility HorizontalScrollBarVisibility { get { return (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); } set { SetValue(HorizontalScrollBarVisibilityProperty, value); } }

        public event TextChangedEventHandler TextChanged;
        public event RoutedEventHandler SelectionChanged;

        public int SelectionStart
        {
            get { return selectionStart; }
            set
            {
                if (value < 0) throw new ArgumentOutOfRangeException("value");
                selectionStart = Math.Min(value, Text.Length);
                selectionLength = Math.Min(selectionLength, Text.Length - selectionStart);
                RaiseSelectionChanged();
            }
        }

        public int SelectionLength
        {
            get { return selectionLength; }
            set
            {
                if (value < 0) throw new ArgumentOutOfRangeException("value");
                selectionLength = Math.Min(value, Text.Length - selectionStart);
                RaiseSelectionChanged();
            }
        }

        public string SelectedText
        {
            get { return Text.Substring(selectionStart, selectionLength); }
            set
            {
                var t = Text;
                var start = selectionStart;
                Text = t.Substring(0, start) + (value ?? "") + t.Substring(start + selectionLength);
                selectionStart = start + (value ?? "").Length;
                selectionLength = 0;
            }
        }

        public void Select(int start, int length)
        {
            selectionStart = Math.Max(0, Math.Min(start, Text.Length));
            selectionLength = Math.Max(0, Math.Min(length, Text.Length - selectionStart));
            RaiseSelectionChanged();
        }

        public void SelectAll() { Select(0, Text.Length); }

        /// <summary>
        /// Always an empty Rect here, while on the phone it gives the laid-out bounds of the
        /// character.
        /// </summary>
        public Rect GetRectFromCharacterIndex(int charIndex) { return new Rect(); }

        internal override object CoerceValue(DependencyProperty dp, object value)
        {
            return dp == TextProperty && value == null ? "" : base.CoerceValue(dp, value);
        }

        static void OnTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tb = (TextBox)d;
            var len = ((string)e.NewValue ?? "").Length;
            if (tb.selectionStart > len) tb.selectionStart = len;
            if (tb.selectionStart + tb.selectionLength > len) tb.selectionLength = len - tb.selectionStart;
            // raised asynchronously, as on the phone: a handler never runs inside the change (e.g. a binding set while the page loads)
            tb.Dispatcher.BeginInvoke(() =>
            {
                var h = tb.TextChanged;
                if (h != null) h(tb, new TextChangedEventArgs { OriginalSource = tb });
            });
        }

        void RaiseSelectionChanged()
        {
            var h = SelectionChanged;
            if (h != null) h(this, new RoutedEventArgs { OriginalSource = this });
        }

        /// <summary>Host hook (not phone API): types text at the caret as the keyboard would (the selection is replaced, MaxLength holds).</summary>
        public void TypeText(string text)
        {
            if (IsReadOnly || text == null) return;
            if (MaxLength > 0) text = text.Substring(0, Math.Max(0, Math.Min(text.Length, MaxLength - (Text.Length - selectionLength))));
            SelectedText = text;
        }
    }
}
