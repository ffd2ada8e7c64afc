using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace CyneRel.Tests.Pages
{
    /// <summary>
    /// The app as a user has it: stubs/PhoneHost (its built PhoneHost.dll) in a process of its own on a
    /// fresh phone (its own isolated storage), pointed at a server. Commands go in as PhoneHost reads
    /// them; each call returns what PhoneHost printed until it waited again.
    /// </summary>
    public sealed class PhoneSession : IDisposable
    {
        private readonly Process _host;
        private readonly string _store;
        private readonly StringBuilder _out = new StringBuilder();
        private volatile bool _exited;

        public PhoneSession(string serverUri, params string[] options) : this(null, serverUri, options)
        {
        }

        /// <summary>The phone whose storage is given started again (null: a fresh phone).</summary>
        public PhoneSession(string store, string serverUri, string[] options)
        {
            _store = store ?? Path.Combine(Path.GetTempPath(), "cynerel-phone-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_store);
            var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true
            };
            foreach (string arg in new[] { Path.Combine(AppContext.BaseDirectory, "PhoneHost.dll"), "--server", serverUri }.Concat(options))
                start.ArgumentList.Add(arg);
            start.Environment["XDG_DATA_HOME"] = _store;
            _host = Process.Start(start);
            _host.ErrorDataReceived += (s, e) => { if (e.Data != null) Console.Error.WriteLine("[phone] " + e.Data); };
            _host.BeginErrorReadLine();
            new Thread(ReadOutput) { IsBackground = true }.Start();
            Output = Prompt();
        }

        /// <summary>The phone's storage (XDG_DATA_HOME), for the same phone started again.</summary>
        public string Store { get { return _store; } }

        /// <summary>What the last command printed.</summary>
        public string Output { get; private set; }

        /// <summary>Runs a command; a command PhoneHost could not do (it printed "error: ...") fails the test.</summary>
        public string Run(string command)
        {
            if (_exited) throw new Xunit.Sdk.XunitException(command + ": PhoneHost has exited:\n" + Output);
            _host.StandardInput.WriteLine(command);
            Output = Prompt();
            if (Output.StartsWith("error:")) throw new Xunit.Sdk.XunitException(command + ": " + Output);
            return Output;
        }

        /// <summary>Shows the screen until it holds every text given (network replies take a moment), at most 30 s.</summary>
        public string ShowUntil(params string[] texts)
        {
            var end = DateTime.UtcNow.AddSeconds(30);
            string screen = "";
            while (DateTime.UtcNow < end)
            {
                screen += Run("show");
                if (Array.TrueForAll(texts, t => screen.Contains(t))) return screen;
                Thread.Sleep(300);
            }
            throw new Xunit.Sdk.XunitException("the screen never showed all of [" + string.Join(", ", texts) + "]:\n" + screen);
        }

        private void ReadOutput()
        {
            var buffer = new char[4096];
            int n;
            while ((n = _host.StandardOutput.Read(buffer, 0, buffer.Length)) > 0)
                lock (_out) { _out.Append(buffer, 0, n); Monitor.PulseAll(_out); }
            lock (_out) { _exited = true; _out.Append("\n(exited)\n> "); Monitor.PulseAll(_out); } // a prompt, so a wait ends at once
        }

        private string Prompt()
        {
            var end = DateTime.UtcNow.AddSeconds(60);
            lock (_out)
            {
                while (true)
                {
                    string s = _out.ToString();
                    if (s == "> " || s.EndsWith("\n> "))
                    {
                        _out.Clear();
                        return s.Substring(0, s.Length - 2);
                    }
                    int left = (int)(end - DateTime.UtcNow).TotalMilliseconds;
                    if (left <= 0) throw new TimeoutException("PhoneHost did not wait for a command:\n" + s);
                    Monitor.Wait(_out, left);
                }
            }
        }

        public void Dispose()
        {
            try
            {
                if (!_exited && !_host.HasExited)
                {
                    _host.StandardInput.WriteLine("quit");
                    if (!_host.WaitForExit(5000)) _host.Kill(true);
                }
            }
            finally
            {
                _host.Dispose();
                try { Directory.Delete(_store, true); } catch (IOException) { }
            }
        }
    }
}
