using System;
using System.Linq;
using CyneRel.Tests.Engine;
using CyneRel.ViewModel;
using Newtonsoft.Json.Linq;
using PhoneHost;
using Xunit;

namespace CyneRel.Tests.Pages
{
    /// <summary>Reposting, the group picker, the first start, registration and the guide, a post's map and picture, and mentions, done through the app as a user does them.</summary>
    [Collection("StubServer")]
    public class RepostGroupsGuideAndMediaTests
    {
        private readonly StubServerFixture _server;

        public RepostGroupsGuideAndMediaTests(StubServerFixture server)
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

        /// <summary>Posts as the account and opens the post's details from the refreshed home timeline.</summary>
        private static string OpenOwnPost(SignedInPhone phone, string text, params string[] more)
        {
            string id = (string)JObject.Parse(phone.PostForm("statuses/update", new[] { "status", text }.Concat(more).ToArray()))["idstr"];
            OpenPost(phone, text);
            return id;
        }

        private static void OpenPost(SignedInPhone phone, string text)
        {
            phone.Do("appbar 0");
            phone.Until(() => ViewModelLocator.Instance.MainUserPageVM.Timelines.Any(s => s.Text == text), "the post on the home timeline");
            int i = Host.OnUI(() => ViewModelLocator.Instance.MainUserPageVM.Timelines.ToList().FindIndex(s => s.Text == text));
            phone.Do("tap lbxStatus[" + i + "] " + text);
            phone.ShowUntil("page /View/WeiboDetailsView.xaml");
        }

        [Fact]
        public void RepostAStatusFromItsDetails()
        {
            using (var phone = new SignedInPhone(_server))
            {
                string id = OpenOwnPost(phone, Unique("original"));
                string words = Unique("repost");
                phone.Do("appbar 2");
                phone.ShowUntil("page /View/SendWeiboView.xaml");
                phone.Do("type tbxStatus " + words, "appbar 0");
                phone.Until(() => phone.Get("statuses/repost_timeline?id=" + id).Contains(words), "the repost on the server");
            }
        }

        [Fact]
        public void GroupPickerFiltersTheTimelineToOriginalPosts()
        {
            using (var phone = new SignedInPhone(_server))
            {
                string original = Unique("kept");
                string id = (string)JObject.Parse(phone.PostForm("statuses/update", "status", original))["idstr"];
                string repost = Unique("filtered out");
                phone.PostForm("statuses/repost", "id", id, "status", repost);
                phone.Do("appbar 1");
                string orign = "] " + Languages.TalnenexLanguages.Talnenex_Orign;
                // the user taps "original" on the left selector
                string row = phone.ShowUntil("page /View/GroupPickerView.xaml", orign).Split('\n').Select(l => l.Trim()).First(l => l.StartsWith("selectorLeft[") && l.EndsWith(orign));
                phone.Do("tap " + row.Split(' ')[0], "appbar 0");
                phone.ShowUntil("page /View/MainUserView.xaml");
                phone.Until(() => ViewModelLocator.Instance.MainUserPageVM.Timelines.Any(s => s.Text == original), "the original post");
                Assert.DoesNotContain(Host.OnUI(() => ViewModelLocator.Instance.MainUserPageVM.Timelines.ToList()), s => s.Text == repost);
            }
        }

        [Fact]
        public void FirstStartWizardLeadsToTheHomeTimeline()
        {
            using (var phone = new PhoneSession(_server.ServerUri))
            {
                phone.ShowUntil("page /View/WeiboSquareView.xaml");
                phone.Run("tap SquareAppbarBack");
                phone.Run("type username " + StubServerFixture.UserName);
                phone.Run("type password " + StubServerFixture.Password);
                phone.Run("appbar 0");
                string first = phone.ShowUntil("page /View/NewFunctionWizardView.xaml");
                Assert.DoesNotContain("btnStart", first);
                phone.Run("tap btnNext");
                phone.Run("tap btnNext");
                phone.ShowUntil("btnStart");
                phone.Run("tap btnStart");
                phone.ShowUntil("page /View/MainUserView.xaml", "lbxStatus[0]");
            }
        }

        [Fact]
        public void NewAccountCompletesRegistrationAndFollowsFromTheGuide()
        {
            int port = StubServerFixture.FreePort();
            var start = new System.Diagnostics.ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet") { UseShellExecute = false, RedirectStandardOutput = true };
            foreach (string arg in new[] { System.IO.Path.Combine(AppContext.BaseDirectory, "Server.dll"), "--urls", "http://127.0.0.1:" + port, "--new-user", "bob:bob-pw" })
                start.ArgumentList.Add(arg);
            string api = "http://127.0.0.1:" + port + "/2/";
            using (var server = System.Diagnostics.Process.Start(start))
            using (var http = new System.Net.Http.HttpClient())
            {
                try
                {
                    using (var phone = new PhoneSession(api))
                    {
                        phone.ShowUntil("page /View/WeiboSquareView.xaml");
                        phone.Run("tap SquareAppbarBack");
                        phone.Run("type username bob");
                        phone.Run("type password bob-pw");
                        phone.Run("appbar 0");
                        // the account is not activated yet
                        phone.ShowUntil("page /View/CompleteRegistrationView.xaml");
                        phone.Run("type wtbkNickname bobby");
                        phone.Run("tap rbFemale");
                        phone.Run("appbar 0");
                        // the guide after the first sign-in
                        phone.ShowUntil("page /View/UserGuideView.xaml", "guidePivot: pivot 0 of 3: " + Languages.TalnenexLanguages.StarUsers);
                        string row = phone.ShowUntil("| CyneRel |").Split('\n').First(l => l.Contains("| CyneRel |"));
                        phone.Run("tap " + row.Trim().Split(' ')[0] + " (" + Languages.TalnenexLanguages.AddFollow + ")");
                        JObject bob = JObject.Parse(http.GetStringAsync(api + "users/show?screen_name=bobby").Result);
                        Assert.Equal("f", (string)bob["gender"]);
                        for (int i = 0; i < 50 && !http.GetStringAsync(api + "friendships/friends?uid=" + bob["idstr"]).Result.Contains("idstr"); i++) System.Threading.Thread.Sleep(200);
                        Assert.True(http.GetStringAsync(api + "friendships/friends?uid=" + bob["idstr"]).Result.Contains("idstr"), phone.Run("show"));
                        // following oneself is refused, and the row's button is enabled again
                        row = phone.ShowUntil("| bobby |").Split('\n').First(l => l.Contains("| bobby |")).Trim().Split(' ')[0];
                        phone.Run("tap " + row + " (" + Languages.TalnenexLanguages.AddFollow + ")");
                        phone.ShowUntil("toast: you cannot follow yourself");
                        phone.ShowUntil(row + " (bobby Followers 0 Add follow) | bobby | Followers | 0 | (" + Languages.TalnenexLanguages.AddFollow + ") | ");
                        // and follows a topic, then drops it again
                        phone.Run("tap guidePivot[2]");
                        phone.ShowUntil("lbxTrends[0] CyneRel | (" + Languages.TalnenexLanguages.AddFollow + ")");
                        phone.Run("tap lbxTrends[0] " + Languages.TalnenexLanguages.AddFollow);
                        phone.ShowUntil("lbxTrends[0] CyneRel | (" + Languages.TalnenexLanguages.CancelFollow + ")", "tbkFollowTrendCount: 1");
                        phone.Run("tap lbxTrends[0] " + Languages.TalnenexLanguages.CancelFollow);
                        Assert.DoesNotContain("toast:", phone.ShowUntil("lbxTrends[0] CyneRel | (" + Languages.TalnenexLanguages.AddFollow + ")", "tbkFollowTrendCount: 0"));
                    }
                }
                finally
                {
                    server.Kill(true);
                }
            }
        }

        [Fact]
        public void MapOfAPostOpensTheMapPageOrTheMapsApp()
        {
            string[] here = { "lat", "39.9", "long", "116.4" };
            using (var phone = new SignedInPhone(_server))
            {
                OpenOwnPost(phone, Unique("nowhere"));
                Assert.DoesNotContain("btnStatusMap", phone.ShowUntil("tbk_username: " + StubServerFixture.UserName));
                phone.Do("back");
                OpenOwnPost(phone, Unique("here"), here);
                phone.Do("tap btnStatusMap");
                var task = Assert.IsType<Microsoft.Phone.Tasks.BingMapsTask>(Microsoft.Phone.Tasks.TaskHost.Shown.Last());
                Assert.Equal(116.4, task.Center.Longitude, 3);
            }
            // the build for the maker whose map the app carries shows its own map page
            Utils.PersistData.AddOrUpdateValue("ManufacturerConfig", new CyneRel.MobileAdapter.ConfigData { WM = "9985_0002", Manufacturer = "NOKIA" });
            try
            {
                using (var phone = new SignedInPhone(_server))
                {
                    OpenOwnPost(phone, Unique("here"), here);
                    phone.Do("tap btnStatusMap");
                    phone.ShowUntil("page /View/NokiaMapView.xaml");
                    var map = Host.OnUI(() => ((Nokia.Maps.Map)phone.Host.Find("MapControl")).Center);
                    Assert.Equal(39.9, map.Latitude, 3);
                }
            }
            finally
            {
                Utils.PersistData.RemoveKey("ManufacturerConfig");
            }
        }

        [Fact]
        public void PictureOfAPostOpensFullSizeAndIsSavedToThePhone()
        {
            string text = Unique("picture");
            using (var phone = new SignedInPhone(_server))
            using (var http = new System.Net.Http.HttpClient())
            {
                byte[] picture = http.GetByteArrayAsync(_server.BaseUrl + "/img/50/" + phone.User.Uid + "/0.jpg").Result;
                var form = new System.Net.Http.MultipartFormDataContent();
                form.Add(new System.Net.Http.StringContent(phone.User.Gsid), "gsid");
                form.Add(new System.Net.Http.StringContent(text), "status");
                form.Add(new System.Net.Http.ByteArrayContent(picture), "pic", "a.jpg");
                Assert.True(http.PostAsync(_server.ServerUri + "statuses/upload", form).Result.IsSuccessStatusCode);
                OpenPost(phone, text);
                phone.Do("tap btnStatusImage");
                phone.ShowUntil("page /View/BigImageView.xaml");
                phone.Until(() => VM<BigImageViewModel>(phone).IsImageDownloaded, "the picture downloaded");
                Assert.False(VM<BigImageViewModel>(phone).IsLoading, "the loading indicator still shows");
                phone.Do("appbar 1");
                phone.ShowUntil("toast: " + Languages.TalnenexLanguages.SavedSuccessfully);
            }
        }

        [Fact]
        public void MentionAUserFoundOnTheNetwork()
        {
            using (var phone = new SignedInPhone(_server))
            {
                phone.Do("appbar 2");
                phone.ShowUntil("page /View/SendWeiboView.xaml");
                phone.Do("appbar 2");
                phone.ShowUntil("page /View/SearchContactView.xaml");
                phone.Do("type wtbKeword CyneRel", "tap searchContactButton");
                phone.ShowUntil("page /View/SearchNetContactView.xaml", "lbxUserResults[0]");
                phone.Do("tap lbxUserResults[0] CyneRel");
                phone.ShowUntil("page /View/SendWeiboView.xaml", "tbxStatus: [@CyneRel ");
            }
        }
    }
}
