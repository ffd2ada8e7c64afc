// Stands in for the service's servers: an ASP.NET Core minimal app that answers every request
// the client sends, with its data in memory.
//   dotnet Server.dll --urls http://127.0.0.1:PORT --user NAME:PASSWORD [--user ...] [--new-user NAME:PASSWORD]
//                     [--mobile NAME:NUMBER ...] [--delay PATH:MS ...]
// --user seeds an account that signs in with that password; --new-user one that must still be
// activated. The API answers under any path prefix (the app's server_uri is http://127.0.0.1:PORT/2/);
// the fixed plain-HTTP hosts (emoticons, mobile-binding check, push, message attachments, short
// links, the static map) arrive through the proxy setting as absolute-form requests and are routed
// by Host and path.
// --mobile gives a seeded account a bound mobile number (the address book finds it by that number).
// --delay answers requests whose path holds PATH MS milliseconds late (a slow network); one the
// client drops meanwhile is not carried out.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace StubServer
{
    public enum Access { Anyone, Square, User, OAuth }

    public class Route
    {
        public string Host;      // null: any host
        public string Path;      // matched against the end of the request path (extension .json/.xml dropped)
        public Access Access;
        public Func<Req, Reply> Handle;
    }

    public static class Program
    {
        public const string PubHost = "api.t.jalvabex.com.cn";
        public const string V3Host = "api.talnenex.cn";
        public const string PushHost = "api.talnenex.com";
        public const string WeipanHost = "file.api.talnenex.com";

        static List<Route> routes;
        static readonly Dictionary<string, int> delays = new Dictionary<string, int>();

        public static void Main(string[] args)
        {
            var rest = new List<string>();
            var mobiles = new List<string>();
            for (int k = 0; k < args.Length; k++)
            {
                if ((args[k] == "--user" || args[k] == "--new-user") && k + 1 < args.Length)
                {
                    string spec = args[++k];
                    int colon = spec.IndexOf(':');
                    if (colon <= 0) throw new ArgumentException("expected NAME:PASSWORD, got " + spec);
                    Store.AddUser(spec.Substring(0, colon), spec.Substring(colon + 1), args[k - 1] == "--user");
                }
                else if (args[k] == "--mobile" && k + 1 < args.Length) mobiles.Add(args[++k]);
                else if (args[k] == "--delay" && k + 1 < args.Length) delays[args[++k].Split(':')[0]] = int.Parse(args[k].Split(':')[1]);
                else rest.Add(args[k]);
            }
            foreach (string spec in mobiles)
            {
                int colon = spec.IndexOf(':');
                User u = colon > 0 ? Store.ByName(spec.Substring(0, colon)) : null;
                if (u == null) throw new ArgumentException("expected NAME:NUMBER of a seeded user, got " + spec);
                u.Mobile = spec.Substring(colon + 1);
            }
            Store.Seed();
            foreach (User u in Store.Users.Values.ToList())
                if (u.Id != Store.OfficialUid)
                    Store.Notify(u.Id, Store.OfficialUid, Store.OfficialAppKey62, "CyneRel", "welcome, " + u.Name);

            routes = Api.Routes().OrderByDescending(r => r.Path.Length).ToList();
            var builder = WebApplication.CreateBuilder(rest.ToArray());
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var app = builder.Build();
            app.Run(Handle);
            app.Run();
        }

        static async Task Handle(HttpContext ctx)
        {
            Req r = await Req.Read(ctx);
            foreach (var d in delays)
                if (r.Path.Contains(d.Key))
                    try { await Task.Delay(d.Value, ctx.RequestAborted); } catch (OperationCanceledException) { return; }
            Reply reply;
            try
            {
                lock (Store.Gate) reply = Dispatch(r);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(r.Method + " " + r.Host + r.Path + ": " + e);
                reply = Out.Error("10001", "system error");
            }
            ctx.Response.StatusCode = reply.Status;
            ctx.Response.Headers["Cache-Control"] = "no-cache";
            if (reply.Location != null) ctx.Response.Headers["Location"] = reply.Location;
            ctx.Response.ContentType = reply.ContentType;
            ctx.Response.ContentLength = reply.Body.Length;
            await ctx.Response.Body.WriteAsync(reply.Body, 0, reply.Body.Length);
        }

        static Reply Dispatch(Req r)
        {
            string path = r.Path.TrimEnd('/');
            if (path.EndsWith(".json", StringComparison.OrdinalIgnoreCase)) path = path.Substring(0, path.Length - 5);
            else if (path.EndsWith(".xml", StringComparison.OrdinalIgnoreCase)) path = path.Substring(0, path.Length - 4);
            // The emoticon, push and file hosts answer only their own paths; the API (and its plain-HTTP
            // fallback host) answers everything else.
            bool fixedHost = r.Host == PubHost || r.Host == PushHost || r.Host == WeipanHost;
            Reply media = fixedHost ? null : Media.Serve(r, path);
            if (media != null) return media;
            foreach (Route route in routes)
            {
                if (route.Host != null ? route.Host != r.Host : fixedHost) continue;
                if (!(path.EndsWith(route.Path, StringComparison.Ordinal) && (path.Length == route.Path.Length || route.Path[0] == '/'))) continue;
                switch (route.Access)
                {
                    case Access.Square:
                        r.Me = r.ResolveSession();
                        break;
                    case Access.User:
                        r.Me = r.ResolveSession();
                        if (r.Me == null) return Out.Error("21301", "auth failed");
                        break;
                    case Access.OAuth:
                        string token = r.OAuthToken();
                        if (string.IsNullOrEmpty(token) || !Store.Tokens.TryGetValue(token, out long uid)) return Out.Error("21301", "auth failed");
                        r.Me = Store.Users[uid];
                        break;
                }
                return route.Handle(r);
            }
            return new Reply { Status = 404, ContentType = "text/plain", Body = System.Text.Encoding.UTF8.GetBytes("not found: " + r.Host + r.Path) };
        }
    }
}
