using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace CyneRel.Tests.Engine
{
    /// <summary>
    /// Answers one HTTP request on a free loopback port with a fixed JSON body (and status) and keeps the request
    /// line and headers, so a test can read exactly what the engine sent.
    /// </summary>
    public sealed class OneRequestListener : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly Task<string> _head;

        public OneRequestListener(string body, string status = "200 OK")
        {
            _listener.Start();
            _head = Task.Run(async () =>
            {
                using (var client = await _listener.AcceptTcpClientAsync())
                using (var stream = client.GetStream())
                {
                    var head = new StringBuilder();
                    var buffer = new byte[8192];
                    while (!head.ToString().Contains("\r\n\r\n"))
                    {
                        int n = await stream.ReadAsync(buffer, 0, buffer.Length);
                        if (n == 0) break;
                        head.Append(Encoding.UTF8.GetString(buffer, 0, n));
                    }
                    byte[] bytes = Encoding.UTF8.GetBytes(body);
                    byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: application/json\r\nConnection: close\r\nContent-Length: " + bytes.Length + "\r\n\r\n");
                    await stream.WriteAsync(reply, 0, reply.Length);
                    await stream.WriteAsync(bytes, 0, bytes.Length);
                    return head.ToString();
                }
            });
        }

        public string Url { get { return "http://127.0.0.1:" + ((IPEndPoint)_listener.LocalEndpoint).Port; } }

        /// <summary>The request target of the request line (absolute when it came through the proxy).</summary>
        public Uri Target
        {
            get
            {
                string line = Head.Substring(0, Head.IndexOf("\r\n"));
                string target = line.Split(' ')[1];
                return target.StartsWith("/") ? new Uri(Url + target) : new Uri(target);
            }
        }

        public string Method { get { return Head.Substring(0, Head.IndexOf(' ')); } }

        public string Header(string name)
        {
            foreach (string line in Head.Split("\r\n"))
                if (line.StartsWith(name + ":", StringComparison.OrdinalIgnoreCase))
                    return line.Substring(name.Length + 1).Trim();
            return null;
        }

        private string Head
        {
            get
            {
                if (!_head.Wait(TimeSpan.FromSeconds(20)))
                    throw new TimeoutException("no request arrived");
                return _head.Result;
            }
        }

        public void Dispose()
        {
            _listener.Stop();
        }
    }
}
