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
    /// <summary>Pictures, deleting, sharing, reporting, the message pages and the rate prompt.</summary>
    [Collection("StubServer")]
    public class StatusActionsAndPhotoTests
    {
        private readonly StubServerFixture _server;

        public StatusActionsAndPhotoTests(StubServerFixture server)
        {
            _server = server;
        }

        private static T VM<T>(SignedInPhone phone) where T : class
        {
            return Host.OnUI(() => phone.Host.Page.DataContext as T);
        }

        private static string Unique(string what)
        {
            // Six hex characters of a new GUID keep texts from different runs and tests apart on
            // the shared server.
            return what + " " + Guid.NewGuid().ToString("N").Substring(0, 6);
        }

        /// <summary>Posts the text, refreshes the home timeline and opens the post's details.</summary>
        private static void OpenOwnPost(SignedInPhone phone, string text)
        {
            phone.Post(text);
            // Refreshes the home timeline, then waits for the text, so the tapped first row is
            // this post.
            phone.Do("appbar 0");
            phone.ShowUntil(text);
            phone.Do("tap lbxStatus[0] " + text);
            phone.ShowUntil("page /View/WeiboDetailsView.xaml", "tbk_username: " + StubServerFixture.UserName);
            // Checks that the details page shows the new post and not an older one.
            Assert.Equal(text, Host.OnUI(() => VM<WeiboDetailsViewModel>(phone).SelectStatus.Text));
        }

        [Fact]
        public void DeleteOwnStatusFromItsDetails()
        {
            using (var phone = new SignedInPhone(_server))
            {
                string text = Unique("to delete");
                OpenOwnPost(phone, text);
                phone.Menu(TalnenexLanguages.DelTalnenex);
                // The server is checked first. After deleting, the app returns to the home page.
                phone.Until(() => !phone.Get("statuses/user_timeline?uid=" + phone.User.Uid).Contains(text), "the post gone from the server");
                phone.ShowUntil("page /View/MainUserView.xaml");
            }
        }

        [Fact]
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

        [Fact]
        public void ReportAnotherUsersStatusAsSpam()
        {
            using (var phone = new SignedInPhone(_server))
            {
                // the official account's post, found by search
                phone.Do("appbar 3", "type wtbSearchTxt welcome", "tap searchButton");
                phone.ShowUntil("lbxSearchTalnenex[0]");
                phone.Do("tap lbxSearchTalnenex[0] #CyneRel# welcome");
                phone.ShowUntil("page /View/WeiboDetailsView.xaml", "tbk_username: CyneRel");
                phone.Menu(TalnenexLanguages.ReportSpam);
                phone.ShowUntil("page /View/ReportSpamView.xaml");
                phone.Do("tap lp_spam[4]");
                // The fifth reason's name comes from the view model, so the check does not rest on
                // the display language.
                phone.ShowUntil("lp_spam: < " + Host.OnUI(() => VM<ReportSpamViewModel>(phone).SpamList[4].Name) + " >");
                phone.Do("type tbxStatus " + Unique("spam"), "appbar 0");
                phone.ShowUntil("page /View/WeiboDetailsView.xaml", "toast: " + TalnenexLanguages.ReportSpamSucceed);
                // a second report opens empty, not with the first one's reason
                phone.Menu(TalnenexLanguages.ReportSpam);
                Assert.Contains("tbxStatus: []", phone.ShowUntil("page /View/ReportSpamView.xaml"));
            }
        }

        [Fact]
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

        [Fact] // a comment
        public void CommentsSentListMyCommentWhichIDelete()
        {
            using (var phone = new SignedInPhone(_server))
            {
                string comment = Unique("my comment");
                // The status is made through the API and its idstr is read from the reply, so only
                // the comments page is driven through the UI.
                string id = (string)Newtonsoft.Json.Linq.JObject.Parse(phone.PostForm("statuses/update", "status", Unique("commented")))["idstr"];
                phone.PostForm("comments/create", "id", id, "comment", comment);
                phone.Do("tap mainPivot[1]", "tap btnComments");
                phone.ShowUntil("page /View/Message/CommentView.xaml");
                phone.Do("tap mainPivot[1]");
                phone.Until(() => VM<CommentsViewModel>(phone).MyComments.Any(c => c.Text == comment), "my comment in the sent list");
                // The row index is looked up because the sent list may hold comments from earlier
                // runs.
                int i = Host.OnUI(() => VM<CommentsViewModel>(phone).MyComments.IndexOf(VM<CommentsViewModel>(phone).MyComments.First(c => c.Text == comment)));
                phone.Do("hold lbxCommentsByMe[" + i + "] " + TalnenexLanguages.Delete);
                phone.Until(() => !phone.Get("comments/by_me").Contains(comment), "the comment gone from the server");
            }
        }

        [Fact] // a comment in another user's post's details: Delete for its writer only
        public void MyCommentOnAnotherUsersPostIsDeletedWhereOthersCannotBe()
        {
            // A second account is signed in through the login service directly. Its gsid lets the
            // test comment as another user without a second phone.
            var bob = Assert.IsType<JInnerUser>(StubServerFixture.Call(NetDefine.ServiceType.eInnerLogSrv, new NetDefine.InnerLogin { _userName = StubServerFixture.OtherName, _passWord = StubServerFixture.OtherPassword }, NetDefine.DataType.InnerLogDataType).Response);
            using (var phone = new SignedInPhone(_server))
            {
                string mine = Unique("mine"), bobs = Unique("bob's");
                phone.Do("appbar 3", "type wtbSearchTxt welcome", "tap searchButton");
                phone.ShowUntil("lbxSearchTalnenex[0]");
                phone.Do("tap lbxSearchTalnenex[0] #CyneRel# welcome");
                string page = phone.ShowUntil("page /View/WeiboDetailsView.xaml?id=", "tbk_username: CyneRel");
                // The status id is the text after the first '=' of the shown "page" line.
                string id = page.Split('\n').First(l => l.StartsWith("page ")).Split('=')[1];
                phone.PostForm("comments/create", "id", id, "comment", mine);
                using (var http = new System.Net.Http.HttpClient())
                    http.PostAsync(_server.ServerUri + "comments/create", new System.Net.Http.FormUrlEncodedContent(new System.Collections.Generic.Dictionary<string, string> { { "gsid", bob.Gsid }, { "id", id }, { "comment", bobs } })).Result.EnsureSuccessStatusCode();
                phone.Do("tap pivotParent[1]");
                // Finds the shown line ending in "| text" and returns its first word, the row path
                // that hold takes.
                Func<string, string> row = text => phone.ShowUntil("| " + text).Split('\n').First(l => l.Contains("| " + text)).Trim().Split(' ')[0];
                phone.Do("hold " + row(mine) + " " + TalnenexLanguages.Delete);
                phone.Until(() => !phone.Get("comments/show?id=" + id).Contains(mine), "my comment gone from the server");
                phone.Do("hold " + row(bobs));
                // Holding the other user's comment opens a context menu whose line must not offer
                // Delete.
                Assert.DoesNotContain(TalnenexLanguages.Delete, phone.ShowUntil("context menu: ").Split('\n').First(l => l.StartsWith("context menu: ")));
            }
        }

        [Fact]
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
            private static byte[] Jpeg()
        {
            var jpeg = new System.IO.MemoryStream();
            // SaveJpeg runs on the UI thread because the WriteableBitmap is a UI object. The
            // picture is 16 by 16 at quality 90.
            Host.UI.Invoke(() => System.Windows.Media.Imaging.Extensions.SaveJpeg(new System.Windows.Media.Imaging.WriteableBitmap(16, 16), jpeg, 16, 16, 0, 90));
            return jpeg.ToArray();
        }

        /// <summary>A JPEG file for PhoneHost's photo and --picture.</summary>
        internal static string JpegFile(string name)
        {
            // The GUID prefix keeps files from different calls apart, and the given name keeps its
            // extension.
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N") + "-" + name);
            System.IO.File.WriteAllBytes(file, Jpeg());
            return file;
        }

        /// <summary>Waits until the server holds a post of the signed-in account with the text and a picture.</summary>
        private static void UntilPostedWithPicture(SignedInPhone phone, string text)
        {
            phone.Until(() =>
            {
                string json = phone.Get("statuses/user_timeline?uid=" + phone.User.Uid);
                int at = json.IndexOf(text);
                // Only checks that original_pic appears after the text in the JSON. This relies on
                // a post's fields following its text.
                return at >= 0 && json.IndexOf("original_pic", at) > 0;
            }, "the post with its picture on the server");
        }

        [Fact]
        public void PhotoEffectAndRotateBeforePosting()
        {
            using (var phone = new SignedInPhone(_server))
            {
                string text = Unique("with effect");
                phone.Do("appbar 2", "type tbxStatus " + text, "appbar 1", "tap btnChoosePhoto", "photo " + JpegFile("a.jpg"));
                phone.ShowUntil("page /View/PhotoEffectsView.xaml", "lbxFilters[1]");
                phone.Do("tap lbxFilters[1]");
                // Waits for the filter's output before confirming the picture.
                phone.Until(() => VM<PhotoEffectsViewModel>(phone).HandledImage != null, "the filtered picture");
                phone.Do("appbar 2", "appbar 0");
                phone.ShowUntil("page /View/SendWeiboView.xaml");
                phone.Until(() => !string.IsNullOrEmpty(ViewModelLocator.Instance.SendWeiBoViewModel.UploadImagePath), "the picture in the post");
                phone.Do("appbar 0");
                UntilPostedWithPicture(phone, text);
            }
        }

        [Fact]
        public void PuzzleOfTwoSavedPhotos()
        {
            using (var phone = new SignedInPhone(_server))
            {
                // Two pictures are saved to the media library so the saved-pictures pivot shows at
                // least two rows.
                using (var library = new Microsoft.Xna.Framework.Media.MediaLibrary())
                {
                    library.SavePicture("p1.jpg", Jpeg());
                    library.SavePicture("p2.jpg", Jpeg());
                }
                phone.Do("appbar 2", "appbar 1", "tap btnPuzzle");
                phone.ShowUntil("page /View/PuzzleChooserView.xaml");
                phone.Do("tap pivot[2]");
                phone.ShowUntil("lbxSavedImages[1]");
                phone.Do("tap lbxSavedImages[0]", "tap lbxSavedImages[1]", "appbar 0");
                phone.ShowUntil("page /View/PuzzleView.xaml");
                phone.Do("appbar 0");
                phone.ShowUntil("page /View/PhotoEffectsView.xaml");
                // Each source photo is 16 pixels wide, so a wider result shows the two were
                // joined.
                Assert.True(Host.OnUI(() => VM<PhotoEffectsViewModel>(phone).SelectedImage.PixelWidth) > 16, "the collage is larger than one photo");
            }
        }

        [Fact]
        public void QuickPostASharedPicture()
        {
            // the Photos hub's share starts the app with the picture's FileId (PhoneHost's --picture and --start)
            string fileId = Host.AddPicture(JpegFile("shared.jpg"));
            // The start URI carries the FileId, and the app is expected to open the send page with
            // it.
            using (var phone = new SignedInPhone(_server, "/View/MainUserView.xaml?FileId=" + fileId))
            {
                string text = Unique("shared picture");
                phone.ShowUntil("page /View/SendWeiboView.xaml?FileId=");
                phone.Do("type tbxStatus " + text, "appbar 0");
                UntilPostedWithPicture(phone, text);
            }
        }

        [Fact]
        public void RatePromptOnTheSeventhStartAndNever()
        {
            // The counts are set to 5 before start so the next start is the sixth. Clearing
            // ViewModelLocator's static instance makes the host build view models that read these
            // values.
            _server.SignIn();
            Utils.PersistData.AddOrUpdateValue("IsFirstTimeStartUp", false);
            Utils.PersistData.AddOrUpdateValue("MaxLoginCount", 5);
            Utils.PersistData.AddOrUpdateValue("CurrentLoginCount", 5);
            typeof(ViewModelLocator).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            var host = Host.Start(_server.ServerUri);
            try
            {
                // the sixth start, and returns to the home page, are no launches
                host.Execute("menu 0");
                host.Execute("back");
                // The sixth start is counted but shows no rate prompt.
                Assert.Equal(6, Utils.PersistData.GetValueOrDefault("CurrentLoginCount", 0));
                Assert.DoesNotContain(System.Windows.Controls.Primitives.Popup.OpenPopups, p => p.Child is CyneRel.UserControls.RemarkView);
                // the seventh: the app back from the background, on the tab it left
                host.Execute("tap mainPivot[1]");
                // A deactivation followed by an activation counts as the seventh start.
                Host.UI.Invoke(() => { Microsoft.Phone.Shell.PhoneApplicationService.Current.RaiseDeactivated(); Microsoft.Phone.Shell.PhoneApplicationService.Current.RaiseActivated(true); });
                Assert.True(host.WaitUntil(() => System.Windows.Controls.Primitives.Popup.OpenPopups.Any(p => p.Child is CyneRel.UserControls.RemarkView)), host.Execute("show"));
                Assert.Contains("mainPivot: pivot 1 of 4", host.Execute("show"));
                host.Execute("tap btnRemarkNever");
                // Choosing never stores -1 as the maximum count.
                Assert.Equal(-1, Utils.PersistData.GetValueOrDefault("MaxLoginCount", 5));
            }
            finally
            {
                // Closes every open popup so a prompt left open cannot cover the pages of later
                // tests.
                Host.UI.Invoke(() => { foreach (var p in System.Windows.Controls.Primitives.Popup.OpenPopups.ToList()) p.IsOpen = false; });
                host.Quit();
            }
        }
    }
}
