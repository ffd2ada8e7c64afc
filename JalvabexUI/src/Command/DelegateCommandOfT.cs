using System;
using System.Globalization;
using System.Windows.Input;

namespace JalvabexUI.Command
{
    /// <summary>
    /// A command that runs an action with a typed parameter.
    /// </summary>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _execute;

        public DelegateCommand(Action<T> execute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(T parameter)
        {
            _execute(parameter);
        }

        /// <summary>
        /// Same as Execute, with the argument given in any type that converts to T.
        /// </summary>
        public void Excute<TArg>(TArg parameter)
        {
            Execute(ToParameter(parameter));
        }

        void ICommand.Execute(object parameter)
        {
            Execute(ToParameter(parameter));
        }

        /// <summary>
        /// null gives default(T); a value of another type (e.g. a XAML string) is converted.
        /// </summary>
        private static T ToParameter(object parameter)
        {
            if (parameter == null)
            {
                return default(T);
            }
            if (parameter is T)
            {
                return (T)parameter;
            }
            return (T)Convert.ChangeType(parameter, typeof(T), CultureInfo.InvariantCulture);
        }
    }
}
