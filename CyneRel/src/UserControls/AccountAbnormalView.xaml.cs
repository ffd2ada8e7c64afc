/*
 * Internal-only dialog view: the constructor passes the supplied dialog view model to DialogBase,
 * then InitializeComponent loads the layout from its markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using CyneRel.ViewModel;
using JalvabexUI.UserControls;

namespace CyneRel.UserControls
{
    public partial class AccountAbnormalView : DialogBase
    {
        internal AccountAbnormalView(JalvabexUI.ViewModel.DialogViewModelBase viewModel) :base (viewModel){
            InitializeComponent();
        }
    }
}
