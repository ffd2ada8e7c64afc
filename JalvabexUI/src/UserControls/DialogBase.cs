using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using JalvabexUI.ViewModel;
using Microsoft.Phone.Controls;

namespace JalvabexUI.UserControls
{
    /// <summary>
    /// Root of a dialog view. Made by the handler of its view model's Open broadcast, it shows
    /// itself in a popup over the current page once the derived constructor has run, with the
    /// view model as DataContext. It closes when the view model closes, and the back key closes
    /// the view model while it is open.
    /// </summary>
    public class DialogBase : UserControl
    {
        private readonly DialogViewModelBase _viewModel;
        private Popup _popup;
        private PhoneApplicationPage _page;
        private bool _closed;

        protected DialogBase(DialogViewModelBase viewModel)
        {
            _viewModel = viewModel;
            DataContext = viewModel;
            _viewModel.CloseRequested += ViewModel_CloseRequested;
            // The derived constructor loads the content (InitializeComponent) after this one.
            Dispatcher.BeginInvoke(new Action(Show));
        }

        private void Show()
        {
            if (_closed)
            {
                return;
            }
            var application = Application.Current;
            var frame = application != null ? application.RootVisual as PhoneApplicationFrame : null;
            _page = frame != null ? frame.Content as PhoneApplicationPage : null;
            if (_page != null)
            {
                _page.BackKeyPress += Page_BackKeyPress;
            }
            _popup = new Popup { Child = this };
            _popup.IsOpen = true;
            OnOpened();
        }

        private void ViewModel_CloseRequested()
        {
            _viewModel.CloseRequested -= ViewModel_CloseRequested;
            OnClosing();
        }

        private void Page_BackKeyPress(object sender, CancelEventArgs e)
        {
            // The page may have closed the dialog itself already.
            if (!e.Cancel && _viewModel.IsOpen)
            {
                e.Cancel = true;
                _viewModel.Close();
            }
        }

        protected virtual void OnOpened()
        {
        }

        /// <summary>
        /// Called when the view model closes; the base call closes the dialog, so an override can
        /// delay it (e.g. until an animation ends).
        /// </summary>
        protected virtual void OnClosing()
        {
            if (_closed)
            {
                return;
            }
            _closed = true;
            if (_page != null)
            {
                _page.BackKeyPress -= Page_BackKeyPress;
                _page = null;
            }
            if (_popup != null)
            {
                _popup.IsOpen = false;
                _popup.Child = null;
                _popup = null;
            }
            OnClosed();
        }

        protected virtual void OnClosed()
        {
        }
    }
}
