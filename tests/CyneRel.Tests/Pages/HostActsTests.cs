using System;
using System.Diagnostics;
using System.IO;
using CyneRel.Tests.Engine;
using Languages;
using Xunit;

namespace CyneRel.Tests.Pages
{
    /// <summary>
    /// PhoneHost's acts: the app closing itself ends PhoneHost, show prints the status bar's text, a quick
    /// post with no network is queued once, browse sends the page's web browser on; a group opens twice.
    /// </summary>
    [Collection("StubServer")]
    public class HostActsTests
    {
        private readonly StubServerFixture _server;

        public HostActsTests(StubServerFixture server)
        {
            _server = server;
        }

        /// <summary>Server.dll or PhoneHost.dll (on the phone whose store is given) in a process of its own.</summary>
        private static Process Start(string store, string dll, params string[] args)
        {
            var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet") { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, dll));
            foreach (string arg in args) start.ArgumentList.Add(arg);
            if (store != null) start.Environment["XDG_DATA_HOME"] = store;
            return Process.Start(start);
        }

        [Fact] // a post from the "write post" tile, then the app closes itself
        public void ThePostTileClosesTheAppAndPhoneHost()
        {
            using (var phone = StartTests.SignedIn(_server))
            {
                phone.Run("quit"); // the same phone started again from the tile
                using (var host = Start(phone.Store, "PhoneHost.dll", "--server", _server.ServerUri, "--start", "/View/SendWeiboView.xaml?IsSendWeiboOnly=true"))
                {
                    host.StandardInput.WriteLine("type tbxStatus from the tile " + Guid.NewGuid().ToString("N"));
                    host.StandardInput.WriteLine("appbar 0");
                    bool ended = host.WaitForExit(30000);
                    if (!ended) host.Kill(true);
                    Assert.True(ended, "PhoneHost still runs");
                    Assert.Contains("(the app closed)", host.StandardOutput.ReadToEnd());
                }
            }
        }

        [Fact] // the tile's post finds no network, goes into the queue once and is sent on a later start
        public void AQuickPostWithNoNetworkIsQueuedOnceAndTheAppCloses()
        {
            string text = "written on the train " + Guid.NewGuid().ToString("N");
            using (var phone = StartTests.SignedIn(_server))
            {
                phone.Run("quit");
                using (var host = Start(phone.Store, "PhoneHost.dll", "--server", "http://127.0.0.1:" + StubServerFixture.FreePort() + "/2/", "--start", "/View/SendWeiboView.xaml?IsSendWeiboOnly=true"))
                {
                    host.StandardInput.WriteLine("type tbxStatus " + text);
                    host.StandardInput.WriteLine("appbar 0");
                    bool ended = host.WaitForExit(30000);
                    if (!ended) host.Kill(true);
                    Assert.True(ended, "PhoneHost still runs");
                    string output = host.StandardOutput.ReadToEnd();
                    Assert.Contains("[Toast] " + TalnenexLanguages.QuickSendFailAlert, output);
                    Assert.Contains("(the app closed)", output);
                }
                using (var again = new PhoneSession(phone.Store, _server.ServerUri, new string[0]))
                {
                    again.Run("menu 4");
                    Assert.DoesNotContain("lbxQueue[1]", again.ShowUntil("page /View/SendingQueueView.xaml", "lbxQueue[0]"));
                    again.Run("appbar 0");
                    again.Run("back");
                    again.Run("appbar 0");
                    again.ShowUntil("page /View/MainUserView.xaml", text);
                }
            }
        }

        [Fact] // the server is gone when the queue sends the post
        public void AFailedPostShowsInTheStatusBar()
        {
            int port = StubServerFixture.FreePort();
            using (var server = Start(null, "Server.dll", "--urls", "http://127.0.0.1:" + port, "--user", StubServerFixture.UserName + ":" + StubServerFixture.Password))
            {
                for (int i = 0; i < 100; i++) try { new System.Net.Sockets.TcpClient("127.0.0.1", port).Dispose(); break; } catch (System.Net.Sockets.SocketException) { System.Threading.Thread.Sleep(100); }
                using (var phone = StartTests.SignedIn(new PhoneSession("http://127.0.0.1:" + port + "/2/")))
                {
                    phone.Run("appbar 2");
                    phone.Run("type tbxStatus never sent");
                    server.Kill();
                    server.WaitForExit();
                    phone.Run("appbar 0");
                    phone.ShowUntil("status bar: " + TalnenexLanguages.QueueSendFailed);
                }
            }
        }

        [Fact] // the registration form ends on the service's home page with the new account
        public void BrowseToTheFormsEndSignsInWithTheGuide()
        {
            using (var phone = new SignedInPhone(_server))
            {
                phone.Do("menu 0", "tap pivotSetting[2]", "tap btnAddAccount", "tap loginPivot[1]", "tap btnEmail");
                phone.ShowUntil("page /View/WeiBoBrowserView.xaml");
                phone.Do("browse http://m.example/home.php?gsid=g&user=" + StubServerFixture.OtherName + "&nickname=b&uid=9", "tap loginPivot[0]");
                phone.ShowUntil("page /View/LoginPageView.xaml", "username: [" + StubServerFixture.OtherName + "]");
                phone.Do("type password " + StubServerFixture.OtherPassword, "appbar 0");
                phone.ShowUntil("page /View/UserGuideView.xaml");
            }
        }

        [Fact] // the official account, followed on the sign-in, is in no group
        public void AGroupOpensASecondTime()
        {
            string group = "g" + Guid.NewGuid().ToString("N").Substring(0, 6);
            using (var phone = StartTests.SignedIn(_server))
            {
                phone.Run("tap mainPivot[2]");
                phone.Run("appbar 2");
                phone.Run("type username " + group);
                phone.Run("tap btnSave");
                phone.ShowUntil("(" + group + ")");
                for (int i = 0; i < 2; i++)
                {
                    phone.Run("tap lls_contacts[0] " + group);
                    phone.ShowUntil("page /View/UserGroupView.xaml", "tbkGroupName: " + group);
                    phone.Run("back");
                }
            }
        }
    }
}
