// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Documents.Hyperlink.
using System.Windows.Input;

namespace System.Windows.Documents
{
    public sealed partial class Hyperlink : Span
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(Hyperlink), new PropertyMetadata(null));
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(Hyperlink), new PropertyMetadata(null));
        public static readonly DependencyProperty NavigateUriProperty = DependencyProperty.Register("NavigateUri", typeof(Uri), typeof(Hyperlink), new PropertyMetadata(null));

        public ICommand Command { get { return (ICommand)GetValue(CommandProperty); } set { SetValue(CommandProperty, value); } }
        public object CommandParameter { get { return GetValue(CommandParameterProperty); } set { SetValue(CommandParameterProperty, value); } }
        public Uri NavigateUri { get { return (Uri)GetValue(NavigateUriProperty); } set { SetValue(NavigateUriProperty, value); } }
        /// <summary>
        /// These three are plain properties here, so they cannot be bound; on the phone they are
        /// dependency properties.
        /// </summary>
        public string TargetName { get; set; }
        public Media.Brush MouseOverForeground { get; set; }
        public TextDecorationCollection MouseOverTextDecorations { get; set; }

        public event RoutedEventHandler Click;

        /// <summary>Host hook (not phone API): a tap on the link: Click, then Command.</summary>
        public void RaiseClick()
        {
            var h = Click;
            if (h != null) h(this, new RoutedEventArgs { OriginalSource = this });
            var cmd = Command;
            if (cmd != null && cmd.CanExecute(CommandParameter)) cmd.Execute(CommandParameter);
        }
    }
}
