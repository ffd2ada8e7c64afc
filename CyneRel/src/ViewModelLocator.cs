/*
 * Hands out one shared set of view models to the rest of the app, each created on first request
 * and then cached. The shared locator is looked up in the application resources under "VMLocator".
 * If that key holds no locator, a new one is built instead. Most view models take the current
 * navigation service in their constructor. They capture whatever CurrentNavigation holds at that
 * moment, so it has to be assigned before the first read of any such property. DetailSettingVM,
 * CreateGroupVM, PublishVer and AccountAbnoamalVM are built without it.
 */
using System.Windows;
using JalvabexUI.Sevices;
using CyneRel.MobileAdapter;
using CyneRel.ViewModel;

namespace CyneRel
{
    public class ViewModelLocator
    {
        /// <summary>
        /// Cached result of Instance; once filled, the resource dictionary is not consulted again.
        /// </summary>
        private static ViewModelLocator instance;

        private MiddleImageViewModel _middleImageVM;
        private MainUserViewModel _mainUserPageVM;
        private SettingViewModel _settingVM;
        private SendWeiboViewModel _sendWeiBoViewModel;
        private MyProfileViewModel _myProfileVM;
        private WeiboGroupViewModel _WeiboGroupVM;
        private SendingQueueViewModel _sendingQueueVM;
        private DetailSettingViewModel _detailSettingVM;
        private EditGroupViewModel _editGroupViewModel;
        private CreateGroupViewModel _createGroupVM;
        private PublishVersion _publishVersion;
        private UserGroupViewModel _userGroupVM;
        private UserGroupEditViewModel _userGroupEditVM;
        private UserGroupSearchViewModel _userGroupSearchVM;
        private UserGroupSelectViewModel _userGroupSelectVM;
        private AccountAbnormalViewModel _accountAbnormalVM;
        private GroupPickerViewModel _groupPickerVM;

        public static ViewModelLocator Instance
        {
            get
            {
                if (instance == null)
                {
                    // Prefers the locator declared as an application resource so code-behind and
                    // XAML bindings share the same object; the "as" cast yields null when the key
                    // holds some other type.
                    instance = Application.Current.Resources["VMLocator"] as ViewModelLocator;
                    if (instance == null)
                    {
                        // Fallback when no resource-backed locator exists; this object is then
                        // separate from any locator XAML might create later.
                        instance = new ViewModelLocator();
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Passed to each view model at construction time; reassigning it later does not update
        /// view models that were already created.
        /// </summary>
        public INavigationService CurrentNavigation { get; set; }

        /// <summary>
        /// Every lazy property below follows the same rule: the backing field is null only until
        /// the first get, so the constructor runs at most once per locator.
        /// </summary>
        public MiddleImageViewModel MiddleImageVM
        {
            get
            {
                if (_middleImageVM == null)
                {
                    // If CurrentNavigation is still null here, the view model keeps that null for
                    // its whole lifetime because the instance is cached.
                    _middleImageVM = new MiddleImageViewModel(CurrentNavigation);
                }
                return _middleImageVM;
            }
        }

        public MainUserViewModel MainUserPageVM
        {
            get
            {
                if (_mainUserPageVM == null)
                {
                    _mainUserPageVM = new MainUserViewModel(CurrentNavigation);
                }
                return _mainUserPageVM;
            }
        }

        public SettingViewModel SettingVM
        {
            get
            {
                if (_settingVM == null)
                {
                    _settingVM = new SettingViewModel(CurrentNavigation);
                }
                return _settingVM;
            }
        }

        public SendWeiboViewModel SendWeiBoViewModel
        {
            get
            {
                if (_sendWeiBoViewModel == null)
                {
                    _sendWeiBoViewModel = new SendWeiboViewModel(CurrentNavigation);
                }
                return _sendWeiBoViewModel;
            }
        }

        public MyProfileViewModel MyProfileVM
        {
            get
            {
                if (_myProfileVM == null)
                {
                    _myProfileVM = new MyProfileViewModel(CurrentNavigation);
                }
                return _myProfileVM;
            }
        }

        public WeiboGroupViewModel WeiboGroupVM
        {
            get
            {
                if (_WeiboGroupVM == null)
                {
                    _WeiboGroupVM = new WeiboGroupViewModel(CurrentNavigation);
                }
                return _WeiboGroupVM;
            }
        }

        public SendingQueueViewModel SendingQueueVM
        {
            get
            {
                if (_sendingQueueVM == null)
                {
                    _sendingQueueVM = new SendingQueueViewModel(CurrentNavigation);
                }
                return _sendingQueueVM;
            }
        }

        /// <summary>
        /// The view models from here on that take no arguments do not depend on CurrentNavigation,
        /// so their first read can happen before navigation is set.
        /// </summary>
        public DetailSettingViewModel DetailSettingVM
        {
            get
            {
                if (_detailSettingVM == null)
                {
                    _detailSettingVM = new DetailSettingViewModel();
                }
                return _detailSettingVM;
            }
        }

        public EditGroupViewModel EditGroupVM
        {
            get
            {
                if (_editGroupViewModel == null)
                {
                    _editGroupViewModel = new EditGroupViewModel(CurrentNavigation);
                }
                return _editGroupViewModel;
            }
        }

        public CreateGroupViewModel CreateGroupVM
        {
            get 
            {
                if (_createGroupVM == null)
                {
                    _createGroupVM = new CreateGroupViewModel();
                }
                return _createGroupVM;
            }
        }

        /// <summary>
        /// PublishVersion sits among the view models but is cached the same way, so all readers
        /// share one instance.
        /// </summary>
        public PublishVersion PublishVer
        {
            get
            {
                if (_publishVersion == null)
                {
                    _publishVersion = new PublishVersion();
                }
                return _publishVersion;
            }
        }

        public UserGroupViewModel UserGroupVM
        {
            get
            {
                if (_userGroupVM == null)
                {
                    _userGroupVM = new UserGroupViewModel(CurrentNavigation);
                }
                return _userGroupVM;
            }
        }

        public UserGroupEditViewModel UserGroupEditVM
        {
            get
            {
                if (_userGroupEditVM == null)
                {
                    _userGroupEditVM = new UserGroupEditViewModel(CurrentNavigation);
                }
                return _userGroupEditVM;
            }
        }
        public UserGroupSearchViewModel UserGroupSearchVM
        {
            get
            {
                if (_userGroupSearchVM == null)
                {
                    _userGroupSearchVM = new UserGroupSearchViewModel(CurrentNavigation);
                }
                return _userGroupSearchVM;
            }
        }

        public UserGroupSelectViewModel UserGroupSelectVM
        {
            get
            {
                if (_userGroupSelectVM == null)
                {
                    _userGroupSelectVM = new UserGroupSelectViewModel(CurrentNavigation);
                }
                return _userGroupSelectVM;
            }
        }

        /// <summary>
        /// The property name differs in spelling from its backing field; bindings must use the
        /// property name as written.
        /// </summary>
        public AccountAbnormalViewModel AccountAbnoamalVM
        {
            get
            {
                if (_accountAbnormalVM == null)
                {
                    _accountAbnormalVM = new AccountAbnormalViewModel();
                }
                return _accountAbnormalVM;
            }
        }

        /// <summary>
        /// Last of the navigation-dependent view models; as with the others, the first read fixes
        /// which navigation service it holds.
        /// </summary>
        public GroupPickerViewModel GroupPickerVM
        {
            get
            {
                if (_groupPickerVM == null)
                {
                    _groupPickerVM = new GroupPickerViewModel(CurrentNavigation);
                }
                return _groupPickerVM;
            }
        }

    }



   
}
