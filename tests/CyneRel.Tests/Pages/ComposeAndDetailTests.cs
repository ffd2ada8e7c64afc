using System;
using CyneRel.Tests.Engine;
using Languages;
using Xunit;

namespace CyneRel.Tests.Pages
{
    /// <summary>
    /// Jobs of the status and compose pages, done as a user does them
    /// through PhoneHost against the stub server: each test signs in on a fresh phone first.
    /// </summary>
    [Collection("StubServer")]
    public class ComposeAndDetailTests
    {
        private readonly StubServerFixture _server;

        public ComposeAndDetailTests(StubServerFixture server)
        {
            _server = server;
        }

        /// <summary>
        /// A GUID's first six hex digits, e.g. "post 3f9a1c", keep each test's text apart from
        /// others on the shared server. Waits and taps then find this run's row.
        /// </summary>
        private static string Unique(string what)
        {
            return what + " " + Guid.NewGuid().ToString("N").Substring(0, 6);
        }

        /// <summary>New post from the home app bar; it shows on the refreshed timeline.</summary>
        private static void Post(PhoneSession phone, string text)
        {
            phone.Run("appbar 2");
            phone.ShowUntil("page /View/SendWeiboView.xaml");
            phone.Run("type tbxStatus " + text);
            phone.Run("appbar 0");
            phone.ShowUntil("page /View/MainUserView.xaml");
            // The second appbar 0 is pressed back on the home page and refreshes the timeline, so
            // the new post appears.
            phone.Run("appbar 0");
            phone.ShowUntil(text);
        }

        [Fact]
        public void PostAStatusAndOpenItsDetails()
        {
            string text = Unique("post");
            using (var phone = StartTests.SignedIn(_server))
            {
                Post(phone, text);
                // the newest status opens in the details page with its author
                phone.Run("tap lbxStatus[0] " + text);
                phone.ShowUntil("page /View/WeiboDetailsView.xaml", "tbk_username: " + StubServerFixture.UserName);
            }
        }

        [Fact]
        public void CommentOnAStatusFromItsDetails()
        {
            string text = Unique("commented");
            string comment = Unique("comment");
            using (var phone = StartTests.SignedIn(_server))
            {
                Post(phone, text);
                // The post was just made, so it is expected as the newest row, lbxStatus[0]. The
                // tap also names its text to hit that row.
                phone.Run("tap lbxStatus[0] " + text);
                phone.ShowUntil("page /View/WeiboDetailsView.xaml");
                // On the details page appbar 1 opens the composer for a comment. Sending returns
                // to the details page, and pivotParent[1] lists the comments.
                phone.Run("appbar 1");
                phone.ShowUntil("page /View/SendWeiboView.xaml");
                phone.Run("type tbxStatus " + comment);
                phone.Run("appbar 0");
                phone.ShowUntil("page /View/WeiboDetailsView.xaml");
                phone.Run("tap pivotParent[1]");
                phone.ShowUntil(comment);
            }
        }

        [Fact]
        public void FavouriteAStatusFromItsDetails()
        {
            string text = Unique("favourite");
            using (var phone = StartTests.SignedIn(_server))
            {
                Post(phone, text);
                phone.Run("tap lbxStatus[0] " + text);
                // Waiting for the Favorite label makes sure the details page has loaded before
                // appbar 3 is tapped. After the tap the same button should read CancelFavorite.
                phone.ShowUntil("page /View/WeiboDetailsView.xaml", "appbar 3: " + TalnenexLanguages.Favorite);
                phone.Run("appbar 3");
                phone.ShowUntil("appbar 3: " + TalnenexLanguages.CancelFavorite);
            }
        }

        [Fact]
        public void InsertATypedTopicIntoAPost()
        {
            using (var phone = StartTests.SignedIn(_server))
            {
                phone.Run("appbar 2");
                phone.ShowUntil("page /View/SendWeiboView.xaml");
                phone.Run("menu 0");
                phone.ShowUntil("page /View/InsertTopicView.xaml");
                phone.Run("type wtbTopic composetopic");
                phone.Run("tap btnInsertTyped");
                // The typed topic comes back into the post wrapped in '#' on both sides.
                phone.ShowUntil("page /View/SendWeiboView.xaml", "#composetopic#");
            }
        }

        [Fact]
        public void LeavingAPostSavesItAsADraft()
        {
            string text = Unique("draft");
            using (var phone = StartTests.SignedIn(_server))
            {
                phone.Run("appbar 2");
                phone.ShowUntil("page /View/SendWeiboView.xaml");
                phone.Run("type tbxStatus " + text);
                // Leaving with back instead of sending should keep the text as a draft, listed in
                // the sending queue that menu 3 opens.
                phone.Run("back");
                phone.ShowUntil("page /View/MainUserView.xaml");
                phone.Run("menu 3");
                phone.ShowUntil("page /View/SendingQueueView.xaml", text);
            }
        }
    }
}
