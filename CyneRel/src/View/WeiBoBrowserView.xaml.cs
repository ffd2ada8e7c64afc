/*
 * Hosts an embedded browser page that loads a URL taken from the query string, adds session and
 * tracking parameters to it, and reacts to where the page navigates. Loaded builds the application
 * bar and starts navigation. Navigating intercepts login-completion, media and agreement URLs.
 * LoadCompleted injects script that keeps links inside this control and, in the sms flow, turns
 * sms: links into click markers. A one-second timer, started only after an sms-tagged page has
 * loaded, polls that script and passes the chosen number to the login view model before going
 * back; leaving the page stops the timer and clears view model state.
 */
using JalvabexUI.Sevices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.ComponentModel;
using CyneRel.ViewModel;
using CyneRel.Common;
using Microsoft.Phone.Shell;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using Microsoft.Xna.Framework.Media;
using Microsoft.Phone.Tasks;
using System.Windows.Threading;
using System.Globalization;
using System.Web;
using Utils;
using TalbeVo;
namespace CyneRel.View
{
    public partial class WeiBoBrowserView : PhoneApplicationPage
    {
        /// <summary>
        /// Lazily creates the view model on first access and stores it as the DataContext. If the
        /// DataContext was already set to some other type, the cast yields null.
        /// </summary>
        public WeiBoBrowserViewModel VM
        {
            get
            {
                if (DataContext == null)
                {
                    DataContext = new WeiBoBrowserViewModel(new ApplicationFrameNavigationService((Application.Current as App).RootFrame));
                }
                return DataContext as WeiBoBrowserViewModel;
            }
        }

        /// <summary>
        /// Application bar buttons are recreated on every Loaded, so these fields always point at
        /// the latest instances.
        /// </summary>
        private ApplicationBarIconButton _refreshButton;
        private ApplicationBarIconButton _backButton;
        private ApplicationBarIconButton _fowardButton;
        private ApplicationBarIconButton _ieButton;

        /// <summary>
        /// Polls the injected DetectActiveSms script. Its Tick handler and interval are set in
        /// Loaded, but it is started only in LoadCompleted, and only when the browser is tagged
        /// "sms".
        /// </summary>
        private DispatcherTimer _timer = new DispatcherTimer();

        public WeiBoBrowserView()
        {
            InitializeComponent();
           
            // With no signed-in user, the header falls back to the application title instead of
            // the XAML default.
            if(Model.UserAccount.CurrentUser == null)
            {
                weiboBrowserTitle.Text = Languages.TalnenexLanguages.AppTitle; 
            }            

            Loaded += WeiboBrowserView_Loaded;
            OrientationChanged += new EventHandler<OrientationChangedEventArgs>(WeiBoBrowserView_OrientationChanged);
        }

        /// <summary>
        /// Swaps the top bar image and the page background so they match the new orientation. The
        /// three landscape values share one branch, and so do the three portrait values.
        /// </summary>
        private void WeiBoBrowserView_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            switch (this.Orientation)
            {
                case PageOrientation.LandscapeLeft:
                case PageOrientation.LandscapeRight:
                case PageOrientation.Landscape:
                    {
                        imgTopBar.Source = Application.Current.Resources["S_TopBar_LandScape"] as BitmapImage;
                        LayoutRoot.Background = ResourceConstants.Background_Landscape;
                        break;
                    }
                case PageOrientation.PortraitUp:
                case PageOrientation.PortraitDown:
                case PageOrientation.Portrait:
                    {
                        imgTopBar.Source = Application.Current.Resources["S_TopBar"] as BitmapImage;
                        LayoutRoot.Background = ResourceConstants.Background_Portrait;
                        break;
                    }
            }
        }

        /// <summary>
        /// Maps the language chosen in settings to the code appended as the lang parameter. "Auto"
        /// resolves to the current UI culture first. For example, Auto under zh-TW gives "2", and
        /// Auto under fr-FR matches no case and falls back to "1".
        /// </summary>
        private static string GetCurrentLang()
        {
            KeyValuePair<string, string> selectedLang = ViewModelLocator.Instance.SettingVM.SelectLang;

            String lang = selectedLang.Value;

            if (lang == "Auto")
            {
                lang = CultureInfo.CurrentUICulture.Name;
            }

            if (lang == "zh-CN")
            {
                return "1";
            }
            else if (lang == "zh-TW")
            {
                return "2";
            }
            else if (lang == "en-US")
            {
                return "3";
            }

            return "1";
        }

        /// <summary>
        /// Runs on each load, including a return to the page, so the bar is cleared before the
        /// buttons are added again; otherwise they would pile up.
        /// </summary>
        void WeiboBrowserView_Loaded(object sender, RoutedEventArgs e)
        {
            if (ApplicationBar == null)
                ApplicationBar = new ApplicationBar();
            var _applicationBar = (ApplicationBar as ApplicationBar);
            _applicationBar.Buttons.Clear();
            _applicationBar.MenuItems.Clear();
            _refreshButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_refresh.png", UriKind.Relative));
            _refreshButton.Text = Languages.TalnenexLanguages.Refresh;
            _refreshButton.Click += (e1, e2) =>
            {
                // The browser control is passed as the command parameter so the view model can act
                // on it directly.
                VM.RefleshCommad.Execute(weiboBrowser);
            };
            _backButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_back.png", UriKind.Relative));
            _backButton.Text = Languages.TalnenexLanguages.GoBack;
            _backButton.Click += (e1, e2) =>
            {
                VM.BackCommad.Execute(weiboBrowser);
            };
            _fowardButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_Forward.png", UriKind.Relative));
            _fowardButton.Text = Languages.TalnenexLanguages.GoFoward;
            _fowardButton.Click += (e1, e2) =>
            {
                VM.ForwardCommad.Execute(weiboBrowser);
            };
            _ieButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_ie.png", UriKind.Relative));
            _ieButton.Text = Languages.TalnenexLanguages.OpenInIE;
            _ieButton.Click += (e1, e2) =>
            {
                VM.OpenIECommad.Execute(null);
            };
            _applicationBar.Buttons.Add(_refreshButton);
            _applicationBar.Buttons.Add(_backButton);
            _applicationBar.Buttons.Add(_fowardButton);
            _applicationBar.Buttons.Add(_ieButton);
            _applicationBar.BackgroundColor = ResourceConstants.AppbarColor;
            ApplicationBar.ForegroundColor = ResourceConstants.AppbarForeground;
            // Shown here, but hidden again just below when the page is opened with
            // action=register.
            ApplicationBar.IsVisible = true;

            if (NavigationContext.QueryString.Count > 0)
            {
                if (NavigationContext.QueryString.ContainsKey("action"))
                {

                    String action = NavigationContext.QueryString["action"].ToString();  //将打开注册界面和选择角色界面进行区分 
                    if (action == "register")
                    {
                        _applicationBar.IsVisible = false;
                    }
                }
    
                if (NavigationContext.QueryString.ContainsKey("url"))
                {  
                    // Earlier view model data is cleared before each new URL is loaded.
                    VM.ClearData();
                    string uri = NavigationContext.QueryString["url"].ToString();

                    bool specialMode = false;

                    //对邮箱、电子卡、短信特殊处理
                    if (uri != null && uri.Length > 0)
                    {
                        // Mail, card and sms registration pages get a lang parameter and are
                        // loaded directly, without the session redirect wrapper.
                        if (uri.Contains("act=mail&" + Constants.RegValue) ||
                            uri.Contains("act=card&" + Constants.RegValue) ||
                            uri.Contains("act=sms&" + Constants.RegValue))
                        {
                            specialMode = true;
                            uri = uri + "&lang=" + GetCurrentLang();
                        }
                    }
                    string gsid = TalbeVo.DataMgr.Instance.CurrentGSID;
                    // Other URLs are wrapped in the session redirect when a session id exists,
                    // with the target passed unencoded as the u parameter.
                    if (!specialMode && gsid != null && gsid.Length > 0)
                    {
                        uri = string.Format("http://portal.example/urlc.php?vt=3&gsid={0}&u={1}", gsid, uri);
                    }

                    // Ensures a query separator exists so the parameters below can start with "&".
                    // For example, "a/b" becomes "a/b?&wm=...&from=...", while "a?x=1" gains only
                    // "&wm=...&from=...".
                    if(-1 == uri.IndexOf("?"))
                    {
                        uri += "?";
                    }

                    uri = string.Format("{0}&wm={1}&from={2}", uri, ServiceData.WMValue, ServiceData.From );
                    
                    weiboBrowser.Navigate(new Uri(uri));

                    //可以用定时器来对字符串解析
                    if (specialMode)
                    {
                        if (uri.Contains("act=sms&" + Constants.RegValue))
                        {
                            // The tag is what LoadCompleted checks before it injects the sms
                            // script and starts polling.
                            weiboBrowser.Tag = "sms";

                            // Removing the handler before adding it keeps repeated loads from
                            // subscribing it more than once.
                            _timer.Tick -= _timer_Tick;
                            _timer.Tick += _timer_Tick;
                            _timer.Interval = TimeSpan.FromSeconds(1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each second it asks the page for a pending "number;name" result. The script returns it
        /// once and then resets it, so a click is reported a single time. Script errors, for
        /// example before the function exists, are swallowed so polling continues.
        /// </summary>
        private void _timer_Tick(object sender, EventArgs args)
        {
            try
            {
                string result = weiboBrowser.InvokeScript("DetectActiveSms") as string;

                if (!string.IsNullOrEmpty(result))
                {
                    string[] pairs = result.Split(';');

                    // Only the number before the first ';' is used; the link text after it is
                    // ignored.
                    VM.LoginVM.SelectIndex = 0;
                    VM.LoginVM.SmsNumber = pairs[0];
                    if (NavigationService.CanGoBack)
                    {
                        NavigationService.GoBack();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reports every completed navigation's address to the view model.
        /// </summary>
        private void weiboBrowser_Navigated(object sender, NavigationEventArgs e)
        {
            if (e.Uri != null)
            {
                string url = e.Uri.OriginalString;
                VM.NewUir(url);
            }
        }

        /// <summary>
        /// Marks loading at the start of each navigation. LoadCompleted or the media branch clears
        /// the flag again.
        /// </summary>
        private void weiboBrowser_Navigating(object sender, NavigatingEventArgs e)
        {
            VM.IsLoading = true;
            string uri = e.Uri.OriginalString;


            // A URL with all five markers is treated as a finished sign-in. Its query is split
            // into pairs; a key without "=" maps to an empty value, and a repeated key keeps its
            // last value.
            if (uri.Contains(@"home.php") && uri.Contains("gsid") && uri.Contains("user") && uri.Contains("nickname") && uri.Contains("uid"))
            {
                string querystring = uri.Substring(uri.IndexOf('?') + 1);
                string[] params1 = querystring.Split('&');

                Dictionary<string, string> dict = new Dictionary<string, string>();
                for (int i = 0; i < params1.Length; i++)
                {
                    int eq = params1[i].IndexOf('=');
                    string key = eq < 0 ? params1[i] : params1[i].Substring(0, eq);
                    string value = eq < 0 ? "" : params1[i].Substring(eq + 1);
                    dict[key] = value;
                }
                // Only the url-decoded user value is forwarded, as the user name for a login view
                // model that is created when the login page is reached.
                string username = HttpUtility.UrlDecode(dict["user"]);
                NavigationServiceHelper.Navigate(NavigationService,
                        new Uri("/View/LoginPageView.xaml", UriKind.Relative),
                        () => new LoginViewModel(new ApplicationFrameNavigationService((Application.Current as App).RootFrame)) {IsNeedUserGuide = true, UserName = username }
                        );
            }

            // Media URLs open in the system player. This navigation is not cancelled, so the
            // browser still receives it.
            if (IsMediaType(uri))
            {
                MediaPlayerLauncher mplayer = new MediaPlayerLauncher()
                {
                    Media = new Uri(uri, UriKind.Absolute)
                };
                mplayer.Show(); //用系统播放器并不调起系统多媒体软件或开启系统多媒体锁
                VM.IsLoading = false;
            }
            // The agreement page is opened outside this control, and this in-browser navigation is
            // cancelled.
            if (e.Uri.ToString().Contains(Constants.JALVABEXNetworkAgreementUrl))
            {
                e.Cancel = true;
                WebBrowserTask task = new WebBrowserTask();
                task.Uri = e.Uri;
                task.Show();
            }
        }

        /// <summary>
        /// 判断是否是媒体格式
        /// </summary>
        /// <param name="extension"></param>
        /// <returns></returns>
        private static bool IsMediaType(String extension)
        {
            // Checks for each extension anywhere in the string, in all-lower or all-upper case.
            // "a/clip.MP3" matches, but mixed case such as ".Mp3" does not.
            if (extension.Contains(".3gp") || extension.Contains(".mp4") || extension.Contains(".wma") || extension.Contains(".mp3") || extension.Contains(".wav") || extension.Contains(".wmv") || extension.Contains(".3g2") || extension.Contains(".m4v") || extension.Contains(".3GP") || extension.Contains(".MP4") || extension.Contains(".WMA") || extension.Contains(".MP3") || extension.Contains(".WAV") || extension.Contains(".WMV") || extension.Contains(".3G2") || extension.Contains(".M4V"))
            {
                return true;
            }
            return false;
        }

        private void weiboBrowser_LoadCompleted(object sender, NavigationEventArgs e)
        {           
            try
            {
                //对link 自动打开的页面避免在BrowserView中设置子窗口
                weiboBrowser.InvokeScript("eval", "\r\n                window.ScanTelTag=function(elem) {\r\n                if (elem.getAttribute('target') != null && elem.getAttribute('target').indexOf('_blank') == 0) {\r\n                    elem.setAttribute('target', '_self');\r\n                    }\r\n                }\r\n\r\n                window.Initialize=function() {\r\n                var elems = document.getElementsByTagName('a');\r\n                for (var i = 0; i < elems.length; i++)\r\n                ScanTelTag(elems[i]);\r\n                }");

                // JS新建一个函数Initialize(),用于调用函数
                weiboBrowser.InvokeScript("Initialize");

            }
            catch (Exception)
            {
            }
            // Cleared whether or not the injected script succeeded.
            VM.IsLoading = false;

            if (weiboBrowser.Tag != null && ("sms" == weiboBrowser.Tag.ToString()))
            {
                // Redefines Initialize after the link script has already run. Each href beginning
                // with "sms:" becomes "#", the number is kept in an sms attribute, and a click
                // stores the number and the link text for DetectActiveSms to return.
                weiboBrowser.InvokeScript("eval", "window.currentActiveSms = '';\r\n                        window.currentActiveName = '';\r\n\r\n                        window.DetectActiveSms=function() {\r\n                            if (window.currentActiveSms != '') {\r\n                                var result = window.currentActiveSms + ';' + window.currentActiveName;\r\n                                window.currentActiveSms = '';\r\n                                window.currentActiveName = '';\r\n                                return result;\r\n                            }\r\n                        }\r\n\r\n                        window.ReactiveSmsTag=function() {\r\n                            var elem = event.srcElement;\r\n                            if (elem.getAttribute('sms') != null) {\r\n                                currentActiveSms = elem.getAttribute('sms');\r\n                                currentActiveName = elem.innerHTML;\r\n                            }\r\n                            return false;\r\n                        }\r\n\r\n                        window.ScanSmsTag=function(elem) {\r\n                            if (elem.getAttribute('href') != null && elem.getAttribute('href').indexOf('sms:') == 0) {\r\n                                var sms = elem.getAttribute('href').substring(4);\r\n                                elem.setAttribute('href', '#');\r\n                                elem.setAttribute('sms', sms);\r\n                                elem.attachEvent('onclick', ReactiveSmsTag);\r\n                            }\r\n                        }\r\n\r\n                        window.Initialize=function() {\r\n                            var elems = document.getElementsByTagName('a');\r\n                            for (var i = 0; i < elems.length; i++)\r\n                                ScanSmsTag(elems[i]);\r\n                        }");
                weiboBrowser.InvokeScript("Initialize");
                // Polling starts only once the sms script exists in the page.
                _timer.Start();
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            Utils.Logger.Info("From " + this.ToString() + " To " + e.Uri.ToString());
            // Stops polling so the timer cannot act on this page after it is left.
            _timer.Stop();
            VM.ClearValue();
            base.OnNavigatedFrom(e);
        }

        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            // Collapses the browser so it stops downloading before the page is released.
            weiboBrowser.Visibility = Visibility.Collapsed; //GC回收前确保浏览器终止下载
            // The default back navigation is always cancelled. When no back entry exists, the page
            // stays where it is.
            e.Cancel = true;
            if (this.NavigationService.CanGoBack)
            {
                VM.NavigationService.GoBack();
            }
            base.OnBackKeyPress(e);
        }
    }
}
