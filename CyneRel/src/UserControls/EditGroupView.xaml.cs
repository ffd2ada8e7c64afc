/*
 * A dialog code-behind: it passes the given dialog view model to DialogBase, then loads the markup
 * declared for this view.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using JalvabexUI.UserControls;

namespace CyneRel.UserControls
{
    public partial class EditGroupView : DialogBase
    {
        public EditGroupView(JalvabexUI.ViewModel.DialogViewModelBase viewModel)
            : base(viewModel)
        {
            InitializeComponent();
        }
    }
}
