using System.Collections.Generic;
using System.Net.Http;
using CyneRel.Tests.Engine;
using NetDefine;
using TalbeVo.Model.JObjectDefine;
using Xunit;

namespace CyneRel.Tests.Pages
{
    /// <summary>
    /// The first jobs through the whole chain: signed out, the square page; sign in with a seeded account
    /// from a phone with no saved account, landing on the home timeline (a wrong password and the captcha:
    /// ServerReplyTests); the home timeline's refresh.
    /// </summary>
    [Collection("StubServer")]
    public class StartTests
    {
        private readonly StubServerFixture _server;

        public StartTests(StubServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public void SignedOutTheSquareShowsTheHotPosts()
        {
            using (var phone = new PhoneSession(_server.ServerUri))
            {
                // the first pivot item lists the server's hot posts; the app bar stays hidden
                string screen = phone.ShowUntil("page /View/WeiboSquareView.xaml", "lbxHotRepost[0]", "#CyneRel# welcome");
                Assert.DoesNotContain("appbar 0", screen);
            }
        }

        [Fact]
        public void SignInFromTheSquareLandsOnTheHomeTimeline()
        {
            string own = Unique("own post");
            PostAs(StubServerFixture.UserName, StubServerFixture.Password, own);
            using (var phone = SignedIn(_server))
            {
                // the account's own post and that of the account it follows (the official one, on the follow prompt)
                phone.ShowUntil(own, "#CyneRel# welcome");
            }
        }

        [Fact]
        public void RefreshShowsANewPostOnTheHomeTimeline()
        {
            using (var phone = SignedIn(_server))
            {
                // a post made elsewhere shows after the app bar's refresh
                string text = Unique("later post");
                PostAs(StubServerFixture.UserName, StubServerFixture.Password, text);
                phone.Run("appbar 0");
                phone.ShowUntil("page /View/MainUserView.xaml", text);
            }
        }

        /// <summary>Sign-in from a fresh phone: square, sign-in page, the seeded account, the home timeline.</summary>
        internal static PhoneSession SignedIn(StubServerFixture server)
        {
            return SignedIn(new PhoneSession(server.ServerUri));
        }

        /// <summary>The same on a phone just started (e.g. with options of its own).</summary>
        internal static PhoneSession SignedIn(PhoneSession phone)
        {
            try
            {
                phone.ShowUntil("page /View/WeiboSquareView.xaml");
                phone.Run("tap SquareAppbarBack");
                phone.ShowUntil("page /View/LoginPageView.xaml");
                phone.Run("type username " + StubServerFixture.UserName);
                phone.Run("type password " + StubServerFixture.Password);
                phone.Run("appbar 0");
                // the first start of this build shows the new-function wizard on the way
                phone.ShowUntil("page /View/NewFunctionWizardView.xaml");
                phone.Run("tap btnNext");
                phone.Run("tap btnNext");
                phone.Run("tap btnStart");
                phone.ShowUntil("page /View/MainUserView.xaml", "lbxStatus[0]");
                return phone;
            }
            catch
            {
                phone.Dispose(); // no phone left running when the sign-in fails
                throw;
            }
        }

        private static string Unique(string what)
        {
            return what + " " + System.Guid.NewGuid().ToString("N").Substring(0, 6);
        }

        private void PostAs(string name, string password, string text)
        {
            var reply = StubServerFixture.Call(ServiceType.eInnerLogSrv, new InnerLogin { _userName = name, _passWord = password }, DataType.InnerLogDataType);
            var user = Assert.IsType<JInnerUser>(reply.Response);
            using (var http = new HttpClient())
            {
                var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "gsid", user.Gsid }, { "status", text } });
                Assert.True(http.PostAsync(_server.ServerUri + "statuses/update", form).Result.IsSuccessStatusCode);
            }
        }
    }
}
