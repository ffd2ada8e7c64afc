/*
 * Backs the settings page. It builds option dictionaries for font size, image quality, theme,
 * reading mode, refresh interval and language, keyed by localized label and valued by what gets
 * stored. IsBeingActivated restores each choice from PersistData. After that, every selection
 * setter writes back and applies side effects: global theme, thread culture, image quality in
 * DataMgr, and the unread interval. Order matters: InitDic must fill the dictionaries before any
 * lookup by value, and a language change rebuilds them through ReLoadLang and re-selects each
 * entry so keys match the new labels. Most commands set DetailSettingVM.CurrentSettingType and
 * navigate, or launch a phone task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using CyneRel.Common;
using TalbeVo.Model.JObjectDefine;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Scheduler;
using System.Windows;
using Utils;
using TalbeVo;
using Newtonsoft.Json;
using CyneRel.Model;
using Languages;
using System.Windows.Threading;
using System.ComponentModel;
using CyneRel.Service;
using JalvabexUI.Sevices;
using JalvabexUI.ViewModel;
using JalvabexUI.Command;
using System.Threading;
using Microsoft.Xna.Framework.Media;
using ExifLib;
using GarraRio;
using System.Windows.Navigation;
using CyneRel.Helper;
using System.Windows.Resources;
using CyneRel.Utility;
using System.Reflection;
using System.Xml.Serialization;
using System.IO.IsolatedStorage;
using System.Device.Location;
using Newtonsoft.Json.Linq;
using JalvabexUI.PromptControl;

namespace CyneRel.ViewModel
{
    /// <summary>
    /// Each Select* property is a KeyValuePair taken from one of the dictionaries below. The key is
    /// the on-screen label in the current language. The value is what is persisted and compared, so
    /// lookups after a language switch go by value, never by key.
    /// </summary>
    public class SettingViewModel : ViewModelBase
    {
        #region Fields
        const string privateSettingUrl = "http://m.example/account/privacy/";
        const string bindingMobileNumberUrl = "http://m.example/account/bonding/";
        /// <summary>
        /// Default for the stored "RefreshInterval". It must equal one of the IntervalMap values
        /// built in InitDic, or the First lookup in IsBeingActivated throws.
        /// </summary>
        const int minInterval = 30;
        /// <summary>
        /// Filled by NetCallback from the FriendShip response requested in GetSelectUserInfo.
        /// </summary>
        private JUser officalAccount;
        /// <summary>
        /// Set to true when the theme, reading mode or language moves from one existing selection
        /// to a different one. Nothing in this class sets it back to false.
        /// </summary>
        public bool IsNeedsClearBackStack { get; set; }
        #endregion



        /// <summary>
        /// Keyed by localized label. InitDic clears and refills it, so the keys follow whichever
        /// culture is active at that moment.
        /// </summary>
        public Dictionary<string, Uri> Themes { get; private set; }
        public Dictionary<string, ReadingMode> ReadModes { get; private set; }
        public Dictionary<string, string> Langs { get; private set; }
        /// <summary>
        /// Values are seconds; 0 means the unread timer is off (see SelectedInterval).
        /// </summary>
        public Dictionary<string, int> IntervalMap { get; private set; }
        public Dictionary<string, double> FontSizeList { get; private set; }
        public Dictionary<string, NetDefine.ImageQuality> ImageQualityList { get; private set; }

        //管理账号
        public ManageAccountViewModel ManageUserVM { get; set; }



        private ObservableCollection<AppItem> _appRecommends;
        public ObservableCollection<AppItem> AppRecommends
        {
            get { return _appRecommends; }
            set
            {
                _appRecommends = value;
                RaisePropertyChanged(() => AppRecommends);
            }
        }


        private bool _TrayVisible = true;
        public bool TrayVisible
        {
            get
            {
                return _TrayVisible;
            }
            set
            {
                _TrayVisible = value;
                RaisePropertyChanged(() => TrayVisible);
            }
        }

        public bool IsThemeChanged { get; set; }

        private string _VersionNumber;

        public string VersionNumber
        {
            get
            {
                if (string.IsNullOrEmpty(_VersionNumber))
                {
                    var asmblyCurrent = System.Reflection.Assembly.GetExecutingAssembly();
                    var asmName = new System.Reflection.AssemblyName(asmblyCurrent.FullName);
                    _VersionNumber = string.Format("{0}.{1}.{2}", asmName.Version.Major, asmName.Version.Minor, asmName.Version.Build);
                }
                return _VersionNumber;
            }
        }

        //阅读模式
        private KeyValuePair<string, ReadingMode> _selectReadMode;
        public KeyValuePair<string, ReadingMode> SelectReadMode
        {
            get
            {
                return _selectReadMode;
            }
            set
            {
                // The first assignment, from IsBeingActivated, starts from a default pair whose
                // Key is null, so restoring the saved mode never flags a back-stack clear. Only a
                // real change between two modes does.
                if (_selectReadMode.Key != null &&
                    _selectReadMode.Key != value.Key)
                {
                    IsNeedsClearBackStack = true;
                }
                _selectReadMode = value;
                // Stores the enum value, not the label, so the stored choice survives a language
                // switch.
                PersistData.AddOrUpdateValueNeedMenuSave("SelectReadingMode", value.Value);
                Logger.Info("Reading Mode:" + value.Value);
            }
        }

        //是否开启直信推送
        private bool _isDirectMessagePushOpen;
        public bool IsDirectMessagePushOpen
        {
            get
            {
                return _isDirectMessagePushOpen;
            }
            set
            {
                _isDirectMessagePushOpen = value;
                RaisePropertyChanged(() => IsDirectMessagePushOpen);
            }
        }


        //是否开启自动刷新
        private bool _isAutoRefresh;
        public bool IsAutoRefresh
        {
            get
            {
                return _isAutoRefresh;
            }
            set
            {
                _isAutoRefresh = value;
                RaisePropertyChanged(() => IsAutoRefresh);
            }
        }

        //是否开启屏幕自动旋转
        private bool _isAutoRotate;
        public bool IsAutoRotate
        {
            get
            {
                return _isAutoRotate;
            }
            set
            {
                _isAutoRotate = value;
                RaisePropertyChanged(() => IsAutoRotate);
            }
        }

        //退出确认
        private bool _isExitConfirm;
        public bool IsExitConfirm
        {
            get
            {
                return _isExitConfirm;
            }
            set
            {
                _isExitConfirm = value;
                RaisePropertyChanged(() => IsExitConfirm);
            }
        }
        private bool _isLocationEnabled;
        public bool IsLocationEnabled
        {
            get
            {
                // Every read reloads "IsLocationEnabled" from PersistData (false when absent) and
                // overwrites the field. A value given to the setter shows up on later reads only
                // if it has also been persisted under that key.
                _isLocationEnabled = 
                    Utils.PersistData.GetValueOrDefault<bool>("IsLocationEnabled", false);
                return _isLocationEnabled;
            }
            set
            {
                _isLocationEnabled = value;
                RaisePropertyChanged(() => IsLocationEnabled);
            }
        }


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
                RaisePropertyChanged(() => IsFullScreenEnabled);
            }
        }

        public string statusForLog = "";
        //是否开启log
        private bool _isLogEnabled = true;


        /// <summary>
        /// 获取未读消息定时器触发时间间隔,单位为秒.为0时则禁用此功能
        /// </summary>
        public int Interval { get; set; }

        private bool _isBusy;
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                RaisePropertyChanged(() => IsBusy);
            }
        }

        private double _fontSize;
        public double FontSize
        {
            get
            {
                return _fontSize;
            }
            set
            {
                _fontSize = value;
                RaisePropertyChanged(() => FontSize);
                RaisePropertyChanged(() => RetweetFontSize);
            }
        }

        /// <summary>
        /// Always one point below FontSize, e.g. 22 gives 21. The FontSize setter raises change for
        /// both, so bindings to this stay in step.
        /// </summary>
        public double RetweetFontSize
        {
            get { return FontSize - 1; }
        }

        private KeyValuePair<string, int> _selectedInterval;
        public KeyValuePair<string, int> SelectedInterval
        {
            get
            {
                return _selectedInterval;
            }
            set
            {
                //根据选择的间隔决定关闭不关闭toast提示
                _selectedInterval = value;
                // Picking the 0 entry turns alerts off; any other entry, e.g. 120, turns them on.
                if (value.Value == 0)
                {
                    AlertEnabled = false;
                }
                else
                {
                    AlertEnabled = true;
                }
                Interval = value.Value;
                // The same number goes under two keys. IsBeingActivated reads "RefreshInterval"
                // back to restore the selection.
                PersistData.AddOrUpdateValueNeedMenuSave("GetUnreadInterval", Interval);
                PersistData.AddOrUpdateValueNeedMenuSave("RefreshInterval", Interval);
            }
        }
        public int DataCount
        {
            get
            {
                int count;
                // Passed to DataMgr.ClearAllCaches by ClearCacheCommand: 10 on low-memory devices,
                // 20 otherwise.
                if (LowMemoryHelper.IsLowMemDevice)
                    count = 10;
                else
                    count = 20;
                return count;
            }
        }

        private KeyValuePair<string, NetDefine.ImageQuality> _selectQuality;
        public KeyValuePair<string, NetDefine.ImageQuality> SelectQuality
        {
            get { return _selectQuality; }
            set
            {
                _selectQuality = value;
                // Also pushed into the DataMgr singleton. ReLoadLang reads it back from there to
                // re-select the matching entry after the labels are rebuilt.
                TalbeVo.DataMgr.Instance.imageQuality = value.Value;
                PersistData.AddOrUpdateValueNeedMenuSave("SelectImageQuality", value.Value);
            }
        }

        private bool _alertEnabled;
        public bool AlertEnabled
        {
            get
            {
                return _alertEnabled;
            }
            set
            {
                // Change is raised only when the value really differs, so SelectedInterval can
                // assign it on every selection without spurious notifications.
                if (_alertEnabled != value)
                {
                    _alertEnabled = value;
                    RaisePropertyChanged(() => AlertEnabled);
                }

            }
        }

        //声音                
        private bool _isSound = true;
        //字体
        private KeyValuePair<string, double> selectFontSize;
        public KeyValuePair<string, double> SelectFontSize
        {
            get
            {
                return selectFontSize;
            }
            set
            {
                selectFontSize = value;
                FontSize = value.Value;
                // Stored as the numeric size. IsBeingActivated matches it back against the
                // FontSizeList values 20, 22 and 24.
                PersistData.AddOrUpdateValueNeedMenuSave("GlobalFontSize", value.Value);
            }
        }

        public bool IsSound
        {
            get
            {
                return _isSound;
            }
            set
            {
                _isSound = value;
                PersistData.AddOrUpdateValueNeedMenuSave("IsNewMessageSound", value);
                RaisePropertyChanged(() => IsSound);
            }
        }
        public bool IsSendFeedBackCompleted;

        private bool _isVibrate;
        public bool IsVibrate
        {
            get
            {
                return _isVibrate;
            }
            set
            {
                _isVibrate = value;
                PersistData.AddOrUpdateValueNeedMenuSave("IsNewMessageVibrate", value);
                RaisePropertyChanged(() => IsVibrate);
            }
        }

        /// <summary>
        /// Reloads the selection from the stored "GlobalTheme" first, so the answer follows what is
        /// persisted rather than the in-memory field. True only for the SystemDark resource.
        /// </summary>
        public bool IsNightMode()
        {
            ReloadSelectTheme();
            if (_selectTheme.Value.ToString().Equals("/CyneRel;component/Skins/Resource/SystemDark.xaml"))
                return true;
            return false;
        }

        //主题
        KeyValuePair<string, Uri> _selectTheme;
        public KeyValuePair<string, Uri> SelectTheme
        {
            get
            {
                return _selectTheme;
            }
            set
            {
                // Key is not null here because the constructor seeds _selectTheme with
                // Themes.First(), and ReloadSelectTheme always picks from Themes. Re-selecting the
                // current key does nothing: no reapply and no log.
                if (!_selectTheme.Key.Equals(value.Key))
                {
                    if (_selectTheme.Key != null &&
                        _selectTheme.Key != value.Key)
                    {
                        IsNeedsClearBackStack = true;
                    }
                    if (value.Value.ToString().Equals("/CyneRel;component/Skins/Resource/DarkTheme.xaml"))
                        PersistData.AddOrUpdateValueNeedMenuSave("PreSelectTheme", _selectTheme.Value);
                    _selectTheme = value;
                    CyneRel.Helper.ThemeHelper.SetGlobleTheme(_selectTheme.Value);
                    Logger.Info("Select Theme:" + value.Value);
                    
                }
            }
        }

        //语言
        KeyValuePair<string, string> _selectLang;
        public KeyValuePair<string, string> SelectLang
        {
            get
            {
                return _selectLang;
            }
            set
            {
                // Persisted first under "SelectLanguage". For a concrete culture name such as
                // "zh-HK", the resource culture and both thread cultures are set. "Auto" only
                // points the resources at the current UI culture and leaves the thread cultures as
                // they are.
                PersistData.AddOrUpdateValueNeedMenuSave("SelectLanguage", value.Value);
                if (value.Value != "Auto")
                {
                    var ci = new System.Globalization.CultureInfo(value.Value);
                    Languages.TalnenexLanguages.Culture = ci;
                    System.Threading.Thread.CurrentThread.CurrentCulture = ci;
                    System.Threading.Thread.CurrentThread.CurrentUICulture =ci;
                }
                else
                {
                    Languages.TalnenexLanguages.Culture = System.Globalization.CultureInfo.CurrentUICulture;
                }
                // The comparison runs against the old _selectLang before it is replaced, so the
                // first restore in IsBeingActivated (null Key) skips this. A real switch rebuilds
                // every localized dictionary and selection through ReLoadLang, refreshes the theme
                // source, and flags the back stack for clearing.
                if (_selectLang.Key != null &&
                    _selectLang.Key != value.Key)
                {
                    ReLoadLang();
                    CyneRel.Helper.ThemeHelper.RefreshCurrentSource();
                    IsNeedsClearBackStack = true;
                }
                _selectLang = value;
                // The network layer receives the culture name actually in effect, e.g. "en-US".
                // For "Auto", this is the device's UI culture name.
                TalbeVo.NetEngine.CurrentLanguage = Languages.TalnenexLanguages.Culture.ToString();
                RaisePropertyChanged(() => SelectLang);
            }
        }


        private int _settingSelectIndex;
        public int SettingSelectIndex
        {
            get
            {
                return _settingSelectIndex;
            }
            set
            {
                _settingSelectIndex = value;
                // Pivot item 4 triggers the first load of app recommendations. LoadAppsRecommend
                // returns at once if the list is already filled, so revisiting the item costs
                // nothing.
                if (value == 4)
                {
                    LoadAppsRecommend();
                }
                RaisePropertyChanged(() => SettingSelectIndex);
            }
        }

        private JUser _selectUser;
        public JUser SelectUser
        {
            get { return _selectUser; }
            set
            {
                // Identity comparison: assigning a different JUser instance with the same data
                // still replaces the field and raises change.
                if (!object.ReferenceEquals(_selectUser, value))
                {
                    _selectUser = value;
                    RaisePropertyChanged(() => SelectUser);
                }
            }
        }

        public bool IsLogEnabled
        {
            get { return _isLogEnabled; }
            set
            {
                _isLogEnabled = value;
                // The storage key comes from Logger.isWriteLog, the same key IsBeingActivated
                // reads. Refreshing EmailLogCommand keeps its enabled state tied to this flag. The
                // getter creates the command on demand, so this also works on the first
                // assignment.
                PersistData.AddOrUpdateValueNeedMenuSave(Logger.isWriteLog, value);
                RaisePropertyChanged(() => IsLogEnabled);
                this.EmailLogCommand.RaiseCanExecuteChanged();
            }
        }


        public ReadingMode CurrentReadingMode
        {
            get
            {
                return this.SelectReadMode.Value;
            }
        }

        /// <summary>
        /// True when any merged resource dictionary's Source contains "Advanced", which among the
        /// Themes entries matches only AdvancedDark.xaml.
        /// </summary>
        public bool IsAdvancedTheme
        {
            get
            {
                if (Application.Current.Resources.MergedDictionaries.Any(p => p.Source.ToString().Contains("Advanced")))
                    return true;
                return false;
            }
        }

        #region Constructors
        /// <summary>
        /// Order: Langs and the empty dictionaries first, then InitDic fills them. _selectTheme is
        /// seeded with the first theme so the SelectTheme setter never meets a null key.
        /// IsBeingActivated runs last because it looks up stored values in these dictionaries.
        /// </summary>
        public SettingViewModel(INavigationService service)
            : base(service)
        {
            Langs = new Dictionary<string, string>()
            {
                {Languages.TalnenexLanguages.AutoLang,  "Auto" },
                {Languages.TalnenexLanguages.SimplifiedChinese,  "zh-CN"},
                {Languages.TalnenexLanguages.TraditionChinese,  "zh-HK"},
                {Languages.TalnenexLanguages.English,  "en-US"}
            };
            Themes = new Dictionary<string, Uri>();
            ReadModes = new Dictionary<string, ReadingMode>();
            ImageQualityList = new Dictionary<string, NetDefine.ImageQuality>();
            FontSizeList = new Dictionary<string, double>();
            IntervalMap = new Dictionary<string, int>();
            InitDic();
            _selectTheme = Themes.First();
            AppRecommends = new ObservableCollection<AppItem>();
            ManageUserVM = new ManageAccountViewModel(service);
            IsBeingActivated();
            
        }

        #endregion

        #region  Methods



        /// <summary>
        /// Name used to find, remove and re-add the single scheduled periodic task in
        /// SetUpWeiboTask and StopWeiboTask.
        /// </summary>
        private string periodicTaskName = "WeiboPeriodicAgent";

        #endregion

        #region  Command

        private DelegateCommand _ExitConfirmSetting;
        public DelegateCommand ExitConfirmSettingCommand
        {
            get
            {
                // Each command here is created on first access and the same instance is returned
                // afterwards. The optional second lambda, where given, is its CanExecute.
                return _ExitConfirmSetting ?? (_ExitConfirmSetting = new DelegateCommand(() =>
                {
                    // DetailSettingView is one page shared by several settings. CurrentSettingType
                    // on the shared DetailSettingVM must be set before navigating so the page
                    // knows which setting to show. The other detail-setting commands below follow
                    // the same two steps.
                    ViewModelLocator.Instance.DetailSettingVM.CurrentSettingType = SettingType.ExitConfirm;
                    NavigationService.Navigate(new Uri("/View/DetailSettingView.xaml", UriKind.Relative));
                }));
            }
        }


        private DelegateCommand _PrivateSettingCommand;
        public DelegateCommand PrivateSettingCommand
        {
            get
            {
                return _PrivateSettingCommand ?? (_PrivateSettingCommand = new DelegateCommand(() =>
                {
                    // BrowserUrl passes the address through DataMgr.GenerateUrl and logs any
                    // failure as a warning instead of throwing.
                    BrowserUrl(privateSettingUrl);
                }));
            }
        }

        private DelegateCommand _BindingMobileCommand;
        public DelegateCommand BindingMobileCommand
        {
            get
            {
                return _BindingMobileCommand ?? (_BindingMobileCommand = new DelegateCommand(() =>
                {
                    BrowserUrl(bindingMobileNumberUrl);
                }));
            }
        }


        //微博使用帮助
        private DelegateCommand _viewOfficalProfileCommand;
        public DelegateCommand ViewOfficalProfileCommand
        {
            get
            {
                return _viewOfficalProfileCommand ?? (_viewOfficalProfileCommand = new DelegateCommand(() =>
                {
                    GetSelectUserInfo();
                }, () =>
                {
                    // Enabled only while a user is signed in, because NetCallback reads
                    // UserAccount.CurrentUser.Uid when the reply arrives.
                    if (UserAccount.CurrentUser != null)
                        return true;
                    return false;
                }));
            }
        }

        //服务圈
        private DelegateCommand _serviceWeiqunCommand;
        public DelegateCommand ServiceWeiqunCommand
        {
            get
            {
                return _serviceWeiqunCommand ?? (_serviceWeiqunCommand = new DelegateCommand(() =>
                {
                    // Same GenerateUrl step as BrowserUrl, but without its try/catch, so an
                    // exception here reaches the command's caller.
                    WebBrowserTask webBrowserTask = new WebBrowserTask
                    {
                        Uri = new Uri(DataMgr.Instance.GenerateUrl("http://q.example/789319"), UriKind.RelativeOrAbsolute)
                    };
                    webBrowserTask.Show();
                }));
            }
        }



        private DelegateCommand _clearCacheCommand;
        public DelegateCommand ClearCacheCommand
        {
            get
            {
                return _clearCacheCommand ?? (_clearCacheCommand = new DelegateCommand(() =>
                {
                    // IsBusy is set on the UI thread before the work is queued. The clearing runs
                    // on the thread pool, and the toast and the IsBusy reset are posted back
                    // through the dispatcher because they touch UI-bound state.
                    IsBusy = true;
                    ThreadPool.QueueUserWorkItem(p =>
                    {
                        // Images and messages are cleared first. Only DataMgr.ClearAllCaches,
                        // given DataCount, decides whether the success or failure text is shown.
                        ImageDLoader.ClearAllImage();
                        CyneRel.Service.MessageMgr.ClearAllMessage();
                        string msg = "";
                        msg = (DataMgr.Instance.ClearAllCaches(this.DataCount)) ? TalnenexLanguages.ClearSucess : TalnenexLanguages.ClearFailed;
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            ToastPrompt.Show(msg);
                            IsBusy = false;
                        });
                    });
                }));
            }
        }

        private DelegateCommand _feedBackCommand;
        public DelegateCommand FeedbackCommand
        {
            get
            {
                return _feedBackCommand ?? (_feedBackCommand = new DelegateCommand(() =>
                {
                    IsBusy = true;
                    ThreadPool.QueueUserWorkItem(p =>
                    {
                        // The text is built on a pool thread, then handed to SendWeiBoViewModel on
                        // the UI thread before navigating. The compose page therefore opens in
                        // feedback mode with the device info already filled in.
                        var feedBack = "@示例客户端 #微博WP7客户端反馈# " + CommonUtils.DeviceInfo;
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            ViewModelLocator.Instance.SendWeiBoViewModel.CurrentType = SendWeiboType.FeedBack;
                            ViewModelLocator.Instance.SendWeiBoViewModel.Status = feedBack;
                            NavigationService.Navigate(new Uri("/View/SendWeiboView.xaml?type=feedback", UriKind.Relative));
                            IsBusy = false;
                        });
                    });
                }, () =>
                {
                    if (UserAccount.CurrentUser != null)
                        return true;
                    return false;
                }));
            }
        }

        private DelegateCommand _checkUpdatesCommand;
        public DelegateCommand CheckUpdatesCommand
        {
            get
            {
                return _checkUpdatesCommand ?? (_checkUpdatesCommand = new DelegateCommand(() =>
                {
                    try
                    {
                        MarketplaceDetailTask marketplaceDetailTask = new MarketplaceDetailTask();
                        marketplaceDetailTask.ContentType = MarketplaceContentType.Applications;
                        marketplaceDetailTask.ContentIdentifier = "{00000000-0000-0000-0000-000000000000}";
                        marketplaceDetailTask.Show();
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }));
            }
        }

        private DelegateCommand _emailLogCommand;
        public DelegateCommand EmailLogCommand
        {
            get
            {
                return _emailLogCommand ?? (_emailLogCommand = new DelegateCommand(() =>
                {
                    Logger.Info("Begin to send Email");
                    Logger.Info(SelectTheme.Value.ToString());
                    Logger.Info(SelectReadMode.Value.ToString());
                    Logger.Info(CommonUtils.DeviceInfo);
                    string logInfo = "";
                    // The error section is added only when ReadUploadLog returns text. The normal
                    // log is always appended, with a limit argument of 15360 against 5120 for the
                    // error log.
                    string errorLog = DataMgr.Instance.ReadUploadLog(5120);
                    if (errorLog.Length > 0)
                    {
                        logInfo += "ErrorLog:\r\n";
                        logInfo += errorLog;
                    }
                    logInfo += "\r\nNormalLog:\r\n";
                    logInfo += Logger.ReadLog(15360);
                    // A failure to open the mail composer is logged as fatal and not rethrown, so
                    // the command returns normally.
                    try
                    {
                        EmailComposeTask ect = new EmailComposeTask
                        {
                            To = DataMgr.Instance.LogEmail,
                            Cc = "",
                            Subject = Languages.TalnenexLanguages.EmailLogTopic,
                            Body = logInfo
                        };
                        ect.Show();
                    }
                    catch (Exception e)
                    {
                        Logger.Fatal("SendEmail Failed,message:" + e.Message);
                    }
                }, () =>
                {
                    // Enabled only while logging is on; the IsLogEnabled setter raises
                    // CanExecuteChanged to refresh this.
                    return IsLogEnabled;
                }));
            }
        }

        private DelegateCommand _viewLogCommand;
        public DelegateCommand ViewLogCommand
        {
            get
            {
                return _viewLogCommand ?? (_viewLogCommand = new DelegateCommand(() =>
                {
                    // This Navigate overload takes a factory, so a fresh LogViewModel is built for
                    // the log page.
                    NavigationService.Navigate(new Uri("/View/LogView.xaml", UriKind.Relative), () => new LogViewModel(NavigationService));
                }));
            }
        }

        //推送设置
        private DelegateCommand _pushSettingCommand;
        public DelegateCommand PushSettingCommand
        {
            get
            {
                return _pushSettingCommand ?? (_pushSettingCommand = new DelegateCommand(() =>
                {
                    ViewModelLocator.Instance.DetailSettingVM.CurrentSettingType = SettingType.Push;
                    NavigationService.Navigate(new Uri("/View/DetailSettingView.xaml", UriKind.Relative));
                }));
            }
        }

        //自动刷新提示
        private DelegateCommand _autoRefreshSettingCommand;
        public DelegateCommand AutoRefreshSettingCommand
        {
            get
            {
                return _autoRefreshSettingCommand ?? (_autoRefreshSettingCommand = new DelegateCommand(() =>
                {
                    ViewModelLocator.Instance.DetailSettingVM.CurrentSettingType = SettingType.AutoRefreshAtStart;
                    NavigationService.Navigate(new Uri("/View/DetailSettingView.xaml", UriKind.Relative));
                }));
            }
        }

        private DelegateCommand _enableLogSettingCommand;
        public DelegateCommand EnableLogSettingCommand
        {
            get
            {
                return _enableLogSettingCommand ?? (_enableLogSettingCommand = new DelegateCommand(() =>
                {
                    ViewModelLocator.Instance.DetailSettingVM.CurrentSettingType = SettingType.EnableLog;
                    NavigationService.Navigate(new Uri("/View/DetailSettingView.xaml", UriKind.Relative));
                }));
            }
        }

        private DelegateCommand _directMessagePushCommand;
        public DelegateCommand DirectMessagePushCommand
        {
            get
            {
                return _directMessagePushCommand ?? (_directMessagePushCommand = new DelegateCommand(() =>
                {
                    ViewModelLocator.Instance.DetailSettingVM.CurrentSettingType = SettingType.DirectMessagePush;
                    NavigationService.Navigate(new Uri("/View/DetailSettingView.xaml", UriKind.Relative));
                }));
            }
        }
        //方向

        private DelegateCommand _orientationSettingCommand;
        public DelegateCommand OrientationSettingCommand
        {
            get
            {
                return _orientationSettingCommand ?? (_orientationSettingCommand = new DelegateCommand(() =>
                {
                    ViewModelLocator.Instance.DetailSettingVM.CurrentSettingType = SettingType.Orientation;
                    NavigationService.Navigate(new Uri("/View/DetailSettingView.xaml", UriKind.Relative));
                }));
            }

        }

        private DelegateCommand _locationSettingCommand;
        public DelegateCommand LocationSettingCommand
        {
            get
            {
                return _locationSettingCommand ?? (_locationSettingCommand = new DelegateCommand(() =>
                {
                    ViewModelLocator.Instance.DetailSettingVM.CurrentSettingType = SettingType.Location;
                    NavigationService.Navigate(new Uri("/View/DetailSettingView.xaml", UriKind.Relative));

                }));
            }
        }

        private DelegateCommand _fullScreenSettingCommand;
        public DelegateCommand FullScreenSettingCommand
        {
            get
            {
                return _fullScreenSettingCommand ?? (_fullScreenSettingCommand = new DelegateCommand(() =>
                {
                    ViewModelLocator.Instance.DetailSettingVM.CurrentSettingType = SettingType.FullScreen;
                    NavigationService.Navigate(new Uri("/View/DetailSettingView.xaml", UriKind.Relative));

                }));
            }
        }

        private DelegateCommand _usageAgreementCommand;
        public DelegateCommand UsageAgreementCommand
        {
            get
            {
                return _usageAgreementCommand ?? (_usageAgreementCommand = new DelegateCommand(() =>
                {
                    WebBrowserTask webBrowserTask = new WebBrowserTask
                    {
                        Uri = new Uri(Constants.JALVABEXNetworkAgreementUrl, UriKind.Absolute)
                    };
                    webBrowserTask.Show();
                }));
            }
        }


        private DelegateCommand<AppItem> _appClickCommand;
        public DelegateCommand<AppItem> AppClickCommand
        {
            get
            {
                return _appClickCommand ?? (_appClickCommand = new DelegateCommand<AppItem>(p =>
                {
                    try
                    {
                        // A null parameter is logged and ignored. Otherwise the item's Link,
                        // trimmed, is used as the marketplace content identifier.
                        if (p == null)
                        {
                            Logger.Info("点击应用推荐 参数为空");
                            return;
                        }
                        MarketplaceDetailTask marketplaceDetailTask = new MarketplaceDetailTask();
                        marketplaceDetailTask.ContentType = MarketplaceContentType.Applications;
                        marketplaceDetailTask.ContentIdentifier = p.Link.Trim();
                        marketplaceDetailTask.Show();
                    }
                    catch (Exception ex)
                    {
                        Logger.Fatal("Exception when open marketplace, errMessage:" + ex.Message);
                        throw new Exception(ex.Message);
                    }
                }));
            }
        }


        private DelegateCommand<string> _servicePhoneCommand;
        public DelegateCommand<string> ServicePhoneCommand
        {
            get
            {
                return _servicePhoneCommand ?? (_servicePhoneCommand = new DelegateCommand<string>(p =>
                {
                    try
                    {
                        PhoneCallTask phoneCallTask = new PhoneCallTask {

                            PhoneNumber = p == "1" ? "4000000001" : "4000000002",
                        };

                        phoneCallTask.Show();
                    }
                    catch (Exception ex)
                    {
                        // Dialer failures are only logged; the command returns normally.
                        Logger.Fatal("Exception when open marketplace, errMessage:" + ex.Message);
                    }
                }));
            }
        }

        #endregion


        #region Private



        /// <summary>
        /// Helper behind PrivateSettingCommand and BindingMobileCommand. It turns the address into
        /// a Uri via DataMgr.GenerateUrl and opens the browser. Any exception, from building the
        /// Uri or from Show, becomes a warning log.
        /// </summary>
        private void BrowserUrl(string url)
        {
            try
            {
                WebBrowserTask webBrowserTask = new WebBrowserTask
                {
                    Uri = new Uri(DataMgr.Instance.GenerateUrl(url), UriKind.RelativeOrAbsolute)
                };
                webBrowserTask.Show();
            }
            catch (Exception e)
            {
                Logger.Warn(e.Message);

            }
        }

        /// <summary>
        /// Removes the periodic task only if the scheduler still has one under periodicTaskName.
        /// Errors are logged as warnings.
        /// </summary>
        private void StopWeiboTask()
        {
            try
            {
                if (ScheduledActionService.Find(periodicTaskName) != null)
                {
                    ScheduledActionService.Remove(periodicTaskName);
                }
            }
            catch (Exception ex)
            {
                Logger.Warn(ex.Message);
            }
        }

        /// <summary>
        /// Skipped on low-memory devices. Otherwise any existing task with the same name is removed
        /// and a new one added with an expiry 14 days from now, so each call, one per activation,
        /// pushes the expiry forward. Scheduler errors are logged, not thrown.
        /// </summary>
        private void SetUpWeiboTask()
        {
            if (LowMemoryHelper.IsLowMemDevice)
                return;
            try
            {
                PeriodicTask periodicTask = ScheduledActionService.Find(periodicTaskName) as PeriodicTask;
                if (periodicTask != null)
                {
                    ScheduledActionService.Remove(periodicTaskName);
                }

                periodicTask = new PeriodicTask(periodicTaskName);
                periodicTask.ExpirationTime = System.DateTime.Now.AddDays(14);
                periodicTask.Description = TalnenexLanguages.TalnenexTaskDescription;
                ScheduledActionService.Add(periodicTask);
            }
            catch (Exception ex)
            {
                Logger.Warn(ex.Message);
            }
        }

        /// <summary>
        /// Splits seconds into minutes and seconds and picks singular or plural labels. For
        /// example, 0 gives the Close text, 30 gives "30 " plus Seconds, 120 gives "2 " plus
        /// Minutes, and 90 gives "1 " plus Minute, then "30 " plus Seconds, joined with no
        /// separator between the minute label and the seconds number. A value of 1 takes the
        /// singular label.
        /// </summary>
        public string ConvertIntToInterval(int totalSeconds)
        {
            int min = totalSeconds / 60;
            int sec = totalSeconds % 60;
            if (min == 0)
            {
                if (sec == 0)
                { return Languages.TalnenexLanguages.Close; }
                else
                {
                    return string.Format("{0} " + ((sec > 1) ? Languages.TalnenexLanguages.Seconds : Languages.TalnenexLanguages.Second), sec.ToString());
                }
            }
            else
            {
                if (sec == 0)
                {
                    return string.Format("{0} " + ((min > 1) ? Languages.TalnenexLanguages.Minutes : Languages.TalnenexLanguages.Minute), min.ToString());
                }
                else
                {
                    return string.Format("{0} " + ((min > 1) ? Languages.TalnenexLanguages.Minutes : Languages.TalnenexLanguages.Minute) +
                         "{1} " + ((sec > 1) ? Languages.TalnenexLanguages.Seconds : Languages.TalnenexLanguages.Second),
                         min.ToString(),
                         sec.ToString());
                }
            }

        }

        


        #endregion


        public override void IsBeingActivated()
        {
            // Read as bool?, defaulting to Logger.getDefaultIsWriteLog(). A null result falls back
            // to true. The assignment goes through the setter, so the value is written back and
            // EmailLogCommand is refreshed.
            var isLog = PersistData.GetValueOrDefault<bool?>(Utils.Logger.isWriteLog, Utils.Logger.getDefaultIsWriteLog());
            IsLogEnabled = isLog != null ? isLog.Value : true;

            // Restores the pivot index saved in IsBeingDeactivated. A restored value of 4 starts
            // the recommendation load through the setter.
            SettingSelectIndex = Tombstoning.Load<int>("SettingSelectIndex", 0);
            double tmpFont = PersistData.GetValueOrDefault<double>("GlobalFontSize", 22);
            // Clears every persisted setting, not only the font. All later reads in this method
            // then fall back to their defaults.
            if (tmpFont < 4)//说明从wp版升级
            {
                PersistData.Clear();

                tmpFont = 22;
            }
            // FirstOrDefault: a stored size other than 20, 22 or 24 yields the default pair (null
            // key, value 0), which the setter then applies and persists.
            SelectFontSize = FontSizeList.FirstOrDefault(x => x.Value == tmpFont);
            int intervalValue = PersistData.GetValueOrDefault<int>("RefreshInterval", minInterval);
            // First throws unless the stored value is one of the IntervalMap values 0, 30, 120,
            // 300 or 600.
            SelectedInterval = IntervalMap.First(x => x.Value == intervalValue);
            IsSound = PersistData.GetValueOrDefault<bool>("IsNewMessageSound", true);
            IsVibrate = PersistData.GetValueOrDefault<bool>("IsNewMessageVibrate", false);
            IsAutoRefresh = PersistData.GetValueOrDefault<bool>("IsAutoRefresh", true);
            IsAutoRotate = PersistData.GetValueOrDefault<bool>("IsAutoRotate", false);
            IsFullScreenEnabled = PersistData.GetValueOrDefault<bool>("IsFullScreenEnabled", true);
            IsExitConfirm = PersistData.GetValueOrDefault<bool>("IsExitConfirmEnabled", true);


            NetDefine.ImageQuality tmpSelectQuality = PersistData.GetValueOrDefault<NetDefine.ImageQuality>("SelectImageQuality", NetDefine.ImageQuality.Middle);
            SelectQuality = ImageQualityList.FirstOrDefault(x => x.Value == tmpSelectQuality);
            // Sets the theme field directly from storage, bypassing the SelectTheme setter. No
            // theme is reapplied and no back-stack flag is set here.
            ReloadSelectTheme();
            // The default reading mode is PreviewImage, or NoImage on low-memory devices. It is
            // used only when nothing is stored yet.
            ReadingMode defaultMode = ReadingMode.PreviewImage;
            if (LowMemoryHelper.IsLowMemDevice)
                defaultMode = ReadingMode.NoImage;
            ReadingMode currentReadMode =
                PersistData.GetValueOrDefault<ReadingMode>("SelectReadingMode", defaultMode);
            SelectReadMode = ReadModes.Where(p => p.Value == currentReadMode).First();
            // With nothing stored, the first Langs entry, "Auto", is used. Assigning through
            // SelectLang also sets the cultures and NetEngine.CurrentLanguage.
            string lang = PersistData.GetValueOrDefault<string>("SelectLanguage", Langs.First().Value);
            SelectLang = Langs.Where(p => p.Value == lang).First();
            // Re-registers the background task on every activation, renewing its expiry.
            SetUpWeiboTask();
        }


        /// <summary>
        /// Labels are read from TalnenexLanguages at call time. Calling this after a culture change
        /// therefore produces keys in the new language. Langs is not rebuilt here.
        /// </summary>
        private void InitDic()
        {
            FontSizeList.Clear();
            FontSizeList.Add(TalnenexLanguages.Small, 20);
            FontSizeList.Add(TalnenexLanguages.Middle, 22);
            FontSizeList.Add(TalnenexLanguages.Big, 24);
            ImageQualityList.Clear();
            ImageQualityList.Add(TalnenexLanguages.Low, NetDefine.ImageQuality.Low);
            ImageQualityList.Add(TalnenexLanguages.Middle, NetDefine.ImageQuality.Middle);
            ImageQualityList.Add(TalnenexLanguages.High, NetDefine.ImageQuality.High);

            Themes.Clear();
            Themes.Add(TalnenexLanguages.AdvancedDark, new Uri("/CyneRel;component/Skins/Resource/AdvancedDark.xaml", UriKind.Relative));
            Themes.Add(TalnenexLanguages.YellowTheme, new Uri("/CyneRel;component/Skins/Resource/LightTheme.xaml", UriKind.Relative));
            Themes.Add(TalnenexLanguages.Black, new Uri("/CyneRel;component/Skins/Resource/DarkTheme.xaml", UriKind.Relative));
            Themes.Add(TalnenexLanguages.SystemDark, new Uri("/CyneRel;component/Skins/Resource/SystemDark.xaml", UriKind.Relative));
            Themes.Add(TalnenexLanguages.SkyBlue, new Uri("/CyneRel;component/Skins/Resource/SkyBlue.xaml", UriKind.Relative));
            Themes.Add(TalnenexLanguages.Pink, new Uri("/CyneRel;component/Skins/Resource/Pink.xaml", UriKind.Relative));
            Themes.Add(TalnenexLanguages.GrassGreen, new Uri("/CyneRel;component/Skins/Resource/GrassGreen.xaml", UriKind.Relative));
            Themes.Add(TalnenexLanguages.Coffee, new Uri("/CyneRel;component/Skins/Resource/Coffee.xaml", UriKind.Relative));
            ReadModes.Clear();
            ReadModes.Add(TalnenexLanguages.PreviewImageMode, ReadingMode.PreviewImage);
            ReadModes.Add(TalnenexLanguages.ClassicMode, ReadingMode.Classic);
            ReadModes.Add(TalnenexLanguages.NoImageMode, ReadingMode.NoImage);

            IntervalMap.Clear();
            // Five interval entries, 0, 30, 120, 300 and 600 seconds, labelled by
            // ConvertIntToInterval. The labels must stay distinct because they are dictionary
            // keys.
            IntervalMap.Add(ConvertIntToInterval(0), 0);
            IntervalMap.Add(ConvertIntToInterval(30), 30);
            IntervalMap.Add(ConvertIntToInterval(120), 120);
            IntervalMap.Add(ConvertIntToInterval(300), 300);
            IntervalMap.Add(ConvertIntToInterval(600), 600);

        }

        /// <summary>
        /// After InitDic, the stored selections still hold labels from the old language. Each one
        /// is therefore looked up again by value and reassigned, which also re-persists it. Any
        /// value missing from its rebuilt dictionary makes First throw.
        /// </summary>
        public void ReLoadLang()
        {
            InitDic();
            SelectFontSize = FontSizeList.First(p => p.Value == FontSize);
            var imageQuality = DataMgr.Instance.imageQuality;
            SelectQuality = ImageQualityList.First(p => p.Value == imageQuality);
            // The new label differs from the old one, so the SelectTheme setter goes past its
            // same-key check. It stores, reapplies and logs the theme and flags the back stack.
            SelectTheme = Themes.First(x => x.Value == SelectTheme.Value);
            SelectReadMode = ReadModes.First(x => x.Value == SelectReadMode.Value);
            SelectedInterval = IntervalMap.First(x => x.Value == SelectedInterval.Value);
            
            // Pushes freshly localized titles into MainUserPageVM, rebuilds its square tiles, and
            // reloads the group picker so those screens also show the new language.
            ViewModelLocator.Instance.MainUserPageVM.TimelineTitle = TalnenexLanguages.MainPage;
            ViewModelLocator.Instance.MainUserPageVM.WeiboLoadMoreTitle = Constants.LoadMore;
            ViewModelLocator.Instance.MainUserPageVM.RefreshLoadingTitle = TalnenexLanguages.loading;
            ViewModelLocator.Instance.MainUserPageVM.SetTimelineTitle();

            ViewModelLocator.Instance.MainUserPageVM.RefreshSquareTiles();

            ViewModelLocator.Instance.GroupPickerVM.ReloadGroupsAndCategory();
            // Recommendations are fetched again only if they were already loaded. An empty list is
            // left for LoadAppsRecommend to fetch lazily later.
            if (this.AppRecommends != null &&this.AppRecommends.Count > 0 )//过期信息，切换语言则需要重新获取
            {
                Action<List<AppItem>> SquareTilesAction = p =>
                {
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        if (p != null)
                        {
                            // Replaced on the UI thread only when the service returns a list. On
                            // null, the existing items stay.
                            this.AppRecommends.Clear();
                            this.AppRecommends = new ObservableCollection<AppItem>(p);
                        }
                    });
                };
                SquareService.GetSquareTiles(SquareTilesAction,"-1");
            }
        }


        /// <summary>
        /// A new NetEngine is created per call with NetCallback attached. The FriendShip request
        /// for this fixed user id completes asynchronously in NetCallback.
        /// </summary>
        private void GetSelectUserInfo()
        {

            NetEngine _netEngine = new NetEngine();
            NetDefine.CmdBase cmd = new NetDefine.FriendShip { _userId = "2004287405" };
            _netEngine.insideCallBack += NetCallback;
            _netEngine.NetRequest(NetDefine.ServiceType.FriendShip, cmd, NetDefine.DataType.JSON, null);
        }

        public void LoadAppsRecommend()
        {
            // Returns early once items exist. If the service returned an empty list, Count stays 0
            // and the next call fetches again.
            if (this.AppRecommends != null && this.AppRecommends.Count > 0)
            {// 已经加载则不重复加载
                return;
            }
            IsBusy = true;
            Action<List<AppItem>> SquareTilesAction = p =>
            {
                // Two separate dispatcher posts: IsBusy is cleared even when the result is null,
                // while the collection is replaced only for a non-null list.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    IsBusy = false;
                });
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    if (p != null)
                    {
                        this.AppRecommends = new ObservableCollection<AppItem>(p);
                    }
                });
            };
            SquareService.GetSquareTiles(SquareTilesAction, "-1");
        }


        private void NetCallback(NetDefine.ServiceType type, bool isSucess, object response, TalbeVo.ResState state)
        {
            // Failed requests and other service types are ignored silently. The UI work is then
            // posted to the dispatcher because the callback may arrive off the UI thread.
            if (isSucess && type == NetDefine.ServiceType.FriendShip)
            {
                officalAccount = response as JUser;
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    // If the signed-in user is not this account, the profile opens through
                    // MainUserPageVM's ViewProfileCommand. Otherwise the account goes into
                    // MyProfileVM and the own-profile page is shown.
                    if (UserAccount.CurrentUser.Uid != "2004287405")
                    {
                        ViewModelLocator.Instance.MainUserPageVM.ViewProfileCommand.Execute(officalAccount);
                        return;
                    }
                    ViewModelLocator.Instance.MyProfileVM.SelectUser = officalAccount;
                    NavigationService.Navigate(new Uri("/View/MyProfileView.xaml", UriKind.Relative));

                });
            }
        }


        public override void IsBeingDeactivated()
        {
            base.IsBeingDeactivated();

            // Saves the pivot index so IsBeingActivated can restore it after the app is resumed.
            JalvabexUI.Sevices.Tombstoning.Save("SettingSelectIndex", SettingSelectIndex);
        }

        public void ReloadSelectTheme()
        {
            // Falls back to the first theme, AdvancedDark, when nothing is stored. First throws if
            // the stored Uri matches none of the Themes values.
            Uri url = PersistData.GetValueOrDefault<Uri>("GlobalTheme", Themes.First().Value);
            _selectTheme = Themes.Where(p => p.Value == url).First();
        }
    }
}
