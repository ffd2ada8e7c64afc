// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Controls.Primitives.ButtonBase.
using System.Windows.Input;

namespace System.Windows.Controls.Primitives
{
    /// <summary>Click raises the event and then runs Command (when CanExecute); IsEnabled follows CanExecute.</summary>
    public abstract partial class ButtonBase : ContentControl
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(ButtonBase), new PropertyMetadata(null, OnCommandChanged));
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(ButtonBase), new PropertyMetadata(null, OnCommandParameterChanged));
        public static readonly DependencyProperty ClickModeProperty = DependencyProperty.Register("ClickMode", typeof(ClickMode), typeof(ButtonBase), new PropertyMetadata(ClickMode.Release));
        public static readonly DependencyProperty IsPressedProperty = DependencyProperty.Register("IsPressed", typeof(bool), typeof(ButtonBase), new PropertyMetadata(false));

        public ICommand Command { get { return (ICommand)GetValue(CommandProperty); } set { SetValue(CommandProperty, value); } }
        public object CommandParameter { get { return GetValue(CommandParameterProperty); } set { SetValue(CommandParameterProperty, value); } }
        public ClickMode ClickMode { get { return (ClickMode)GetValue(ClickModeProperty); } set { SetValue(ClickModeProperty, value); } }
        /// <summary>
        /// IsPressed, IsFocused and IsMouseOver stay false in this stub; on the phone they follow
        /// touch and focus.
        /// </summary>
        public bool IsPressed { get { return (bool)GetValue(IsPressedProperty); } }
        public bool IsFocused { get { return false; } }
        public bool IsMouseOver { get { return false; } }

        public event RoutedEventHandler Click;

        static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var b = (ButtonBase)d;
            var old = e.OldValue as ICommand;
            if (old != null) old.CanExecuteChanged -= b.OnCanExecuteChanged;
            var cmd = e.NewValue as ICommand;
            if (cmd != null) cmd.CanExecuteChanged += b.OnCanExecuteChanged;
            b.UpdateCanExecute();
        }

        static void OnCommandParameterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ButtonBase)d).UpdateCanExecute();
        }

        void OnCanExecuteChanged(object sender, EventArgs e) { UpdateCanExecute(); }

        void UpdateCanExecute()
        {
            var cmd = Command;
            if (cmd != null) IsEnabled = cmd.CanExecute(CommandParameter);
        }

        protected virtual void OnClick()
        {
            var h = Click;
            if (h != null) h(this, new RoutedEventArgs { OriginalSource = this });
            var cmd = Command;
            if (cmd != null && cmd.CanExecute(CommandParameter)) cmd.Execute(CommandParameter);
        }

        /// <summary>Host hook (not phone API): a click, as a tap on an enabled button gives one.</summary>
        public void RaiseClick()
        {
            if (IsEnabled) OnClick();
        }
    }
}
