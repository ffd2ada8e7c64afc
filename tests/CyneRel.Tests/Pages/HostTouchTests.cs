using System;
using System.Linq;
using System.Net.Http;
using CyneRel.Tests.Engine;
using Languages;
using PhoneHost;
using Xunit;

namespace CyneRel.Tests.Pages
{
    /// <summary>
    /// PhoneHost's touches: a button clicks under a handled manipulation, the toolkit's GestureListener hears
    /// a tap, a context menu's item is found once the menu has loaded, and an open context menu takes the back key.
    /// </summary>
    [Collection("StubServer")]
    public class HostTouchTests
    {
        private readonly StubServerFixture _server;

        public HostTouchTests(StubServerFixture server)
        {
            _server = server;
        }

        private static string Unique(string what)
        {
            // Six hex characters of a new Guid, so rows from other tests and runs don't match.
            return what + " " + Guid.NewGuid().ToString("N").Substring(0, 6);
        }

        [Fact] // the middle-size picture's dialog marks every manipulation handled
        public void TheFullSizeViewerOpensFromARowsPicture()
        {
            using (var phone = new SignedInPhone(_server))
            {
                string text = Unique("picture row");
                // The picture is posted straight to the server, not through the app.
                // EnsureSuccessStatusCode throws on a non-success answer, so a failed upload stops
                // here instead of in a later wait.
                using (var http = new HttpClient())
                using (var form = new MultipartFormDataContent { { new StringContent(phone.User.Gsid), "gsid" }, { new StringContent(text), "status" },
                    { new ByteArrayContent(System.IO.File.ReadAllBytes(StatusActionsAndPhotoTests.JpegFile("row.jpg"))), "pic", "row.jpg" } })
                    http.PostAsync(_server.ServerUri + "statuses/upload", form).Result.EnsureSuccessStatusCode();
                phone.Do("appbar 0");
                phone.ShowUntil("lbxStatus[0] ", text);
                // Last throws when the row shows no "(picture)" line.
                string picture = phone.Do("show lbxStatus[0]").Split('\n').Last(l => l.EndsWith("(picture)")).Trim();
                // The element name is the part before " (", for example "imgPic[0]" from
                // "imgPic[0] (picture)".
                phone.Do("tap " + picture.Substring(0, picture.IndexOf(" (")));
                phone.ShowUntil("dialog ViewMiddleImageView");
                phone.Do("tap btnViewBigImage");
                phone.ShowUntil("page /View/BigImageView.xaml");
            }
        }

        [Fact] // a puzzle cell is selected by its picture's GestureListener Tap
        public void APuzzleCellIsSelectedAndFlipped()
        {
            using (var phone = new SignedInPhone(_server))
            {
                using (var library = new Microsoft.Xna.Framework.Media.MediaLibrary())
                    for (int i = 0; i < 2; i++) library.SavePicture("cell" + i + ".jpg", System.IO.File.ReadAllBytes(StatusActionsAndPhotoTests.JpegFile("cell.jpg")));
                phone.Do("appbar 2", "appbar 1", "tap btnPuzzle", "tap pivot[2]");
                phone.ShowUntil("lbxSavedImages[1]");
                phone.Do("tap lbxSavedImages[0]", "tap lbxSavedImages[1]", "appbar 0");
                phone.ShowUntil("page /View/PuzzleView.xaml", "lbx_template[0]");
                // All three taps must give an empty answer.
                Assert.Equal("", phone.Do("tap ContentPanel[0]", "tap bdRotate[0]", "tap bdRotate[1]"));
                var cell = (System.Windows.Controls.ScrollViewer)Host.OnUI(() => ((System.Windows.Controls.Canvas)phone.Host.Find("canvas")).Children[0]);
                // After two taps on bdRotate, the first cell's picture is turned 180 degrees about
                // Y.
                Assert.Equal(180.0, Host.OnUI(() => ((System.Windows.Media.PlaneProjection)((System.Windows.Controls.Canvas)cell.Content).Children[0].Projection).RotationY));
            }
        }

        [Fact] // the favourite item's header is set by the menu's Loaded
        public void TheFirstHoldOfARowFavouritesIt()
        {
            using (var phone = new SignedInPhone(_server))
            {
                string text = Unique("first hold");
                phone.Post(text);
                phone.Do("appbar 0");
                phone.ShowUntil("lbxStatus[0] ", text);
                // The item is named by its text, which only exists after the menu's Loaded has
                // run.
                Assert.Equal("", phone.Do("hold lbxStatus[0] " + TalnenexLanguages.Favorite));
                phone.Until(() => phone.Get("favorites").Contains(text), "the favourite on the server");
            }
        }

        [Fact] // back closes the open menu; the page stays
        public void BackClosesAContactsContextMenu()
        {
            using (var phone = new SignedInPhone(_server, "/View/Message/ContactUserView.xaml"))
            {
                // A message to the official account makes sure the contacts list has a row to
                // hold.
                phone.PostForm("direct_messages/new", "uid", "2004287405", "text", Unique("menu"));
                phone.Do("appbar 0");
                phone.ShowUntil("lbxContacts[0] ");
                phone.Do("hold lbxContacts[0]");
                phone.ShowUntil("context menu: " + TalnenexLanguages.Delete);
                // With the menu open, back gives an empty answer and must not leave the page.
                Assert.Equal("", phone.Do("back"));
                string screen = phone.Do("show");
                Assert.StartsWith("page /View/Message/ContactUserView.xaml", screen);
                Assert.DoesNotContain("context menu:", screen);
            }
        }
    }
}
