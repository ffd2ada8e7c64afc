using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using CyneRel.Tests.Engine;
using Xunit;

namespace CyneRel.Tests.Pages
{
    /// <summary>Find friends from the phone's address book, on a server of its own
    /// where alice and bob have bound mobiles, from a phone whose address book holds bob and a number of nobody.</summary>
    public class AddressbookTests
    {
        [Fact]
        public void AddressBookListsBobToFollowAndInvitesTheOtherNumber()
        {
            // The test runs its own server process on a free port, seeded with alice and bob and
            // their mobiles, so the shared stub server's accounts are left alone.
            int port = StubServerFixture.FreePort();
            string baseUrl = "http://127.0.0.1:" + port;
            // DOTNET_HOST_PATH is used when set, else "dotnet" from the PATH. ArgumentList passes
            // each entry as one argument with no quoting.
            var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet") { UseShellExecute = false };
            foreach (string arg in new[] { Path.Combine(AppContext.BaseDirectory, "Server.dll"), "--urls", baseUrl, "--user", "alice:alice-pw",
                "--user", "bob:bob-pw", "--mobile", "alice:13911112222", "--mobile", "bob:13733334444" })
                start.ArgumentList.Add(arg);
            using (var server = Process.Start(start))
            {
                try
                {
                    // Polls every 100 ms until the port accepts a TCP connection. The assert fails
                    // the test once 30 s have passed without one.
                    for (var end = DateTime.UtcNow.AddSeconds(30); ; Thread.Sleep(100))
                    {
                        try { using (var c = new TcpClient()) c.Connect(IPAddress.Loopback, port); break; }
                        catch (SocketException) { Assert.True(DateTime.UtcNow < end, "the server did not start"); }
                    }
                    // "137 3333 4444" is bob's bound mobile with spaces in it, so he should be
                    // matched and offered a follow. Dora's number is bound to nobody, so she gets
                    // an invite.
                    using (var phone = StartTests.SignedIn(new PhoneSession(baseUrl + "/2/", "--contact", "Bobby:137 3333 4444", "--contact", "Dora:13655556666")))
                    {
                        phone.Run("tap mainPivot[2]");
                        phone.Run("appbar 1");
                        phone.ShowUntil("page /View/AddressbookView.xaml", "lbxNotification[0] bob | (Bobby) | (Add follow)", "lbxNotification[1] Dora | (Invite)");
                        phone.Run("tap lbxNotification[0] Add follow");
                        // The follow reaches the server after the tap returns, so alice's friends
                        // list is polled every 200 ms for up to 20 s.
                        using (var http = new HttpClient())
                            for (var end = DateTime.UtcNow.AddSeconds(20); !http.GetStringAsync(baseUrl + "/2/friendships/friends?screen_name=alice").Result.Contains("\"bob\""); Thread.Sleep(200))
                                Assert.True(DateTime.UtcNow < end, "alice never followed bob on the server");
                        Assert.Contains("SmsComposeTask To=13655556666", phone.Run("tap lbxNotification[1] Invite"));
                    }
                }
                finally
                {
                    // Kill(true) ends the whole process tree. It sits in finally so the server
                    // never outlives a failed test.
                    server.Kill(true);
                }
            }
        }
    }
}
