using System;
using System.Linq;
using System.Text.RegularExpressions;
using CyneRel.Tests.Engine;
using CyneRel.ViewModel;
using Newtonsoft.Json.Linq;
using PhoneHost;
using Xunit;

namespace CyneRel.Tests.Pages
{
    /// <summary>Jobs where the stub server's replies carry the job: the captcha, topics, short links, places and the square's tiles.</summary>
    [Collection("StubServer")]
    public class ServerReplyTests
    {
        private readonly StubServerFixture _server;

        public ServerReplyTests(StubServerFixture server)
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

        /// <summary>The captcha dialog's question is a small sum; its result is the code.</summary>
        private static string Answer(string screen)
        {
            var m = Regex.Matches(screen, @"tbkInputTip: (\d+) \+ (\d+) = \?").Cast<Match>().Last();
            return (int.Parse(m.Groups[1].Value) + int.Parse(m.Groups[2].Value)).ToString();
        }

        [Fact]
        public void AfterAWrongPasswordTheSignInAsksForTheCaptcha()
        {
            using (var phone = new PhoneSession(_server.ServerUri))
            {
                phone.ShowUntil("page /View/WeiboSquareView.xaml");
                phone.Run("tap SquareAppbarBack");
                phone.Run("type username " + StubServerFixture.OtherName);
                phone.Run("type password not-" + StubServerFixture.OtherPassword);
                phone.Run("appbar 0");
                phone.ShowUntil("user name or password is wrong");
                phone.Run("type password " + StubServerFixture.OtherPassword);
                phone.Run("appbar 0");
                string first = phone.ShowUntil("dialog AccountAbnormalView", "tbkInputTip: ");
                // a wrong code is refused with a new captcha
                phone.Run("type wtbSearchTxt " + (int.Parse(Answer(first)) + 1));
                phone.Run("tap btnSubmit");
                string second = phone.ShowUntil("dialog AccountAbnormalView", "tbkInputTip: ");
                Assert.Contains("page /View/LoginPageView.xaml", second);
                phone.Run("type wtbSearchTxt " + Answer(second));
                phone.Run("tap btnSubmit");
                phone.ShowUntil("page /View/NewFunctionWizardView.xaml");
            }
        }

        [Fact]
        public void TheTopicPageUnfollowsItsTopic()
        {
            using (var phone = new SignedInPhone(_server))
            {
                phone.Do("tap mainPivot[3]");
                // the tiles come in one by one after a clear: the whole list is in first
                phone.ShowUntil("lbxSquareTile[7]");
                int tile = Host.OnUI(() => ViewModelLocator.Instance.MainUserPageVM.SquareTiles.ToList().FindIndex(t => t.Link == "hottopic://"));
                phone.Do("tap lbxSquareTile[" + tile + "]");
                phone.ShowUntil("page /View/Square/HotTopicView.xaml", "lbxHotTopic[0] (#CyneRel#)");
                phone.Do("tap lbxHotTopic[0]");
                phone.ShowUntil("page /View/TopicResultView.xaml", "lbxSearchWeibo[0]");
                phone.Do("appbar 1");
                phone.ShowUntil(Languages.TalnenexLanguages.FollowSuccess);
                phone.Do("appbar 1");
                phone.ShowUntil(Languages.TalnenexLanguages.CancelFollowSuccess, "appbar 1: " + Languages.TalnenexLanguages.AddFollow);
                Assert.DoesNotContain("CyneRel", phone.Get("trends?uid=" + phone.User.Uid));
            }
        }

        [Fact]
        public void ShortLinksShowTheirMusicAndVideoOnTheDetails()
        {
            using (var phone = new SignedInPhone(_server))
            {
                string music = (string)JObject.Parse(phone.Get("short_url/shorten?url_long=http://example.org/music/Quiet%2520Band%2520-%2520Night%2520Tune.mp3"))["urls"][0]["url_short"];
                string video = (string)JObject.Parse(phone.Get("short_url/shorten?url_long=http://example.org/video/harbour.mp4"))["urls"][0]["url_short"];
                string text = "listen " + music + " and watch " + video;
                phone.Post(text);
                phone.Do("appbar 0");
                phone.Until(() => ViewModelLocator.Instance.MainUserPageVM.Timelines.Any(s => s.Text == text), "the post on the home timeline");
                int i = Host.OnUI(() => ViewModelLocator.Instance.MainUserPageVM.Timelines.ToList().FindIndex(s => s.Text == text));
                phone.Do("tap lbxStatus[" + i + "] " + text);
                phone.ShowUntil("page /View/WeiboDetailsView.xaml", "btnPlayMusic: (Night Tune)", "itemsVideo[0]");
            }
        }

        [Fact]
        public void ALocatedPostShowsItsMapPicture()
        {
            using (var phone = new SignedInPhone(_server))
            {
                string text = Unique("located post");
                phone.PostForm("statuses/update", "status", text, "lat", "39.9055", "long", "116.3976");
                phone.Do("appbar 0");
                phone.Until(() => ViewModelLocator.Instance.MainUserPageVM.Timelines.Any(s => s.Text == text), "the post on the home timeline");
                int i = Host.OnUI(() => ViewModelLocator.Instance.MainUserPageVM.Timelines.ToList().FindIndex(s => s.Text == text));
                phone.Do("tap lbxStatus[" + i + "] " + text);
                phone.ShowUntil("page /View/WeiboDetailsView.xaml");
                phone.Until(() => VM<WeiboDetailsViewModel>(phone).ImgMapSource is System.Windows.Media.Imaging.BitmapImage, "the map picture");
                Assert.Equal(430, Host.OnUI(() => ((System.Windows.Media.Imaging.BitmapImage)VM<WeiboDetailsViewModel>(phone).ImgMapSource).PixelWidth));
                Assert.DoesNotContain(Languages.TalnenexLanguages.DownloadImageFailed, phone.Do("show"));
            }
        }

        /// <summary>Opens a new post and picks the nearest seeded place for it.</summary>
        private static void NewPostAtTheSquare(SignedInPhone phone)
        {
            phone.Do("appbar 2");
            phone.ShowUntil("page /View/SendWeiboView.xaml");
            phone.Menu(Languages.TalnenexLanguages.AttachLocation);
            phone.Do("appbar 1", "tap btnSelectPOI");
            phone.ShowUntil("page /View/POISelectView.xaml", "lbxPOIs[0] Tiananmen Square", "] Forbidden City");
            phone.Do("tap lbxPOIs[0] Tiananmen Square");
            phone.ShowUntil("page /View/SendWeiboView.xaml", "tbkAddress: Tiananmen Square");
        }

        private static JToken PostOnTheServer(SignedInPhone phone, string text)
        {
            phone.Until(() => phone.Get("statuses/user_timeline?uid=" + phone.User.Uid).Contains(text), "the post on the server");
            return JObject.Parse(phone.Get("statuses/user_timeline?uid=" + phone.User.Uid))["statuses"].First(s => (string)s["text"] == text);
        }

        [Fact]
        public void TheNearestSeededPlaceIsAttachedToAPost()
        {
            string text = Unique("at the square");
            using (var phone = new SignedInPhone(_server))
            {
                phone.Do("position 39.9042,116.3975"); // near Tiananmen Square
                NewPostAtTheSquare(phone);
                phone.Do("type tbxStatus " + text, "appbar 0");
                Assert.NotNull(PostOnTheServer(phone, text)["geo"]);

                // the place is picked, then the location is taken off again
                string plain = Unique("place taken off");
                NewPostAtTheSquare(phone);
                phone.Menu(Languages.TalnenexLanguages.DeleteLocation);
                phone.Do("type tbxStatus " + plain, "appbar 0");
                Assert.Null(PostOnTheServer(phone, plain)["geo"]);
            }
        }

        [Fact]
        public void TheSquareHasATileForEachPageAndEachOpensIt()
        {
            var pages = new[]
            {
                Tuple.Create("hotweibo://", "HotWeiboView"), Tuple.Create("freesee://", "HotWeiboView"), Tuple.Create("starusers://", "StarUserView"),
                Tuple.Create("topgenera://", "StarUserView"), Tuple.Create("hottopic://", "HotTopicView"), Tuple.Create("nearbyweibo://", "NearByWeiboView"),
                Tuple.Create("nearbyuser://", "NearByPersonView"),
            };
            using (var phone = new SignedInPhone(_server))
            {
                phone.Do("tap mainPivot[3]");
                phone.ShowUntil("lbxSquareTile[" + pages.Length + "]");
                foreach (var p in pages)
                {
                    int tile = Host.OnUI(() => ViewModelLocator.Instance.MainUserPageVM.SquareTiles.ToList().FindIndex(t => t.Link == p.Item1));
                    Assert.True(tile >= 0, p.Item1);
                    phone.Do("tap lbxSquareTile[" + tile + "]");
                    phone.ShowUntil("page /View/Square/" + p.Item2 + ".xaml");
                    phone.Do("back");
                    phone.ShowUntil("page /View/MainUserView.xaml");
                }
            }
        }
    }
}
