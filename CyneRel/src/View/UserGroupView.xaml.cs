/*
 * Group page whose application bar holds a single edit button that calls EditGroup on the shared
 * UserGroupVM. Leaving for the main view collapses the view model's no-record indicator, so it is
 * hidden the next time the group view is shown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using CyneRel.Common;
using CyneRel.ViewModel;

namespace CyneRel.View
{
    public partial class UserGroupView : PhoneApplicationPage
    {
        ApplicationBarIconButton _editButton;
        public UserGroupView()
        {
            InitializeComponent();
            initAppbar();
        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            if (e.Uri.ToString().Contains("/View/MainUserView.xaml"))
            {
                // Only for the main view; other destinations keep the current NoRecordVisibility
                // value.
                ViewModelLocator.Instance.UserGroupVM.NoRecordVisibility = Visibility.Collapsed;
            }
            base.OnNavigatedFrom(e);
        }

        private void initAppbar()
        {
            this.ApplicationBar = new ApplicationBar();
            _editButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_edit_group.png", UriKind.Relative));
            _editButton.Text = Languages.TalnenexLanguages.Edit;
            _editButton.Click += new EventHandler((e1, e2) =>
                {
                    // Editing goes through the shared UserGroupVM from ViewModelLocator rather
                    // than this page's DataContext.
                    ViewModelLocator.Instance.UserGroupVM.EditGroup();
                });
            this.ApplicationBar.Buttons.Add(_editButton);
            this.ApplicationBar.BackgroundColor = ResourceConstants.AppbarColor;
            this.ApplicationBar.ForegroundColor = ResourceConstants.AppbarForeground;
        }
    }
}
