/*
 * Timeline item that routes its detail and profile actions to commands on the HotWeiboViewModel
 * bound to the page currently shown in the root frame.
 */
namespace CyneRel.UserControls
{    
    /// <summary>
    /// 微博用户近期最热微博 
    /// </summary>
    public class HotWeiboTimelineItem : TimeLineItem
    {
        private CyneRel.ViewModel.HotWeiboViewModel _vm;
        public CyneRel.ViewModel.HotWeiboViewModel VM 
        {
            get 
            {
                if (_vm == null)
                {
                    // The view model is cached once found, and a null result is looked up again on
                    // the next access.
                    _vm = ((System.Windows.Application.Current.RootVisual as System.Windows.Controls.Frame).Content as Microsoft.Phone.Controls.PhoneApplicationPage).DataContext as ViewModel.HotWeiboViewModel;
                }
                return _vm;
            }        
        }
        protected override void ViewDetailWeibo()
        {
            this.VM.LookDetailCommand.Execute(base.Data);
        }
        protected override void ViewProfile()
        {
            // Sends only the item's user, whereas the detail command gets the whole item.
            this.VM.ViewProfileCommand.Execute(base.Data.User);
        }
    }
}
