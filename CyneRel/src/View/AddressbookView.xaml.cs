/*
 * Phone page that builds its localized app bar in code and sends taps on the refresh button to the
 * view model's RefreshCommand, creating that view model on demand with a navigation service
 * wrapping the app's root frame.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using JalvabexUI.Sevices;
using CyneRel.Common;
using CyneRel.Service;
using CyneRel.ViewModel;
using Microsoft.Phone.Shell;
using Languages;


namespace CyneRel.View
{
    public partial class AddressbookView : PhoneApplicationPage
    {
        public AddressbookView()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so the app bar is in place once the constructor
            // returns.
            InitAppBar();
        }

        public AddressbookViewModel VM
        {
            get
            {
                // Created lazily when no DataContext was set, so the app bar refresh still has a
                // view model.
                if (DataContext == null)
                {
                    // Requires Application.Current to be an App; otherwise the cast yields null
                    // and reading RootFrame throws.
                    PhoneApplicationFrame frame = (Application.Current as App).RootFrame;
                    DataContext = new AddressbookViewModel(new ApplicationFrameNavigationService(frame));
                }

                // The as cast yields null when DataContext holds some other type.
                return DataContext as AddressbookViewModel;
            }
        }

        private void InitAppBar()
        {
            // Built in code so the button label comes from the localized TalnenexLanguages strings.
            ApplicationBar = new ApplicationBar();

            ApplicationBarIconButton btnrefresh = new ApplicationBarIconButton(new Uri(@"/Skins/Image/Common/appbar_refresh.png", UriKind.Relative));
            btnrefresh.Text = TalnenexLanguages.Refresh;
            // VM is read at each tap rather than at construction, so a DataContext assigned later
            // is the one used; the command gets a null parameter.
            btnrefresh.Click += (obj, arg) => { VM.RefreshCommand.Execute(null); };
            ApplicationBar.Buttons.Add(btnrefresh);

            ApplicationBar.BackgroundColor = ResourceConstants.AppbarColor;
            ApplicationBar.ForegroundColor = ResourceConstants.AppbarForeground;

        }
    }
}
