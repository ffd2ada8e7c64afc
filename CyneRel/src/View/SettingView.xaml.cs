/*
 * Code-behind for the settings page, which takes its data context from the shared settings view
 * model each time it loads. On load it may offer to email the log after a completed feedback send,
 * and orientation changes swap margins, heights and backgrounds. The back key is always cancelled
 * so the page decides where to go: it clears the back stack when the view model asks, stays put
 * while a picker is open, or goes back through the view model's navigation service. Ten taps on an
 * image open a diagnostics page.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using CyneRel.Common;
using CyneRel.Model;
using CyneRel.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Xml.Serialization;
using Utils;
using TalbeVo;

namespace CyneRel.View
{
    public partial class SettingView : PhoneApplicationPage
    {
        //记录轻触次数
        private int tapCount = 0;
        public SettingView()
        {
            InitializeComponent();
            OrientationChanged += SettingView_OrientationChanged;
            Loaded += SettingView_Loaded;
        }

        /// <summary>
        /// Loaded can fire on every visit, so the data context and the theme selection are
        /// refreshed each time the page appears.
        /// </summary>
        void SettingView_Loaded(object sender, RoutedEventArgs e)
        {
            this.DataContext = ViewModelLocator.Instance.SettingVM;
            // The feedback flag is cleared whether or not the prompt was shown or accepted, so the
            // offer is made once per completed feedback; the prompt appears only when log writing
            // is enabled, which defaults to false.
            if (ViewModelLocator.Instance.SettingVM.IsSendFeedBackCompleted)
            {
                if ( PersistData.GetValueOrDefault(Logger.isWriteLog,false))
                {
                    var result = MessageBox.Show(Languages.TalnenexLanguages.IfSendBackLog2,Languages.TalnenexLanguages.Tip,MessageBoxButton.OKCancel);
                    if (result == MessageBoxResult.OK)
                    {
                        CommonUtils.SendEmailLog();    
                    }
                }
                ViewModelLocator.Instance.SettingVM.IsSendFeedBackCompleted = false;
            }
            
            ViewModelLocator.Instance.SettingVM.ReloadSelectTheme();
        }

        /// <summary>
        /// Reads the page's Orientation property rather than the event args. Landscape sets the
        /// list height to 200 and the button side margins to 214; portrait sets them to 500 and 54.
        /// Any other value leaves the layout unchanged.
        /// </summary>
        void SettingView_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            switch(Orientation)
            {
                case PageOrientation.Landscape:
                case PageOrientation.LandscapeLeft:
                case PageOrientation.LandscapeRight:
                    this.spContainer.Margin = new Thickness(0, 0, 0, 0);
                    this.LayoutRoot.Background = ResourceConstants.Background_Landscape;
                    this.listBox1.Margin = new Thickness(0, 10.0, 0, 0.0);
                    this.listBox1.Height = 200.0;
                    this.btnSevicePersonal.Margin = new Thickness(214, 18, 214, 0); 
                    this.btnSeviceCompany.Margin = new Thickness(214, 6, 214, 0); 
                    break;
                case PageOrientation.Portrait:
                case PageOrientation.PortraitDown:
                case PageOrientation.PortraitUp:
                    this.spContainer.Margin = new Thickness(0, 60.0, 0.0, 0.0);
                    this.LayoutRoot.Background = ResourceConstants.Background_Portrait;
                    this.listBox1.Margin = new Thickness(0, 30.0, 0.0, 0.0);
                    this.listBox1.Height = 500.0;
                    this.btnSevicePersonal.Margin = new Thickness(54, 18, 54, 0);
                    this.btnSeviceCompany.Margin = new Thickness(54, 6, 54, 0);
                    break;
                default:
                    break;

            }
        }
        /// <summary>
        /// When a picker opens inline, the outer scroll viewer jumps to its ScrollableHeight, which
        /// is the bottom of the page.
        /// </summary>
        private void ListPicker_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ListPicker item = sender as ListPicker;
            if (item.ListPickerMode == ListPickerMode.Expanded)
            {
                this.pan_Scroll.ScrollToVerticalOffset(pan_Scroll.ScrollableHeight);
            }
        }

        /// <summary>
        /// Automatic message fetching stops whenever this page is left, and the destination is then
        /// logged.
        /// </summary>
        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            TalbeVo.DataMgr.Instance.StopMsgAuto();
            Logger.Info("From " + this.ToString() + " To " + e.Uri.ToString());
            base.OnNavigatedFrom(e);
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            var vm = ViewModelLocator.Instance.SettingVM;
            // The user goes to the square page when no one is signed in, otherwise to the main
            // user page, and every back entry is removed. With the stack empty, CanGoBack is false
            // below, so GoBack is skipped.
            if (vm.IsNeedsClearBackStack)
            {
                vm.IsNeedsClearBackStack = false;
                if ( null == UserAccount.CurrentUser)
                {
                    NavigationServiceHelper.Navigate(NavigationService, new Uri("/View/WeiboSquareView.xaml", UriKind.Relative), () => new CyneRel.ViewModel.WeiboSquareViewModel(vm.NavigationService));
                }
                else
                {
                    NavigationService.Navigate(new Uri("/View/MainUserView.xaml", UriKind.Relative));
                }
                while (NavigationService.BackStack.Any())
                {
                    NavigationService.RemoveBackEntry();
                }
            }
            // The new-message and theme pickers count as open in Full mode and the others in
            // Expanded mode; with any of them open, Back only cancels and the page stays.
            if (lp_newmsg.ListPickerMode == ListPickerMode.Full || lp_font.ListPickerMode == ListPickerMode.Expanded ||
                lp_language.ListPickerMode == ListPickerMode.Expanded || lp_readingMode.ListPickerMode == ListPickerMode.Expanded ||
                lp_theme.ListPickerMode ==  ListPickerMode.Full || lp_imagequality.ListPickerMode == ListPickerMode.Expanded)
            {
                e.Cancel = true;
                return;
            }
            // From here the system's back handling is always suppressed. Going back runs through
            // the view model's navigation service, and with no signed-in user the user manager
            // switches users first.
            e.Cancel = true;
            if ( null == UserAccount.CurrentUser)
            {

                ViewModelLocator.Instance.SettingVM.ManageUserVM.SwitchUser();
            }
            if (NavigationService.CanGoBack)
            {
               ViewModelLocator.Instance.SettingVM.NavigationService.GoBack();
            }
            
            base.OnBackKeyPress(e);
        }

        private void Image_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // The count lives as long as the page instance. The tenth tap resets it and opens
            // diagnostics, so taps 11 to 20 open it again.
            tapCount++;
            if (tapCount >= 10)
            {
                tapCount = 0;
                this.NavigationService.Navigate(new Uri("/View/DiagnosticsView.xaml", UriKind.Relative));
            }
        }
    }
}
