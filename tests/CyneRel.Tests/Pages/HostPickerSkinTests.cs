using System;
using System.Linq;
using System.Net.Http;
using System.Windows;
using System.Windows.Media;
using CyneRel.Tests.Engine;
using Languages;
using NetDefine;
using Newtonsoft.Json.Linq;
using PhoneHost;
using TalbeVo.Model.JObjectDefine;
using Utils;
using Xunit;

namespace CyneRel.Tests.Pages
{
    /// <summary>Jobs through the host's picker and skin commands: a group picked on
    /// the looping selector, night mode and a theme chosen in the settings.</summary>
    [Collection("StubServer")]
    public class HostPickerSkinTests
    {
        private readonly StubServerFixture _server;

        public HostPickerSkinTests(StubServerFixture server)
        {
            _server = server;
        }

        /// <summary>The tap command for the row of a list on the screen that shows the text.</summary>
        private static string TapRow(string screen, string list, string text)
        {
            // The row lines look like "list[n] text" after trimming, so the first word is the
            // element to tap. First throws if no row ends with exactly "] " and the text.
            return "tap " + screen.Split('\n').Select(l => l.Trim()).First(l => l.StartsWith(list + "[") && l.EndsWith("] " + text)).Split(' ')[0];
        }

        /// <summary>A form POST to the server as the account (path under /2/); returns the answer.</summary>
        private string As(JInnerUser who, string path, params string[] nameValues)
        {
            // gsid goes in first, so a "gsid" pair among the arguments would replace the account's
            // own.
            var form = new System.Collections.Generic.Dictionary<string, string> { { "gsid", who.Gsid } };
            // Arguments are taken as name/value pairs; an odd last name has no value and is
            // dropped.
            for (int i = 0; i + 1 < nameValues.Length; i += 2) form[nameValues[i]] = nameValues[i + 1];
            using (var http = new HttpClient())
                return http.PostAsync(_server.ServerUri + path, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
        }

        [Fact]
        public void PickingAGroupShowsOnlyItsMembersPosts()
        {
            var bob = Assert.IsType<JInnerUser>(StubServerFixture.Call(ServiceType.eInnerLogSrv, new InnerLogin { _userName = StubServerFixture.OtherName, _passWord = StubServerFixture.OtherPassword }, DataType.InnerLogDataType).Response);
            var me = _server.SignIn();
            // Six hex characters of a new Guid keep the posts and group name apart from earlier
            // runs on the shared server.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6);
            As(bob, "statuses/update", "status", "bob's tulips " + tag);
            As(me, "statuses/update", "status", "my basil " + tag);
            As(me, "friendships/create", "uid", bob.Uid);
            // the group is there before the app starts, which fetches the groups once a process
            string id = (string)JObject.Parse(As(me, "groups/create", "name", "garden " + tag))["idstr"];
            As(me, "groups/members_add", "list_id", id, "uid", bob.Uid);
            CyneRel.Service.GroupService.ResetGroup();
            using (var phone = new SignedInPhone(_server))
            {
                phone.Do("appbar 1");
                string picker = phone.ShowUntil("page /View/GroupPickerView.xaml", "] garden " + tag);
                phone.Do(TapRow(picker, "selectorRight", "garden " + tag));
                // The selector has to show the group as the picked item before the home page is
                // checked.
                phone.ShowUntil("selectorRight: < garden " + tag + " >");
                phone.Do("appbar 0");
                string home = phone.ShowUntil("page /View/MainUserView.xaml", "bob's tulips " + tag);
                // The phone's own account is not in the group, so its post must be filtered out.
                Assert.DoesNotContain("my basil " + tag, home);
            }
        }

        [Fact]
        public void NightModeAndAThemeChangeTheSkin()
        {
            // started from the account's pinned tile, whose address holds the account's name
            using (var phone = new SignedInPhone(_server, "/View/MainUserView.xaml?LID=" + StubServerFixture.UserName))
            {
                try
                {
                    phone.Menu(TalnenexLanguages.NightMode);
                    // Each switch reloads the page with a count that starts at 0, and the menu
                    // item then offers the other mode.
                    phone.ShowUntil("page /View/MainUserView.xaml?LID=" + StubServerFixture.UserName + "&count=0", ": " + TalnenexLanguages.DaytimeMode);
                    // In night mode this resource holds a Color.
                    Assert.IsType<Color>(Host.OnUI(() => Application.Current.Resources["S_SendingPrompt_Background"]));
                    phone.Menu(TalnenexLanguages.DaytimeMode);
                    phone.ShowUntil("page /View/MainUserView.xaml?LID=" + StubServerFixture.UserName + "&count=1", ": " + TalnenexLanguages.NightMode);
                    phone.Do("menu 0");
                    string settings = phone.ShowUntil("page /View/SettingView.xaml", "] " + TalnenexLanguages.Pink);
                    phone.Do(TapRow(settings, "lp_theme", TalnenexLanguages.Pink));
                    phone.ShowUntil("page /View/SettingView.xaml?count=0", "lp_theme: < " + TalnenexLanguages.Pink + " >");
                    Assert.IsType<SolidColorBrush>(Host.OnUI(() => Application.Current.Resources["S_OldTime"]));
                    // Neither switch nor the theme change may log an error.
                    Assert.Equal("", phone.Errors);
                }
                finally
                {
                    // GlobalTheme is stored back as AdvancedDark even when a step fails, so later
                    // tests in the collection don't start from pink.
                    PersistData.AddOrUpdateValue("GlobalTheme", new Uri("/CyneRel;component/Skins/Resource/AdvancedDark.xaml", UriKind.Relative));
                }
            }
        }
    }
}
