/*
 * Dialog that edits the remark name of the user selected in a UserProfileViewModel. SaveCommand
 * sends the text through CommonRequest.UpdateRemark. On success, the new remark is written to the
 * parent's SelectUser, to matching users in MainUserPageVM.Timelines and to the address book, and
 * the dialog closes. IsBusy blocks a second save or a cancel while the request is out.
 */
using System;
using JalvabexUI.Command;
using JalvabexUI.ViewModel;
using JalvabexUI.Sevices;
using TalbeVo.Model.JObjectDefine;
using CyneRel.Common;
using NetDefine;
using TalbeVo;
using System.Windows;
using CyneRel.Service;
using Utils;

namespace CyneRel.ViewModel
{
    public class EditRemarkNameViewModel : DialogViewModelBase
    {
        public EditRemarkNameViewModel(INavigationService nav, UserProfileViewModel vm)
            : base(nav)
        {
            parentVM = vm;
        }

        UserProfileViewModel parentVM;

        private string _keywords;
        public string Keywords
        {
            get
            {
                return _keywords;
            }
            set
            {
                // A value ending in "\r" is not stored but triggers SaveCommand, so pressing Enter
                // saves the text held before it. The notification then makes the box read back
                // that text.
                if (!string.IsNullOrEmpty(value) && value.EndsWith("\r"))
                {
                    SaveCommand.Execute(null);
                }
                else
                {
                    _keywords = value;
                }
                this.RaisePropertyChanged(() => this.Keywords);
            }
        }

        bool _isBusy;
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                _isBusy = value;
                this.RaisePropertyChanged(() => this.IsBusy);
            }
        }

        private DelegateCommand _saveCommand;
        public DelegateCommand SaveCommand
        {
            get
            {
                return _saveCommand ?? (_saveCommand = new DelegateCommand(() =>
                {
                    // IsBusy is set before the request and cleared only by the third callback
                    // passed to UpdateRemark, on the UI thread.
                    if (IsBusy)
                    {
                        return;
                    }
                    IsBusy = true;
                   try
                   {
                    // The id is captured once, so the timeline loop in the callback compares
                    // against the user the request was made for.
                    string uid = parentVM.SelectUser.Id;
                    UpdateRemarkArg arg = new UpdateRemarkArg
                    {
                        Remark = Keywords,
                        Uid = uid
                    };
                    CommonRequest.UpdateRemark(arg, (user) =>
                    {
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            // The user from the reply is swapped for the parent's SelectUser,
                            // given the Keywords remark and assigned back to the parent.
                            user = parentVM.SelectUser;
                            user.Remark = Keywords;
                            parentVM.SelectUser = user;
                            Close();
                            JalvabexUI.PromptControl.ToastPrompt.Show(Languages.TalnenexLanguages.EditRemarkSuccess);
                            //对于Timelieines 中的用户进行备注名修改
                            foreach (var item in ViewModelLocator.Instance.MainUserPageVM.Timelines)
                            {
                                // Every timeline item whose user id matches gets the same remark.
                                if (item.User.Id == uid)
                                {
                                    item.User.Remark = Keywords;
                                }
                            }
                            //对于通信录的用户进行备注名修改
                            AddressBookService.UpdateUser(user.Id, user.Remark);
                            GroupUIService.UpdateUIAddressBook(user);
                        });

                    }, (error, type) =>
                    {
                        ErrorHandler.DisplayError(error, type);
                    }, () =>
                    {
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            IsBusy = false;
                        });
                    });

                   }
                   catch (Exception ex) { Logger.Fatal(ex.Message); }

                }));
            }
        }

        private DelegateCommand _cancelCommand;
        public DelegateCommand CancelCommand
        {
            get
            {
                return _cancelCommand ?? (_cancelCommand = new DelegateCommand(() =>
                {
                    // Closing is refused while a save is pending.
                    if (IsBusy)
                    {
                        return;
                    }
                    Close();
                }));
            }
        }

    }
}
