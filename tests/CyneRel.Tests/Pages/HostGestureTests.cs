using System;
using System.Linq;
using CyneRel.Tests.Engine;
using Languages;
using Xunit;

namespace CyneRel.Tests.Pages
{
    /// <summary>
    /// PhoneHost's finger: a tap is a touch (load more, emoticons, the reply icon), a long press opens an
    /// item's context menu, and quit ends the phone after a sign-in.
    /// </summary>
    [Collection("StubServer")]
    public class HostGestureTests
    {
        private readonly StubServerFixture _server;

        public HostGestureTests(StubServerFixture server)
        {
            _server = server;
        }

        /// <summary>
        /// A GUID's first six hex digits keep each post unique on the shared server.
        /// </summary>
        private static string Unique(string what)
        {
            return what + " " + Guid.NewGuid().ToString("N").Substring(0, 6);
        }

        [Fact]
        public void QuitAfterASignInEndsThePhone()
        {
            using (var phone = StartTests.SignedIn(_server))
                Assert.Contains("(exited)", phone.Run("quit"));
        }

        [Fact] // the "More" row acts on ManipulationCompleted
        public void TheMoreRowLoadsTheNextPageOfTheHomeTimeline()
        {
            using (var phone = new SignedInPhone(_server))
            {
                // 21 posts give the home timeline a More row to tap.
                for (int i = 0; i < 21; i++) phone.Post(Unique("page filler"));
                phone.Do("appbar 0");
                // Takes the last row showing "(More)". Example: "lbxStatus[20] ... (More)" gives
                // 20, and the next page must add lbxStatus[21].
                string more = phone.ShowUntil("(More)").Split('\n').Last(l => l.StartsWith("  lbxStatus[") && l.Contains("(More)")).Trim();
                int last = int.Parse(more.Substring("lbxStatus[".Length, more.IndexOf(']') - "lbxStatus[".Length));
                phone.Do("tap lbxStatus[" + last + "] More");
                phone.ShowUntil("lbxStatus[" + (last + 1) + "]");
            }
        }

        [Fact] // an emoticon is picked on ManipulationCompleted
        public void AnEmoticonGoesIntoThePost()
        {
            using (var phone = new SignedInPhone(_server))
            {
                // appbar 3 opens the emoticons. The picked one is added after the typed text,
                // giving "smiling[good]".
                phone.Do("appbar 2", "type tbxStatus smiling", "appbar 3", "tap [good]");
                phone.ShowUntil("tbxStatus: [smiling[good]]");
            }
        }

        [Fact] // the reply icon acts on a tap
        public void ReplyToACommentFromItsIcon()
        {
            using (var phone = new SignedInPhone(_server))
            {
                string text = Unique("replied"), reply = Unique("my reply");
                // The status and a first comment are made over the API, so the comment list has a
                // row 0 to act on.
                string id = (string)Newtonsoft.Json.Linq.JObject.Parse(phone.PostForm("statuses/update", "status", text))["idstr"];
                phone.PostForm("comments/create", "id", id, "comment", Unique("first"));
                phone.Do("appbar 0");
                phone.ShowUntil(text);
                phone.Do("tap lbxStatus[0] " + text, "tap pivotParent[1]");
                phone.ShowUntil("lbxComment[0]");
                // The first "(picture)" line in the comment row is the reply icon. Its element
                // name is the second word.
                string icon = phone.Do("show lbxComment[0]").Split('\n').First(l => l.EndsWith("(picture)")).Trim().Split(' ')[1];
                phone.Do("tap lbxComment[0] " + icon);
                // The composer opens already holding "Reply@", which shows the icon acted rather
                // than the row.
                phone.ShowUntil("page /View/SendWeiboView.xaml", "tbxStatus: [Reply@");
                phone.Do("type tbxStatus " + reply, "appbar 0");
                // The reply reaches the server after sending, so the comments are polled.
                phone.Until(() => phone.Get("comments/show?id=" + id).Contains(reply), "the reply on the server");
            }
        }

        [Fact] // a long press on a timeline item, then its menu
        public void FavouriteAStatusFromItsContextMenu()
        {
            using (var phone = new SignedInPhone(_server))
            {
                string text = Unique("held");
                phone.Post(text);
                phone.Do("appbar 0");
                phone.ShowUntil(text);
                // A hold with no item text opens the context menu. Holding again with an item's
                // text picks that item.
                phone.Do("hold lbxStatus[0]");
                phone.ShowUntil("context menu: " + TalnenexLanguages.Repost);
                phone.Do("hold lbxStatus[0] " + TalnenexLanguages.Favorite);
                phone.Until(() => phone.Get("favorites").Contains(text), "the favourite on the server");
            }
        }
    }
}
