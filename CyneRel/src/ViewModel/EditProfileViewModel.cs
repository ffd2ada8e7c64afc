/*
 * Edits the current user's nickname and description. Both fields are restored from tombstone state
 * on activation and saved on deactivation. SaveCommand checks the fields in order and stops at the
 * first failure, and UpdateProfile then sends one ModifyUser request. On success, netCallback
 * applies the new values to UserAccount.CurrentUser, refreshes MyProfileVM and navigates back. The
 * isSaving flag, set in UpdateProfile and cleared in netCallback, allows only one request at a
 * time.
 */
using JalvabexUI.ViewModel;
using JalvabexUI.Sevices;
using JalvabexUI.Command;
using CyneRel.Model;
using CyneRel.Common;
using NetDefine;
using TalbeVo;
using TalbeVo.Model.JObjectDefine;
using Utils;
using TalbeVo.Model;
using CyneRel.Helper;
using System.Windows;
using Languages;
using CyneRel.UIAdapter;
using System.Windows.Threading;

namespace CyneRel.ViewModel
{
    public class EditProfileViewModel : ViewModelBase
    {
         public EditProfileViewModel(INavigationService nav)
            : base(nav)
        {
            // Called from the constructor so that fields saved before tombstoning reappear; each
            // is null when nothing was saved.
            this.IsBeingActivated();
        }

         public override void IsBeingActivated()
         {
             Nickname = Tombstoning.Load<string>("EditProfileNickname", null);
             Description = Tombstoning.Load<string>("EditProfileDescription", null);
             base.IsBeingActivated();
         }

         public override void IsBeingDeactivated()
         {
             Tombstoning.Save("EditProfileNickname", Nickname);
             Tombstoning.Save("EditProfileDescription", Description);
             base.IsBeingDeactivated();
         }

         private string _nickname;
         public string Nickname
         {
             get
             {
                 return _nickname;
             }
             set
             {
                 _nickname = value;
                 RaisePropertyChanged("Nickname");
             }
         }

         private string _description;
         public string Description
         {
             get
             {
                 return _description;
             }
             set
             {
                 _description = value;
                 RaisePropertyChanged("Description");
             }
         }

         private DelegateCommand _saveCommand;
         public DelegateCommand SaveCommand
         {
             get
             {
                 return _saveCommand ?? (_saveCommand = new DelegateCommand(() =>
                 {
                     // The checks run in this order: empty nickname, then a nickname shorter than
                     // 2 or longer than 15 by StringHelper.GetStringLength, then a description
                     // longer than 70. Each failure shows its own message and returns before any
                     // request is sent.
                     if (string.IsNullOrEmpty(Nickname))
                     {
                         Deployment.Current.Dispatcher.BeginInvoke(() => {
                            JalvabexUI.PromptControl.ToastPrompt.Show(Languages.TalnenexLanguages.NicknameEmpty);
                        });
                         return;
                     }
                     if (Helper.StringHelper.GetStringLength(Nickname) < 2)
                     {
                         Deployment.Current.Dispatcher.BeginInvoke(() =>
                         {
                             JalvabexUI.PromptControl.ToastPrompt.Show(Languages.TalnenexLanguages.NicknameError1);
                         });
                         return;
                     }
                     if (Helper.StringHelper.GetStringLength(Nickname) > 15)
                     {
                         Deployment.Current.Dispatcher.BeginInvoke(() => {
                             JalvabexUI.PromptControl.ToastPrompt.Show(Languages.TalnenexLanguages.NicknameError);
                         });
                         return;
                     }
                     if (Helper.StringHelper.GetStringLength(Description) > 70)
                     {
                         MessageBox.Show(Languages.TalnenexLanguages.DescriptionError);
                         return;
                     }
                     // Only a changed nickname on a verified account asks for confirmation. Cancel
                     // stops the save; OK continues, as do unchanged or unverified cases.
                     if (Nickname != Model.UserAccount.CurrentUser.ScreenName)
                     {
                         if (Model.UserAccount.CurrentUser.User.Verified)
                         {
                             if (MessageBox.Show(Languages.TalnenexLanguages.EditNicknameTips, "", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                             {
                                 return;
                             }
                         }
                     }
                     UpdateProfile();
                 }));
             }
         }

         /// <summary>
         /// Set in UpdateProfile and cleared at the start of netCallback whatever the outcome, so a
         /// second save while a request is out is ignored.
         /// </summary>
         bool isSaving;

        
        void UpdateProfile()
        {
            //记录更新资料逻辑块
             if (CyneRel.Model.UserAccount.CurrentUser == null)
             {
                 // With no current user there is nothing to update or to patch in netCallback, so
                 // this is logged and the request is skipped before isSaving is touched.
                 Utils.Logger.Fatal("***null exception***//update user profile, current user is null");
                 return;
             }
             if (isSaving) return;
             isSaving = true;

                NetEngine engine = new NetEngine();
                engine.insideCallBack += new NetEngine.NetCallback(netCallback);
                ModifyUser cmd = new ModifyUser();
                // The request carries the fields as typed. netCallback copies these same fields
                // into the current user, not values from the reply.
                cmd._intro = this.Description;
                cmd._nick = this.Nickname;
                engine.NetRequest(ServiceType.REQUEST_UPDATE_USERPROFILE, cmd, DataType.DataTypeJson, null);
        }

        void netCallback(ServiceType type, bool isSucess, object response, ResState state)
        {
            isSaving = false;

            // Success needs both the flag and a JUser reply. On the UI thread, the local account
            // copy is patched first, then the profile page refreshes from it, and then navigation
            // goes back.
            if (isSucess && response is TalbeVo.Model.JObjectDefine.JUser)
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    JalvabexUI.PromptControl.ToastPrompt.Show(Languages.TalnenexLanguages.UpdateProfileSuccess);

                    CyneRel.Model.UserAccount.CurrentUser.ScreenName = this.Nickname;
                    CyneRel.Model.UserAccount.CurrentUser.User.ScreenName = this.Nickname;
                    CyneRel.Model.UserAccount.CurrentUser.User.Description = this.Description;
                    ViewModelLocator.Instance.MyProfileVM.RefreshCurrentUser(CyneRel.Model.UserAccount.CurrentUser.User);

                    if (NavigationService.CanGoBack)
                    {
                        NavigationService.GoBack();
                    }
                });
                return;
            }
            // An ErrorRes reply shows its ErrInfo; any other failed reply ends without a message.
            if (response is NetDefine.ErrorRes)
            {
                NetDefine.ErrorRes tempError = response as NetDefine.ErrorRes;
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                   MessageBox.Show(tempError.ErrInfo);
               });
            }
        }
    }
}
