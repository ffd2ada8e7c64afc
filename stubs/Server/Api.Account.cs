// Stands in for the service's servers: sign-in, activation, user info, profile edits,
// avatars, unread counts and captchas.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace StubServer
{
    public static partial class Api
    {
        public static IEnumerable<Route> Routes()
        {
            foreach (Route r in AccountRoutes()) yield return r;
            foreach (Route r in StatusRoutes()) yield return r;
            foreach (Route r in SocialRoutes()) yield return r;
            foreach (Route r in MessageRoutes()) yield return r;
            foreach (Route r in SquareRoutes()) yield return r;
            foreach (Route r in MiscRoutes()) yield return r;
            foreach (Route r in MapRoutes()) yield return r;
            foreach (Route r in ContactRoutes()) yield return r;
        }

        static Route R(string path, Access access, Func<Req, Reply> handle, string host = null)
        {
            return new Route { Path = path, Access = access, Handle = handle, Host = host };
        }

        static string NewKey() { return Guid.NewGuid().ToString("N"); }

        static IEnumerable<Route> AccountRoutes()
        {
            yield return R("/account/login", Access.Anyone, Login);
            yield return R("/account/activate", Access.User, Activate);
            yield return R("/account/verify_credentials", Access.OAuth, r => Out.Json(Out.U(r.Me, r, true)), Program.PubHost);
            yield return R("/users/show", Access.Square, ShowUser);
            yield return R("/users/update", Access.User, UpdateUser);
            yield return R("/account/avatar_upload", Access.User, UploadAvatar);
            yield return R("/remind/unread_count", Access.User, Unread);
            yield return R("/remind/set_count", Access.User, ResetCount);
            yield return R("/captcha/get", Access.Anyone, r => Out.Json(NewCaptcha(r)));
        }

        static Reply Login(Req r)
        {
            Reply bad = CheckCaptcha(r);
            if (bad != null) return bad;
            User u = Store.Users.Values.FirstOrDefault(x => string.Equals(x.Login, r["u"], StringComparison.OrdinalIgnoreCase));
            if (u == null) return Out.Error("20003", "user does not exist");
            // after a wrong password the account signs in only with a captcha answered
            if (u.NeedsCaptcha && !r.Has("cpt")) return Out.Error("20019", "enter the captcha", NewCaptcha(r));
            string password = RsaKey.Decrypt(r["p"]);
            if (password == null || password != u.Password)
            {
                u.NeedsCaptcha = true;
                return Out.Error("21302", "user name or password is wrong");
            }
            u.NeedsCaptcha = false;
            string gsid = NewKey(), token = NewKey();
            Store.Sessions[gsid] = u.Id;
            Store.Tokens[token] = u.Id;
            if (r.Has("i")) Store.LastByI[r["i"]] = u.Id;
            r.Me = u;
            return Out.Json(new JsonObject
            {
                ["uid"] = u.Id.ToString(CultureInfo.InvariantCulture),
                ["gsid"] = gsid,
                ["status"] = u.Activated ? "1" : "0",
                ["nick"] = u.Name,
                ["screen_name"] = u.Name,
                ["oauth_token"] = token,
                ["oauth_token_secret"] = NewKey(),
                ["user"] = Out.U(u, r)
            });
        }

        static Reply Activate(Req r)
        {
            Reply bad = CheckCaptcha(r);
            if (bad != null) return bad;
            string nick = r["nickname"];
            if (string.IsNullOrEmpty(nick)) return Out.Error("10016", "nickname is missing");
            User other = Store.ByName(nick);
            if (other != null && other.Id != r.Me.Id) return Out.Error("20010", "nickname is taken");
            r.Me.Name = nick;
            r.Me.Gender = r["gender"] == "1" ? "m" : r["gender"] == "2" ? "f" : r.Me.Gender;
            if (r.Has("province")) r.Me.Province = r["province"];
            if (r.Has("city")) r.Me.City = r["city"];
            if (r.Has("email")) r.Me.Email = r["email"];
            if (r.Has("birth")) r.Me.Birth = r["birth"];
            r.Me.Activated = true;
            return Out.Result(true);
        }

        static User Target(Req r)
        {
            return Store.FindUser(r["uid"], r["screen_name"]);
        }

        static Reply NoUser() { return Out.Error("20003", "user does not exist"); }

        static Reply ShowUser(Req r)
        {
            User u = Target(r);
            return u == null ? NoUser() : Out.Json(Out.U(u, r, true));
        }

        static Reply UpdateUser(Req r)
        {
            User me = r.Me;
            if (r.Has("screen_name") && r["screen_name"] != me.Name)
            {
                if (Store.ByName(r["screen_name"]) != null) return Out.Error("20010", "nickname is taken");
                me.Name = r["screen_name"];
            }
            if (r["description"] != null) me.Description = r["description"];
            if (r.Has("gender")) me.Gender = r["gender"];
            if (r.Has("province")) me.Province = r["province"];
            if (r.Has("city")) me.City = r["city"];
            if (r.Has("email")) me.Email = r["email"];
            if (r.Has("url")) me.Url = r["url"];
            if (r.Has("birthday")) me.Birth = r["birthday"];
            if (r.Files.TryGetValue("portrait", out UploadedFile f) && f.Data.Length > 0)
            {
                me.Avatar = f.Data;
                me.AvatarVersion++;
            }
            return Out.Json(Out.U(me, r));
        }

        static Reply UploadAvatar(Req r)
        {
            if (!r.Files.TryGetValue("image", out UploadedFile f) || f.Data.Length == 0) return Out.Error("10016", "image is missing");
            r.Me.Avatar = f.Data;
            r.Me.AvatarVersion++;
            return Out.Json(Out.U(r.Me, r));
        }

        static readonly string[] unreadKeys = { "status", "follower", "dm", "mention_status", "mention_cmt", "cmt", "notice" };

        static Reply Unread(Req r)
        {
            var o = new JsonObject();
            foreach (string k in unreadKeys) o[k] = r.Me.Count(k);
            return Out.Json(o);
        }

        static Reply ResetCount(Req r)
        {
            string type = r["type"];
            if (!unreadKeys.Contains(type)) return Out.Error("10008", "type is wrong");
            r.Me.Unread[type] = Math.Max(0, r.Int("value", 0));
            if (type == "notice")
                foreach (Notice n in Store.Notices.Where(n => n.ToUid == r.Me.Id)) n.Read = true;
            return Out.Result(true);
        }

        /// <summary>A captcha whose question is a small sum; the code is its result.</summary>
        static JsonObject NewCaptcha(Req r)
        {
            var rnd = new Random();
            int a = rnd.Next(1, 10), b = rnd.Next(1, 10);
            var c = new Captcha { Cpt = NewKey(), Question = a + " + " + b + " = ?", Answer = (a + b).ToString(CultureInfo.InvariantCulture), Entry = "cyne" };
            Store.Captchas[c.Cpt] = c;
            return new JsonObject { ["cpt"] = c.Cpt, ["pic"] = r.Base + "/cap?c=" + c.Cpt, ["q"] = c.Question, ["entry"] = c.Entry };
        }

        /// <summary>A request that carries cpt must answer that captcha; a wrong answer gets a new one.</summary>
        static Reply CheckCaptcha(Req r)
        {
            if (!r.Has("cpt")) return null;
            if (Store.Captchas.TryGetValue(r["cpt"], out Captcha c))
            {
                Store.Captchas.Remove(c.Cpt);
                if (string.Equals((r["code"] ?? "").Trim(), c.Answer, StringComparison.OrdinalIgnoreCase)) return null;
            }
            return Out.Error("20019", "captcha is wrong", NewCaptcha(r));
        }
    }
}
