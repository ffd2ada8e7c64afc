// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Controls.PasswordBox.
using System.Windows.Media;

namespace System.Windows.Controls
{
    public sealed partial class PasswordBox : Control
    {
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.Register("Password", typeof(string), typeof(PasswordBox), new PropertyMetadata("", OnPasswordPropertyChanged));
        public static readonly DependencyProperty MaxLengthProperty = DependencyProperty.Register("MaxLength", typeof(int), typeof(PasswordBox), new PropertyMetadata(0));
        public static readonly DependencyProperty PasswordCharProperty = DependencyProperty.Register("PasswordChar", typeof(char), typeof(PasswordBox), new PropertyMetadata((char)0x25CF));

        public string Password { get { return (string)GetValue(PasswordProperty) ?? ""; } set { SetValue(PasswordProperty, value ?? ""); } }
        public int MaxLength { get { return (int)GetValue(MaxLengthProperty); } set { SetValue(MaxLengthProperty, value); } }
        public char PasswordChar { get { return (char)GetValue(PasswordCharProperty); } set { SetValue(PasswordCharProperty, value); } }
        public Brush SelectionForeground { get; set; }
        public Brush SelectionBackground { get; set; }
        public Brush CaretBrush { get; set; }

        public event RoutedEventHandler PasswordChanged;

        /// <summary>
        /// Does nothing here, while on the phone it selects the whole password.
        /// </summary>
        public void SelectAll() { }

        internal override object CoerceValue(DependencyProperty dp, object value)
        {
            return dp == PasswordProperty && value == null ? "" : base.CoerceValue(dp, value);
        }

        static void OnPasswordPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pb = (PasswordBox)d;
            var h = pb.PasswordChanged;
            if (h != null) h(pb, new RoutedEventArgs { OriginalSource = pb });
        }
    }
}
