/*
 * Wraps a JGroup with a selection flag for group editing; setting IsChecked raises a change
 * notification, while replacing Group raises none.
 */
using JalvabexUI.ViewModel;
using CyneRel.Common;
using TalbeVo.Model.JObjectDefine;

namespace CyneRel.Model
{
    public class EditGroupModel : ViewModelBase
    {
        public EditGroupModel(JGroup group) : base(null)
        {
            Group = group;
        }

        public JGroup Group { get; set; }
        private bool _isChecked;
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                RaisePropertyChanged(() => IsChecked);
            }
        }


    }
}
