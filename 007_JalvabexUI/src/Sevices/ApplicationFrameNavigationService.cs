using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Navigation;
using JalvabexUI.ViewModel;
using Microsoft.Phone.Controls;

namespace JalvabexUI.Sevices
{
    /// <summary>
    /// INavigationService over the application's frame. Any number of these may wrap one frame;
    /// they share one tracker per frame, which follows the frame's navigations:
    /// - the view model of a Navigate(uri, factory) becomes the DataContext of the page navigated to;
    /// - the view model of a page navigated from gets IsBeingDeactivated, and Cleanup when the
    ///   page is left by going back (it can not be shown again);
    /// - the view model of a page navigated back to gets IsBeingActivated.
    /// </summary>
    public class ApplicationFrameNavigationService : INavigationService
    {
        private static readonly ConditionalWeakTable<PhoneApplicationFrame, FrameTracker> _trackers = new ConditionalWeakTable<PhoneApplicationFrame, FrameTracker>();

        private readonly PhoneApplicationFrame _frame;
        private readonly FrameTracker _tracker;

        public ApplicationFrameNavigationService(PhoneApplicationFrame frame)
        {
            if (frame == null)
            {
                throw new ArgumentNullException("frame");
            }
            _frame = frame;
            lock (_trackers)
            {
                _tracker = _trackers.GetValue(frame, f => new FrameTracker(f));
            }
        }

        public bool CanGoBack
        {
            get { return _frame.CanGoBack; }
        }

        public Uri CurrentSource
        {
            get { return _frame.CurrentSource; }
        }

        public void Navigate(Uri uri)
        {
            _frame.Navigate(uri);
        }

        public void Navigate(Uri uri, Func<ViewModelBase> viewModelFactory)
        {
            _tracker.SetPending(uri, viewModelFactory);
            if (!_frame.Navigate(uri))
            {
                _tracker.SetPending(null, null);
            }
        }

        public void GoBack()
        {
            _frame.GoBack();
        }

        public void ClearBackStack()
        {
            while (_frame.BackStack.Any())
            {
                _frame.RemoveBackEntry();
            }
        }

        public void BackToFirstPage()
        {
            while (_frame.BackStack.Count() > 1)
            {
                _frame.RemoveBackEntry();
            }
        }

        private sealed class FrameTracker
        {
            private readonly object _sync = new object();
            private Uri _pendingUri;
            private Func<ViewModelBase> _pendingFactory;
            private FrameworkElement _currentPage;

            public FrameTracker(PhoneApplicationFrame frame)
            {
                _currentPage = frame.Content as FrameworkElement;
                frame.Navigated += Frame_Navigated;
            }

            public void SetPending(Uri uri, Func<ViewModelBase> factory)
            {
                lock (_sync)
                {
                    _pendingUri = uri;
                    _pendingFactory = factory;
                }
            }

            private void Frame_Navigated(object sender, NavigationEventArgs e)
            {
                Func<ViewModelBase> factory = null;
                lock (_sync)
                {
                    // A pending factory belongs to the navigation of its own URI only.
                    if (_pendingFactory != null && e.Uri != null && _pendingUri != null
                        && string.Equals(e.Uri.OriginalString, _pendingUri.OriginalString, StringComparison.OrdinalIgnoreCase))
                    {
                        factory = _pendingFactory;
                    }
                    _pendingUri = null;
                    _pendingFactory = null;
                }

                var oldPage = _currentPage;
                var newPage = e.Content as FrameworkElement;
                _currentPage = newPage;

                if (oldPage != null && oldPage != newPage)
                {
                    var oldViewModel = oldPage.DataContext as ViewModelBase;
                    if (oldViewModel != null)
                    {
                        oldViewModel.IsBeingDeactivated();
                        if (e.NavigationMode == NavigationMode.Back)
                        {
                            oldViewModel.Cleanup();
                        }
                    }
                }

                if (newPage == null)
                {
                    return;
                }
                if (factory != null)
                {
                    // Set before the page's OnNavigatedTo runs, which makes its own view model
                    // only while DataContext is null.
                    newPage.DataContext = factory();
                }
                else if (e.NavigationMode == NavigationMode.Back)
                {
                    var viewModel = newPage.DataContext as ViewModelBase;
                    if (viewModel != null)
                    {
                        viewModel.IsBeingActivated();
                    }
                }
            }
        }
    }
}
