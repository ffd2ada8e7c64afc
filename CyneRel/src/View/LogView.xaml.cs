/*
 * Page that shows the log through LogViewModel, writes a log line when navigated away from, and
 * handles the back key itself by going back through the view model's navigation service.
 */
using System.ComponentModel;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Utils;

namespace CyneRel.View
{
    public partial class LogView : PhoneApplicationPage
    {
        public LogView()
        {
            InitializeComponent();
        }

        public ViewModel.LogViewModel VM
        {
            get
            {
                return this.DataContext as ViewModel.LogViewModel;
            }
        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            Logger.Info("From " + this.ToString() + " To " + e.Uri.ToString());
            base.OnNavigatedFrom(e);
        }

        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            // Cancelling the default back handling leaves the view model's GoBack as the only
            // navigation; CanGoBack is checked on the page's own NavigationService.
            e.Cancel = true;
            // Log文件很大时，Frame Back加载时间过长，会导致按返回键无响应。所以修改为NavigationService，尝试解决。
            if (this.NavigationService.CanGoBack)
            {
                this.VM.NavigationService.GoBack();
            }

            base.OnBackKeyPress(e);
        }
    }
}
