using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Navigation;
using JalvabexUI.ViewModel;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace JalvabexUI.Sevices
{
    /// <summary>
    /// INavigationService over the application's frame. Any number of these may wrap one frame;
    /// they share one tracker per frame, which follows the frame's navigations:
    /// - the view model of a Navigate(uri, factory) becomes the DataContext of the page navigated to;
    /// - the view model of a page navigated from gets Cleanup when the page is left by going back
    ///   (it can not be shown again);
    /// - the view model of the page on the screen gets IsBeingDeactivated when the app is deactivated,
    ///   and IsBeingActivated when it is activated again.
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
            Navigate(uri, null);
        }

        public void Navigate(Uri uri, Func<ViewModelBase> viewModelFactory)
        {
            // Pending only once the frame has taken it: a navigation to the same URI that this one
            // stops (NavigationStopped, raised in Navigate) must not take the view model.
            if (_frame.Navigate(uri))
            {
                _tracker.AddPending(uri, viewModelFactory);
            }
        }

        public void GoBack()
        {
            _frame.GoBack();
        }

        /// <summary>
        /// Also clears again once each navigation started here and not yet done has completed,
        /// since that navigation puts the page it leaves on the back stack.
        /// </summary>
        public void ClearBackStack()
        {
            _tracker.ClearBackStackAfterPending();
            ClearBackStack(_frame);
        }

        private static void ClearBackStack(PhoneApplicationFrame frame)
        {
            while (frame.BackStack.Any())
            {
                frame.RemoveBackEntry();
            }
        }

        public void BackToFirstPage()
        {
            while (_frame.BackStack.Count() > 1)
            {
                _frame.RemoveBackEntry();
            }
        }

        /// <summary>A navigation started here that has not completed yet.</summary>
        private sealed class PendingNavigation
        {
            public Uri Uri;
            public Func<ViewModelBase> Factory;
            public bool ClearBackStack;
        }

        private sealed class FrameTracker
        {
            private readonly object _sync = new object();
            private readonly List<PendingNavigation> _pending = new List<PendingNavigation>();
            private readonly PhoneApplicationFrame _frame;
            private FrameworkElement _currentPage;

            public FrameTracker(PhoneApplicationFrame frame)
            {
                _frame = frame;
                _currentPage = frame.Content as FrameworkElement;
                frame.Navigated += Frame_Navigated;
                frame.NavigationStopped += Frame_NavigationStopped;
                frame.NavigationFailed += Frame_NavigationFailed;
                PhoneApplicationService.Current.Activated += (s, e) => CurrentViewModel(vm => vm.IsBeingActivated());
                PhoneApplicationService.Current.Deactivated += (s, e) => CurrentViewModel(vm => vm.IsBeingDeactivated());
            }

            private void CurrentViewModel(Action<ViewModelBase> action)
            {
                var viewModel = _currentPage != null ? _currentPage.DataContext as ViewModelBase : null;
                if (viewModel != null)
                {
                    action(viewModel);
                }
            }

            public PendingNavigation AddPending(Uri uri, Func<ViewModelBase> factory)
            {
                var pending = new PendingNavigation { Uri = uri, Factory = factory };
                lock (_sync)
                {
                    _pending.Add(pending);
                }
                return pending;
            }

            public void ClearBackStackAfterPending()
            {
                lock (_sync)
                {
                    foreach (var pending in _pending)
                    {
                        pending.ClearBackStack = true;
                    }
                }
            }

            /// <summary>
            /// The oldest pending navigation to this URI, taken off the list, or null.
            /// </summary>
            private PendingNavigation TakePending(Uri uri)
            {
                if (uri == null)
                {
                    return null;
                }
                lock (_sync)
                {
                    var pending = _pending.FirstOrDefault(p => string.Equals(p.Uri.OriginalString, uri.OriginalString, StringComparison.OrdinalIgnoreCase));
                    if (pending != null)
                    {
                        _pending.Remove(pending);
                    }
                    return pending;
                }
            }

            private void Frame_NavigationStopped(object sender, NavigationEventArgs e)
            {
                TakePending(e.Uri);
            }

            private void Frame_NavigationFailed(object sender, NavigationFailedEventArgs e)
            {
                TakePending(e.Uri);
            }

            private void Frame_Navigated(object sender, NavigationEventArgs e)
            {
                var pending = e.NavigationMode == NavigationMode.New ? TakePending(e.Uri) : null;

                var oldPage = _currentPage;
                var newPage = e.Content as FrameworkElement;
                _currentPage = newPage;

                if (oldPage != null && oldPage != newPage)
                {
                    var oldViewModel = oldPage.DataContext as ViewModelBase;
                    if (oldViewModel != null)
                    {
                        if (e.NavigationMode == NavigationMode.Back)
                        {
                            oldViewModel.Cleanup();
                        }
                    }
                }

                if (pending != null && pending.ClearBackStack)
                {
                    ApplicationFrameNavigationService.ClearBackStack(_frame);
                }
                if (newPage == null)
                {
                    return;
                }
                if (pending != null && pending.Factory != null)
                {
                    // Set before the page's OnNavigatedTo runs, which makes its own view model
                    // only while DataContext is null.
                    newPage.DataContext = pending.Factory();
                }
            }
        }
    }
}
