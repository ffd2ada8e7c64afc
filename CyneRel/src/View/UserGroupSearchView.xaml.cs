/*
 * Filters the group users by keyword as the user types. The list loads on arrival only while the
 * keyword box is empty. Leaving for the main view or the group select view resets the search view
 * model, and other destinations keep its state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using CyneRel.Common;
using CyneRel.ViewModel;
using JalvabexUI;

namespace CyneRel.View
{
    public partial class UserGroupSearchView : PhoneApplicationPage
    {
        public UserGroupSearchView()
        {
            InitializeComponent();
        }

        private void tb_keyword_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Runs on every text change, so each keystroke filters the list again with the full
            // current text.
            ViewModelLocator.Instance.UserGroupSearchVM.FilterUsers(tb_keyword.Text);
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            // Coming back with a keyword still in the box skips Load, so the filtered list is
            // kept.
            if (String.IsNullOrEmpty(tb_keyword.Text))
            {
                ViewModelLocator.Instance.UserGroupSearchVM.Load();
            }
            base.OnNavigatedTo(e);
        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            // Matched by substring of the target URI, so query strings on those pages still
            // trigger the reset.
            if (e.Uri.ToString().Contains("/View/MainUserView.xaml") ||
                e.Uri.ToString().Contains("/View/UserGroupSelectView.xaml"))
            {
                ViewModelLocator.Instance.UserGroupSearchVM.Reset();
            }
            base.OnNavigatedFrom(e);
        }
    }
}
