/*
 * Completes a new account by sending a nickname and gender, then signs the user in. OKCommand
 * checks the nickname locally and builds an activation request from TempUid and TempGsid. On
 * success it hands Username, Password and IsSave to a new LoginViewModel. Nickname and Gender are
 * saved to Tombstoning when the page is deactivated and read back when it is activated.
 */
using CyneRel.Service;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using JalvabexUI.Command;
using JalvabexUI.Sevices;
using JalvabexUI.ViewModel;
using Utils;

namespace CyneRel.ViewModel
{
    public class CompleteRegistrationViewModel : ViewModelBase
    {
        public CompleteRegistrationViewModel(INavigationService service)
            : base(service)
        {
        }

        #region Property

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


        /// <summary>
        /// True is sent as gender code "1" and false as "2" in the activation request.
        /// </summary>
        private bool _gender = true;
        public bool Gender
        {
            get
            {
                return _gender;
            }
            set
            {
                _gender = value;
                RaisePropertyChanged("Gender");
            }

        }

        public string Username
        {
            get;
            set;
        }

        public string Password
        {
            get;
            set;
        }
        /// <summary>
        /// TempUid and TempGsid become the activation request's user id and gsid. Username,
        /// Password and IsSave are used only for the login after activation succeeds.
        /// </summary>
        public string TempUid
        {
            get;
            set;
        }
        public string TempGsid
        {
            get;
            set;
        }

        public bool IsSave
        {
            get;
            set;
        }

        private bool _isBusy;
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }

            set
            {
                _isBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }

        #endregion

        #region Command

        private DelegateCommand<string> _okCommand;
        public DelegateCommand<string> OKCommand
        {
            get
            {
                return _okCommand ?? (_okCommand = new DelegateCommand<string>((p) =>
                {
                    // A null or empty nickname shows a toast and stops. Every rejection returns
                    // before IsBusy is set, so no request is sent.
                    if (Nickname == null || Nickname.ToString() == "")
                    {
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            JalvabexUI.PromptControl.ToastPrompt.Show(Languages.TalnenexLanguages.NicknameEmpty);
                        });
                        return;
                    }
                    Regex reg = new Regex("[\\u4e00-\\u9fa5]", RegexOptions.IgnoreCase);
                    var len = (Nickname.Length + reg.Matches(Nickname).Count);
                    if (len < 4 || len > 30)
                    {
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            JalvabexUI.PromptControl.ToastPrompt.Show(Languages.TalnenexLanguages.NicknameError);
                        });
                        return;
                    }

                    // The whole nickname must be one run of word characters or hyphens. "tom-1"
                    // yields a single match of length 5 and passes. "tom 1" yields two matches and
                    // is rejected. "tom.1" yields only the match "1", shorter than the string, and
                    // is rejected too.
                    reg = new Regex("(?!\\w+\\.[A-Za-z0-9\\-_\\u4e00-\\u9fa5]+)(\\w|-)+");
                    var matchs = reg.Matches(Nickname);
                    if (matchs.Count != 1 || matchs[0].Length != Nickname.Length)
                    {
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            JalvabexUI.PromptControl.ToastPrompt.Show(Languages.TalnenexLanguages.NicknameError);
                        });
                        return;
                    }

                    IsBusy = true;
                    var gender = "1";
                    if (Gender == false)
                    {
                        gender = "2";
                    }


                    NetDefine.AccountActivateArg rqa = new NetDefine.AccountActivateArg()
                    {
                        _nickname = Nickname,
                        _gender = gender,
                        _gsid = TempGsid,
                        _userId = TempUid
                    };
                    VerifyRequestService.Request(new RequestData()
                    {
                        RequestDataType = NetDefine.DataType.RT_Object,
                        RequestType = NetDefine.ServiceType.AccountActivate,
                        RequestArg = rqa,
                        CallBack = (type, succ, resObj, state) =>
                        {
                            // The callback switches to the UI thread before it clears IsBusy and
                            // starts the login, since both touch bound state.
                            Deployment.Current.Dispatcher.BeginInvoke(() =>
                            {
                                IsBusy = false;
                                if (succ)
                                {
                                    // A fresh LoginViewModel performs the sign-in with the stored
                                    // credentials, with IsNeedUserGuide set to true.
                                    LoginViewModel login = new LoginViewModel(NavigationService);
                                    login.IsNeedUserGuide = true;
                                    login.Login(Username, Password, IsSave);
                                }
                                else
                                {
                                    // A failure is reported twice: through ErrorHandler, which is
                                    // given NullRequest as the service type, and by a fixed
                                    // RegactFail message box.
                                    Common.ErrorHandler.DisplayError(resObj, NetDefine.ServiceType.NullRequest);

                                    MessageBox.Show(Languages.TalnenexLanguages.RegactFail);
                                }

                            });
                        }
                    });
                }));
            }

        }

        /// <summary>
        /// Gives the same login-or-failure handling as the OK callback, with logging, for a
        /// callback shape that carries an error code and message. IsBusy is cleared in a second
        /// queued call, which the dispatcher runs after the first.
        /// </summary>
        private void NetCallBack(bool isSucess, string errCode, string errorMessage)
        {
            Logger.Info(String.Format("errcode:{0},isSucess:{1}", errCode, isSucess.ToString()));
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                if (isSucess)
                {
                    Logger.Info("sucess!");
                    LoginViewModel login = new LoginViewModel(NavigationService);
                    login.IsNeedUserGuide = true;
                    login.Login(Username, Password, IsSave);
                }
                else
                {
                    Logger.Info("failed!");
                    MessageBox.Show(Languages.TalnenexLanguages.RegactFail);
                }
            });
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                IsBusy = false;
            });
        }

        #endregion
        #region overrides

        /// <summary>
        /// Called if the user hits the back button to possibly go back here from the login screen.
        /// </summary>
        public override void IsBeingActivated()
        {
            base.IsBeingActivated();

            // Reads back what IsBeingDeactivated stored, so the "Nickname" and "Gender" keys must
            // match on both sides.
            Nickname = Tombstoning.Load<string>("Nickname", null);
            Gender = Tombstoning.Load<bool>("Gender", false);
        }

        /// <summary>
        /// Called if the user hits the back button to go to the login or if we are now continuing into the home page
        /// </summary>
        public override void IsBeingDeactivated()
        {
            base.IsBeingDeactivated();

            // Store the state in case the user places us in the background.
            // This not only handles the standard back behavior, but all cases where we go to the login.
            Tombstoning.Save("Nickname", Nickname);
            Tombstoning.Save("Gender", Gender);
        }
        #endregion
    }
}
