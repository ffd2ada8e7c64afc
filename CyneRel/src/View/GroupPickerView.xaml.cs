/*
 * Group picker page with OK and Cancel buttons that works with the shared GroupPickerVM from
 * ViewModelLocator. Data is loaded on the first Loaded event only. The page listens for bool
 * messages under the token "Expanded" and expands both selectors on true; that registration is
 * removed when the hardware back key is pressed. Cancel and the back key both call ResetGroup,
 * while OK calls SelectGroup on the view model taken from DataContext.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using JalvabexUI.Messaging;
using CyneRel.Common;
using CyneRel.ViewModel;

namespace CyneRel.View
{
    public partial class GroupPickerView : PhoneApplicationPage
    {
        /// <summary>
        /// Set on the first Loaded; Loaded can fire again for the same page instance, and this flag
        /// keeps LoadData to a single call.
        /// </summary>
        private bool isLoaded;
        private ApplicationBarIconButton _okButton;
        private ApplicationBarIconButton _cancelButton;

        public GroupPickerView()
        {
            InitializeComponent();
            InitAppbar();
            Messenger.Default.Register<bool>(this, "Expanded", (p) =>
            {
                // A false message is ignored, so messages can only expand the selectors, never
                // collapse them.
                if (p)
                {
                    selectorLeft.IsExpanded = true;
                    selectorRight.IsExpanded = true;
                }
            });

            this.Loaded += GroupPickerView_Loaded;
        }

        void GroupPickerView_Loaded(object sender, RoutedEventArgs e)
        {
            if (!isLoaded)
            {
                isLoaded = true;
                ViewModelLocator.Instance.GroupPickerVM.LoadData();
            }
        }

        private void InitAppbar()
        {
            if (this.ApplicationBar == null)
            {
                this.ApplicationBar = new ApplicationBar();
            }

            this._okButton = new ApplicationBarIconButton(new System.Uri("/Skins/Image/Common/appbar_publish.png", System.UriKind.Relative));
            this._okButton.Text = Languages.TalnenexLanguages.OK;
            this._okButton.Click += this._okButton_Click;

            this._cancelButton = new ApplicationBarIconButton(new System.Uri("/Skins/Image/Common/appbar_cancel.png", System.UriKind.Relative));
            this._cancelButton.Text = Languages.TalnenexLanguages.Cancel;
            // Cancel resets the group selection first, then goes back only when a back entry
            // exists.
            this._cancelButton.Click += (e1, e2) =>
            {
                ViewModelLocator.Instance.GroupPickerVM.ResetGroup();
                if (this.NavigationService.CanGoBack)
                {
                    this.NavigationService.GoBack();
                }
            };

            this.ApplicationBar.Buttons.Add(this._okButton);
            this.ApplicationBar.Buttons.Add(this._cancelButton);

            this.ApplicationBar.BackgroundColor = ResourceConstants.AppbarColor;
            this.ApplicationBar.ForegroundColor = ResourceConstants.AppbarForeground;
        }

        private void _okButton_Click(object sender, System.EventArgs e)
        {
            // The view model comes from DataContext here rather than the locator; the cast result
            // is used without a null check, and this handler does not navigate.
            GroupPickerViewModel vm = this.DataContext as GroupPickerViewModel;
            vm.SelectGroup();
        }

        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            // Resetting before base handling discards the pending choice. Unregistering stops the
            // messenger from calling into this page after it is left.
            ViewModelLocator.Instance.GroupPickerVM.ResetGroup();

            Messenger.Default.Unregister<bool>(this, "Expanded");
            base.OnBackKeyPress(e);
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
        }
    }
}
