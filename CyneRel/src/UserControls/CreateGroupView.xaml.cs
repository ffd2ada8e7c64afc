/*
 * Public dialog view: it hands its dialog view model to DialogBase, then InitializeComponent
 * builds the layout defined in its markup.
 */
using System.Windows;
using System.Windows.Controls;
using CyneRel.ViewModel;

namespace CyneRel.UserControls
{
    public partial class CreateGroupView : JalvabexUI.UserControls.DialogBase
    {
        public CreateGroupView(JalvabexUI.ViewModel.DialogViewModelBase viewModel):base(viewModel)
        {
            InitializeComponent();
        }      
    }
}
