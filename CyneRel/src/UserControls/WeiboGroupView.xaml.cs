/*
 * Dialog that hands its view model to DialogBase; its content comes from XAML.
 */
using JalvabexUI.ViewModel;
using JalvabexUI.UserControls;

namespace CyneRel.UserControls
{
    public partial class WeiboGroupView : DialogBase
    {
        public WeiboGroupView(DialogViewModelBase viewModel) : base(viewModel)
        {
            InitializeComponent();
        }
    }
}
