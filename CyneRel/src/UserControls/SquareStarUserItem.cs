/*
 * Ties each entry's follow, load-more and profile-tap actions to the WeiboSquareViewModel that is
 * the DataContext of the page in the root Frame, while RecommendUserItem keeps the layout and data
 * updates. SetCommand runs on each UpdateData, through SetFollowBinding, so its parameter follows
 * the current Data. SetLoadMoreCommand runs only when the load-more button is first created, so
 * that button stays tied to the view model found then.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using JalvabexUI.Command;
using CyneRel.Model;
using CyneRel.ViewModel;
using System.Windows.Data;
using GarraRio;
using TalbeVo.Model.JObjectDefine;

namespace CyneRel.UserControls
{
    /// <summary>
    /// Entry for the square page. Follow, load-more and profile commands all come from the page's
    /// WeiboSquareViewModel.
    /// </summary>
    public class SquareStarUserItem : RecommendUserItem
    {

        public override void SetCommand()
        {           
            var viewmodel = ((PhoneApplicationPage)((Frame)Application.Current.RootVisual).Content).DataContext as WeiboSquareViewModel;
            btnFollow.SetCommand(viewmodel.FollowCommand);
            // The command receives the RecommendUser itself, as in the base class.
            btnFollow.SetCommandParameter(Data);           
        }

        public override void SetLoadMoreCommand()
        {           
            var viewmodel = ((PhoneApplicationPage)((Frame)Application.Current.RootVisual).Content).DataContext as WeiboSquareViewModel;
            btnLoadMore.SetCommand(viewmodel.GetMoreCommand);
            // The button text comes from the view model's LoadMoreContent, not from the entry.
            var binding = new Binding("LoadMoreContent");
            binding.Source = viewmodel;
            btnLoadMore.SetBinding(ContentControl.ContentProperty, binding);
        }

        /// <summary>
        /// Opens the profile through the page view model's ViewProfileCommand instead of
        /// ViewModelLocator's MainUserPageVM.
        /// </summary>
        public override void left_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            var viewmodel = ((PhoneApplicationPage)((Frame)Application.Current.RootVisual).Content).DataContext as WeiboSquareViewModel;
            var user = new JUser
            {
                Id = Data.User.Uid,
                ScreenName = Data.User.Nick,
                ProfileImageUrl = Data.User.Portrait
            };

            viewmodel.ViewProfileCommand.Execute(user);
        }
    }
}
