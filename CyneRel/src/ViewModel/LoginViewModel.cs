/*
 * Drives the login screen: it holds the typed user name and password, offers e-mail completions as
 * the name changes, sends the login request and routes the result to registration completion, the
 * user guide, the function wizard or the main view. On a successful login it may check whether the
 * user follows a fixed account and ask once per uid whether to follow it. User name, save flag and
 * selected index are saved to tombstoning state on deactivation and restored on activation. Every
 * change to bound properties from network callbacks goes through the UI dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Phone.Tasks;
using NetDefine;
using JalvabexUI.Command;
using JalvabexUI.Messaging;
using JalvabexUI.Sevices;
using JalvabexUI.ViewModel;
using CyneRel.Common;
using CyneRel.Model;
using CyneRel.Service;
using Utils;
using TalbeVo;
using TalbeVo.Model.JObjectDefine;
using WeiboPush;
using Languages;

namespace CyneRel.ViewModel
{
    public class LoginViewModel : ViewModelBase
    {
        /// <summary>
        /// Domain suffixes used by GetAvailableUsername to build completions, kept in this order.
        /// </summary>
        private List<string> availableDomain;

        public LoginViewModel(INavigationService service)
            : base(service)
        {
            // Both the suggestion collection and the domain list must exist before
            // IsBeingActivated runs, because restoring UserName calls its setter, which rebuilds
            // suggestions from them.
            AvailableUserName = new ObservableCollection<string>();
            availableDomain = new List<string>() { "@jalvabex.com", "@jalvabex.cn", "@qq.com", "@126.com", "@gmail.com", "@163.com", "@vip.jalvabex.com", "@hotmail.com", "@sohu.com", "@yahoo.cn", "@139.com", "@189.com", "@3g.jalvabex.cn" };
            IsBeingActivated();
        }

        public bool IsSwitchUser { get; set; }

        private bool _isBusy;

        public bool IsNeedUserGuide { get; set; }

        public bool IsNeedClearStack { get; set; }

        public bool IsUserInfoProtect { get; set; }

        public override void IsBeingActivated()
        {
            // Setting UserName here also refills AvailableUserName from the restored value.
            UserName = Tombstoning.Load<string>("UserName", null);
            bool? isSaveUserName = Tombstoning.Load<bool?>("IsSaveUserName", null);
            // IsSave keeps its default of true when nothing was saved, so only a stored value
            // overrides it.
            if (isSaveUserName.HasValue)
            {
                IsSave = isSaveUserName.Value;
            }
            SelectIndex = Tombstoning.Load<int>("LoginVMSelectIndex", 0);
            IsUserInfoProtect = false;
            IsNeedClearStack = false;
        }

        public override void IsBeingDeactivated()
        {
            // These three keys are the ones IsBeingActivated reads back, so the screen reopens
            // with the same selection, name and save choice.
            Tombstoning.Save("LoginVMSelectIndex", SelectIndex);
            Tombstoning.Save("UserName", UserName);
            Tombstoning.Save("IsSaveUserName", IsSave);
            base.IsBeingDeactivated();
        }

        public bool IsFromManageAccountPage { get; set; }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }

        public bool IsLogined { get; set; }

        public ObservableCollection<string> AvailableUserName { get; set; }

        private int _selectIndex;
        public int SelectIndex
        {
            get { return _selectIndex; }
            set
            {
                _selectIndex = value;
                RaisePropertyChanged("SelectIndex");
            }
        }

        private string _userName;
        public string UserName
        {
            get { return _userName; }
            set
            {
                _userName = value;
                // Each assignment, including clearing, rebuilds the suggestion list before
                // listeners are told the name changed.
                GetAvailableUsername(_userName);
                RaisePropertyChanged("UserName");
            }
        }

        private bool _isSave = true;
        public bool IsSave
        {
            get { return _isSave; }
            set
            {
                _isSave = value;
                RaisePropertyChanged("IsSave");
            }
        }

        private string _password;
        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                RaisePropertyChanged("Password");
            }
        }

        private string _smsNumber;
        public string SmsNumber
        {
            get { return _smsNumber; }
            set
            {
                _smsNumber = value;
                RaisePropertyChanged("SmsNumber");
            }
        }

        public string SelectTimelineId {get;set;}

        private DelegateCommand _loginCommand;
        public DelegateCommand LoginCommand
        {
            get
            {
                // Commands are created lazily on first access and reused afterwards.
                return _loginCommand
                       ?? (_loginCommand = new DelegateCommand(() =>
                           {
                               // An empty name or password stops here with an alert, and no
                               // request is sent.
                               if (string.IsNullOrEmpty(UserName) || string.IsNullOrEmpty(Password))
                               {
                                   MessageBox.Show(TalnenexLanguages.LoginNullAlert);
                                   return;
                               }
                               // This one fixed name and password pair shows build information (wm
                               // value, source and assembly version) in a message box instead of
                               // logging in.
                               if (this.UserName.Equals("showwm") && Password.Equals("<DIAGNOSTIC_CODE>"))
                               {
                                   Assembly asm = Assembly.GetExecutingAssembly();
                                   AssemblyName curAsmName = new AssemblyName(asm.FullName);
                                   string wm = string.Format("wm:{0},from:{1},version:{2}", Constants.WmValue, Constants.From, curAsmName.Version.ToString());
                                   MessageBox.Show(wm);
                                   return;
                               }
                               Login(UserName, Password, IsSave);
                           }));
            }
        }

        private DelegateCommand _clearUsernameCommand;
        public DelegateCommand ClearUsernameCommand
        {
            get
            {
                return _clearUsernameCommand
                       ?? (_clearUsernameCommand = new DelegateCommand(() =>
                           {
                               UserName = "";
                           }));
            }
        }

        private DelegateCommand _clearPasswordCommand;
        public DelegateCommand ClearPasswordCommand
        {
            get
            {
                return _clearPasswordCommand
                       ?? (_clearPasswordCommand = new DelegateCommand(() =>
                           {
                               Password = "";
                           }));
            }
        }

        private DelegateCommand _messageCommand;
        public DelegateCommand MessageCommand
        {
            get
            {
                return _messageCommand
                       ?? (_messageCommand = new DelegateCommand(() =>
                           {
                               Register(Constants.RegisterByMessageUrl);
                           }));
            }
        }

        private DelegateCommand _emailCommand;
        public DelegateCommand EmailCommand
        {
            get
            {
                return _emailCommand
                       ?? (_emailCommand = new DelegateCommand(() =>
                           {
                               Register(Constants.RegisterByEmailUrl);
                           }));
            }
        }

        private DelegateCommand<string> _smsCommand;
        public DelegateCommand<string> SmsCommand
        {
            get
            {
                return _smsCommand
                       ?? (_smsCommand = new DelegateCommand<string>(p =>
                           {
                               SmsComposeTask sms = new SmsComposeTask();
                               // The command parameter is the recipient number; SmsNumber is
                               // cleared once the compose task has been shown.
                               sms.To = p;
                               sms.Show();
                               SmsNumber = "";
                           }));
            }
        }

        private void GetAvailableUsername(string username)
        {
            // The list is cleared first, so an empty or null name leaves no suggestions.
            AvailableUserName.Clear();
            if (string.IsNullOrEmpty(username))
            {
                return;
            }
            int index = username.IndexOf("@");
            if (index > -1)
            {
                string leavedUsername = username.Substring(index, username.Length - index);
                foreach (string item in availableDomain)
                {
                    if (item.StartsWith(leavedUsername))
                    {
                        AvailableUserName.Add(username + item.Substring(leavedUsername.Length, item.Length - leavedUsername.Length));
                    }
                }
            }
            else
            {
                foreach (string item in availableDomain)
                {
                    // With no '@', every domain is appended, so "bob" gives one suggestion per
                    // entry in availableDomain.
                    AvailableUserName.Add(username + item);
                }
            }
        }

        private void Register(string url)
        {
            // The target URL is URL-encoded into the query string; the factory hands the browser
            // view model this instance and marks it as registration.
            NavigationService.Navigate(new Uri("/View/WeiBoBrowserView.xaml?url=" + System.Net.WebUtility.UrlEncode(url) + "&action=register", UriKind.Relative), () => new WeiBoBrowserViewModel(NavigationService) { LoginVM = this, IsRegister = true });
        }

        /// <summary>
        /// Uid of the user logged in before this attempt, later passed to PushService.SwitchUser
        /// next to the new uid.
        /// </summary>
        private string prevLoginUid;
        public void Login(string name, string pwd, bool isSave)
        {
            IsBusy = true;
            // The previous uid is captured before the callback can replace CurrentUser.
            if (null != CyneRel.Model.UserAccount.CurrentUser)
                prevLoginUid = CyneRel.Model.UserAccount.CurrentUser.Uid;
            InnerLogin inLogin = new InnerLogin();
            inLogin._userName = name;
            inLogin._passWord = pwd;
            VerifyRequestService.Request(new RequestData
            {
                RequestDataType = DataType.InnerLogDataType,
                RequestType = ServiceType.eInnerLogSrv,
                RequestArg = inLogin,
                CallBack = new NetEngine.NetCallback((type, success, response, state) =>
                    {
                        if (success)
                        {
                            JInnerUser inUser = response as JInnerUser;
                            if (inUser != null)
                            {
                                // Status "0" sends the user to finish registration with the
                                // temporary gsid and uid; nothing is saved and CurrentUser is not
                                // changed on this path.
                                if (inUser.Status == "0")
                                {
                                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                                        {
                                            IsBusy = false;
                                            NavigationService.Navigate(new Uri("/View/CompleteRegistrationView.xaml", UriKind.Relative), () => new CompleteRegistrationViewModel(NavigationService) { Password = pwd, Username = name, TempGsid = inUser.Gsid, TempUid = inUser.Uid });
                                        });
                                    // Returning here skips the shared IsBusy reset below, which is
                                    // why this branch clears IsBusy itself.
                                    return;
                                }
                                else
                                {
                                    // The account is stored with the typed name as LID and with
                                    // the IsSave property as AutoSave, and it becomes CurrentUser
                                    // before LoginedSucceed reads it.
                                    inUser.LID = name;
                                    inUser.AutoSave = IsSave;
                                    DataMgr.Instance.SaveJsonLoginUser(inUser, false);
                                    CyneRel.Model.UserAccount.CurrentUser = inUser;
                                    LoginedSucceed();
                                    InformCallbackCompleted();
                                    Logger.Info("Login Sucess.");
                                }
                            }
                        }
                        else
                        {
                            // A failure without an ErrorRes or with empty ErrInfo ends silently
                            // apart from the busy flag being cleared.
                            ErrorRes error = response as ErrorRes;
                            if (error != null && !string.IsNullOrEmpty(error.ErrInfo))
                            {
                                Deployment.Current.Dispatcher.BeginInvoke(() =>
                                    {
                                        MessageBox.Show(error.ErrInfo);
                                    });
                            }
                        }
                        // Every path except status "0" ends here, including a success whose
                        // response is not a JInnerUser.
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                            {
                                IsBusy = false;
                            });
                    })
            });
        }

        public void XAuthCallBack(bool isSucess, string errCode, string errorMessage)
        {
            if (isSucess)
            {
                InnerLogin loginArg = new InnerLogin();
                loginArg._userName = UserName;
                loginArg._passWord = Password;
            }
            else
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    IsBusy = false;
                });
                // The message is looked up by resource key "Errcode" plus the code, e.g. code "5"
                // reads "Errcode5"; if no such resource exists, the server's own message is shown.
                string errString = TalnenexLanguages.ResourceManager.GetString(String.Format("Errcode{0}", errCode));
                errString = string.IsNullOrEmpty(errString) ? errorMessage : errString;

                DealError(errCode, errString);
            }
        }

        private void DealError(string errorCode, string errorInfo)
        {
            // The error is sent as a DialogMessage through the default Messenger on the UI thread,
            // with an OK button only.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                DialogMessage msg = new DialogMessage(errorInfo, null);
                msg.Button = MessageBoxButton.OK;
                Messenger.Default.Send<DialogMessage>(msg);
            });
        }

        private void LoginedSucceed()
        {
            // Clearing is dispatched, and setting UserName to empty there also empties the
            // suggestion list.
            ClearInput();
            // When the user guide is needed it takes priority: the follow check, the main
            // navigation and the push user switch are all skipped for this login.
            if (this.IsNeedUserGuide)
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    NavigationService.Navigate(new Uri("/View/UserGuideView.xaml", UriKind.Relative), () => new UserGuideViewModel(this.NavigationService) { SelectIndex = 0 });
                    IsNeedUserGuide = false;
                });
                return;
            }
            CyneRel.Model.UserAccount.GetCurrentUser();
            // An empty stored value for this uid means the follow question has never been
            // answered, so the relationship check runs; once NetCallback stores "true" or "false"
            // it is not run again.
            if ("" == Utils.PersistData.GetValueOrDefault<string>("IsFollowOfficeAccount" + CyneRel.Model.UserAccount.CurrentUser.Uid, ""))
            {
                FollowOfficalAccount();
            }
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                IsLogined = true;
                // Coming from account management resets the main user page so it does not keep the
                // previous account's data.
                if (IsFromManageAccountPage)
                {
                    ViewModelLocator.Instance.MainUserPageVM.Reset();
                    IsFromManageAccountPage = false;
                }

                bool isShowFuncWizard = ViewModelLocator.Instance.PublishVer.IsShowFunctionWizard;
                if(isShowFuncWizard)
                {
                    // 如果需要显示新功能指引界面，则跳转到NewFunctionWizardView.xaml页面
                    NavigationService.Navigate(new Uri("/View/NewFunctionWizardView.xaml", UriKind.Relative));
                    return;
                }

                NavigationService.Navigate(new Uri("/View/MainUserView.xaml", UriKind.Relative));
            });
            // This runs on the calling thread, so it can happen before the dispatched navigation
            // above has run.
            WeiboPush.PushService.Instance.SwitchUser(CyneRel.Model.UserAccount.CurrentUser.Uid, prevLoginUid);
        }

        private void NetCallback(NetDefine.ServiceType type, bool isSucess, object response, TalbeVo.ResState state)
        {
            #region   关注官微
            // Only the relationship-check response is handled; other service types are ignored.
            if (type == NetDefine.ServiceType.eCheckFriendShipSrv)
            {
                JFriendShip[] friendShip = response as JFriendShip[];
                if (friendShip != null)
                {
                    JFriendShip jFriendShip = friendShip[0];
                    // The prompt is shown only when the user neither follows the account one-way
                    // nor is mutual friends with it; in those two cases nothing is stored, so the
                    // check runs again on the next login.
                    if (jFriendShip.RelationType != DetailFriendShip.eFollowedOnly && jFriendShip.RelationType != DetailFriendShip.eFriendRelation)
                    {
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            if (MessageBox.Show(TalnenexLanguages.IsFollowOfficialAccount, TalnenexLanguages.MsgAlert, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                            {
                                // The answer is stored for this uid before the follow request is
                                // sent, so the prompt is not repeated; the add request has no
                                // callback, so its result is not observed.
                                Utils.PersistData.AddOrUpdateValueNeedMenuSave("IsFollowOfficeAccount" + CyneRel.Model.UserAccount.CurrentUser.Uid, "true");
                                NetEngine follow = new NetEngine();
                                FriendShip fshipArgs = new FriendShip();
                                fshipArgs._userId = "2004287405";
                                follow.NetRequest(NetDefine.ServiceType.eAddFriendShipSrv, fshipArgs, NetDefine.DataType.TextDataType, null);
                            }
                            else
                            {
                                Utils.PersistData.AddOrUpdateValueNeedMenuSave("IsFollowOfficeAccount" + CyneRel.Model.UserAccount.CurrentUser.Uid, "false");
                            }
                        });
                    }
                }
            }
            #endregion
        }

        private void ClearInput()
        {
            // Runs through the dispatcher, so the fields are cleared after the login callback has
            // returned.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                UserName = string.Empty;
                Password = string.Empty;
            });
        }

        private void FollowOfficalAccount()
        {
            // A user logged in as the fixed uid itself is never checked against it.
            if ("2004287405" == CyneRel.Model.UserAccount.CurrentUser.Uid)
            {
                return;
            }

            NetEngine follow = new NetEngine();
            // NetCallback is subscribed before the request so the relationship response is routed
            // to it.
            follow.insideCallBack += NetCallback;
            BatchFriendShip bfsArgs = new BatchFriendShip();
            bfsArgs.Ids = "2004287405";
            follow.NetRequest(NetDefine.ServiceType.eCheckFriendShipSrv, bfsArgs, NetDefine.DataType.JsonDataType, null);
        }

    }
}
