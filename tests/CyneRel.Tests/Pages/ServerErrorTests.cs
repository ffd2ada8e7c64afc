using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CyneRel.Tests.Engine;
using Languages;
using Xunit;

namespace CyneRel.Tests.Pages
{
    /// <summary>A refusal of the server to a request the engine sends in its XML mode shows the
    /// server's reason (and the app's own check of its code runs), not the network error 005.</summary>
    [Collection("StubServer")]
    public class ServerErrorTests
    {
        private readonly StubServerFixture _server;

        public ServerErrorTests(StubServerFixture server)
        {
            _server = server;
        }

        /// <summary>A new post of the phone's account opened in its details; returns its id.</summary>
        private static string OpenNewPost(SignedInPhone phone)
        {
            string text = "gone " + Guid.NewGuid().ToString("N").Substring(0, 6);
            phone.Post(text);
            phone.Do("appbar 0");
            phone.ShowUntil(text);
            phone.Do("tap lbxStatus[0] " + text);
            string page = phone.ShowUntil("page /View/WeiboDetailsView.xaml?id=");
            // "?id=" is 4 characters; the id runs to the end of the line, so "…?id=123\n" gives
            // "123".
            int at = page.IndexOf("?id=") + 4;
            return page.Substring(at, page.IndexOf('\n', at) - at);
        }

        [Fact]
        public void FollowingSomeoneFollowedFromAnotherPhoneSaysAlreadyFollowing()
        {
            using (var phone = new SignedInPhone(_server))
            {
                // Unfollowed first so the profile opens with the follow button, whatever state an
                // earlier test left.
                phone.PostForm("friendships/destroy", "screen_name", StubServerFixture.OtherName);
                phone.Do("appbar 3", "tap pivot[1]", "type wtbSearchTxt " + StubServerFixture.OtherName, "tap searchButton");
                phone.ShowUntil("lbxSearchUser[0] " + StubServerFixture.OtherName);
                phone.Do("tap lbxSearchUser[0] " + StubServerFixture.OtherName);
                phone.ShowUntil("btnFollowUnFollow: (" + TalnenexLanguages.AddFollow + ")");
                // The follow is made on the server after the page has shown "add follow", so the
                // app's request is refused.
                phone.PostForm("friendships/create", "screen_name", StubServerFixture.OtherName);
                phone.Do("tap btnFollowUnFollow");
                phone.ShowUntil("toast: already following");
                // Undone so the account's follows stay as they were for other tests.
                phone.PostForm("friendships/destroy", "screen_name", StubServerFixture.OtherName);
            }
        }

        [Fact]
        public void CommentsOfAPostDeletedMeanwhileSayItDoesNotExist()
        {
            using (var phone = new SignedInPhone(_server))
            {
                // The post is deleted on the server while its details are open; the comments pivot
                // then loads from a missing post.
                phone.PostForm("statuses/destroy", "id", OpenNewPost(phone));
                phone.Do("tap pivotParent[1]");
                phone.ShowUntil("toast: target status does not exist");
            }
        }

        [Fact]
        public void FavouritingAPostFavouritedFromAnotherPhoneShowsItFavourited()
        {
            using (var phone = new SignedInPhone(_server))
            {
                string id = OpenNewPost(phone);
                // Waits for the "favourite" label before favouriting elsewhere, so the tap still
                // sends a create.
                phone.ShowUntil("appbar 3: " + TalnenexLanguages.Favorite);
                phone.PostForm("favorites/create", "id", id);
                phone.Do("appbar 3");
                phone.ShowUntil("toast: already favourited", "appbar 3: " + TalnenexLanguages.CancelFavorite);
            }
        }

        private static Process StartServer(int port)
        {
            var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet") { UseShellExecute = false };
            foreach (string arg in new[] { Path.Combine(AppContext.BaseDirectory, "Server.dll"), "--urls", "http://127.0.0.1:" + port, "--user", "alice:alice-pw" })
                start.ArgumentList.Add(arg);
            var server = Process.Start(start);
            // Polls the port every 100 ms for at most 30 s; a successful connect means the server
            // listens.
            for (var end = DateTime.UtcNow.AddSeconds(30); ; Thread.Sleep(100))
            {
                try { using (var c = new TcpClient()) c.Connect(IPAddress.Loopback, port); return server; }
                catch (SocketException) { Assert.True(DateTime.UtcNow < end, "the server did not start"); }
            }
        }

        [Fact]
        public void ASignInTheRestartedServerDoesNotKnowSaysSo()
        {
            int port = StubServerFixture.FreePort();
            var server = StartServer(port);
            try
            {
                using (var phone = StartTests.SignedIn(new PhoneSession("http://127.0.0.1:" + port + "/2/")))
                {
                    // WaitForExit frees the port before the new server binds to it; the new server
                    // does not know the phone's session.
                    server.Kill(true);
                    server.WaitForExit();
                    server = StartServer(port);
                    phone.Run("appbar 0");
                    // The reply must come from the server's refusal, not the network error 005.
                    Assert.DoesNotContain("005", phone.ShowUntil("toast: auth failed"));
                }
            }
            finally
            {
                // Kills whichever server is current, the restarted one when the restart happened.
                server.Kill(true);
            }
        }
    }
}
