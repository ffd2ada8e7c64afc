// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Documents.Run.
namespace System.Windows.Documents
{
    public sealed partial class Run : Inline
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(Run), new PropertyMetadata("", (d, e) => ((Run)d).NotifyTextChanged()));
        public Run() { }
        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
        internal override string PlainText { get { return Text ?? ""; } }
    }
}
