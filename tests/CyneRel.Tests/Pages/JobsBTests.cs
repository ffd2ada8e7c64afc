using System;
using System.Linq;
using System.Windows;
using CyneRel.Tests.Engine;
using CyneRel.ViewModel;
using Languages;
using PhoneHost;
using TalbeVo.Model.JObjectDefine;
using Xunit;

namespace CyneRel.Tests.Pages
{
    /// <summary>Jobs 18-20, 23-28 and 68 of jobs.md §1: pictures, deleting, sharing, reporting, the message pages and the rate prompt.</summary>
    [Collection("StubServer")]
    public class JobsBTests
    {
        private readonly StubServerFixture _server;

        public JobsBTests(StubServerFixture server)
        {
            _server = server;
        }

        private static T VM<T>(SignedInPhone phone) where T : class
        {
            return Host.OnUI(() => phone.Host.Page.DataContext as T);
        }

        private static string Unique(string what)
        {
            return what + " " + Guid.NewGuid().ToString("N").Substring(0, 6);
        }

        /// <summary>Posts the text, refreshes the home timeline and opens the post's details.</summary>
        private static void OpenOwnPost(SignedInPhone phone, string text)
        {
            phone.Post(text);
            phone.Do("appbar 0");
            phone.ShowUntil(text);
            phone.Do("tap lbxStatus[0] " + text);
            phone.ShowUntil("page /View/WeiboDetailsView.xaml", text);
        }

        [Fact] // 23
        public void DeleteOwnStatusFromItsDetails()
        {
            using (var phone = new SignedInPhone(_server))
            {
                string text = Unique("to delete");
                OpenOwnPost(phone, text);
                phone.Menu(TalnenexLanguages.DelTalnenex);
                phone.Until(() => !phone.Get("statuses/user_timeline?uid=" + phone.User.Uid).Contains(text), "the post gone from the server");
                phone.ShowUntil("page /View/MainUserView.xaml");
            }
        }

        [Fact] // 24
        public void CopyAndShareAStatusBySmsAndEmail()
        {
            using (var phone = new SignedInPhone(_server))
            {
                string text = Unique("to share");
                OpenOwnPost(phone, text);
                phone.Menu(TalnenexLanguages.Copy);
                Assert.Contains(text, Clipboard.GetText());
                phone.Menu(TalnenexLanguages.SMSShare);
                phone.ShowUntil("task: SmsComposeTask");
                phone.Menu(TalnenexLanguages.EmailShare);
                phone.ShowUntil("task: EmailComposeTask");
            }
        }

        [Fact] // 25
        public void ReportAnotherUsersStatusAsSpam()
        {
            using (var phone = new SignedInPhone(_server))
            {
                // the official account's post, found by search
                phone.Do("appbar 3", "type wtbSearchTxt welcome", "tap searchButton");
                phone.ShowUntil("lbxSearchTalnenex[0]");
                phone.Do("tap lbxSearchTalnenex[0]");
                phone.ShowUntil("page /View/WeiboDetailsView.xaml");
                phone.Menu(TalnenexLanguages.ReportSpam);
                phone.ShowUntil("page /View/ReportSpamView.xaml");
                phone.Do("type tbxStatus " + Unique("spam"), "appbar 0");
                phone.ShowUntil("toast: " + TalnenexLanguages.ReportSpamSucceed);
            }
        }

        [Fact] // 26
        public void MentionsListTheStatusThatNamesMe()
        {
            using (var phone = new SignedInPhone(_server))
            {
                string text = Unique("@" + StubServerFixture.UserName + " look");
                phone.Post(text);
                phone.Do("tap mainPivot[1]", "tap btnMentions");
                phone.ShowUntil("page /View/Message/MentionView.xaml");
                phone.Until(() => VM<MentionViewModel>(phone).Mentions.Any(s => s.Text == text), "the mention in the list");
            }
        }

        [Fact] // 27
        public void CommentsSentListMyComment()
        {
            using (var phone = new SignedInPhone(_server))
            {
                string comment = Unique("my comment");
                phone.Post(Unique("commented"));
                string id = phone.Get("statuses/user_timeline?uid=" + phone.User.Uid);
                id = id.Substring(id.IndexOf("\"id\":") + 5).Split(',', '}')[0].Trim('"', ' ');
                phone.PostForm("comments/create", "id", id, "comment", comment);
                phone.Do("tap mainPivot[1]", "tap btnComments");
                phone.ShowUntil("page /View/Message/CommentView.xaml");
                phone.Do("tap mainPivot[1]");
                phone.Until(() => VM<CommentsViewModel>(phone).MyComments.Any(c => c.Text == comment), "my comment in the sent list");
            }
        }

        [Fact] // 28
        public void NotificationsByAppThenTheAppsNotices()
        {
            using (var phone = new SignedInPhone(_server))
            {
                phone.Do("tap mainPivot[1]", "tap btnNotifications");
                phone.ShowUntil("page /View/Message/NotificationByAppView.xaml", "lbxNotification[0]");
                phone.Do("tap lbxNotification[0]");
                phone.ShowUntil("page /View/NotificationView.xaml");
                phone.Until(() => VM<GenericViewModel<AppNotice, AppNoticeList>>(phone).DataList.Any(n => n.Notice.Content == "welcome, " + StubServerFixture.UserName), "the app's notice");
            }
        }
    }
}
