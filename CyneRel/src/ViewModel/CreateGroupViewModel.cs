/*
 * Drives the dialog that creates a new contact group from a typed name. SaveCommand checks the
 * name with CheckValue.CheckGroupName, and if it passes, CreateGroup sends a GROUP_SET request
 * with action 0. netRequestCallback then queues work on the UI dispatcher that registers the
 * returned group with the services and view models and closes the dialog. When the dialog was
 * opened from EditGroupViewModel, it also passes the group back there. Open(parent) and
 * OpenFromMain set parentVm and isNewGroupFromMain, which decide where control returns.
 */
using JalvabexUI.ViewModel;
using CyneRel.Model;
using System;
using JalvabexUI.Command;
using TalbeVo;
using System.Windows;
using NetDefine;
using TalbeVo.Model.JObjectDefine;
using Utils;
using System.Windows.Threading;
using CyneRel.Utility;
using CyneRel.Service;

namespace CyneRel.ViewModel
{
    public class CreateGroupViewModel : DialogViewModelBase
    {
        private bool _isBusy;
        /// <summary>
        /// Is Busy
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                _isBusy = value;
                RaisePropertyChanged(() => IsBusy);
            }
        }

        DelegateCommand<JGroup> _saveCommand;
        public DelegateCommand<JGroup> SaveCommand
        {
            get
            {
                return _saveCommand ?? (_saveCommand = new DelegateCommand<JGroup>(p =>
                {
                    // A non-empty message means the name was rejected. The message is shown and no
                    // request is sent.
                    string msg = CheckValue.CheckGroupName(GroupName, true);
                    if (!string.IsNullOrEmpty(msg))
                    {
                        MessageBox.Show(msg);
                        return;
                    }
                    CreateGroup();
                }));
            }
        }

        DelegateCommand _cancelCommand;
        public DelegateCommand CancelCommand
        {
            get
            {
                return _cancelCommand ?? (_cancelCommand = new DelegateCommand(() =>
                {
                    Close();
                }));
            }
        }
        private string _groupName;

        public string GroupName
        {
            get { return _groupName; }
            set
            {
                // A value ending in a carriage return is not stored. Instead it runs SaveCommand
                // with the name held before, so text containing "\r" never reaches GroupName.
                if (!string.IsNullOrEmpty(value) && value.EndsWith("\r"))
                {
                    SaveCommand.Execute(null);
                    return;
                }
                _groupName = value;
                RaisePropertyChanged(() => GroupName);
            }
        }
        private EditGroupViewModel parentVm;
        private bool isNewGroupFromMain = false;

        private void CreateGroup()
        {
            // IsBusy stops a second request while one is in flight. Only netRequestCallback clears
            // it.
            if (!IsBusy)
            {
                IsBusy = true;
                NetEngine service = new NetEngine();
                service.insideCallBack = new NetEngine.NetCallback(netRequestCallback);

                CreateGroupCmd cmd = new CreateGroupCmd()
                {
                    action = 0,
                    name = this.GroupName
                };
                service.NetRequest(NetDefine.ServiceType.GROUP_SET, cmd, NetDefine.DataType.JSON, null);
            }
        }

        /// <summary>
        /// May run off the UI thread, so every UI and view-model update is queued through the
        /// dispatcher. A success whose response is not a JGroup does nothing except clear IsBusy.
        /// </summary>
        private void netRequestCallback(NetDefine.ServiceType type, bool isSucess, object response, TalbeVo.ResState state)
        {
            if (isSucess)
            {
                JGroup temObject = response as JGroup;
                if (temObject != null)
                {
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        ViewModelLocator.Instance.WeiboGroupVM.IsNeedRefresh = true;
                        AddressBookService.AddGroup(temObject);
                        GroupService.AddGroup(temObject);
                        ViewModelLocator.Instance.GroupPickerVM.AddGroup(temObject);
                        if (ViewModelLocator.Instance.MainUserPageVM.IsAddressBookLoaded)
                        {
                            // This second BeginInvoke queues the ContactGroups add behind the work
                            // item that is currently running.
                            Deployment.Current.Dispatcher.BeginInvoke(() =>
                            {
                                ViewModelLocator.Instance.MainUserPageVM.ContactGroups.Add(temObject);
                            });
                        }
                        this.Close();
                        // parentVm is set only by Open(parent), so this branch relies on the
                        // dialog having been opened that way.
                        if (!isNewGroupFromMain)
                        {
                            parentVm.AddNewGroup(temObject);
                        }
                    });
                }
            }
            else if (response is InnErrorRes)
            {
                InnErrorRes innerError = response as InnErrorRes;
                Logger.Warn(innerError.ErrMsg);
                Logger.Warn(innerError.ErrNo);
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    MessageBox.Show(innerError.ErrMsg);
                });
            }
            else
            {
                Common.ErrorHandler.DisplayError(response as ErrorRes, type);
            }

            // Queued in every branch, so the dialog accepts a new save after either success or
            // failure.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                IsBusy = false;
            });
        }

        public void Open(EditGroupViewModel parent)
        {
            parentVm = parent;
            isNewGroupFromMain = false;
            // The editor dialog is closed before this one opens. Closed and AddNewGroup open it
            // again.
            parent.Close();
            base.Open();
        }

        public void OpenFromMain()
        {
            isNewGroupFromMain = true;
            base.Open();
        }

        public override void Closed()
        {
            // Clears the name for the next opening. An empty string skips the carriage-return
            // check.
            GroupName = "";
            if (!isNewGroupFromMain && parentVm != null)
                parentVm.Open();
        }
    }
}
