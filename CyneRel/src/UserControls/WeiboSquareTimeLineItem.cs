/*
 * Timeline item for the square page that routes the view-detail, profile and image actions to the
 * page's WeiboSquareViewModel and builds no context menu.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using CyneRel.Model;
using CyneRel.ViewModel;
using TalbeVo.Model.JObjectDefine;

namespace CyneRel.UserControls
{
    public class WeiboSquareTimeLineItem : TimeLineItem
    {
        private WeiboSquareViewModel _vm;

        public WeiboSquareViewModel VM
        {
            get
            {
                // Found on first use from the page shown in the root Frame, then cached for the
                // item's lifetime.
                if (null == _vm)
                {
                    PhoneApplicationPage page = (((Application.Current.RootVisual as Frame).Content) as PhoneApplicationPage);
                    _vm = page.DataContext as WeiboSquareViewModel;
                }
                return _vm;
            }
        }

        /// <summary>
        /// Left empty, so square items get no menu from this method.
        /// </summary>
        protected override void SetupMenu()
        {
        }

        protected override void ViewDetailWeibo()
        {
            VM.LookDetailCommand.Execute(Data);
        }

        protected override void ViewProfile()
        {
            VM.ViewProfileCommand.Execute(Data.User);
        }

        /// <summary>
        /// Without a signed-in user it navigates to the login page, passing a lambda that creates
        /// its LoginViewModel; otherwise it sizes the middle image view from WeiboImage and opens
        /// it at the given position. ViewImageCommand runs in both cases.
        /// </summary>
        protected override void ViewBigImage(JStatus status, Point position)
        {
            if (UserAccount.CurrentUser==null)
            {
                VM.NavigationService.Navigate(new System.Uri("/View/LoginPageView.xaml", System.UriKind.Relative), ()=> new LoginViewModel(VM.NavigationService));
            }
            else
            {
                ViewModelLocator.Instance.MiddleImageVM.SetOriginSize(WeiboImage.ActualWidth, WeiboImage.ActualHeight);
                ViewModelLocator.Instance.MiddleImageVM.Open(status, position);
            }
            VM.ViewImageCommand.Execute(status);
        }
    }
}
