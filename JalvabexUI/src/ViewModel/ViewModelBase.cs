using System;
using System.ComponentModel;
using System.Linq.Expressions;
using JalvabexUI.Messaging;
using JalvabexUI.Sevices;

namespace JalvabexUI.ViewModel
{
    /// <summary>
    /// Base of every view model: property change notification, the navigation service it was made
    /// with, and the activation hooks the navigation service calls as its page is left and
    /// returned to.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        protected ViewModelBase(INavigationService navigationService)
        {
            NavigationService = navigationService;
        }

        public INavigationService NavigationService { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised by InformCallbackCompleted, at the end of each network callback; a host or test
        /// waits on it.
        /// </summary>
        public event EventHandler CallbackCompleted;

        protected void RaisePropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Raises the change of the property the expression reads, e.g. () => IsBusy gives "IsBusy".
        /// </summary>
        protected void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            if (propertyExpression == null)
            {
                throw new ArgumentNullException("propertyExpression");
            }
            var body = propertyExpression.Body;
            var unary = body as UnaryExpression;
            if (unary != null)
            {
                body = unary.Operand;
            }
            var member = body as MemberExpression;
            if (member == null)
            {
                throw new ArgumentException("The expression must read a property.", "propertyExpression");
            }
            RaisePropertyChanged(member.Member.Name);
        }

        /// <summary>
        /// Called when the app is activated again with the page showing this view model on the screen.
        /// A view model made for a new page activates itself in its constructor.
        /// </summary>
        public virtual void IsBeingActivated()
        {
        }

        /// <summary>
        /// Called when the page showing this view model is navigated from, or the app is deactivated
        /// with it on the screen; overrides save their state with Tombstoning.Save here.
        /// </summary>
        public virtual void IsBeingDeactivated()
        {
        }

        /// <summary>
        /// Called when the page showing this view model is left for good (navigated back from).
        /// Drops every Messenger registration of this view model.
        /// </summary>
        public virtual void Cleanup()
        {
            Messenger.Default.Unregister(this);
        }

        /// <summary>
        /// Called at the end of a network callback.
        /// </summary>
        public void InformCallbackCompleted()
        {
            var handler = CallbackCompleted;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
