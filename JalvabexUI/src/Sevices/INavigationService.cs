using System;
using JalvabexUI.ViewModel;

namespace JalvabexUI.Sevices
{
    /// <summary>
    /// Page navigation as view models see it.
    /// </summary>
    public interface INavigationService
    {
        void Navigate(Uri uri);

        /// <summary>
        /// Navigates to the page; the view model the factory makes becomes its DataContext.
        /// </summary>
        void Navigate(Uri uri, Func<ViewModelBase> viewModelFactory);

        void GoBack();

        bool CanGoBack { get; }

        Uri CurrentSource { get; }

        /// <summary>
        /// Removes every entry from the back stack.
        /// </summary>
        void ClearBackStack();

        /// <summary>
        /// Removes the back entries above the first page, so the next GoBack returns to it.
        /// </summary>
        void BackToFirstPage();
    }
}
