using System.Collections.ObjectModel;
using System.Windows;
using Microsoft.Phone.Tasks;
using JalvabexUI.Command;
using JalvabexUI.Sevices;
using JalvabexUI.ViewModel;
using CyneRel.Common;
using CyneRel.Model;
using CyneRel.Service;
using Languages;
using NetDefine;
using TalbeVo;
using TalbeVo.Model.JObjectDefine;

namespace CyneRel.ViewModel
{
    /// <summary>
    /// The phone's contacts as the server matched them with accounts: a contact with an account
    /// can be followed, one without is invited by text message.
    /// </summary>
    public class AddressbookViewModel : ViewModelBase
    {
        private bool _isSyncing;
        DelegateCommand _refreshCommand;
        DelegateCommand<PhoneUser> _followCommand;
        DelegateCommand<PhoneUser> _smsInviteCommand;

        public AddressbookViewModel(INavigationService service)
            : base(service)
        {
            Contacts = new ObservableCollection<PhoneUser>();
            Refresh();
        }

        public ObservableCollection<PhoneUser> Contacts { get; private set; }

        public bool IsSyncing
        {
            get { return _isSyncing; }
            set
            {
                _isSyncing = value;
                RaisePropertyChanged(() => IsSyncing);
            }
        }

        public DelegateCommand RefreshCommand
        {
            get
            {
                return _refreshCommand ?? (_refreshCommand = new DelegateCommand(Refresh));
            }
        }

        /// <summary>
        /// Follows the account of a contact; on success the contact reads as followed.
        /// </summary>
        public DelegateCommand<PhoneUser> FollowCommand
        {
            get
            {
                return _followCommand ?? (_followCommand = new DelegateCommand<PhoneUser>((contact) =>
                {
                    FriendShip data = new FriendShip { _userId = contact.User.Id };
                    data.requestId = contact.User.Id;
                    CommonRequest.Follow(data, (user) =>
                    {
                        Deployment.Current.Dispatcher.BeginInvoke(() => { contact.IsFollowing = true; });
                    }, (error, type) =>
                    {
                        ErrorHandler.DisplayError(error, type);
                    }, null);
                }));
            }
        }

        public DelegateCommand<PhoneUser> SMSInviteCommand
        {
            get
            {
                return _smsInviteCommand ?? (_smsInviteCommand = new DelegateCommand<PhoneUser>((contact) =>
                {
                    new SmsComposeTask
                    {
                        To = contact.PhoneNumber,
                        Body = string.Format(TalnenexLanguages.InviteFriends, UserAccount.CurrentUser.ScreenName)
                    }.Show();
                }));
            }
        }

        private void Refresh()
        {
            if (IsSyncing)
            {
                return;
            }
            IsSyncing = true;
            NetEngine engine = new NetEngine();
            engine.insideCallBack = (type, isSuccess, response, state) =>
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    IsSyncing = false;
                    ContactRes res = response as ContactRes;
                    if (!isSuccess)
                    {
                        ErrorHandler.DisplayError(response, type);
                    }
                    else if (res != null)
                    {
                        Contacts.Clear();
                        foreach (PhoneUser contact in res.Contacts)
                        {
                            Contacts.Add(contact);
                        }
                    }
                    InformCallbackCompleted();
                });
            };
            engine.NetRequest(ServiceType.GET_CONTACTS, new CmdBase(), DataType.JSON);
        }
    }
}
