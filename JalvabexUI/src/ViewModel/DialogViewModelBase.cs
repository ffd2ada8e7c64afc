using System;
using JalvabexUI.Messaging;
using JalvabexUI.Sevices;

namespace JalvabexUI.ViewModel
{
    /// <summary>
    /// View model of a dialog. Open broadcasts the view model's ToString through the Messenger;
    /// the handler registered for it creates the dialog view (a DialogBase), which shows itself
    /// and closes when Close is called.
    /// </summary>
    public abstract class DialogViewModelBase : ViewModelBase
    {
        protected DialogViewModelBase()
            : base(null)
        {
        }

        protected DialogViewModelBase(INavigationService navigationService)
            : base(navigationService)
        {
        }

        /// <summary>
        /// Raised by Close, before Closed; the open dialog view closes itself on it.
        /// </summary>
        internal event Action CloseRequested;

        public bool IsOpen { get; private set; }

        /// <summary>
        /// Opens the dialog once: IsOpen is true before the view is made and before Opened runs.
        /// The page's app bar is hidden while a dialog is open ("AppbarVisible" true hides it).
        /// </summary>
        public virtual void Open()
        {
            if (IsOpen)
            {
                return;
            }
            IsOpen = true;
            RaisePropertyChanged("IsOpen");
            Messenger.Default.Send<string>(this.ToString());
            Messenger.Default.Send<bool>(true, "AppbarVisible");
            Opened();
        }

        public void Close()
        {
            if (!IsOpen)
            {
                return;
            }
            IsOpen = false;
            RaisePropertyChanged("IsOpen");
            var handler = CloseRequested;
            if (handler != null)
            {
                handler();
            }
            Messenger.Default.Send<bool>(false, "AppbarVisible");
            Closed();
        }

        public virtual void Opened()
        {
        }

        public virtual void Closed()
        {
        }
    }
}
