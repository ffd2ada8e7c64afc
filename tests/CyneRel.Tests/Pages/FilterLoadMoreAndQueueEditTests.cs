using System;
using System.Linq;
using CyneRel.Tests.Engine;
using CyneRel.ViewModel;
using Languages;
using NetDefine;
using PhoneHost;
using TalbeVo.Model.JObjectDefine;
using Xunit;

namespace CyneRel.Tests.Pages
{
    /// <summary>The follower filter, load more
    /// after a filter, and editing a queued post while it is sent.</summary>
    [Collection("StubServer")]
    public class FilterLoadMoreAndQueueEditTests
    {
        private readonly StubServerFixture _server;

        public FilterLoadMoreAndQueueEditTests(StubServerFixture server)
        {
            _server = server;
        }

        [Fact] // the filter reads each follower's spelling, set once the rows are in
        public void TypingANameFiltersTheFollowers()
        {
            // Bob signs in through the engine and follows alice with his gsid, so alice has bob as
            // a follower.
            var bob = Assert.IsType<JInnerUser>(StubServerFixture.Call(ServiceType.eInnerLogSrv, new InnerLogin { _userName = StubServerFixture.OtherName, _passWord = StubServerFixture.OtherPassword }, DataType.InnerLogDataType).Response);
            using (var phone = new SignedInPhone(_server))
            using (var http = new System.Net.Http.HttpClient())
            {
                http.PostAsync(_server.ServerUri + "friendships/create", new System.Net.Http.FormUrlEncodedContent(new[] { new System.Collections.Generic.KeyValuePair<string, string>("gsid", bob.Gsid), new System.Collections.Generic.KeyValuePair<string, string>("uid", phone.User.Uid) })).Wait();
                // Three rounds make sure that reopening the chat user page filters the same way
                // each time. No error may pile up across them.
                for (int i = 0; i < 3; i++)
                {
                    phone.Do("tap mainPivot[1]", "tap btnMessages");
                    phone.ShowUntil("page /View/Message/ContactUserView.xaml");
                    phone.Do("appbar 1");
                    phone.ShowUntil("page /View/SelectChatUserView.xaml", "lbxFollowers[0] (bob)");
                    // "car" matches no follower, so the list should empty and show the no-record
                    // text.
                    phone.Do("type tbxKeyword car");
                    Assert.DoesNotContain("lbxFollowers[0]", phone.ShowUntil("tbk_noRecord: " + TalnenexLanguages.NoRecord));
                    phone.Do("back", "back");
                }
                Assert.Equal("", phone.Errors);
            }
        }

        [Fact] // a full page after the short picture list loads more again
        public void AllAfterThePictureFilterLoadsMore()
        {
            using (var phone = new SignedInPhone(_server))
            {
                // 21 posts give the home timeline a More row.
                for (int i = 0; i < 21; i++) phone.Post("filler " + Guid.NewGuid().ToString("N").Substring(0, 6));
                phone.Do("appbar 0");
                phone.ShowUntil("| More");
                foreach (string filter in new[] { TalnenexLanguages.Talnenex_Pic, TalnenexLanguages.All })
                {
                    // The filter row is found by its label, not a fixed index. After appbar 0
                    // refreshes, the toast marks the reload as done.
                    string row = phone.Do("appbar 1", "show").Split('\n').Select(l => l.Trim()).First(l => l.StartsWith("selectorLeft[") && l.EndsWith("] " + filter));
                    phone.Do("tap " + row.Split(' ')[0], "appbar 0");
                    phone.ShowUntil("toast: ");
                }
                // Example: a last line "lbxStatus[20] ... | More" gives 20, and the tap must bring
                // a row lbxStatus[21].
                string more = phone.ShowUntil("| More").Split('\n').Last(l => l.Contains("| More")).Trim();
                int last = int.Parse(more.Substring("lbxStatus[".Length, more.IndexOf(']') - "lbxStatus[".Length));
                phone.Do("tap lbxStatus[" + last + "] More");
                phone.ShowUntil("lbxStatus[" + (last + 1) + "]");
            }
        }

        [Fact] // the edited text is what the server gets, over a slow reply
        public void EditingAPostBeingSentSendsTheEditedText()
        {
            int port = StubServerFixture.FreePort();
            // The server delays statuses/update by 4000 ms, so the post stays in the queue long
            // enough to be edited.
            var start = new System.Diagnostics.ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet") { UseShellExecute = false, RedirectStandardOutput = true };
            foreach (string arg in new[] { System.IO.Path.Combine(AppContext.BaseDirectory, "Server.dll"), "--urls", "http://127.0.0.1:" + port, "--user", "alice:alice-pw", "--delay", "statuses/update:4000" })
                start.ArgumentList.Add(arg);
            string api = "http://127.0.0.1:" + port + "/2/";
            using (var server = System.Diagnostics.Process.Start(start))
            using (var http = new System.Net.Http.HttpClient())
            {
                try
                {
                    using (var phone = StartTests.SignedIn(new PhoneSession(api)))
                    {
                        // Posts "old words", opens the queue with menu 4, edits the queued item
                        // and sends it again.
                        foreach (string c in new[] { "appbar 2", "type tbxStatus old words", "appbar 0", "menu 4", "tap lbxQueue[0] Edit", "type tbxStatus new words", "appbar 0" }) phone.Run(c);
                        // Waits up to 50 × 200 ms = 10 s for the queue to empty.
                        for (int i = 0; i < 50 && phone.Run("show").Contains("lbxQueue[0]"); i++) System.Threading.Thread.Sleep(200);
                        Assert.DoesNotContain("lbxQueue[0]", phone.Run("show"));
                        // The public timeline must hold only the edited text, never the first one.
                        string posts = http.GetStringAsync(api + "statuses/public_timeline.json").Result;
                        Assert.Contains("new words", posts);
                        Assert.DoesNotContain("old words", posts);
                    }
                }
                finally
                {
                    server.Kill();
                }
            }
        }
    }
}
