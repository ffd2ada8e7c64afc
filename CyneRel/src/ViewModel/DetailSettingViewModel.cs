/*
 * A view model for a settings detail page. On activation it reads stored preferences from
 * Utils.PersistData and exposes them as bindable properties whose setters write back to the store
 * and copy most values onto SettingVM. CurrentSettingType chooses which single setting panel is
 * visible. The push-notification properties re-read the store on every get and set
 * isPushSettingChanged when written. ChangeNotificationSetting must be called afterwards to save
 * the store and send a PushState to PushService. Because activation goes through setters that
 * touch ViewModelLocator.Instance.SettingVM and MainUserPageVM, constructing this class needs
 * those to exist.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CyneRel.Model;
using JalvabexUI.ViewModel;
using System.Device.Location;
using JalvabexUI.PromptControl;
using WeiboPush;

namespace CyneRel.ViewModel
{
    public class DetailSettingViewModel : ViewModelBase
    {
        /// <summary>
        /// Dirty flag for the push settings. Every push setter sets it, even when the value is
        /// unchanged, and only ChangeNotificationSetting clears it. It decides whether that method
        /// saves and contacts PushService.
        /// </summary>
        private bool isPushSettingChanged;
        /// <summary>
        /// Cached copies of the push preferences. The getters overwrite each one from the store on
        /// every read, so the field only mirrors the last value read or written.
        /// </summary>
        private bool _isCommentNotifyEnabled;
        private bool _isMetionNotifyEnabled;
        private bool _isDMessageNotifyEnabled;
        private bool _isNewFanNotifyEnabled;
        private bool _isNewNoticeEnabled;
        private String _pushBeginTime;
        private String _pushEndTime;

        /// <summary>
        /// Starts false, but IsBeingActivated replaces it with the stored value at construction.
        /// </summary>
        private bool _isAutoRotate = false;

        /// <summary>
        /// Not loaded in IsBeingActivated; the IsLocationEnabled getter fills it from the store on
        /// each read instead.
        /// </summary>
        private bool _isLocationEnabled;

        private bool _isAutoRefresh;

        /// <summary>
        /// Passes null to the base and activates at once, so stored values are loaded at
        /// construction and again on each later activation.
        /// </summary>
        public DetailSettingViewModel()
            : base(null)
        {
            IsBeingActivated();
        }

        /// <summary>
        /// Reloads every preference from the store. Log, auto-refresh, exit-confirm, full-screen
        /// and auto-rotate go through their setters, so they are written back, raise change events
        /// and are copied to the other view models. The push fields are assigned directly, so
        /// loading them neither marks the push settings as changed nor raises notifications.
        /// </summary>
        public override void IsBeingActivated()
        {
            // Read as a nullable bool with the default supplied by the logger.
            bool? isWrite = Utils.PersistData.GetValueOrDefault<bool?>(Utils.Logger.isWriteLog, Utils.Logger.getDefaultIsWriteLog());
            // A missing value counts as enabled: null gives true, false gives false, true gives
            // true.
            IsLogEnabled = isWrite == null || (bool)isWrite;
            // These key strings must match the ones used in the matching setters and getters, or
            // values will be saved under one key and read from another.
            IsAutoRefresh = Utils.PersistData.GetValueOrDefault<bool>("IsAutoRefresh", true);
            IsExitConfirm = Utils.PersistData.GetValueOrDefault<bool>("IsExitConfirmEnabled", true);
            IsFullScreenEnabled = Utils.PersistData.GetValueOrDefault<bool>("IsFullScreenEnabled", true);
            // Going through the setter also sets MainUserPageVM.AutoOrientation, so the main
            // page's orientation follows the stored value at each activation.
            IsAutoRotate = Utils.PersistData.GetValueOrDefault<bool>("IsAutoRotate", false);
            _isCommentNotifyEnabled = Utils.PersistData.GetValueOrDefault<bool>("Comment", true);
            _isMetionNotifyEnabled = Utils.PersistData.GetValueOrDefault<bool>("AtMe", true);
            _isDMessageNotifyEnabled = Utils.PersistData.GetValueOrDefault<bool>("PersnalMessage", true);
            _isNewFanNotifyEnabled = Utils.PersistData.GetValueOrDefault<bool>("Followers", true);
            _isNewNoticeEnabled = Utils.PersistData.GetValueOrDefault<bool>("Notice", true);
            // Times are kept as strings and are not parsed or checked anywhere in this class.
            _pushBeginTime = Utils.PersistData.GetValueOrDefault<string>("StartTime", "09:00:00");
            _pushEndTime = Utils.PersistData.GetValueOrDefault<string>("EndTime", "22:00:00");
            base.IsBeingActivated();
        }
        
        /// <summary>
        /// Saves nothing itself, so pending push changes are only sent when
        /// ChangeNotificationSetting is called.
        /// </summary>
        public override void IsBeingDeactivated()
        {
            base.IsBeingDeactivated();
        }

        /// <summary>
        /// True only when a current user exists and that user's AutoSave is set. Nothing in this
        /// class raises a change notification for it, so bindings see a new value only when they
        /// re-read it.
        /// </summary>
        public bool IsPushServiceEnabled
        {
            get
            {
                if (UserAccount.CurrentUser == null || ! UserAccount.CurrentUser.AutoSave)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// The getter reads the store on every access, defaulting to true when the key is absent.
        /// The setter stores the value without calling Save; the actual Save happens in
        /// ChangeNotificationSetting.
        /// </summary>
        public bool IsCommentNotifyEnabled
        {
            get
            {
                _isCommentNotifyEnabled = Utils.PersistData.GetValueOrDefault<bool>("Comment", true);
                return _isCommentNotifyEnabled;
            }
            set
            {
                isPushSettingChanged = true;
                _isCommentNotifyEnabled = value;
                Utils.PersistData.AddOrUpdateValueNeedMenuSave("Comment", value);
                RaisePropertyChanged("IsCommentNotifyEnabled");
            }
        }

        /// <summary>
        /// Same pattern as IsCommentNotifyEnabled, stored under the key "AtMe".
        /// </summary>
        public bool IsMetionNotifyEnabled
        {
            get
            {
                _isMetionNotifyEnabled = Utils.PersistData.GetValueOrDefault<bool>("AtMe", true);
                return _isMetionNotifyEnabled;
            }
            set
            {
                isPushSettingChanged = true;
                _isMetionNotifyEnabled = value;
                Utils.PersistData.AddOrUpdateValueNeedMenuSave("AtMe", value);
                RaisePropertyChanged("IsMetionNotifyEnabled");
            }
        }

        /// <summary>
        /// Stored under "PersnalMessage"; the spelling has to stay as it is to match values already
        /// saved and the read in IsBeingActivated.
        /// </summary>
        public bool IsDMessageNotifyEnabled
        {
            get
            {
                _isDMessageNotifyEnabled = Utils.PersistData.GetValueOrDefault<bool>("PersnalMessage", true);
                return _isDMessageNotifyEnabled;
            }
            set
            {
                isPushSettingChanged = true;
                _isDMessageNotifyEnabled = value;
                Utils.PersistData.AddOrUpdateValueNeedMenuSave("PersnalMessage", value);
                RaisePropertyChanged("IsDMessageNotifyEnabled");
            }
        }
        /// <summary>
        /// Same pattern, stored under "Followers" with a default of true.
        /// </summary>
        public bool IsNewFanNotifyEnabled
        {
            get
            {
                _isNewFanNotifyEnabled = Utils.PersistData.GetValueOrDefault<bool>("Followers", true);
                return _isNewFanNotifyEnabled;
            }
            set
            {
                isPushSettingChanged = true;
                _isNewFanNotifyEnabled = value;
                Utils.PersistData.AddOrUpdateValueNeedMenuSave("Followers", value);
                RaisePropertyChanged("IsNewFanNotifyEnabled");
            }
        }
        /// <summary>
        /// Same pattern, stored under "Notice" with a default of true.
        /// </summary>
        public bool IsNewNoticeEnabled
        {
            get
            {
                _isNewNoticeEnabled = Utils.PersistData.GetValueOrDefault<bool>("Notice", true);
                return _isNewNoticeEnabled;
            }
            set
            {
                isPushSettingChanged = true;
                _isNewNoticeEnabled = value;
                Utils.PersistData.AddOrUpdateValueNeedMenuSave("Notice", value);
                RaisePropertyChanged("IsNewNoticeEnabled");
            }
        }

        /// <summary>
        /// Accepts any string. It is passed unchanged into PushState.StartTime, with "09:00:00"
        /// used when nothing is stored.
        /// </summary>
        public string PushBeginTime
        {
            get
            {
                _pushBeginTime = Utils.PersistData.GetValueOrDefault<string>("StartTime", "09:00:00");
                return _pushBeginTime;
            }
            set
            {
                isPushSettingChanged = true;
                _pushBeginTime = value;
                Utils.PersistData.AddOrUpdateValueNeedMenuSave("StartTime", value);
                RaisePropertyChanged("PushBeginTime");
            }
        }

        /// <summary>
        /// Accepts any string. It is passed unchanged into PushState.EndTime, with "22:00:00" used
        /// when nothing is stored.
        /// </summary>
        public string PushEndTime
        {
            get
            {
                _pushEndTime = Utils.PersistData.GetValueOrDefault<string>("EndTime", "22:00:00");
                return _pushEndTime;
            }
            set
            {
                isPushSettingChanged = true;
                _pushEndTime = value;
                Utils.PersistData.AddOrUpdateValueNeedMenuSave("EndTime", value);
                RaisePropertyChanged("PushEndTime");
            }
        }

        static PushService.ChangeCallBack wx;
        /// <summary>
        /// Does nothing unless a push setter ran since the last call. Otherwise it saves the store,
        /// builds a PushState and asks PushService to apply it, reporting the outcome with a toast.
        /// </summary>
        public void ChangeNotificationSetting()
        {
            if (isPushSettingChanged)
            {
                // Saving first means the getters read below, and any later launch, see the values
                // just edited.
                Utils.PersistData.Save();
                // Each value comes from its getter, which re-reads the store, so the state sent
                // equals what was just saved.
                PushState ps = new PushState
                {
                    IsAtMe = IsMetionNotifyEnabled,
                    IsComment = IsCommentNotifyEnabled,
                    IsFans = IsNewFanNotifyEnabled,
                    IsMessage = IsDMessageNotifyEnabled,
                    IsNotice = IsNewNoticeEnabled,
                    StartTime = PushBeginTime,
                    EndTime = PushEndTime
                };
                PushService.Instance.ModifySetting(ps, delegate(PushState e1, bool e2)
                {
                    // Moves the toast onto the UI dispatcher so ToastPrompt.Show runs on the UI
                    // thread whichever thread invokes the callback.
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        // The second callback argument picks the text: true shows the success
                        // message, anything else the failure message.
                        string res = e2 == true ? Languages.TalnenexLanguages.PushChangeSucess : Languages.TalnenexLanguages.PushChangeFail;
                        ToastPrompt.Show(res);
                    });
                });
                // The flag is cleared as soon as the request is issued, whatever the callback
                // later reports, so another call sends nothing until a push setting is set again.
                isPushSettingChanged = false;
            }
        }

        /// <summary>
        /// Unlike the push properties, this one and the general options below return their field
        /// rather than re-reading the store. They depend on IsBeingActivated to load them.
        /// </summary>
        private bool isExitConfirm = true;
        public bool IsExitConfirm
        {
            get
            {
                return isExitConfirm;
            }
            set
            {
                isExitConfirm = value;
                Utils.PersistData.AddOrUpdateValueNeedMenuSave("IsExitConfirmEnabled", value);
                RaisePropertyChanged("IsExitConfirm");
                // Copies the value to SettingVM so the other settings view shows the same state.
                ViewModelLocator.Instance.SettingVM.IsExitConfirm = value;
            }
        }

        /// <summary>
        /// Stored under the logger's isWriteLog key, the same key IsBeingActivated reads as a
        /// nullable bool.
        /// </summary>
        private bool _isLogEnabled = true;
        public bool IsLogEnabled
        {
            get
            {
                return _isLogEnabled;
            }
            set
            {
                _isLogEnabled = value;
                Utils.PersistData.AddOrUpdateValueNeedMenuSave(Utils.Logger.isWriteLog, value);
                RaisePropertyChanged("IsLogEnabled");
                ViewModelLocator.Instance.SettingVM.IsLogEnabled = value;
            }
        }
        /// <summary>
        /// Defaults to true until IsBeingActivated loads the stored value. The setter copies it to
        /// SettingVM before raising its own change event.
        /// </summary>
        private bool _isFullScreenEnabled = true;
        public bool IsFullScreenEnabled
        {
            get
            {
                return _isFullScreenEnabled;
            }
            set
            {
                _isFullScreenEnabled = value;
                Utils.PersistData.AddOrUpdateValueNeedMenuSave("IsFullScreenEnabled", value);
                ViewModelLocator.Instance.SettingVM.IsFullScreenEnabled = value;
                RaisePropertyChanged(() => IsFullScreenEnabled);
            }
        }
        /// <summary>
        /// True maps to PortraitOrLandscape and false to Portrait on the main user page, applied
        /// immediately rather than on next launch.
        /// </summary>
        public bool IsAutoRotate
        {
            get
            {
                return _isAutoRotate;
            }
            set
            {
                _isAutoRotate = value;
                Utils.PersistData.AddOrUpdateValueNeedMenuSave("IsAutoRotate", value);
                ViewModelLocator.Instance.MainUserPageVM.AutoOrientation = value ? Microsoft.Phone.Controls.SupportedPageOrientation.PortraitOrLandscape : Microsoft.Phone.Controls.SupportedPageOrientation.Portrait;
                ViewModelLocator.Instance.SettingVM.IsAutoRotate = value;
                RaisePropertyChanged("IsAutoRotate");
            }
        }
        /// <summary>
        /// The only general option that re-reads the store on each get, defaulting to false, since
        /// activation does not load it.
        /// </summary>
        public bool IsLocationEnabled
        {
            get
            {
                _isLocationEnabled = Utils.PersistData.GetValueOrDefault<bool>("IsLocationEnabled", false);
                return _isLocationEnabled;
            }
            set
            {
                _isLocationEnabled = value;
                Utils.PersistData.AddOrUpdateValueNeedMenuSave("IsLocationEnabled", value);
                ViewModelLocator.Instance.SettingVM.IsLocationEnabled = value;
                RaisePropertyChanged(() => IsLocationEnabled);
            }
        }
        /// <summary>
        /// Loaded at activation with a default of true. The setter raises its change event before
        /// copying the value to SettingVM.
        /// </summary>
        public bool IsAutoRefresh
        {
            get
            {
                return _isAutoRefresh;
            }
            set
            {
                _isAutoRefresh = value;
                Utils.PersistData.AddOrUpdateValueNeedMenuSave("IsAutoRefresh", value);
                RaisePropertyChanged(() => IsAutoRefresh);
                ViewModelLocator.Instance.SettingVM.IsAutoRefresh = value;
            }
        }

        /// <summary>
        /// Set from CurrentSettingType, which picks a localized heading for the chosen setting.
        /// </summary>
        private String _title;
        /// <summary>
        /// 设置标题
        /// </summary>
        public String Title
        {
            get { return _title; }
            set
            {
                _title = value;
                RaisePropertyChanged(() => Title);
            }
        }
        /// <summary>
        /// Setting this chooses the page heading and which one of the eight IsSetting flags is
        /// true.
        /// </summary>
        private SettingType _currentSettingType;
        ///<summary>
        /// 当前设置类型
        ///</summary>
        public SettingType CurrentSettingType
        {
            get { return _currentSettingType; }
            set
            {
                // The field is stored, but no change event is raised for CurrentSettingType
                // itself; only Title and the flags notify.
                _currentSettingType = value;
                // Each case sets Title and sets all eight flags, one true and seven false. For
                // example, Location sets IsSettingLocation true and the rest false. Flags change
                // one at a time, so bindings can briefly see two or zero panels on. A new
                // SettingType needs its own flag, cleared in every case. Unknown values hit
                // default and leave Title and the flags as they were.
                switch (value)
                {
                    case SettingType.DirectMessagePush:
                        Title = Languages.TalnenexLanguages.DirectMessageSetting;
                        IsSettingDirectMessagePush = true;
                        IsSettingPush = false;
                        IsSettingLog = false;
                        IsSettingAutoRefresh = false;
                        IsSettingOrientation = false;
                        IsSettingLocation = false;
                        IsSettingFullScreen = false;
                        IsSettingExitConfirm = false;
                        break;
                    case SettingType.Push:
                        IsSettingDirectMessagePush = false;
                        Title = Languages.TalnenexLanguages.MessageAlert;
                        IsSettingPush = true;
                        IsSettingLog = false;
                        IsSettingAutoRefresh = false;
                        IsSettingOrientation = false;
                        IsSettingLocation = false;
                        IsSettingFullScreen = false;
                        IsSettingExitConfirm = false;
                        break;
                    case SettingType.EnableLog:

                        IsSettingDirectMessagePush = false;
                        Title = Languages.TalnenexLanguages.LogName;
                        IsSettingPush = false;
                        IsSettingLog = true;
                        IsSettingAutoRefresh = false;
                        IsSettingOrientation = false;
                        IsSettingLocation = false;
                        IsSettingFullScreen = false;
                        IsSettingExitConfirm = false;
                        break;
                    case SettingType.AutoRefreshAtStart:
                        Title = Languages.TalnenexLanguages.AutoRefresh;
                        IsSettingDirectMessagePush = false;
                        IsSettingPush = false;
                        IsSettingLog = false;
                        IsSettingOrientation = false;
                        IsSettingAutoRefresh = true;
                        IsSettingLocation = false;
                        IsSettingFullScreen = false;
                        IsSettingExitConfirm = false;
                        break;
                    case SettingType.Orientation:
                        Title = Languages.TalnenexLanguages.OrientationSwitch;
                        IsSettingPush = false;
                        IsSettingLog = false;
                        IsSettingAutoRefresh = false;
                        IsSettingOrientation = true;
                        IsSettingLocation = false;
                        IsSettingFullScreen = false;
                        IsSettingExitConfirm = false;
                        IsSettingDirectMessagePush = false;
                        break;
                    case SettingType.Location:
                        Title = Languages.TalnenexLanguages.Location;
                        IsSettingPush = false;
                        IsSettingLog = false;
                        IsSettingAutoRefresh = false;
                        IsSettingOrientation = false;
                        IsSettingLocation = true;
                        IsSettingFullScreen = false;
                        IsSettingExitConfirm = false;
                        IsSettingDirectMessagePush = false;
                        break;
                    case SettingType.FullScreen:
                        Title = Languages.TalnenexLanguages.FullScreen;
                        IsSettingPush = false;
                        IsSettingLog = false;
                        IsSettingAutoRefresh = false;
                        IsSettingOrientation = false;
                        IsSettingLocation = false;
                        IsSettingExitConfirm = false;
                        IsSettingFullScreen = true;
                        IsSettingDirectMessagePush = false;
                        break;
                    case SettingType.ExitConfirm:
                        Title = Languages.TalnenexLanguages.ExitConfirm;
                        IsSettingPush = false;
                        IsSettingLog = false;
                        IsSettingAutoRefresh = false;
                        IsSettingOrientation = false;
                        IsSettingLocation = false;
                        IsSettingFullScreen = false;
                        IsSettingExitConfirm = true;
                        IsSettingDirectMessagePush = false;
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// The panel-visibility flags below are only written by CurrentSettingType. Each setter
        /// raises a change event even when the value is unchanged.
        /// </summary>
        private bool _isSettingExitConfirm;

        /// <summary>
        /// 设置-退出确认
        /// </summary>
        public bool IsSettingExitConfirm
        {
            get { return _isSettingExitConfirm; }
            set
            {
                _isSettingExitConfirm = value;
                RaisePropertyChanged(() => IsSettingExitConfirm);
            }
        }
        private bool _isSettingLog;
        /// <summary>
        /// 设置-记录日志
        /// </summary>
        public bool IsSettingLog
        {
            get { return _isSettingLog; }
            set
            {
                _isSettingLog = value;
                RaisePropertyChanged(() => IsSettingLog);
            }
        }
        /// <summary>
        /// True for SettingType.Push, the general message-alert panel, as opposed to the
        /// direct-message panel flagged by IsSettingDirectMessagePush.
        /// </summary>
        private bool _isSettingPush;

        /// <summary>
        /// 设置-微博推送
        /// </summary>
        public bool IsSettingPush
        {
            get { return _isSettingPush; }
            set
            {
                _isSettingPush = value;
                RaisePropertyChanged(() => IsSettingPush);
            }
        }
        private bool _isSettingAutoRefresh;

        /// <summary>
        /// 设置-是否启动时刷新
        /// </summary>
        public bool IsSettingAutoRefresh
        {
            get { return _isSettingAutoRefresh; }
            set
            {
                _isSettingAutoRefresh = value;
                RaisePropertyChanged(() => IsSettingAutoRefresh);
            }
        }
        private bool _isSettingOrientation;

        /// <summary>
        /// 设置-旋转
        /// </summary>
        public bool IsSettingOrientation
        {
            get { return _isSettingOrientation; }
            set
            {
                _isSettingOrientation = value;
                RaisePropertyChanged(() => IsSettingOrientation);
            }
        }

        private bool _isSettingLocation;

        /// <summary>
        /// 设置-定位
        /// </summary>
        public bool IsSettingLocation
        {
            get { return _isSettingLocation; }
            set
            {
                _isSettingLocation = value;
                RaisePropertyChanged(() => IsSettingLocation);
            }
        }
        private bool _isSettingFullScreen;

        /// <summary>
        /// 设置-全屏
        /// </summary>
        public bool IsSettingFullScreen
        {
            get { return _isSettingFullScreen; }
            set
            {
                _isSettingFullScreen = value;
                RaisePropertyChanged(() => IsSettingFullScreen);
            }
        }
        /// <summary>
        /// True only for SettingType.DirectMessagePush; every other case clears it.
        /// </summary>
        private bool _isSettingDirectMessagePush;

        /// <summary>
        /// 设置-私信推送
        /// </summary>
        public bool IsSettingDirectMessagePush
        {
            get { return _isSettingDirectMessagePush; }
            set
            {
                _isSettingDirectMessagePush = value;
                RaisePropertyChanged(() => IsSettingDirectMessagePush);
            }
        }
    }
}
