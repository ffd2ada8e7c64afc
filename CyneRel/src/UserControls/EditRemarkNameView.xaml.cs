/*
 * A dialog code-behind: the supplied view model goes to the DialogBase constructor first, then
 * InitializeComponent loads this view's markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using JalvabexUI.UserControls;

namespace CyneRel.UserControls
{
    public partial class EditRemarkNameView : DialogBase
    {
        public EditRemarkNameView(JalvabexUI.ViewModel.DialogViewModelBase viewModel)
            : base(viewModel)
        {
            InitializeComponent();
        }
    }
}
