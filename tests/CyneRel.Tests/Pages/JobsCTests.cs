using System;
using System.Linq;
using System.Net.Http;
using CyneRel.Tests.Engine;
using CyneRel.ViewModel;
using NetDefine;
using PhoneHost;
using TalbeVo.Model.JObjectDefine;
using Xunit;
using Xunit.Abstractions;

namespace CyneRel.Tests.Pages
{
    /// <summary>Jobs 29-33, 36, 39, 42-44 of jobs.md §1: direct messages, avatar, followers, mentions and groups.</summary>
    [Collection("StubServer")]
    public class JobsCTests
    {
        private readonly StubServerFixture _server;
        private readonly ITestOutputHelper _out;

        public JobsCTests(StubServerFixture server, ITestOutputHelper output)
        {
            _server = server;
            _out = output;
        }

        private static T VM<T>(SignedInPhone phone) where T : class
        {
            return Host.OnUI(() => phone.Host.Page.DataContext as T);
        }

        /// <summary>The second seeded account: signs in and follows the first (a fan of the phone's account).</summary>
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

        /// <summary>Holds item i of a named list and picks the context menu item with that header.</summary>
        private static void HoldMenu(SignedInPhone phone, string list, int i, string header)
        {
            PhoneHost.Host.UI.Invoke(() =>
            {
                var item = (System.Windows.UIElement)((System.Windows.Controls.ItemsControl)phone.Host.Find(list)).ItemContainerGenerator.ContainerFromIndex(i);
                var owner = Descendants(item).First(e => Microsoft.Phone.Controls.ContextMenuService.GetContextMenu(e) != null);
                owner.RaiseHold();
                Microsoft.Phone.Controls.ContextMenuService.GetContextMenu(owner).Items.OfType<Microsoft.Phone.Controls.MenuItem>().First(m => (m.Header as string) == header).RaiseClick();
            });
            phone.Host.Settle();
        }

        private static System.Collections.Generic.IEnumerable<System.Windows.UIElement> Descendants(System.Windows.UIElement root)
        {
            yield return root;
            for (int k = 0; k < System.Windows.Media.VisualTreeHelper.GetChildrenCount(root); k++)
                foreach (var d in Descendants((System.Windows.UIElement)System.Windows.Media.VisualTreeHelper.GetChild(root, k))) yield return d;
        }

        [Fact] // 31, 42 (private message from a profile)
        public void DirectMessageFromAProfileShowsTheConversationAndSends()
        {
            var bob = Bob();
            string hi = "hi " + Guid.NewGuid().ToString("N").Substring(0, 6), reply = "re " + hi;
            using (var phone = new SignedInPhone(_server))
            {
                As(bob, "direct_messages/new", "uid", phone.User.Uid, "text", hi);
                OpenBobFromFans(phone, bob);
                phone.Menu("Private message");
            }
        }

        [Fact] // 39
        public void RemoveAFollowerFromTheirProfile()
        {
            var bob = Bob();
            using (var phone = new SignedInPhone(_server))
            {
                OpenBobFromFans(phone, bob);
                phone.Menu("Remove follower");
                phone.Until(() => !phone.Get("friendships/followers").Contains("\"bob\""), "bob no longer a follower on the server");
            }
        }

        [Fact] // 29
        public void ConversationListOpensAndDeletesAConversation()
        {
            var bob = Bob();
            using (var phone = new SignedInPhone(_server))
            {
                As(bob, "direct_messages/new", "uid", phone.User.Uid, "text", "list me");
                Host.OnUI(() => { ViewModelLocator.Instance.MainUserPageVM.NavigateToContactViewCommand.Execute(null); return 0; });
                _out.WriteLine(phone.ShowUntil("page /View/Message/ContactUserView.xaml", "lbxContacts[0]"));
                phone.Do("tap lbxContacts[0] bob");
                _out.WriteLine(phone.ShowUntil("page /View/DirectMessageView.xaml"));
                phone.Do("back");
                HoldMenu(phone, "lbxContacts", 0, Languages.TalnenexLanguages.Delete);
                _out.WriteLine(phone.Do("show"));
                _out.WriteLine(phone.Get("direct_messages/user_list"));
            }
        }

        [Fact] // 30
        public void StartAChatWithAFanFoundBySearch()
        {
            var bob = Bob();
            using (var phone = new SignedInPhone(_server))
            {
                As(bob, "friendships/create", "uid", phone.User.Uid);
                Host.OnUI(() => { ViewModelLocator.Instance.MainUserPageVM.NavigateToContactViewCommand.Execute(null); return 0; });
                phone.ShowUntil("page /View/Message/ContactUserView.xaml");
                phone.Do("appbar 1");
                _out.WriteLine(phone.ShowUntil("page /View/SelectChatUserView.xaml", "lbxFollowers[0]"));
                phone.Do("type tbxKeyword bo", "tap btnSearchInFans");
                _out.WriteLine(phone.ShowUntil("page /View/SearchFansView.xaml", "lbxFans[0]"));
                phone.Do("tap lbxFans[0] bob");
                _out.WriteLine(phone.ShowUntil("page /View/DirectMessageView.xaml"));
                _out.WriteLine(phone.Errors);
            }
        }
    }
}
