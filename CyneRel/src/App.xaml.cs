/*
 * Wires the phone application's lifecycle to the shared data, network and navigation layers. The
 * constructor builds the root frame, and App_Startup then applies the saved language and theme and
 * fills ServiceData and NetEngine. The first navigation passes through RootFrame_Navigating, which
 * may cancel it and redirect by account state; the first completed navigation shows the frame and
 * registers messenger handlers for sounds and dialogs. Activation, deactivation, closing and
 * unhandled exceptions each record an exit case through DataMgr. QuitOperate is the one shutdown
 * path, guarded by a static flag so Quit and Application_Closing together run it at most once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Phone.Controls;

using Microsoft.Phone.Shell;
using System.Windows.Resources;
using TalbeVo;
using System.IO;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using System.Diagnostics;
using CyneRel.UserControls;
using System.Threading;
using Languages;
using System.Globalization;
using Microsoft.Phone.Net.NetworkInformation;
using System.Windows.Navigation;
using Utils;
using CyneRel.Common;
using CyneRel.Model;
using JalvabexUI.Messaging;
using System.IO.IsolatedStorage;
using Microsoft.Phone.BackgroundAudio;
using Microsoft.Xna.Framework.Media;
using WeiboPush;
using CyneRel.Utility;
using CyneRel.Service;
using System.Windows.Navigation;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Interop;
using CyneRel.Helper;
using System.Device.Location;

namespace CyneRel
{
    public partial class App : Application
    {
        /// <summary>
        /// Provides easy access to the root frame of the Phone Application.
        /// 
        /// 提供对 Phone 应用程序的根框架的简捷访问。
        /// </summary>
        /// <returns>The root frame of the Phone Application.</returns>
        public PhoneApplicationFrame RootFrame { get; private set; }

        /// <summary>
        /// Set once the app has been activated from the background; RootFrame_Navigating reads it
        /// to decide whether a UserProfileView launch is redirected.
        /// </summary>
        private bool isFromActived = false;
        /// <summary>
        /// Static so the guard in QuitOperate holds for the whole process, whichever caller reaches
        /// it first.
        /// </summary>
        private static bool isQuit = false;
        private bool phoneApplicationInitialized = false;

        /// <summary>
        /// Replaces every merged dictionary with the single dictionary at the given URI, so
        /// resources from the previous theme no longer resolve.
        /// </summary>
        public void SetGlobleTheme(Uri theme)
        {
            this.Resources.MergedDictionaries.Clear();
            ResourceDictionary theme1 = new ResourceDictionary();
            theme1.Source = theme;
            this.Resources.MergedDictionaries.Add(theme1);
        }

        /// <summary>
        /// Runs the shared shutdown steps, logs the exit as abnormal and then ends the application
        /// through an XNA Game instance's Exit.
        /// </summary>
        public static void Quit()
        {
            QuitOperate();
            Logger.Warn("quit unnormal way");
            new Game().Exit();
        }

        /// <summary>
        /// Shared shutdown steps; after the first run isQuit is true and later calls do nothing.
        /// </summary>
        private static void QuitOperate()
        {
            if (!isQuit)
            {
                DataMgr.Instance.StopMsgAuto();
                // If the stored exit case is Exception, meaning the unhandled-exception handler
                // ran this session, it becomes ExceptionClosed; any other stored value becomes
                // Normal.
                if (NetDefine.ExitCase.Exception == DataMgr.Instance.GetExitCase(NetDefine.ExitCase.Normal))
                {
                    DataMgr.Instance.SetExitCase(NetDefine.ExitCase.ExceptionClosed);
                }
                else
                {
                    DataMgr.Instance.SetExitCase(NetDefine.ExitCase.Normal);
                }
                DataMgr.Instance.ClearMgrData(ViewModelLocator.Instance.SettingVM.DataCount, true);
                RequestQueue.RequestQueueStop();
                try
                {
                    // Clearing the background audio track is wrapped in an empty catch, so an
                    // audio player failure cannot stop isQuit from being set.
                    if (BackgroundAudioPlayer.Instance.Track != null)
                    {
                        BackgroundAudioPlayer.Instance.Track = null;
                    }
                }
                catch
                {
                }
                isQuit = true;
            }
        }

        /// <summary>
        /// Constructor for the Application object.
        /// </summary>
        public App()
        {
            // Startup is subscribed before InitializeComponent, and InitializePhoneApplication
            // creates RootFrame here, so App_Startup can pass RootFrame to the navigation service.
            Logger.Info("begin");
            // Global handler for uncaught exceptions.
            this.Startup += this.App_Startup;
            UnhandledException += Application_UnhandledException;
            InitializeComponent();
            InitializePhoneApplication();
            Logger.Info("End");
        }

        private void App_Startup(object sender, StartupEventArgs e)
        {
            Logger.Info("begin");
            try
            {
                // The stored code defaults to "Auto". Any other value, for example "zh-CN", sets
                // that culture on the resource class and on the thread's formatting and UI
                // cultures.
                string languageCode = PersistData.GetValueOrDefault<string>("SelectLanguage", "Auto");

                if (!languageCode.Equals("Auto"))
                {
                    var cultureInfo = new CultureInfo(languageCode);
                    TalnenexLanguages.Culture = cultureInfo;
                    Thread.CurrentThread.CurrentCulture = cultureInfo;
                    Thread.CurrentThread.CurrentUICulture = cultureInfo;
                }
                else
                {
                    // In Auto mode only the resource class follows the device UI culture; the
                    // thread cultures are left as they are.
                    TalnenexLanguages.Culture = CultureInfo.CurrentUICulture;
                }

                // The theme defaults to AdvancedDark, and the merged dictionaries are replaced
                // only when the stored URI names a different file.
                Uri theme = PersistData.GetValueOrDefault<Uri>("GlobalTheme", new Uri("/CyneRel;component/Skins/Resource/AdvancedDark.xaml", UriKind.RelativeOrAbsolute));
                if (!theme.ToString().Contains("AdvancedDark.xaml"))
                {
                    this.Resources.MergedDictionaries.Clear();
                    ResourceDictionary theme1 = new ResourceDictionary();
                    theme1.Source = theme;
                    this.Resources.MergedDictionaries.Add(theme1);
                }

                // Must run after the language step, because it copies TalnenexLanguages.Culture into
                // NetEngine.
                InitNetWork();
                // Gives the view models a navigation service bound to the frame created in the
                // constructor.
                ViewModelLocator.Instance.CurrentNavigation = new JalvabexUI.Sevices.ApplicationFrameNavigationService(RootFrame);
                Logger.Info("Startup End");
            }
            catch (Exception ex)
            {
                // A startup failure is only logged; the app keeps running with whatever language,
                // theme and network settings were applied before the throw.
                Logger.Fatal("startup" + ex.Message);
                Logger.Fatal(ex.StackTrace);
            }
        }

        /// <summary>
        /// Copies the client identity and cryptographic values from Constants into ServiceData, and
        /// copies the user agent and current language into NetEngine. It then subscribes to network
        /// changes so NetEngine.NetworkType follows the device.
        /// </summary>
        private static void InitNetWork()
        {
            ServiceData.AppKey = Constants.GetAppKey();
            ServiceData.AppSecret = Constants.GetAppSecret();
            ServiceData.AesKey = Constants.GetAesKey();
            ServiceData.AesIV = Constants.GetAesIV();
            ServiceData.RsaN = Constants.GetRsaN();
            ServiceData.RsaE = Constants.GetRsaE();
            ServiceData.ClientName = Constants.clientName;
            ServiceData.MD5Key = Constants.GetMD5Key();
            ServiceData.From = Constants.From;
            ServiceData.WMValue = Constants.WmValue;
            NetEngine.UAValue = CommonUtils.UAInfo;
            NetEngine.CurrentLanguage = TalnenexLanguages.Culture.ToString();
            DeviceNetworkInformation.NetworkAvailabilityChanged += new EventHandler<NetworkNotificationEventArgs>(DeviceNetworkInformation_NetworkAvailabilityChanged);
        }

        /// <summary>
        /// Records the interface type of the interface reported in the change event.
        /// </summary>
        private static void DeviceNetworkInformation_NetworkAvailabilityChanged(object sender, NetworkNotificationEventArgs e)
        {
            NetEngine.NetworkType = e.NetworkInterface.InterfaceType;
        }


        // 当页面变为活动的、视觉上可见的或再次可见时，将触发该事件。它只能被顶级视觉元素或包含此对象页的框架内容触发。
        private void RootFrame_Unobscured(object sender, EventArgs e)
        {
        }

        private void RootFrame_Obscured(object sender, ObscuredEventArgs e)
        {
        }

        /// <summary>
        /// Only logs; startup work happens in the constructor and App_Startup.
        /// </summary>
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            Logger.Info("Application_Launching");
        }


        /// <summary>
        /// application back from background
        /// </summary>
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            // Runs off the UI thread. It refreshes the network type, resets the HTTPS flag and
            // loads the current user if none is cached. When a user is found, it sets the count on
            // the first active tile to 0.
            ThreadPool.QueueUserWorkItem(p =>
                {
                    NetEngine.NetworkType = NetworkInterface.NetworkInterfaceType;
                    NetEngine.IsHttpsWork = true;

                    if (UserAccount.CurrentUser == null)
                    {
                        UserAccount.GetCurrentUser();
                    }

                    if (UserAccount.CurrentUser != null)
                    {
                        var shellTile = ShellTile.ActiveTiles.FirstOrDefault();
                        if (shellTile != null)
                        {
                            shellTile.Update(new StandardTileData { Count = 0 });
                        }
                    }
                }
            );
            isFromActived = true;
            Logger.Info("ok");
        }

        /// <summary>
        /// application sink into background
        /// </summary>
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
            // Marks the exit case as Background so a later launch can tell the app was suspended,
            // and stops automatic message fetching.
            DataMgr.Instance.SetExitCase(NetDefine.ExitCase.Background);
            DataMgr.Instance.StopMsgAuto();
            Logger.Info("ok");
        }

        /// <summary>
        /// application closed by the system or the user,this func can be !!abandon!!, when the app closed in not norman way.
        /// </summary>
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
            // Runs the same guarded shutdown as Quit, so whichever of the two runs second does
            // nothing.
            QuitOperate();
            Logger.Info("ok");
        }

        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            // Breaks into the debugger only when one is attached, then logs the failure in every
            // case.
            if (Debugger.IsAttached)
            {
                // A navigation has failed; break into the debugger
                Debugger.Break();
            }
            Logger.Fatal("RootFrame_NavigationFailed:" + e.Exception.Message);
            Logger.Fatal(e.Exception.StackTrace);
        }

        /// <summary>
        /// Logs the exception and its inner exception, then marks the exception handled so the app
        /// keeps running.
        /// </summary>
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            Logger.Fatal("Exception in Application_UnhandledException");
            if (e.ExceptionObject != null)
            {
                Logger.Fatal("Error:" + e.ExceptionObject.Message);
                Logger.Fatal(e.ExceptionObject.StackTrace);
                if (e.ExceptionObject.InnerException != null)
                {
                    Logger.Fatal(e.ExceptionObject.InnerException.Message);
                    Logger.Fatal(e.ExceptionObject.InnerException.StackTrace);
                }
            }

            // IsStartedSucceed defaults to true. It is false only if an earlier crash happened
            // before any page had loaded, so a second such crash clears all persisted data.
            var isSecondStart = PersistData.GetValueOrDefault<bool>("IsStartedSucceed", true);
            if (!isSecondStart)
            {
                PersistData.Clear();
            }
            if (RootFrame == null || RootFrame.CurrentSource == null)
            {
                PersistData.AddOrUpdateValueNeedMenuSave("IsStartedSucceed", false);
            }


            // Sends the user back to the page for their state: MainUserView when a user is loaded,
            // otherwise the page used when no account exists. It skips the navigation when that
            // page is already shown or the frame has no source.
            if (UserAccount.CurrentUser == null)
            {
                if (RootFrame != null && RootFrame.Source != null && !RootFrame.Source.ToString().Contains("WeiboSquareView.xaml"))
                {
                    RootFrame.Navigate(new Uri("/View/WeiboSquareView.xaml", UriKind.Relative));
                }
            }
            else
            {
                if (RootFrame != null && RootFrame.Source != null && !RootFrame.Source.ToString().Contains("MainUserView.xaml"))
                {
                    RootFrame.Navigate(new Uri("/View/MainUserView.xaml", UriKind.Relative));
                }
            }

            // Setting Handled stops the runtime from ending the app on this exception.
            e.Handled = true;
            if (Debugger.IsAttached)
            {
                //// An unhandled exception has occurred; break into the debugger
                Debugger.Break();
            }
            // QuitOperate later turns this Exception value into ExceptionClosed.
            DataMgr.Instance.SetExitCase(NetDefine.ExitCase.Exception);
        }

        /// <summary>
        /// Guarded by phoneApplicationInitialized so the frame and its handlers are created only
        /// once.
        /// </summary>
        private void InitializePhoneApplication()
        {
            if (phoneApplicationInitialized)
                return;

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new TransitionFrame();
            try
            {
                // Applies the theme background to the frame; if the theme lookup throws, the
                // failure is logged and the frame keeps its default background.
                var type = ThemeHelper.GetCurrentTheme();
                (this.RootFrame).Background = ThemeHelper.GetCurrentThemeBg(type);
            }
            catch (Exception ex)
            {
                Logger.Fatal("set color of rootframe:" + ex.Message);
                Logger.Fatal(ex.StackTrace);
            }

            // Handle navigation failures
            RootFrame.Navigated += new NavigatedEventHandler(CompleteInitializePhoneApplication);

            // The Navigating handler is removed after its first call, so its redirects apply only
            // to the launch navigation.
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            RootFrame.Navigating += new NavigatingCancelEventHandler(RootFrame_Navigating);
            RootFrame.OrientationChanged += RootFrame_OrientationChanged;
            phoneApplicationInitialized = true;
            Logger.Info("End");
        }

        /// <summary>
        /// Hides the tray in any landscape orientation. Portrait and every other value, through the
        /// default label, show it.
        /// </summary>
        void RootFrame_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            switch (RootFrame.Orientation)
            {
                case PageOrientation.Landscape:
                case PageOrientation.LandscapeLeft:
                case PageOrientation.LandscapeRight:
                    ViewModelLocator.Instance.SettingVM.TrayVisible = false;
                    break;
                default:
                case PageOrientation.PortraitUp:
                case PageOrientation.PortraitDown:
                    ViewModelLocator.Instance.SettingVM.TrayVisible = true;
                    break;
            }
        }

        /// <summary>
        /// Inspects the launch URI once and may cancel it to redirect. A redirect is queued on the
        /// dispatcher so the new navigation starts after the cancelled one returns.
        /// </summary>
        private void RootFrame_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            try
            {
                Logger.Info("begin");
                // Unsubscribing here means later navigations are not intercepted; the delegate is
                // removed because it targets the same method and instance.
                RootFrame.Navigating -= new NavigatingCancelEventHandler(RootFrame_Navigating);
                String path = e.Uri.ToString();

                // For a ContactUserView launch with a loadable user, the view model opens the
                // contact view itself and the rest of the checks are skipped. If no user loads,
                // the launch falls through to the account checks below.
                bool _navigateUrlFrom2WP7 = path.Contains("ContactUserView.xaml");
                if (_navigateUrlFrom2WP7)
                {
                    Logger.Info("RootFrame_Navigating  direct message toast");
                    if (UserAccount.GetCurrentUser())
                    {
                        ViewModelLocator.Instance.MainUserPageVM.NavigateToContactViewCommand.Execute(null);
                        return;
                    }
                }
                else if (path.ToString().Contains("UserProfileView.xaml") && !isFromActived)
                {
                    // A UserProfileView launch that did not come from activation is redirected
                    // only when no account exists. In both cases the method returns without the
                    // wizard or FileId checks.
                    if (!UserAccount.IsExistAccount())
                    {
                        e.Cancel = true;
                        var u = new Uri("/View/WeiboSquareView.xaml", UriKind.Relative);
                        RootFrame.Dispatcher.BeginInvoke(delegate()
                        {
                            RootFrame.Navigate(u);
                        });
                    }
                    Logger.Info("RootFrame_Navigating  UserProfileView");
                    return;
                }

                if (UserAccount.IsExistAccount())
                {
                    // When the new-function wizard should be shown, the launch is cancelled and
                    // the wizard page is opened instead.
                    if (ViewModelLocator.Instance.PublishVer.IsShowFunctionWizard)
                    {
                        e.Cancel = true;

                        RootFrame.Dispatcher.BeginInvoke(delegate()
                        {
                           RootFrame.Navigate(new Uri("/View/NewFunctionWizardView.xaml", UriKind.Relative));
                        });
                        Logger.Info("FirstTime");
                    }

                    // A launch URI containing FileId is rerouted to the send view with the rest of
                    // the URI kept, for example "/View/MainUserView.xaml?FileId=7" becomes
                    // "/View/SendWeiboView.xaml?FileId=7".
                    if (path.Contains("FileId"))
                    {
                        e.Cancel = true;
                        string Url = e.Uri.ToString().Replace("/View/MainUserView.xaml", "/View/SendWeiboView.xaml");
                        var u = new Uri(Url, UriKind.Relative);
                        RootFrame.Dispatcher.BeginInvoke(delegate()
                        {
                            RootFrame.Navigate(u);
                        });
                    }
                }
                else
                {
                    // With no stored account, every launch not handled above goes to the page used
                    // when no account exists.
                    e.Cancel = true;
                    var u = new Uri("/View/WeiboSquareView.xaml", UriKind.Relative);
                    RootFrame.Dispatcher.BeginInvoke(delegate()
                    {
                        RootFrame.Navigate(u);
                    });
                }
                Logger.Info("End");
            }
            catch (Exception exception)
            {
                Logger.Fatal("RootFrame_Navigating Error:" + exception.Message);
                Logger.Fatal(exception.StackTrace);
                if (exception.InnerException != null)
                {
                    Logger.Fatal(exception.InnerException.Message);
                    Logger.Fatal(exception.InnerException.StackTrace);
                }
            }
        }

        /// <summary>
        /// Runs on the first completed navigation. Setting RootVisual here keeps the splash screen
        /// visible until a page is ready, and the handler removes itself so the rest runs once.
        /// </summary>
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;
            RootFrame.Navigated -= CompleteInitializePhoneApplication;

            // themeSource stays empty when no merged dictionary exists; otherwise it is the source
            // of the first dictionary, which is passed on to DealLogFiles.
            var themeSource = "";
            if (this.Resources.MergedDictionaries.Count > 0)
            {
                themeSource = this.Resources.MergedDictionaries[0].Source.ToString();
            }
            if (UserAccount.IsExistAccount())
            {
                // Preloads the main page cache only when an account is stored.
                ViewModelLocator.Instance.MainUserPageVM.PreLoadCache();
            }

            CommonUtils.DealLogFiles(themeSource);
            RegisterGlobleDialogMessage();
            // Messenger handlers are registered before the push connection starts.
            PushService.Instance.DoConnect();
        }

        private static void RegisterGlobleDialogMessage()
        {
            // Plays the new-message sound from the app package. FrameworkDispatcher.Update is
            // called first because XNA sound effects need the framework dispatcher pumped outside
            // an XNA game loop, and any failure is only logged.
            Messenger.Default.Register<bool>(Application.Current, "PlaySound", delegate(bool p)
            {
                try
                {
                    using (Stream useStream = TitleContainer.OpenStream(CyneRel.Common.ResourceConstants.NewMsgMusic))
                    {
                        var effect = SoundEffect.FromStream(useStream);
                        FrameworkDispatcher.Update();
                        effect.Play();
                    }
                }
                catch (Exception e)
                {
                    Logger.Fatal("exception when play msgsound,message:" + e.Message);
                }
            }
            );

            Messenger.Default.Register<string>(MessageConstants.EditGroup, delegate(string p)
            {
                // Each dialog handler acts only when the payload equals the ToString of the
                // matching view model instance. It then constructs the dialog view with that view
                // model.
                if (p == ViewModelLocator.Instance.EditGroupVM.ToString())
                {
                    var editGroupViewDialog = new EditGroupView(ViewModelLocator.Instance.EditGroupVM);
                }
            }
            );

            Messenger.Default.Register<string>(MessageConstants.ViewMiddleImage, delegate(string p)
            {
                if (p == ViewModelLocator.Instance.MiddleImageVM.ToString())
                {
                    var viewMiddleImageDialog = new ViewMiddleImageView(ViewModelLocator.Instance.MiddleImageVM);
                }
            }
            );

            Messenger.Default.Register<string>(MessageConstants.AccountAbnoamalVM, delegate(string p)
            {
                if (p == ViewModelLocator.Instance.AccountAbnoamalVM.ToString())
                {
                    var viewMiddleImageDialog = new AccountAbnormalView(ViewModelLocator.Instance.AccountAbnoamalVM);
                }
            }
            );

            Messenger.Default.Register<string>(MessageConstants.CreateGroupVM, delegate(string p)
            {
                if (p == ViewModelLocator.Instance.CreateGroupVM.ToString())
                {
                    var viewMiddleImageDialog = new CreateGroupView(ViewModelLocator.Instance.CreateGroupVM);
                }
            }
            );

            // Shows a message box with only the content when the caption is null or empty, and
            // otherwise with the caption and buttons. The box's result is passed back through the
            // message's callback.
            Messenger.Default.Register<DialogMessage>(Application.Current, delegate(DialogMessage msg)
            {
                var result = MessageBoxResult.OK;
                if (string.IsNullOrEmpty(msg.Caption))
                {
                    result = MessageBox.Show(msg.Content);
                }
                else
                {
                    result = MessageBox.Show(msg.Content, msg.Caption, msg.Button);
                }
                msg.ProcessCallback(result);
            }
            );
        }


    }


}
