using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using NetDefine;
using StubServer;
using TalbeVo;
using TalbeVo.Model.JObjectDefine;
using Utils;
using Xunit;

namespace CyneRel.Tests.Engine
{
    /// <summary>
    /// Starts stubs/Server (its built Server.dll) on a free loopback port with one seeded user, points
    /// the app's server_uri at it and the process proxy (the fixed plain-HTTP hosts) at it too, and
    /// hands the engine the server's public RSA key. Tests that use it join the "StubServer" collection.
    /// </summary>
    public sealed class StubServerFixture : IDisposable
    {
        public const string UserName = "alice";
        public const string Password = "alice-pw";
        public const string OtherName = "bob"; // a second account, e.g. a follower of the first
        public const string OtherPassword = "bob-pw";

        private readonly Process _server;

        public StubServerFixture()
        {
            Port = FreePort();
            // Uses the dotnet host running the tests when DOTNET_HOST_PATH is set, otherwise
            // "dotnet" from PATH.
            var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            // ArgumentList quotes each argument on its own. Each --user seeds one account as
            // name:password.
            foreach (string arg in new[] { Path.Combine(AppContext.BaseDirectory, "Server.dll"), "--urls", BaseUrl, "--user", UserName + ":" + Password, "--user", OtherName + ":" + OtherPassword })
                start.ArgumentList.Add(arg);
            _server = Process.Start(start);
            // Standard output is read and dropped so the child cannot block on a full pipe.
            // Standard error is echoed with a prefix.
            _server.OutputDataReceived += (s, e) => { };
            _server.ErrorDataReceived += (s, e) => { if (e.Data != null) Console.Error.WriteLine("[server] " + e.Data); };
            _server.BeginOutputReadLine();
            _server.BeginErrorReadLine();
            // The engine is configured only once the port accepts connections, so the first test's
            // request finds the server up.
            WaitUntilListening();

            ServiceData.AppKey = "YOUR_APP_KEY";
            ServiceData.AppSecret = "YOUR_APP_SECRET";
            ServiceData.MD5Key = "YOUR_MD5_KEY";
            ServiceData.ClientName = "YOUR_CLIENT_NAME";
            ServiceData.RsaN = RsaKey.PublicN;
            ServiceData.RsaE = RsaKey.PublicE;
            // EngineRequestTests restores exactly this value after pointing server_uri elsewhere.
            PersistData.AddOrUpdateValue("server_uri", ServerUri);
            UseProxy(BaseUrl);
        }

        public int Port { get; private set; }
        public string BaseUrl { get { return "http://127.0.0.1:" + Port; } }
        public string ServerUri { get { return BaseUrl + "/2/"; } }

        /// <summary>Sends the fixed hosts through the given proxy; loopback addresses go direct.</summary>
        public static void UseProxy(string proxyUrl)
        {
            // Replaces the process-wide default proxy for every HttpClient created afterwards. A
            // test that changes it must restore BaseUrl.
            HttpClient.DefaultProxy = new WebProxy(proxyUrl) { BypassProxyOnLocal = true };
        }

        /// <summary>Signs the seeded user in through the engine and makes it DataMgr's current account.</summary>
        public JInnerUser SignIn()
        {
            var reply = Call(ServiceType.eInnerLogSrv, new InnerLogin { _userName = UserName, _passWord = Password }, DataType.InnerLogDataType);
            var user = Assert.IsType<JInnerUser>(reply.Response);
            // LID is the name that SwitchUser and DeleteJsonUser go by, so it is set before
            // saving.
            user.LID = UserName;
            DataMgr.Instance.SaveJsonLoginUser(user, false);
            return user;
        }

        public static Reply Call(ServiceType type, CmdBase arg, DataType dataType = DataType.JSON)
        {
            // Continuations run off the engine's callback thread. TrySetResult keeps the first
            // reply and ignores any later callback.
            var done = new TaskCompletionSource<Reply>(TaskCreationOptions.RunContinuationsAsynchronously);
            // A new engine for each call keeps the callbacks of different calls apart.
            var engine = new NetEngine { insideCallBack = (t, ok, response, state) => done.TrySetResult(new Reply { Success = ok, Response = response }) };
            engine.NetRequest(type, arg, dataType);
            return Wait(done.Task);
        }

        public static Reply Call<T>(ServiceType type, CmdBase arg)
        {
            var done = new TaskCompletionSource<Reply>(TaskCreationOptions.RunContinuationsAsynchronously);
            var engine = new NetEngine { insideCallBack = (t, ok, response, state) => done.TrySetResult(new Reply { Success = ok, Response = response }) };
            engine.NetRequest<T>(type, arg);
            return Wait(done.Task);
        }

        private static Reply Wait(Task<Reply> task)
        {
            // A missing callback fails the test after 20 s instead of hanging the run.
            Assert.True(task.Wait(TimeSpan.FromSeconds(20)), "the engine did not call back");
            return task.Result;
        }

        public class Reply
        {
            public bool Success;
            public object Response;
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            // The OS picks the port, and the listener is stopped at once so the server can bind
            // it.
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private void WaitUntilListening()
        {
            var deadline = DateTime.UtcNow.AddSeconds(30);
            // Gives up early if the server process has exited. The loop then ends in the exception
            // below.
            while (DateTime.UtcNow < deadline && !_server.HasExited)
            {
                try
                {
                    using (var client = new TcpClient())
                    {
                        client.Connect(IPAddress.Loopback, Port);
                        return;
                    }
                }
                catch (SocketException)
                {
                    // Connecting is refused until the server binds, so it retries every 100 ms for
                    // up to 30 s.
                    Thread.Sleep(100);
                }
            }
            throw new InvalidOperationException("stubs/Server did not start on port " + Port);
        }

        public void Dispose()
        {
            if (!_server.HasExited)
                _server.Kill(true);
            _server.Dispose();
        }
    }

    /// <summary>
    /// Test classes in one xUnit collection share this fixture and run one at a time. That matters
    /// because the proxy, server_uri and DataMgr are global.
    /// </summary>
    [CollectionDefinition("StubServer")]
    public class StubServerCollection : ICollectionFixture<StubServerFixture>
    {
    }
}
