using System;
using System.Linq;
using CyneRel.Tests.Engine;
using Languages;
using Microsoft.Phone.Shell;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CyneRel.Tests.Pages
{
    /// <summary>Jobs through the phone's own acts in PhoneHost: a photo from the
    /// camera or the chooser, the position, a start from a pinned tile or a toast, the tiles in show.</summary>
    [Collection("StubServer")]
    public class HostPhoneTests
    {
        private readonly StubServerFixture _server;

        public HostPhoneTests(StubServerFixture server)
        {
            _server = server;
        }

        internal static void OpenOfficialProfile(SignedInPhone phone)
        {
            phone.Do("menu 0", "tap pivotSetting[3]", "tap btnOfficialProfile");
            phone.ShowUntil("page /View/UserProfileView.xaml", "usernameTextBlock: CyneRel");
        }

        [Fact] // a photo from the camera and the position
        public void PostACameraPhotoWithTheLocation()
        {
            string text = "camera " + Guid.NewGuid().ToString("N").Substring(0, 6);
            using (var phone = new SignedInPhone(_server))
            {
                phone.Do("position 31.23,121.47", "appbar 2", "type tbxStatus " + text);
                phone.Menu(TalnenexLanguages.AttachLocation);
                phone.Do("appbar 1", "tap btnTakePhoto");
                phone.ShowUntil("task: CameraCaptureTask");
                phone.Do("photo " + StatusActionsAndPhotoTests.JpegFile("cam.jpg"));
                phone.ShowUntil("page /View/PhotoEffectsView.xaml");
                phone.Do("appbar 0");
                phone.ShowUntil("page /View/SendWeiboView.xaml", "tbkAddress: 31.230N 121.470E");
                phone.Do("appbar 0");
                phone.Until(() => phone.Get("statuses/user_timeline?uid=" + phone.User.Uid).Contains(text), "the post on the server");
                var status = JObject.Parse(phone.Get("statuses/user_timeline?uid=" + phone.User.Uid))["statuses"].First(s => ((string)s["text"]).StartsWith(text));
                Assert.NotNull((string)status["original_pic"]);
                Assert.Equal("31.23", (string)status["geo"]["coordinates"][0]);
            }
        }

        [Fact] // a photo in a direct message; the first chooser cancelled
        public void SendAPhotoInADirectMessage()
        {
            using (var phone = new SignedInPhone(_server))
            {
                OpenOfficialProfile(phone);
                var line = phone.Do("show").Split('\n').First(l => l.StartsWith("appbar ") && l.EndsWith(": " + TalnenexLanguages.PrivateMessage));
                phone.Do(line.Substring(0, line.IndexOf(':')));
                phone.ShowUntil("page /View/DirectMessageView.xaml");
                phone.Do("appbar 1", "cancel", "appbar 1", "photo " + StatusActionsAndPhotoTests.JpegFile("dm.jpg"));
                phone.ShowUntil("page /View/PhotoEffectsView.xaml");
                phone.Do("appbar 0");
                phone.Until(() => phone.Get("direct_messages/sent").Contains("-dm.jpg\""), "the photo in a message on the server");
            }
        }

        [Fact] // a pinned profile shows as a tile and starts the app on the profile
        public void APinnedProfileTileShowsAndStartsTheProfile()
        {
            string uri;
            try
            {
                using (var phone = new SignedInPhone(_server))
                {
                    OpenOfficialProfile(phone);
                    phone.Menu(TalnenexLanguages.PinToStart);
                    var screen = phone.ShowUntil("tile: /View/UserProfileView.xaml?uid=");
                    uri = screen.Split('\n').First(l => l.StartsWith("tile: ")).Substring(6).Split(' ')[0];
                }
                using (var phone = new SignedInPhone(_server, uri))
                    phone.ShowUntil("page " + uri, "#CyneRel# welcome");
            }
            finally
            {
                foreach (var t in ShellTile.ActiveTiles.Skip(1).Where(t => t.NavigationUri.OriginalString.Contains("UserProfileView")).ToList()) t.Delete();
            }
        }

        [Fact] // a tapped message toast starts the app on the message contacts, one page: back opens the home page
        public void AMessageToastStartsOnTheContacts()
        {
            string text = "toast " + Guid.NewGuid().ToString("N").Substring(0, 6);
            var form = new[] { ("gsid", _server.SignIn().Gsid), ("uid", "2004287405"), ("text", text) };
            using (var http = new System.Net.Http.HttpClient())
                http.PostAsync(_server.ServerUri + "direct_messages/new", new System.Net.Http.FormUrlEncodedContent(form.Select(f => new System.Collections.Generic.KeyValuePair<string, string>(f.Item1, f.Item2)))).Result.EnsureSuccessStatusCode();
            using (var phone = new SignedInPhone(_server, "/View/Message/ContactUserView.xaml"))
            {
                // the contacts list shows the message (the name may be a remark another test gave the official account)
                phone.ShowUntil("page /View/Message/ContactUserView.xaml", " | " + text);
                phone.Do("back");
                phone.ShowUntil("page /View/MainUserView.xaml");
            }
        }
    }
}
