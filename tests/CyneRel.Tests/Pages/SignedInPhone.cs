using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using CyneRel.Tests.Engine;
using PhoneHost;
using TalbeVo.Model.JObjectDefine;
using Utils;

namespace CyneRel.Tests.Pages
{
    /// <summary>
    /// The app in this process as PhoneHost runs it, started with the seeded account already signed in
    /// (past the first-start wizard), so a test goes straight to the page of its job. Tests using it
    /// join the "StubServer" collection, which runs them one at a time.
    /// </summary>
    internal sealed class SignedInPhone : IDisposable
    {
        public readonly Host Host;
        public readonly JInnerUser User;
        private readonly StubServerFixture _server;
        private static Thread _worker;

        /// <summary>startUri: the app starts there (PhoneHost's --start), else at the manifest's start page.</summary>
        public SignedInPhone(StubServerFixture server, string startUri = null)
        {
            _server = server;
            // only the seeded account on the phone: other tests of this process leave accounts made by hand
            var saved = TalbeVo.DataMgr.Instance.GetJsonAccounts();
            if (saved != null) foreach (var u in saved.Users.ToList()) TalbeVo.DataMgr.Instance.DeleteJsonUser(u.InnerUser.LID);
            User = server.SignIn();
            PersistData.AddOrUpdateValue("IsFirstTimeStartUp", false);
            PersistData.AddOrUpdateValue("MaxLoginCount", -1); // the rate prompt: "never"
            // a fresh phone per test: an empty address book database is opened for the account (as after a sign-in),
            // and the locator caches the first app's view models in a static
            CyneRel.Model.UserAccount.CurrentUser = User;
            using (var book = new NetDefine.AddessBookDataContext("Data Source=isostore:/" + User.Uid + NetDefine.AddessBookDataContext.DBName))
                if (book.DatabaseExists()) book.DeleteDatabase(); // a fresh phone has no address book yet
            CyneRel.Service.AddressBookService.Clear();
            typeof(CyneRel.ViewModelLocator).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            // and a send queue that runs again (the last app's quit stopped it; a phone starts a new process)
            typeof(CyneRel.Service.RequestQueue).GetField("isStopped", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
            // pages of the apps that ran before still listen on the static messenger
            ((System.Collections.IList)typeof(JalvabexUI.Messaging.Messenger).GetField("_registrations", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(JalvabexUI.Messaging.Messenger.Default)).Clear();
            // the verified-request worker stops on the first app's exit or waits on the last app's reply, and an
            // address book request cut off by a quit stays "requesting"
            const System.Reflection.BindingFlags S = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static;
            var verify = typeof(CyneRel.Service.VerifyRequestService);
            verify.GetField("_exiting", S).SetValue(null, false);
            if (!((Thread)verify.GetField("_thread", S).GetValue(null)).IsAlive && (_worker == null || !_worker.IsAlive))
            {
                _worker = new Thread(() => verify.GetMethod("WorkerThreadProc", S).Invoke(null, new object[] { null })) { IsBackground = true };
                _worker.Start();
            }
            object queue = verify.GetField("_syncQueue", S).GetValue(null);
            lock (queue) Monitor.PulseAll(queue);
            typeof(CyneRel.Service.AddressBookService).GetField("isRequesting", S).SetValue(null, false);
            // the group list's waiting caller is the last app's (its edit-group dialog would open on the next download)
            typeof(CyneRel.Service.GroupService).GetField("groupList", S).SetValue(null, null);
            Host = Host.Start(server.ServerUri, startUri);
            Host.App.UnhandledException += (s, e) => { lock (_errors) _errors.Add(e.ExceptionObject.ToString()); };
        }

        private readonly System.Collections.Generic.List<string> _errors = new System.Collections.Generic.List<string>();

        /// <summary>The exceptions the app did not handle so far (its crash handler goes to the home page).</summary>
        public string Errors { get { lock (_errors) return string.Join("\n", _errors); } }

        /// <summary>Runs PhoneHost commands; returns what they printed. A command PhoneHost could not do (it printed "error: ...") fails the test.</summary>
        public string Do(params string[] commands)
        {
            return string.Concat(commands.Select(c =>
            {
                string output = Host.Execute(c);
                if (output.StartsWith("error:")) throw new Xunit.Sdk.XunitException(c + ": " + output + Host.Execute("show") + Errors);
                return output;
            }));
        }

        /// <summary>Shows the screen until it holds every text (network replies take a moment), at most 20 s.</summary>
        public string ShowUntil(params string[] texts)
        {
            var end = DateTime.UtcNow.AddSeconds(20);
            string seen = "";
            while (true)
            {
                string screen = Host.Execute("show");
                seen += screen;
                if (texts.All(t => seen.Contains(t))) return screen;
                if (DateTime.UtcNow > end) throw new Xunit.Sdk.XunitException("the screen never showed all of [" + string.Join(", ", texts) + "]:\n" + seen + Errors);
                Thread.Sleep(200);
            }
        }

        /// <summary>Waits until the condition (read on the UI thread) holds.</summary>
        public void Until(Func<bool> condition, string what)
        {
            if (!Host.WaitUntil(condition, 20000)) throw new Xunit.Sdk.XunitException("never: " + what + "\n" + Host.Execute("show") + Errors);
        }

        /// <summary>What the server answers the signed-in account for a GET (path under /2/).</summary>
        public string Get(string pathAndQuery)
        {
            using (var http = new HttpClient())
                return http.GetStringAsync(_server.ServerUri + pathAndQuery + (pathAndQuery.Contains("?") ? "&" : "?") + "gsid=" + User.Gsid).Result;
        }

        /// <summary>A form POST to the server as the signed-in account (path under /2/); returns the answer.</summary>
        public string PostForm(string path, params string[] nameValues)
        {
            var form = new System.Collections.Generic.Dictionary<string, string> { { "gsid", User.Gsid } };
            for (int i = 0; i + 1 < nameValues.Length; i += 2) form[nameValues[i]] = nameValues[i + 1];
            using (var http = new HttpClient())
            {
                var reply = http.PostAsync(_server.ServerUri + path, new FormUrlEncodedContent(form)).Result;
                string body = reply.Content.ReadAsStringAsync().Result;
                if (!reply.IsSuccessStatusCode) throw new InvalidOperationException(path + ": " + body);
                return body;
            }
        }

        public void Post(string text)
        {
            PostForm("statuses/update", "status", text);
        }

        /// <summary>Taps the app bar menu item showing the text (items come and go with the page's state).</summary>
        public void Menu(string text)
        {
            var line = Host.Execute("show").Split('\n').First(l => l.StartsWith("menu ") && l.EndsWith(": " + text));
            Do(line.Substring(0, line.IndexOf(':')));
        }

        public void Dispose()
        {
            // dialogs live in the phone's popup layer, which outlives the app in this process
            PhoneHost.Host.UI.Invoke(() => { foreach (var p in System.Windows.Controls.Primitives.Popup.OpenPopups.ToList()) p.IsOpen = false; });
            Host.Quit();
        }
    }
}
