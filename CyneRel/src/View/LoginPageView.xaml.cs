/*
 * Login page with a username box, a masked password box, a plain-text password box used when
 * chkShowPassword is checked, and a Pivot whose first item shows the Login app bar button. Focus,
 * text and key handlers toggle each field's watermark label and clear button, and Enter moves from
 * username to password or triggers login. The LoginViewModel is created in Loaded and cached in
 * vm; the handlers that read vm rely on Loaded having run first. Navigating away after a login
 * empties the back stack.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using JalvabexUI.Sevices;
using CyneRel.Common;
using CyneRel.ViewModel;
using Utils;
using TalbeVo;

namespace CyneRel.View
{
    public partial class LoginPageView : PhoneApplicationPage
    {
        /// <summary>
        /// Assigned only in LoginPageView_Loaded and null before that.
        /// </summary>
        private LoginViewModel vm;
        private ApplicationBarIconButton appLogin;

        public LoginPageView()
        {
            InitializeComponent();

            this.InitAppbar();

            this.password.PasswordChanged += this.password_PasswordChanged;
            this.password.KeyDown += this.password_KeyDown;
            this.tbPasswordShow.TextChanged += this.tbPasswordShow_TextChanged;
            this.tbPasswordShow.KeyDown += this.tbPasswordShow_KeyDown;
            this.Loaded += this.LoginPageView_Loaded;
            this.OrientationChanged += this.LoginPageView_OrientationChanged;
        }

        #region EventHanders

        #region username

        private void username_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                this.password.Focus();
            }
        }

        private void username_GotFocus(object sender, RoutedEventArgs e)
        {
            // Hides the watermark and sets the username clear button from vm.UserName, then hides
            // the password clear button so only the focused field shows one.
            this.tbkUsernameWatermark.Visibility = Visibility.Collapsed;
            this.DisplayClearUserNameButtonOrNot(this.vm.UserName);
            this.btnClearPassword.Visibility = Visibility.Collapsed;
        }

        private void username_LostFocus(object sender, RoutedEventArgs e)
        {
            this.DisplayUsernameMask();
        }

        /// <summary>
        /// The watermark label is visible only while the username box is empty.
        /// </summary>
        private void DisplayUsernameMask()
        {
            if (!String.IsNullOrEmpty(this.username.Text))
            {
                this.tbkUsernameWatermark.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.tbkUsernameWatermark.Visibility = Visibility.Visible;
            }
        }

        private void DisplayClearUserNameButtonOrNot(string txt)
        {
            if (!String.IsNullOrEmpty(txt))
            {
                this.btnClearUserName.Visibility = Visibility.Visible;
            }
            else
            {
                this.btnClearUserName.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The sender is cast to TextBox and its text decides whether the username clear button
        /// shows.
        /// </summary>
        private void Text_TextChanged(object sender, TextChangedEventArgs e)
        {
            var username = sender as TextBox;
            this.DisplayClearUserNameButtonOrNot(username.Text);
        }

        #endregion

        #region password

        private void password_GotFocus(object sender, RoutedEventArgs e)
        {
            // Mirrors username_GotFocus: the password clear button follows vm.Password and the
            // username clear button is hidden.
            this.tbkPwd.Visibility = Visibility.Collapsed;
            this.DisplayClearPasswordButtonOrNot(this.vm.Password);
            this.btnClearUserName.Visibility = Visibility.Collapsed;
        }

        private void password_LostFocus(object sender, RoutedEventArgs e)
        {
            this.DisplayPasswordMask();
        }

        private void password_PasswordChanged(object sender, RoutedEventArgs e)
        {
            this.DisplayClearPasswordButtonOrNot(this.password.Password);
        }

        private void password_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter in the masked box runs LoginCommand directly, without the copy from the
            // plain-text box that the other login paths do.
            if (e.Key == Key.Enter)
            {
                this.vm.LoginCommand.Execute(null);
            }
        }

        private void DisplayClearPasswordButtonOrNot(string pwd)
        {
            if (!String.IsNullOrEmpty(pwd))
            {
                this.btnClearPassword.Visibility = Visibility.Visible;
            }
            else
            {
                this.btnClearPassword.Visibility = Visibility.Collapsed;
            }
        }

        private void DisplayPasswordMask()
        {
            if (!String.IsNullOrEmpty(this.password.Password))
            {
                this.tbkPwd.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.tbkPwd.Visibility = Visibility.Visible;
            }
        }

        #endregion

        #region password show

        private void tbPasswordShow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // The visible text is copied into the masked box before login, so the masked box
                // holds what was typed into the plain-text box.
                this.password.Password = this.tbPasswordShow.Text;
                this.vm.LoginCommand.Execute(null);
            }
        }

        private void tbPasswordShow_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.DisplayClearPasswordButtonOrNot(this.tbPasswordShow.Text);
        }

        private void tbPasswordShow_GotFocus(object sender, RoutedEventArgs e)
        {
            // The clear button is decided from vm.Password here, not from the text currently in
            // tbPasswordShow.
            this.tbkPwd.Visibility = Visibility.Collapsed;
            this.DisplayClearPasswordButtonOrNot(this.vm.Password);
            this.btnClearUserName.Visibility = Visibility.Collapsed;
        }

        private void tbPasswordShow_LostFocus(object sender, RoutedEventArgs e)
        {
            this.DisplayPasswordMask();
        }

        #endregion

        #endregion EventHanders

        private void InitAppbar()
        {
            // Unlike the other pages, a new bar is always created here, replacing any existing
            // one.
            this.ApplicationBar = new ApplicationBar();
            this.appLogin = new ApplicationBarIconButton(new System.Uri("/Skins/Image/Common/appbar_loginConfirm.png", System.UriKind.Relative));
            this.appLogin.Text = Languages.TalnenexLanguages.Login;
            this.appLogin.Click += this.appLogin_Click;
            this.ApplicationBar.Buttons.Add(this.appLogin);

            this.ApplicationBar.BackgroundColor = ResourceConstants.AppbarColor;
            this.ApplicationBar.ForegroundColor = ResourceConstants.AppbarForeground;
        }

        private void appLogin_Click(object sender, EventArgs e)
        {
            // IsChecked is nullable and null counts as unchecked; when checked, the plain-text
            // entry is copied into the masked box before LoginCommand runs.
            if (this.chkShowPassword.IsChecked.GetValueOrDefault(false))
            {
                this.password.Password = this.tbPasswordShow.Text;
            }
            this.vm.LoginCommand.Execute(null);
        }

        private void LoginPageView_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            switch (this.Orientation)
            {
                case PageOrientation.Landscape:
                case PageOrientation.LandscapeLeft:
                case PageOrientation.LandscapeRight:
                    this.LayoutRoot.Background = ResourceConstants.Background_Landscape;
                    break;

                case PageOrientation.PortraitDown:
                case PageOrientation.Portrait:
                case PageOrientation.PortraitUp:
                    this.LayoutRoot.Background = ResourceConstants.Background_Portrait;
                    break;
            }
        }

        private void LoginPageView_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext == null)
            {
                this.DataContext = new LoginViewModel(new ApplicationFrameNavigationService((Application.Current as App).RootFrame));
            }
            vm = this.DataContext as LoginViewModel;

            // The SMS command runs only when the view model already holds a non-empty SmsNumber,
            // which is passed in as its parameter.
            if (!String.IsNullOrEmpty(this.vm.SmsNumber))
            {
                this.vm.SmsCommand.Execute(this.vm.SmsNumber);
            }

            // The masks are updated once here, since the fields may already hold text when the
            // page loads.
            this.DisplayPasswordMask();
            this.DisplayUsernameMask();

            // The saved setting defaults to "Auto". The SMS button is shown when either the saved
            // setting or the current UI culture is zh-CN, and otherwise keeps the visibility it
            // already has.
            string language = PersistData.GetValueOrDefault("SelectLanguage", "Auto");

            if (language == "zh-CN" || System.Threading.Thread.CurrentThread.CurrentUICulture.Name == "zh-CN")
            {
                this.btnSms.Visibility = Visibility.Visible;
            }

            // One-shot flag: the back stack is cleared once and the flag is reset so a later
            // Loaded does not clear it again.
            if (this.vm.IsNeedClearStack)
            {
                this.vm.NavigationService.ClearBackStack();
                this.vm.IsNeedClearStack = false;
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // After a successful login, every back entry is removed so Back cannot return to the
            // pages behind the login; resetting the flag limits this to one navigation.
            if (vm.IsLogined)
            {
                while (this.NavigationService.CanGoBack)
                {
                    this.NavigationService.RemoveBackEntry();
                }
                vm.IsLogined = false;
            }
            if (vm.IsUserInfoProtect)
            {
                Logger.Warn("User password is modify,and quit from input new password.");
                // Temporary users are cleared only when the navigation target is the external URI,
                // that is, when the app is being left. The flag is reset whichever way the
                // navigation goes.
                if (e.Uri.ToString().Equals("app://external/", StringComparison.OrdinalIgnoreCase))
                {
                    DataMgr.Instance.ClearTempUsers(true);
                }
                vm.IsUserInfoProtect = false;
            }
            base.OnNavigatedFrom(e);
        }

        private void Pivot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var pivot = sender as Pivot;
            if (pivot != null)
            {
                // The app bar is visible only on the first pivot item; the null checks cover a
                // page without a bar.
                if (pivot.SelectedIndex == 0)
                {
                    if (this.ApplicationBar != null)
                    {
                        this.ApplicationBar.IsVisible = true;
                    }
                }
                else
                {
                    if (this.ApplicationBar != null)
                    {
                        this.ApplicationBar.IsVisible = false;
                    }
                }
            }
        }
    }
}
