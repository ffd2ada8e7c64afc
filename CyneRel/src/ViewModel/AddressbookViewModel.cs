using System.Collections.ObjectModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.UserData;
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
        /// <summary>
        /// The phone's contacts are written here as a vCard file for the upload.
        /// </summary>
        const string VcardFile = "contacts.vcf";
        private bool _isSyncing;
        /// <summary>
        /// The engine of the running sync; null once it is cancelled, so its late replies are dropped.
        /// </summary>
        NetEngine _engine;
        DelegateCommand _refreshCommand;
        DelegateCommand _cancelCommand;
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

        public DelegateCommand CancelCommand
        {
            get
            {
                return _cancelCommand ?? (_cancelCommand = new DelegateCommand(() =>
                {
                    if (_engine != null)
                    {
                        _engine.NetStopRequest();
                        _engine = null;
                    }
                    IsSyncing = false;
                }));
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

        /// <summary>
        /// Reads the phone's contacts, uploads them as a vCard file (UPLOAD_VCARD) and lists what the
        /// server matched with accounts (GET_CONTACTS).
        /// </summary>
        private void Refresh()
        {
            if (IsSyncing)
            {
                return;
            }
            IsSyncing = true;
            NetEngine engine = _engine = new NetEngine();
            var phoneContacts = new Microsoft.Phone.UserData.Contacts();
            phoneContacts.SearchCompleted += (sender, e) =>
            {
                if (engine != _engine)
                {
                    return;
                }
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                using (StreamWriter writer = new StreamWriter(store.CreateFile(VcardFile)))
                {
                    foreach (Contact contact in e.Results)
                    {
                        writer.WriteLine("BEGIN:VCARD");
                        writer.WriteLine("VERSION:3.0");
                        writer.WriteLine("FN:" + contact.DisplayName);
                        foreach (ContactPhoneNumber number in contact.PhoneNumbers)
                        {
                            writer.WriteLine("TEL:" + number.PhoneNumber);
                        }
                        writer.WriteLine("END:VCARD");
                    }
                }
                engine.insideCallBack = (type, isSuccess, response, state) =>
                {
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        if (engine != _engine)
                        {
                            return;
                        }
                        if (isSuccess)
                        {
                            GetContacts(engine);
                            return;
                        }
                        _engine = null;
                        IsSyncing = false;
                        ErrorHandler.DisplayError(response, type);
                        InformCallbackCompleted();
                    });
                };
                engine.NetRequest(ServiceType.UPLOAD_VCARD, new UploadVcardArg { VcardFilePath = VcardFile }, DataType.JSON);
            };
            phoneContacts.SearchAsync(string.Empty, FilterKind.None, null);
        }

        private void GetContacts(NetEngine engine)
        {
            engine.insideCallBack = (type, isSuccess, response, state) =>
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    if (engine != _engine)
                    {
                        return;
                    }
                    _engine = null;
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
