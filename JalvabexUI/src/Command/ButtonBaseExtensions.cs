using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace JalvabexUI.Command
{
    /// <summary>
    /// Binds a command and its parameter to a button's Click, as attached properties.
    /// </summary>
    public static class ButtonBaseExtensions
    {
        private static readonly DependencyProperty CommandProperty = DependencyProperty.RegisterAttached(
            "Command", typeof(ICommand), typeof(ButtonBaseExtensions), new PropertyMetadata(null, OnCommandChanged));

        private static readonly DependencyProperty CommandParameterProperty = DependencyProperty.RegisterAttached(
            "CommandParameter", typeof(object), typeof(ButtonBaseExtensions), new PropertyMetadata(null));

        public static void SetCommand(this ButtonBase target, ICommand command)
        {
            target.SetValue(CommandProperty, command);
        }

        public static void SetCommandParameter(this ButtonBase target, object parameter)
        {
            target.SetValue(CommandParameterProperty, parameter);
        }

        /// <summary>
        /// This fires for each change of the attached Command on any object; only buttons get a
        /// Click handler.
        /// </summary>
        private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = d as ButtonBase;
            if (button == null)
            {
                return;
            }
            // The handler is attached once, while a command is set.
            if (e.OldValue == null && e.NewValue != null)
            {
                button.Click += OnClick;
            }
            else if (e.OldValue != null && e.NewValue == null)
            {
                button.Click -= OnClick;
            }
        }

        private static void OnClick(object sender, RoutedEventArgs e)
        {
            // The cast holds because OnClick is only ever attached to a ButtonBase.
            var button = (ButtonBase)sender;
            var command = button.GetValue(CommandProperty) as ICommand;
            var parameter = button.GetValue(CommandParameterProperty);
            // CanExecute is asked at every click, because the button's enabled state is not tied
            // to it.
            if (command != null && command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }
    }
}
