/*
 * Validates an edited group name when the user presses back. A name that is empty or equal to the
 * selected group's Name is not checked. A changed name goes through CheckValue.CheckGroupName; a
 * non-empty message is shown and the back is cancelled, otherwise the edit view model's
 * CheckGroupName runs and the page closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using CyneRel.Common;
using CyneRel.ViewModel;
using System.IO.IsolatedStorage;
using CyneRel.Utility;

namespace CyneRel.View
{
    public partial class UserGroupEditView : PhoneApplicationPage
    {
        public UserGroupEditView()
        {
            InitializeComponent();
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            if (!String.IsNullOrEmpty(ViewModelLocator.Instance.UserGroupEditVM.GroupName))
            {
                if (ViewModelLocator.Instance.UserGroupEditVM.GroupName != ViewModelLocator.Instance.UserGroupVM.SelectedGroup.Name)
                {
                    // Returns a message only when the name fails the check; an empty result means
                    // the name is accepted.
                    String message = CheckValue.CheckGroupName(ViewModelLocator.Instance.UserGroupEditVM.GroupName, false);
                    if (!String.IsNullOrEmpty(message))
                    {
                        MessageBox.Show(message);
                        e.Cancel = true;
                        return;
                    }
                    ViewModelLocator.Instance.UserGroupEditVM.CheckGroupName();
                }
            }
            base.OnBackKeyPress(e);
        }
    }
}
