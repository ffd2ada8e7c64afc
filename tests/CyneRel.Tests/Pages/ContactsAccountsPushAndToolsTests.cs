using System;
using System.Linq;
using System.Windows;
using CyneRel.Tests.Engine;
using CyneRel.ViewModel;
using Microsoft.Phone.Shell;
using NetDefine;
using PhoneHost;
using TalbeVo;
using TalbeVo.Model.JObjectDefine;
using Utils;
using Xunit;

namespace CyneRel.Tests.Pages
{
    /// <summary>Contacts, address book, square tiles,
    /// accounts, push, unread counts, tiles, the log and the help links.</summary>
    [Collection("StubServer")]
    public class ContactsAccountsPushAndToolsTests
    {
        private const string Bob = StubServerFixture.OtherName;
        private readonly StubServerFixture _server;

        public ContactsAccountsPushAndToolsTests(StubServerFixture server)
        {
            _server = server;
        }

        private static MainUserViewModel Main
        {
            get { return ViewModelLocator.Instance.MainUserPageVM; }
        }

        /// <summary>The second seeded account, signed in through the engine (the app's store is left alone).</summary>
        private static JInnerUser SignInBob()
        {
            // Signs bob in through the engine directly, which yields his gsid without changing the
            // app's stored accounts.
            var reply = StubServerFixture.Call(ServiceType.eInnerLogSrv, new InnerLogin { _userName = Bob, _passWord = StubServerFixture.OtherPassword }, DataType.InnerLogDataType);
            return Assert.IsType<JInnerUser>(reply.Response);
        }

        /// <summary>
        /// Swallows only InvalidOperationException from the action; other exceptions still fail the
        /// test.
        /// </summary>
        private static void Try(Action a)
        {
            try { a(); } catch (InvalidOperationException) { }
        }

        /// <summary>The index of the first row of a list on the screen that shows the text.</summary>
        private static int Row(SignedInPhone phone, string list, string text)
        {
            // Waits until the list shows at least one row, then searches that screen. The row with
            // the text must already be on it.
            return Row(phone.ShowUntil(list + "["), list, text);
        }

        private static int Row(string screen, string list, string text)
        {
            // Rows are lines of the form "  list[N] ...". Example: "  lbxAccounts[2] (bob)" has
            // list.Length + 3 = 14 characters before the index, ']' at 15, so "2" is parsed. First
            // throws if no row matches.
            var line = screen.Split('\n').First(l => l.StartsWith("  " + list + "[") && l.Contains(text));
            return int.Parse(line.Substring(list.Length + 3, line.IndexOf(']') - list.Length - 3));
        }

        private static void Unpin(string uriPart)
        {
            // The first active tile is the app's own tile and is never touched. ToList is taken
            // before deleting, so the tile collection is not changed while it is being enumerated.
            foreach (var t in ShellTile.ActiveTiles.Skip(1).Where(t => t.NavigationUri.OriginalString.Contains(uriPart)).ToList()) t.Delete();
        }

        [Fact]
        public void ContactsTabListsFollowsAndGroupsAndOpensAChat()
        {
            using (var phone = new SignedInPhone(_server))
            {
                // A fresh group name, so groups left by earlier runs on the shared server don't
                // satisfy the wait.
                string group = "g" + Guid.NewGuid().ToString("N").Substring(0, 6);
                // An InvalidOperationException from the follow is ignored; the test only needs
                // alice to follow bob afterwards.
                Try(() => phone.PostForm("friendships/create", "screen_name", Bob));
                // The group's "idstr" is kept for deleting the group in finally.
                string id = (string)Newtonsoft.Json.Linq.JObject.Parse(phone.PostForm("groups/create", "name", group))["idstr"];
                try
                {
                    phone.PostForm("groups/members_add", "list_id", id, "screen_name", Bob);
                    phone.Do("tap mainPivot[2]", "appbar 0");
                    // Both the group and bob, listed under the "b" key, must be in the view model
                    // before any row is tapped.
                    phone.Until(() => Main.ContactGroups.Any(g => g.Name == group) && Main.GroupUsers.Any(g => g.Key == "b" && g.Any(u => u.ScreenName == Bob)), "bob under b and the new group");
                    phone.Do("tap lls_contacts[0] (" + group + ")");
                    phone.ShowUntil("page /View/UserGroupView.xaml", Bob);
                    phone.Do("back");
                    int row = Row(phone, "lls_contacts", Bob);
                    // Picks the row's last "(picture)" line. The second space-separated word on it
                    // is the element name the tap needs.
                    string icon = phone.Do("show lls_contacts[" + row + "]").Split('\n').Last(l => l.EndsWith("(picture)")).Trim().Split(' ')[1];
                    phone.Do("tap lls_contacts[" + row + "] " + icon); // the chat icon, and not the row's profile
                    phone.ShowUntil("page /View/DirectMessageView.xaml");
                    phone.Do("back");
                    phone.ShowUntil("page /View/MainUserView.xaml");
                }
                finally
                {
                    // Removes the group and the follow even when the test fails, so later tests on
                    // the shared server start without them.
                    phone.PostForm("groups/destory", "list_id", id);
                    phone.PostForm("friendships/destroy", "screen_name", Bob);
                }
            }
        }

        [Fact] // no mobile bound: the app asks to bind one and opens the binding page
        public void AddressBookAsksToBindAMobileFirst()
        {
            using (var phone = new SignedInPhone(_server))
            {
                // The bound-mobile flag is stored per account under uid + "Binded". Removing it
                // sends the address book down the no-mobile path.
                PersistData.RemoveKey(phone.User.Uid + "Binded");
                phone.Do("tap mainPivot[2]", "appbar 1");
                phone.ShowUntil(Languages.TalnenexLanguages.NeedsBindAlert, "task: WebBrowserTask");
            }
        }

        [Fact]
        public void SquareTilesOpenTheirPagesAndWebLinks()
        {
            using (var phone = new SignedInPhone(_server))
            {
                phone.Do("tap mainPivot[3]");
                // At least three tiles must be loaded before indexes are looked up. The lookups
                // run on the UI thread through Host.OnUI.
                phone.Until(() => Main.SquareTiles.Count >= 3, "the square tiles");
                int hot = Host.OnUI(() => Main.SquareTiles.IndexOf(Main.SquareTiles.First(t => t.Link == "hotweibo://")));
                int web = Host.OnUI(() => Main.SquareTiles.IndexOf(Main.SquareTiles.First(t => t.Link.StartsWith("http"))));
                phone.ShowUntil("lbxSquareTile[" + hot + "] () | " + Host.OnUI(() => Main.SquareTiles[hot].Title));
                phone.Do("tap lbxSquareTile[" + hot + "]");
                phone.ShowUntil("page /View/Square/HotWeiboView.xaml");
                phone.Do("back", "tap lbxSquareTile[" + web + "]");
                phone.ShowUntil("page /View/MainUserView.xaml", "task: WebBrowserTask");
            }
        }

        [Fact] // in a phone process of its own: sign-in's request queue lives as long as the first app
        public void AddSwitchAndDeleteAnAccount()
        {
            using (var phone = StartTests.SignedIn(_server))
            {
                // accounts opens the accounts pivot in settings and waits for the text; current
                // checks the signed-in name on menu 1's page and goes back.
                Action<string> accounts = text => { phone.Run("menu 0"); phone.Run("tap pivotSetting[2]"); phone.ShowUntil(text); };
                Action<string> current = name => { phone.Run("menu 1"); phone.ShowUntil("usernameTextBlock: " + name); phone.Run("back"); };
                accounts("btnAddAccount");
                phone.Run("tap btnAddAccount");
                phone.Run("type username " + Bob);
                phone.Run("type password " + StubServerFixture.OtherPassword);
                phone.Run("appbar 0");
                phone.ShowUntil("page /View/MainUserView.xaml");
                current(Bob);
                accounts("(" + Bob + ")");
                // The row index is read from phone.Output, the screen that accounts just waited
                // for. Tapping the user name switches to that account.
                phone.Run("tap lbxAccounts[" + Row(phone.Output, "lbxAccounts", "(" + StubServerFixture.UserName + ")") + "] (" + StubServerFixture.UserName + ")");
                phone.ShowUntil("page /View/MainUserView.xaml");
                current(StubServerFixture.UserName);
                accounts("(" + Bob + ")");
                // Tapping the DeleteAccount text on bob's row removes that account, and the list
                // must then no longer show him.
                phone.Run("tap lbxAccounts[" + Row(phone.Output, "lbxAccounts", "(" + Bob + ")") + "] (" + Languages.TalnenexLanguages.DeleteAccount + ")");
                phone.ShowUntil("toast: " + Languages.TalnenexLanguages.DeleteSuccess);
                Assert.DoesNotContain("(" + Bob + ")", phone.Run("show"));
            }
        }

        [Fact]
        public void PushRegistersTheDeviceAndSendsItsSettings()
        {
            using (var phone = new SignedInPhone(_server))
            {
                // The push device id is stored after sign-in has returned, so the test waits for
                // it rather than reading it at once.
                phone.Until(() => PersistData.GetValueOrDefault("CurrentPushGdid", "") != "", "a push device id");
                string gdid = PersistData.GetValueOrDefault("CurrentPushGdid", "");
                Assert.Contains("true", phone.Get("push/check_v3?gdid=" + gdid));
                // Followers defaults to true. The tap on chkFans flips it, so the server's
                // ST_FL_COUNT bit must end up as the opposite of this value.
                bool fans = PersistData.GetValueOrDefault("Followers", true);
                phone.Do("menu 0", "tap pivotSetting[1]", "tap btnPushSetting");
                phone.ShowUntil("page /View/DetailSettingView.xaml", "chkFans");
                phone.Do("tap chkFans", "back");
                phone.ShowUntil("toast: " + Languages.TalnenexLanguages.PushChangeSucess);
                var rule = Newtonsoft.Json.Linq.JObject.Parse(phone.PostForm("push/switch_user_v3", "gdid", gdid, "uid1", phone.User.Uid))["data"]["rule"];
                Assert.Equal(!fans, ((int)rule["switch"] & WeiboPush.PushService.ST_FL_COUNT) != 0);
            }
        }

        [Fact] // the account tile
        public void UnreadCountsShowOnTheHubAndThePinnedTile()
        {
            using (var phone = new SignedInPhone(_server))
            {
                try
                {
                    var bob = SignInBob();
                    phone.Do("menu 0", "tap pivotSetting[2]");
                    phone.Do("tap lbxAccounts[" + Row(phone, "lbxAccounts", StubServerFixture.UserName) + "] (" + Languages.TalnenexLanguages.PinToStart + ")");
                    // The account tile's URI ends in "LID=" plus the user name, which is how the
                    // tile is found here and unpinned later.
                    phone.Until(() => ShellTile.ActiveTiles.Any(t => t.NavigationUri.OriginalString == "/View/MainUserView.xaml?LID=" + StubServerFixture.UserName), "the account tile");
                    phone.Do("back");
                    // Bob posts a mention of alice with his own gsid, so alice has at least one
                    // unread mention.
                    using (var http = new System.Net.Http.HttpClient())
                        http.PostAsync(_server.ServerUri + "statuses/update", new System.Net.Http.FormUrlEncodedContent(new[] {
                            new System.Collections.Generic.KeyValuePair<string, string>("gsid", bob.Gsid),
                            new System.Collections.Generic.KeyValuePair<string, string>("status", "hi @" + StubServerFixture.UserName) })).Result.EnsureSuccessStatusCode();
                    // the app polls every 30 s at the least; the test shortens the period
                    DataMgr.Instance.StartMsgAuto(TimeSpan.FromMilliseconds(300), true);
                    phone.Do("tap mainPivot[1]");
                    // The expected count comes from the server, so mentions left by earlier tests
                    // on the shared server are counted too.
                    var unread = Newtonsoft.Json.Linq.JObject.Parse(phone.Get("remind/unread_count"));
                    int mentions = (int)unread["mention_status"] + (int)unread["mention_cmt"];
                    phone.Until(() => Main.MentionSubTitle == string.Format(Languages.TalnenexLanguages.NewMentionTitle, mentions), "the new mentions on the message hub");
                    phone.Until(() => ShellTile.ActiveTiles.First(t => t.NavigationUri.OriginalString.Contains("LID=" + StubServerFixture.UserName)).Data is StandardTileData d && d.Count > 0, "the tile's count");
                }
                finally
                {
                    // Stops the fast polling and unpins the account tile even on failure, so other
                    // tests don't see either.
                    DataMgr.Instance.StopMsgAuto();
                    Unpin("LID=");
                }
            }
        }

        [Fact] // the post and profile tiles
        public void PinThePostPageAndAProfile()
        {
            using (var phone = new SignedInPhone(_server))
            {
                try
                {
                    phone.Do("appbar 2");
                    phone.ShowUntil("page /View/SendWeiboView.xaml");
                    phone.Menu(Languages.TalnenexLanguages.PinToStart);
                    phone.Until(() => ShellTile.ActiveTiles.Any(t => t.NavigationUri.OriginalString.Contains("IsSendWeiboOnly=true")), "the post tile");
                    phone.Do("back", "menu 0", "tap pivotSetting[3]", "tap btnOfficialProfile");
                    phone.ShowUntil("page /View/UserProfileView.xaml", "usernameTextBlock: CyneRel");
                    phone.Menu(Languages.TalnenexLanguages.PinToStart);
                    phone.Until(() => ShellTile.ActiveTiles.Any(t => t.NavigationUri.OriginalString.Contains("UserProfileView.xaml?uid=")), "the profile tile");
                }
                finally
                {
                    Unpin("IsSendWeiboOnly");
                    Unpin("UserProfileView");
                }
            }
        }

        [Fact]
        public void LogPageShowsTheLog()
        {
            using (var phone = new SignedInPhone(_server))
            {
                // A unique line, so the log page is shown to hold this run's entry and not an
                // older one.
                string line = "log line " + Guid.NewGuid().ToString("N").Substring(0, 6);
                Logger.Info(line);
                phone.Do("menu 0", "tap pivotSetting[3]", "tap btnViewLog");
                phone.ShowUntil("page /View/LogView.xaml", line);
                phone.Do("back");
                phone.ShowUntil("page /View/SettingView.xaml");
            }
        }

        [Fact]
        public void HelpLinksOpenTheirPagesCallsAndStore()
        {
            using (var phone = new SignedInPhone(_server))
            {
                phone.Do("menu 0", "tap pivotSetting[3]");
                // Each button opens a browser task while the settings page stays current, so the
                // buttons can be tapped one after another.
                foreach (string button in new[] { "btnPrivacy", "btnBindMobile", "btnServiceWeiqun", "btnUsageAgreement" })
                    Assert.Contains("task: WebBrowserTask", phone.Do("tap " + button, "show"));
                Assert.Contains("task: PhoneCallTask", phone.Do("tap btnSevicePersonal", "show"));
                Assert.Contains("task: MarketplaceDetailTask", phone.Do("tap btnCheckUpdates", "show"));
                phone.Do("tap pivotSetting[4]");
                phone.ShowUntil("lbxApps[0]");
                Assert.Contains("task: MarketplaceDetailTask", phone.Do("tap lbxApps[0]", "show"));
                phone.Do("tap pivotSetting[3]", "tap btnOfficialProfile");
                phone.ShowUntil("page /View/UserProfileView.xaml", "usernameTextBlock: CyneRel");
            }
        }
    }
}
