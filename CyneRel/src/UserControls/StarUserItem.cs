/*
 * Star user variant of the recommended user row: it takes follow and load-more commands from a
 * StarUserViewModel on the current page instead of the user guide view model. It also empties
 * SetFollowButton and SetFollowBinding, so no follow button is built or bound.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using JalvabexUI.Command;
using CyneRel.Model;
using CyneRel.ViewModel;
using System.Windows.Data;
using GarraRio;

namespace CyneRel.UserControls
{
    public class StarUserItem : RecommendUserItem
    {

        public override void SetCommand()
        {
            var viewmodel = ((PhoneApplicationPage)((Frame)Application.Current.RootVisual).Content).DataContext as StarUserViewModel;
            if (viewmodel != null)
            {
                btnFollow.SetCommand(viewmodel.FollowCommand);
                btnFollow.SetCommandParameter(this.Data);
            }
        }

        public override void SetLoadMoreCommand()
        {
            var viewmodel = ((PhoneApplicationPage)((Frame)Application.Current.RootVisual).Content).DataContext as StarUserViewModel;
            // If the page's DataContext is not a StarUserViewModel, viewmodel is null here.
            btnLoadMore.SetCommand(viewmodel.GetMoreCommand);
            var binding = new Binding("LoadMoreContent");
            binding.Source = viewmodel;
            btnLoadMore.SetBinding(ContentControl.ContentProperty, binding);
        }


        /// <summary>
        /// Left empty so btnFollow stays null; SetFollowBinding is emptied too, because the base
        /// version would dereference it.
        /// </summary>
        public override void SetFollowButton()
        {
        }

        public override void SetFollowBinding()
        {
        }

    }
}
