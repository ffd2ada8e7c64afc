using System;
using System.Linq;
using System.Net.Http;
using CyneRel.Tests.Engine;
using CyneRel.ViewModel;
using NetDefine;
using PhoneHost;
using TalbeVo.Model.JObjectDefine;
using Xunit;

namespace CyneRel.Tests.Pages
{
    /// <summary>Direct messages, avatar, followers, mentions and groups.</summary>
    [Collection("StubServer")]
    public class MessagesFollowersAndGroupsTests
    {
        private readonly StubServerFixture _server;

        public MessagesFollowersAndGroupsTests(StubServerFixture server)
        {
            _server = server;
        }

        private SignedInPhone Phone() { return new SignedInPhone(_server); }

        private static T VM<T>(SignedInPhone phone) where T : class
        {
            return Host.OnUI(() => phone.Host.Page.DataContext as T);
        }

        /// <summary>The second seeded account, signed in through the engine (the phone stays signed in as the first).</summary>
        private JInnerUser Bob()
        {
            var reply = StubServerFixture.Call(ServiceType.eInnerLogSrv, new InnerLogin { _userName = StubServerFixture.OtherName, _passWord = StubServerFixture.OtherPassword }, DataType.InnerLogDataType);
            var bob = Assert.IsType<JInnerUser>(reply.Response);
            return bob;
        }

        private string As(JInnerUser who, string path, params string[] nameValues)
        {
            var form = new System.Collections.Generic.Dictionary<string, string> { { "gsid", who.Gsid } };
            for (int i = 0; i + 1 < nameValues.Length; i += 2) form[nameValues[i]] = nameValues[i + 1];
            using (var http = new HttpClient())
                return http.PostAsync(_server.ServerUri + path, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
        }

        /// <summary>Bob follows the phone's account; the phone opens his profile from its fans list.</summary>
        private void OpenBobFromFans(SignedInPhone phone, JInnerUser bob)
        {
            As(bob, "friendships/create", "uid", phone.User.Uid);
            phone.Do("menu 1", "tap pivotProfile[3]");
            phone.ShowUntil("lbxFans[0] bob");
            phone.Do("tap lbxFans[0] bob");
            phone.ShowUntil("page /View/UserProfileView.xaml", "usernameTextBlock: bob");
        }

        /// <summary>A finger on the text shown in item i of a named list, away from the item's left edge (the avatar).</summary>
        private static void TapText(SignedInPhone phone, string list, int i, string text)
        {
            PhoneHost.Host.UI.Invoke(() =>
            {
                var item = (System.Windows.UIElement)((System.Windows.Controls.ItemsControl)phone.Host.Find(list)).ItemContainerGenerator.ContainerFromIndex(i);
                Descendants(item).OfType<System.Windows.Controls.TextBlock>()
                    .First(t => t.Text == text || string.Concat(t.Inlines.OfType<System.Windows.Documents.Run>().Select(r => r.Text)) == text)
                    .RaiseTap(new System.Windows.Input.GestureEventArgs(new System.Windows.Point(100, 10)));
            });
            phone.Host.Settle();
        }

        private static System.Collections.Generic.IEnumerable<System.Windows.UIElement> Descendants(System.Windows.UIElement root)
        {
            yield return root;
            for (int k = 0; k < System.Windows.Media.VisualTreeHelper.GetChildrenCount(root); k++)
                foreach (var d in Descendants((System.Windows.UIElement)System.Windows.Media.VisualTreeHelper.GetChild(root, k))) yield return d;
        }

        private static System.Collections.Generic.List<string> Messages(SignedInPhone phone)
        {
            return Host.OnUI(() => VM<DirectMessageViewModel>(phone).Messages.Select(m => m.Content).ToList());
        }

        [Fact] // a private message from a profile
        public void DirectMessageFromAProfileShowsTheConversationAndSends()
        {
            var bob = Bob();
            string hi = "hi " + Guid.NewGuid().ToString("N").Substring(0, 6), reply = "re " + hi;
            using (var phone = Phone())
            {
                As(bob, "direct_messages/new", "uid", phone.User.Uid, "text", hi);
                OpenBobFromFans(phone, bob);
                // the button's place depends on whether the phone's account follows bob
                string button = phone.ShowUntil(": " + Languages.TalnenexLanguages.PrivateMessage).Split('\n').First(l => l.StartsWith("appbar ") && l.EndsWith(": " + Languages.TalnenexLanguages.PrivateMessage));
                phone.Do(button.Substring(0, button.IndexOf(':')));
                phone.ShowUntil("page /View/DirectMessageView.xaml");
                phone.Until(() => Messages(phone).Contains(hi), "bob's message in the conversation");
                phone.Do("type tbxMsg " + reply, "appbar 0");
                phone.Until(() => phone.Get("direct_messages/sent").Contains(reply), "the reply on the server");
                Assert.Contains(reply, Messages(phone));
            }
        }

        [Fact]
        public void MentionAndRecommendAUserFromTheProfile()
        {
            var bob = Bob();
            using (var phone = Phone())
            {
                OpenBobFromFans(phone, bob);
                phone.Do("appbar 1");
                phone.ShowUntil("page /View/SendWeiboView.xaml", "tbxStatus: [@bob ]");
                phone.Do("back");
                phone.ShowUntil("page /View/UserProfileView.xaml");
                phone.Menu("Recommend user");
                phone.ShowUntil("page /View/SendWeiboView.xaml", "bob", "/" + bob.Uid);
            }
        }

        [Fact]
        public void RepostAStatusIntoADirectMessage()
        {
            var bob = Bob();
            string text = "share " + Guid.NewGuid().ToString("N").Substring(0, 6);
            using (var phone = Phone())
            {
                As(bob, "friendships/create", "uid", phone.User.Uid);
                phone.Post(text);
                phone.Do("appbar 0");
                phone.ShowUntil(text);
                TapText(phone, "lbxStatus", 0, text);
                phone.ShowUntil("page /View/WeiboDetailsView.xaml");
                phone.Menu(Languages.TalnenexLanguages.RepostToMessage);
                phone.ShowUntil("page /View/SelectChatUserView.xaml", "lbxFollowers[0] (bob)");
                phone.Do("tap lbxFollowers[0] bob");
                phone.ShowUntil("page /View/DirectMessageView.xaml", text);
                phone.Do("appbar 0");
                phone.Until(() => phone.Get("direct_messages/sent").Contains(text), "the shared status in a message on the server");
            }
        }

        [Fact]
        public void ChangeTheAvatarWithAChosenPhoto()
        {
            using (var phone = Phone())
            {
                Func<string> avatar = () => System.Text.RegularExpressions.Regex.Match(phone.Get("users/show?uid=" + phone.User.Uid), "\"profile_image_url\":\"([^\"]*)\"").Groups[1].Value;
                string before = avatar();
                phone.Do("menu 1", "tap btnEditHead", "photo " + StatusActionsAndPhotoTests.JpegFile("me.jpg"));
                phone.Until(() => avatar() != before, "a new avatar on the server");
                string now = avatar();
                phone.Until(() => ViewModelLocator.Instance.MyProfileVM.SelectUser.ProfileImageUrl == now, "the new avatar on the page");
                Assert.Equal("", phone.Errors);
                phone.ShowUntil("page /View/MyProfileView.xaml");
            }
        }

        /// <summary>Opens a conversation with the official account.</summary>
        private void ChatWithOfficial(SignedInPhone phone)
        {
            As(phone.User, "friendships/destroy", "uid", "2004287405"); // not following: no group button in the app bar
            phone.Do("menu 0", "tap pivotSetting[3]", "tap btnOfficialProfile");
            phone.ShowUntil("page /View/UserProfileView.xaml", "usernameTextBlock: CyneRel", "appbar 2: " + Languages.TalnenexLanguages.PrivateMessage);
            phone.Do("appbar 2");
            phone.ShowUntil("page /View/DirectMessageView.xaml");
        }

        [Fact] // a photo whose file name ends in upper case ".JPG"
        public void SendAPictureInADirectMessage()
        {
            using (var phone = Phone())
            {
                ChatWithOfficial(phone);
                phone.Do("appbar 1", "photo " + StatusActionsAndPhotoTests.JpegFile("ME.JPG"));
                phone.ShowUntil("page /View/PhotoEffectsView.xaml");
                phone.Do("appbar 0");
                phone.Until(() => Host.OnUI(() => VM<DirectMessageViewModel>(phone).Messages.Any(m => m.MsgToSend != null && m.IsImageDownloaded)), "the sent picture shown in the conversation");
            }
        }

        [Fact]
        public void RecordAndSendAVoiceMessage()
        {
            using (var phone = Phone())
            {
                ChatWithOfficial(phone);
                phone.Do("appbar 2"); // voice instead of text: the hold-to-talk panel
                phone.Do("press pan_Recorder");
                System.Threading.Thread.Sleep(1200);
                phone.Do("release pan_Recorder");
                phone.Until(() => phone.Get("direct_messages/conversation?uid=2004287405").Contains("\"attachinfo\""), "a message with the recording attached on the server");
            }
        }

        [Fact]
        public void RemoveAFollowerFromTheirProfile()
        {
            var bob = Bob();
            using (var phone = Phone())
            {
                OpenBobFromFans(phone, bob);
                phone.Menu("Remove follower");
                phone.Until(() => !phone.Get("friendships/followers").Contains("\"bob\""), "bob no longer a follower on the server");
            }
        }

        [Fact]
        public void ConversationListOpensAndDeletesAConversation()
        {
            var bob = Bob();
            using (var phone = Phone())
            {
                As(bob, "direct_messages/new", "uid", phone.User.Uid, "text", "list me");
                Host.OnUI(() => { ViewModelLocator.Instance.MainUserPageVM.NavigateToContactViewCommand.Execute(null); return 0; });
                phone.ShowUntil("page /View/Message/ContactUserView.xaml", "lbxContacts[0] bob");
                phone.Do("tap lbxContacts[0] bob");
                phone.ShowUntil("page /View/DirectMessageView.xaml");
                phone.Until(() => Messages(phone).Contains("list me"), "the conversation");
                phone.Do("back");
                phone.Do("hold lbxContacts[0] " + Languages.TalnenexLanguages.Delete);
                phone.Until(() => !phone.Get("direct_messages/user_list").Contains("\"bob\""), "the conversation gone from the server");
            }
        }

        [Fact]
        public void StartAChatWithAFanFoundBySearch()
        {
            var bob = Bob();
            using (var phone = Phone())
            {
                As(bob, "friendships/create", "uid", phone.User.Uid);
                Host.OnUI(() => { ViewModelLocator.Instance.MainUserPageVM.NavigateToContactViewCommand.Execute(null); return 0; });
                phone.ShowUntil("page /View/Message/ContactUserView.xaml");
                phone.Do("appbar 1");
                phone.ShowUntil("page /View/SelectChatUserView.xaml", "lbxFollowers[0] (bob)");
                phone.Do("type tbxKeyword zz", "tap btnSearchInFans");
                phone.ShowUntil("page /View/SearchFansView.xaml", "tbk_noRecord: " + Languages.TalnenexLanguages.NoRecord);
                phone.Do("back", "type tbxKeyword bo", "tap btnSearchInFans");
                phone.ShowUntil("page /View/SearchFansView.xaml", "lbxFans[0] (bob)");
                phone.Do("tap lbxFans[0] bob");
                phone.ShowUntil("page /View/DirectMessageView.xaml");
                Assert.Equal(bob.Uid, Host.OnUI(() => VM<DirectMessageViewModel>(phone).SelectUser.Id));
            }
        }

        [Fact]
        public void CreateAGroupAndPutTheUserInIt()
        {
            var bob = Bob();
            string group = "g" + Guid.NewGuid().ToString("N").Substring(0, 6);
            using (var phone = Phone())
            {
                phone.PostForm("friendships/create", "uid", bob.Uid);
                phone.Do("tap mainPivot[2]", "appbar 2");
                phone.ShowUntil("dialog CreateGroupView");
                phone.Do("type username " + group + "c", "tap btnSave");
                phone.Until(() => phone.Get("groups").Contains("\"" + group + "c\""), "the contacts tab's group on the server");
                phone.Do("tap mainPivot[0]");
                OpenBobFromFans(phone, bob);
                phone.ShowUntil("appbar 2: " + Languages.TalnenexLanguages.SelectGroup);
                phone.Do("appbar 2");
                phone.ShowUntil("dialog EditGroupView");
                phone.Do("tap btnCreateGroup");
                phone.ShowUntil("dialog CreateGroupView");
                phone.Do("type username " + group, "tap btnSave");
                phone.ShowUntil("dialog EditGroupView", "[x] " + group);
                phone.Do("tap btnSave");
                phone.Until(() => phone.Get("groups").Contains("\"name\":\"" + group + "\",\"mode\":\"private\",\"member_count\":\"1\""), "bob in the new group on the server");
            }
        }

        /// <summary>Follows bob, makes the group and opens the contacts tab, whose search page lists bob;
        /// returns the command that taps the group's row there.</summary>
        private static string ContactsWithGroup(SignedInPhone phone, JInnerUser bob, string group)
        {
            phone.PostForm("friendships/create", "uid", bob.Uid);
            phone.PostForm("groups/create", "name", group);
            string contacts = phone.Do("tap mainPivot[2]") + phone.ShowUntil("(" + group + ")");
            phone.Do("appbar 3", "type tb_keyword bo");
            phone.ShowUntil("page /View/UserGroupSearchView.xaml", "lbxUsers[0] (bob)");
            phone.Do("back");
            string row = contacts.Split('\n').First(l => l.Contains("(" + group + ")")).Trim();
            return "tap " + row.Substring(0, row.IndexOf(' ')) + " " + group;
        }

        [Fact] // the search page keeps the users it listed before the address book was synced again
        public void AddAMemberFoundBySearchAfterTheAddressBookIsSynced()
        {
            var bob = Bob();
            string group = "k" + Guid.NewGuid().ToString("N").Substring(0, 6);
            using (var phone = Phone())
            {
                string tapGroup = ContactsWithGroup(phone, bob, group);
                phone.Do("appbar 0");
                phone.Until(() => Host.OnUI(() => !ViewModelLocator.Instance.MainUserPageVM.IsSyncingAB), "the address book synced");
                phone.Do(tapGroup, "appbar 0", "tap btnAddUser");
                phone.ShowUntil("page /View/UserGroupSelectView.xaml");
                phone.Do("appbar 0", "type tb_keyword bo");
                phone.ShowUntil("page /View/UserGroupSearchView.xaml", "lbxUsers[0] (bob)");
                phone.Do("tap lbxUsers[0] bob");
                phone.Until(() => phone.Get("groups").Contains("\"name\":\"" + group + "\",\"mode\":\"private\",\"member_count\":\"1\""), "bob in the group on the server");
                phone.Until(() => Host.OnUI(() => !string.IsNullOrEmpty(Service.AddressBookService.GetUser(bob.Uid).GroupId)), "the group kept with bob in the address book");
            }
        }

        [Fact]
        public void AddAMemberAndRenameAGroupFromTheContactsTab()
        {
            var bob = Bob();
            string group = "h" + Guid.NewGuid().ToString("N").Substring(0, 6);
            using (var phone = Phone())
            {
                string renamed = group + "x";
                phone.Do(ContactsWithGroup(phone, bob, group));
                phone.ShowUntil("page /View/UserGroupView.xaml", "tbkGroupName: " + group);
                phone.Do("appbar 0");
                phone.ShowUntil("page /View/UserGroupEditView.xaml", "tbGroupName: [" + group + "]");
                phone.Do("tap btnAddUser");
                string users = phone.ShowUntil("page /View/UserGroupSelectView.xaml", "bob");
                string row = users.Split('\n').First(l => l.Contains("lbxGroups[") && l.Contains("bob"));
                phone.Do("tap " + row.Trim().Substring(0, row.Trim().IndexOf(' ')) + " bob");
                phone.Until(() => phone.Get("groups").Contains("\"name\":\"" + group + "\",\"mode\":\"private\",\"member_count\":\"1\""), "bob in the group on the server");
                phone.ShowUntil("page /View/UserGroupEditView.xaml", "lbxGroupUsers[0] bob");
                phone.Do("type tbGroupName " + renamed, "back");
                phone.Until(() => phone.Get("groups").Contains("\"" + renamed + "\""), "the new name on the server");
            }
        }
    }
}
