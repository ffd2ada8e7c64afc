/*
 * Keeps the list of stored accounts for an account-management page and runs the commands that add,
 * pin, select and delete them. LoadAllUser reads the accounts on a thread-pool thread, adds each
 * one to Users on the UI dispatcher and queues its head image for download. Selecting or deleting
 * an account changes the current account through DataMgr and then UserAccount.GetCurrentUser,
 * moves push registration from the old uid to the new one, resets the main page view model and
 * navigates. Deleting the only account also removes its tiles and leaves for the square page with
 * an emptied back stack.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using JalvabexUI.Command;
using JalvabexUI.ViewModel;
using JalvabexUI.Sevices;

using Utils;
using TalbeVo;
using WeiboPush;
using TalbeVo.Model.JObjectDefine;
using Languages;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using CyneRel.Model;
using CyneRel.Helper;

using JalvabexUI.PromptControl;
using CyneRel.Common;

namespace CyneRel.ViewModel
{
    public class ManageAccountViewModel : ViewModelBase
    {
        /// <summary>
        /// Bound list of accounts; it is filled asynchronously, so it can still be empty or partly
        /// filled right after LoadAllUser returns.
        /// </summary>
        public ObservableCollection<JUserInfor> Users { get; set; }

        public ManageAccountViewModel(INavigationService service) : base(service)
        {
            Users = new ObservableCollection<JUserInfor>();
            // Loads the account list at construction; LoginVM is assigned after this call, so the
            // loading path must not depend on it.
            IsBeingActivated();

            // A single LoginViewModel is kept and reused by AddAccountCommand's page factory, so
            // flags set there persist between visits.
            if (LoginVM == null)
            {
                LoginVM = new LoginViewModel(service);
            }
        }



        /// <summary>
        /// Each activation reloads accounts from storage; Users is cleared at once and refilled
        /// later by queued dispatcher calls.
        /// </summary>
        public override void IsBeingActivated()
        {
            LoadAllUser();
            base.IsBeingActivated();
        }


        public LoginViewModel LoginVM { get; set; }

        #region AddAccountCommand

        DelegateCommand _addAccountCommand;
        public DelegateCommand AddAccountCommand
        {
            get
            {
                // Created once on first read. Automatic message fetching is stopped before the
                // login page opens, and the factory marks the shared LoginVM as coming from this
                // page with SelectIndex 0 before handing it over.
                return _addAccountCommand ?? (_addAccountCommand = new DelegateCommand(() =>
                {
                    DataMgr.Instance.StopMsgAuto();
                    this.NavigationService.Navigate(new Uri("/View/LoginPageView.xaml", UriKind.Relative),
                        () =>
                        {
                            LoginVM.IsFromManageAccountPage = true;
                            LoginVM.SelectIndex = 0;
                            return LoginVM;
                        });
                }));
            }
        }
        #endregion

        #region PinToStartCommand

        private DelegateCommand<JUserInfor> _pinToStartCommand;
        public DelegateCommand<JUserInfor> PinToStartCommand
        {
            get
            {
                return _pinToStartCommand ?? (_pinToStartCommand = new DelegateCommand<JUserInfor>((p) =>
                    {
                        // The tile count is mentions plus comments, e.g. 3 mentions and 2 comments
                        // give 5; it stays 0 when Unread is null. The tile URI carries the
                        // account's LID, so each account gets its own tile, and an account whose
                        // tile is already pinned is left alone.
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            int count = 0;
                            if (p.Unread != null)
                            {

                                count = p.Unread.Mentions + p.Unread.Comments;
                            }
                           StandardTileData tile = new StandardTileData
                            {
                                BackgroundImage = new Uri("/Skins/Image/Common/AccountTile.png", UriKind.Relative),
                                Title = ChineseWordHelper.GetString(p.InnerUser.ScreenName, 8),
                                Count = count,
                                BackBackgroundImage =
                                    new Uri(p.BigHeadImage),
                                BackTitle = TalnenexLanguages.Talnenex
                            };
                            if (!ShellTileHelper.IsPinned(new Uri("/View/MainUserView.xaml?LID=" + p.InnerUser.LID, UriKind.Relative)))
                            {
                                ShellTileHelper.Pin(
                                    new Uri("/View/MainUserView.xaml?LID=" + p.InnerUser.LID, UriKind.Relative), tile);
                            }
                        });
                    }));
            }
        }
        #endregion

        #region Select User Command
        private DelegateCommand<JUserInfor> _selectUserCommand;
        public DelegateCommand<JUserInfor> SelectUserCommand
        {
            get
            {
                return _selectUserCommand ?? (_selectUserCommand = new DelegateCommand<JUserInfor>((p) =>
                {
                    try
                    {
                        // Choosing the account that is already current only navigates; nothing is
                        // switched or reset. Any exception in either branch is only logged as a
                        // warning.
                        if (UserAccount.CurrentUser != null && UserAccount.CurrentUser.Uid == p.InnerUser.Uid)
                        {
                            this.NavigationService.Navigate(new Uri("/View/MainUserView.xaml", UriKind.Relative));
                        }
                        else
                        {
                            PushState pushState = new PushState
                            {
                                IsAtMe = false,
                                IsComment = false,
                                IsFans = false,
                                IsMessage = false
                            };
                            // The old uid must be read before the switch, because GetCurrentUser
                            // replaces UserAccount.CurrentUser; PushService then moves from oldUid
                            // to the new uid, and oldUid stays empty when no account was current.
                            string oldUid = "";
                            if (UserAccount.CurrentUser != null)
                            {
                                oldUid = UserAccount.CurrentUser.Uid;
                            }

                            // DataMgr is switched first so that GetCurrentUser reads the newly
                            // selected account.
                            DataMgr.Instance.SwitchUser(p.InnerUser.LID);
                            UserAccount.GetCurrentUser();

                            PushService.Instance.SwitchUser(UserAccount.CurrentUser.Uid, oldUid);

                            // The main page view model is reset unless the send-only mode is
                            // active, and it is always told to clear the back stack on arrival.
                            if (!ViewModelLocator.Instance.SendWeiBoViewModel.IsSendWeiboOnly)
                            {
                                ViewModelLocator.Instance.MainUserPageVM.Reset();
                            }
                            ViewModelLocator.Instance.MainUserPageVM.IsNeedsClearBackStack = true;
                            this.NavigationService.Navigate(new Uri("/View/MainUserView.xaml", UriKind.Relative));
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Warn(ex.Message);
                    }
                }));
            }
        }

        /// <summary>
        /// Makes the first entry of Users current, with the same reset and navigation as selecting
        /// a user but without touching PushService; the caller handles push. Nothing happens when
        /// Users is empty.
        /// </summary>
        public void SwitchUser()
        {
            if (Users.Count > 0)
            {
                var u = Users[0];
                DataMgr.Instance.SwitchUser(u.InnerUser.LID);
                UserAccount.GetCurrentUser();
                if (!ViewModelLocator.Instance.SendWeiBoViewModel.IsSendWeiboOnly)
                {
                    ViewModelLocator.Instance.MainUserPageVM.Reset();
                }
                ViewModelLocator.Instance.MainUserPageVM.IsNeedsClearBackStack = true;
                this.NavigationService.Navigate(new Uri("/View/MainUserView.xaml", UriKind.Relative));
            }
        }
        #endregion


        #region Delete User Command
        private DelegateCommand<JUserInfor> _deleteUserCommand;
        public DelegateCommand<JUserInfor> DeleteUserCommand
        {
            get
            {
                return _deleteUserCommand ?? (_deleteUserCommand = new DelegateCommand<JUserInfor>((p) =>
                   {
                       // The branch depends on the count before removal. With more than one
                       // account, the account is deleted, its LID tile is unpinned on the
                       // dispatcher, and CurrentUser is cleared if the deleted account was
                       // current. With exactly one, all tiles are cleared and the app leaves for
                       // the square page.
                       if (MessageBox.Show(TalnenexLanguages.DeleteConfirmMsg, TalnenexLanguages.DeleteConfirm,
                           MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                       {
                           string oldUid=string.Empty;
                           if (UserAccount.CurrentUser != null)
                           {
                               oldUid = UserAccount.CurrentUser.Uid;
                           }

                           string sUid = string.Empty;
                           // Example: with 2 accounts, deleting either leaves 1, so SwitchUser
                           // makes the survivor current and sUid gets its uid. With 3 accounts,
                           // deleting the current one leaves CurrentUser null, no switch happens
                           // and sUid stays empty.
                           if (Users.Count > 1)
                           {
                               DataMgr.Instance.DeleteJsonUser(p.InnerUser.LID);
                               Users.Remove(p);

                               Deployment.Current.Dispatcher.BeginInvoke(() =>
                               {

                                   if (ShellTileHelper.IsPinned(new Uri("/View/MainUserView.xaml?LID=" + p.InnerUser.LID, UriKind.Relative)))
                                   {
                                       ShellTileHelper.UnPin(new Uri("/View/MainUserView.xaml?LID=" + p.InnerUser.LID, UriKind.Relative));
                                   }
                                   ToastPrompt.Show(TalnenexLanguages.DeleteSuccess);
                               });
                               // The deleted account's InnerUser.Uid is compared with
                               // CurrentUser.User.Id here, not with CurrentUser.Uid as in the
                               // select command.
                               if (UserAccount.CurrentUser != null && p.InnerUser.Uid == UserAccount.CurrentUser.User.Id)
                               {
                                   UserAccount.CurrentUser = null;
                               }

                               if (Users.Count == 1)
                               {
                                   SwitchUser();
                                   sUid = UserAccount.CurrentUser.Uid;

                               }
                           }
                           else if (Users.Count == 1)
                           {
                               DataMgr.Instance.DeleteJsonUser(p.InnerUser.LID);
                               Users.Remove(p);
                               UserAccount.CurrentUser = null;

                               if (ShellTileHelper.IsPinned(ResourceConstants.SendWeiboPinUrl))
                               {
                                   ShellTileHelper.UnPin(ResourceConstants.SendWeiboPinUrl);
                               }

                               // Every pinned profile tile is removed, whatever uid it names,
                               // because no account remains.
                               var tList = ShellTile.ActiveTiles.Where(s => s.NavigationUri.ToString().Contains("/View/UserProfileView.xaml?uid=")).ToList();
                               tList.ForEach(s =>
                                   {
                                       s.Delete();
                                   });

                               ViewModelLocator.Instance.MainUserPageVM.ClearTile();
                               ToastPrompt.Show(TalnenexLanguages.DeleteSuccess);
                               // A fresh LoginViewModel flagged as coming from this page is given
                               // to the square page, and the back stack is then cleared so the
                               // user cannot return to pages of the deleted account.
                               this.NavigationService.Navigate(new Uri("/View/WeiboSquareView.xaml", UriKind.Relative),
                                   () => new WeiboSquareViewModel(NavigationService)
                                   {
                                       LoginVM = new LoginViewModel(NavigationService) { IsFromManageAccountPage = true }
                                   });
                               this.NavigationService.ClearBackStack();
                           }

                           // The push switch runs only when an account was current before and
                           // the current account has changed. sUid may be empty here.
                           if (!string.IsNullOrEmpty(oldUid) &&
                               (UserAccount.CurrentUser == null || UserAccount.CurrentUser.Uid != oldUid))
                           {
                               PushService.Instance.SwitchUser(sUid, oldUid);
                           }

                       }
                   }));
            }
        }
        #endregion



        #region LoadAllUser
        public void LoadAllUser()
        {
            Users.Clear();

            // Storage is read off the UI thread. A null account set returns early and leaves Users
            // empty, and entries with an empty Uid are skipped.
            ThreadPool.QueueUserWorkItem((p) =>
                {
                    var account = DataMgr.Instance.GetJsonAccounts();
                    if (account == null)
                    {
                        return;
                    }

                    for (int i = 0; i < account.Users.Count; i++)
                    {
                        var user = account.Users[i];
                        if (!string.IsNullOrEmpty(user.InnerUser.Uid))
                        {
                            // Users is only touched on the dispatcher. The uid check keeps a
                            // second, overlapping load from adding the same account twice.
                            Deployment.Current.Dispatcher.BeginInvoke(() =>
                            {
                                var temp =
                                    Users.FirstOrDefault(u => u.InnerUser.Uid.Equals(user.InnerUser.Uid));
                                if (temp == null)
                                {
                                    Users.Add(user);
                                }
                            });

                            // Each account's head image is queued for download. The loop-local
                            // user is captured per iteration, so every callback updates its own
                            // account, and a null image leaves the profile image unchanged.
                            GarraRio.ImageDLoader.InserToPool(new GarraRio.ImageDLoader.ImageTask
                            {
                                url = user.InnerUser.User.ProfileImageUrl,
                                type = ImageDefine.DImageType.IMG_USER_HEAD,
                                loadCompleted = (id, url, image, stream) =>
                                {
                                    if (image != null)
                                    {
                                        user.InnerUser.User.SetProfileImageSource(image as BitmapImage);
                                    }
                                }
                            });
                        }
                    }
                });
        }
        #endregion
    }
}
