using System;
using CyneRel.Tests.Engine;
using CyneRel.ViewModel;
using Languages;
using PhoneHost;
using Xunit;

namespace CyneRel.Tests.Pages
{
    /// <summary>Favouriting a status from its details page.</summary>
    [Collection("StubServer")]
    public class FavouriteFromDetailsTests
    {
        private readonly StubServerFixture _server;

        public FavouriteFromDetailsTests(StubServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public void FavouriteAStatusFromItsDetailsAndCancelIt()
        {
            using (var phone = new SignedInPhone(_server))
            {
                // A unique text keeps the favourites check from matching another run's status.
                string text = "keep " + Guid.NewGuid().ToString("N").Substring(0, 6);
                phone.Post(text);
                // The home timeline is refreshed with appbar 0 so the new post is listed.
                phone.Do("appbar 0");
                phone.ShowUntil(text);
                phone.Do("tap lbxStatus[0] " + text);
                phone.ShowUntil("page /View/WeiboDetailsView.xaml", "appbar 3: " + TalnenexLanguages.Favorite);
                phone.Do("appbar 3");
                // the toasts are shown before the button turns into "cancel favorite"
                string seen = "";
                for (int i = 0; i < 200 && !seen.Contains("appbar 3: " + TalnenexLanguages.CancelFavorite); i++, System.Threading.Thread.Sleep(100)) seen += phone.Do("show");
                Assert.Contains("toast: " + TalnenexLanguages.CollectDone, seen);
                // A single tap must favourite only, never also cancel.
                Assert.DoesNotContain("toast: " + TalnenexLanguages.CancelCollectSuccess, seen);
                Assert.Contains(text, phone.Get("favorites"));
                phone.Do("appbar 3");
                phone.ShowUntil("toast: " + TalnenexLanguages.CancelCollectSuccess);
                // The cancel reaches the server after the toast, so the favourites list is polled.
                phone.Until(() => !phone.Get("favorites").Contains(text), "the favourite gone from the server");
            }
        }
    }
}
