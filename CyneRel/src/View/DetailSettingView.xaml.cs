/*
 * Code-behind for a detail settings page; leaving it makes the shared detail-setting view model
 * apply its notification settings.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using CyneRel.Common;
using CyneRel.Model;
using CyneRel.ViewModel;
using System;
using System.Windows;
using System.Windows.Navigation;
using Utils;
using TalbeVo;

namespace CyneRel.View
{
    public partial class DetailSettingView:PhoneApplicationPage
    {
        public DetailSettingView()
        {
            InitializeComponent();
        }
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Skips a null Uri and the time picker page, so opening the time picker does not apply
            // the settings yet.
            if (null != e.Uri && -1 == e.Uri.OriginalString.IndexOf("TimePickerPage.xaml"))
            {
                ViewModelLocator.Instance.DetailSettingVM.ChangeNotificationSetting();
            }
        }
    }
}
