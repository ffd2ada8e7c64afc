// Stands in for the service's servers: emoticons, the mobile-binding check, push registration,
// client logs, spam reports, app notifications, short links, addresses and the square's app list.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace StubServer
{
    public static partial class Api
    {
        /// <summary>Emoticons: phrase, image name, category, hot.</summary>
        public static readonly List<Tuple<string, string, string, bool>> Emotions = new List<Tuple<string, string, string, bool>>
        {
            Tuple.Create("[smile]", "smile", "", true),
            Tuple.Create("[laugh]", "laugh", "", true),
            Tuple.Create("[cry]", "cry", "", false),
            Tuple.Create("[heart]", "heart", "", false),
            Tuple.Create("[bear]", "bear", "animals", false),
        };

        static IEnumerable<Route> MiscRoutes()
        {
            yield return R("/emotions", Access.Anyone, EmotionList, Program.PubHost);
            yield return R("/interface/f/ttt/v3/mobilebind.php", Access.User, MobileBind, Program.V3Host);
            yield return R("/push/register", Access.Anyone, PushRegister);
            yield return R("/push/switch_user_v3", Access.Anyone, PushSwitchUser);
            yield return R("/push/modify_v3", Access.Anyone, PushModify);
            yield return R("/push/check_v3", Access.Anyone, r => Out.Result(Store.Push.ContainsKey(r["gdid"] ?? "")));
            yield return R("/proxy/push/wp7/install", Access.OAuth, r => Out.Xml("<result>true</result>"), Program.PushHost);
            yield return R("/proxy/push/wp7/change", Access.OAuth, r => Out.Xml("<result>true</result>"), Program.PushHost);
            yield return R("/proxy/push/wp7/check", Access.OAuth, r => Out.Xml("<result>true</result>"), Program.PushHost);
            yield return R("/client/addlog", Access.Square, AddLog);
            yield return R("/client/event", Access.Square, r => { Store.Logs.Add("event " + r["i"]); return Out.Result(true); });
            yield return R("/client/squared", Access.Square, Squared);
            yield return R("/report/spam", Access.User, Spam);
            yield return R("/notification/apps_list", Access.User, NoticeApps);
            yield return R("/notification/receive_list_by_app", Access.User, NoticesByApp);
            yield return R("/notification/receive_list", Access.User, NoticeList);
            yield return R("/short_url/shorten", Access.Square, Shorten);
            yield return R("/short_url/info", Access.Square, ShortInfo);
            yield return R("/short_url/widget_info", Access.Square, WidgetInfo);
            yield return R("/location/geo_to_address", Access.Square, GeoToAddress);
        }

        /// <summary>The emoticon list is served to a signed request (the token is not checked here).</summary>
        static Reply EmotionList(Req r)
        {
            if (string.IsNullOrEmpty(r.OAuthToken())) return Out.Error("21301", "auth failed");
            var sb = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?><emotions>");
            int order = 0;
            foreach (var e in Emotions)
                sb.Append("<emotion><phrase>").Append(Out.X(e.Item1)).Append("</phrase><type>face</type><url>")
                  .Append(Out.X(r.Base + "/e/" + e.Item2 + ".gif")).Append("</url><is_hot>").Append(e.Item4 ? "true" : "false")
                  .Append("</is_hot><order_number>").Append(++order).Append("</order_number><category>").Append(Out.X(e.Item3)).Append("</category></emotion>");
            return Out.Xml(sb.Append("</emotions>").ToString());
        }

        static Reply MobileBind(Req r)
        {
            bool bound = !string.IsNullOrEmpty(r.Me.Mobile);
            return Out.Xml("<?xml version=\"1.0\" encoding=\"UTF-8\"?><rss><mobile>" + Out.X(r.Me.Mobile) + "</mobile><status>" + (bound ? "true" : "false") + "</status></rss>");
        }

        static JsonObject Rule(Store.PushDevice d)
        {
            return new JsonObject { ["start"] = d.Start, ["end"] = d.End, ["switch"] = d.Switch, ["lang"] = "zh_CN", ["open"] = d.Open ? "1" : "0", ["zone"] = d.Zone };
        }

        static Reply PushRegister(Req r)
        {
            string serial = r["device_serial"] ?? "";
            if (serial.Length == 0) return Out.Error("10016", "device_serial is missing");
            string gdid = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes((r["app_id"] ?? "") + "/" + serial))).ToLowerInvariant();
            if (!Store.Push.TryGetValue(gdid, out Store.PushDevice d)) Store.Push[gdid] = d = new Store.PushDevice { Gdid = gdid };
            d.DeviceKey = r["device_key"];
            d.Open = r["can_push"] != "0";
            return Out.Json(new JsonObject { ["result"] = true, ["data"] = new JsonObject { ["gdid"] = gdid } });
        }

        static Reply PushSwitchUser(Req r)
        {
            if (!Store.Push.TryGetValue(r["gdid"] ?? "", out Store.PushDevice d)) return Out.Error("20901", "device is not registered");
            if (r.Has("uid1")) d.Uid = r.Long("uid1");
            else if (r.Has("uid2") && d.Uid == r.Long("uid2")) d.Uid = 0;
            return Out.Json(new JsonObject { ["result"] = true, ["data"] = new JsonObject { ["rule"] = Rule(d) } });
        }

        static Reply PushModify(Req r)
        {
            if (!Store.Push.TryGetValue(r["gdid"] ?? "", out Store.PushDevice d)) return Out.Error("20901", "device is not registered");
            d.Open = r["is_open"] != "0";
            d.Switch = r.Int("switch", d.Switch);
            if (r.Has("time_zone")) d.Zone = r["time_zone"];
            if (r.Has("start_time")) d.Start = r["start_time"];
            if (r.Has("end_time")) d.End = r["end_time"];
            return Out.Result(true);
        }

        /// <summary>act=install answers in XML (InnerResult), act=minfo in JSON (JResult).</summary>
        static Reply AddLog(Req r)
        {
            string act = r["act"];
            if (act == "install")
            {
                Store.Logs.Add("install " + r["imei"] + " " + r["mobile_type"] + " " + r["type"]);
                return Out.Xml("<?xml version=\"1.0\" encoding=\"UTF-8\"?><rss><result>1</result><msg>ok</msg></rss>");
            }
            if (act == "minfo")
            {
                Store.Logs.Add("minfo " + r["agency"] + " " + r["os"] + " " + r["mobile_type"]);
                return Out.Result(true);
            }
            return Out.Error("10008", "act is wrong");
        }

        static Reply Squared(Req r)
        {
            var apps = new[]
            {
                new[] { "1", "Hot", r.Base + "/e/smile.gif", "hotweibo://", "1", "Square" },
                new[] { "5", "Free look", r.Base + "/e/laugh.gif", "freesee://", "1", "Square" },
                new[] { "6", "Star users", r.Base + "/e/heart.gif", "starusers://", "1", "Square" },
                new[] { "7", "Categories", r.Base + "/e/heart.gif", "topgenera://", "1", "Square" },
                new[] { "8", "Hot topics", r.Base + "/e/smile.gif", "hottopic://", "1", "Square" },
                new[] { "2", "Nearby", r.Base + "/e/laugh.gif", "nearbyweibo://", "1", "Square" },
                new[] { "9", "Nearby people", r.Base + "/e/bear.gif", "nearbyuser://", "1", "Square" },
                new[] { "4", "Help", r.Base + "/e/smile.gif", r.Base + "/help", "1", "Square" },
                new[] { "3", "Topics", r.Base + "/e/heart.gif", "topics", "2", "Settings" },
            };
            var list = new JsonArray();
            foreach (var a in apps)
                list.Add(new JsonObject
                {
                    ["id"] = a[0], ["title"] = a[1], ["icon"] = a[2], ["link"] = a[3], ["platform_params"] = "",
                    ["unreadname"] = "", ["download"] = "", ["groupid"] = a[4], ["grouptitle"] = a[5], ["description"] = ""
                });
            return Out.Json(new JsonObject { ["list"] = list, ["total_number"] = list.Count.ToString(CultureInfo.InvariantCulture) });
        }

        static Reply Spam(Req r)
        {
            if (!r.Has("content") && !r.Has("url") && !r.Has("rid")) return Out.Error("10016", "nothing reported");
            Store.Logs.Add("spam " + r.Me.Id + " type=" + r["type"] + " rid=" + r["rid"] + " class=" + r["class_id"] + " " + r["url"] + " " + r["content"]);
            return Out.Result(true);
        }

        static JsonObject NoticeJson(Notice n, Req r)
        {
            User sender = Store.Users[n.SenderUid];
            return new JsonObject
            {
                ["idstr"] = n.Id.ToString(CultureInfo.InvariantCulture),
                ["notification_id"] = n.Id.ToString(CultureInfo.InvariantCulture),
                ["title"] = n.Title,
                ["content"] = n.Content,
                ["sender_uid"] = sender.Id.ToString(CultureInfo.InvariantCulture),
                ["created_at"] = Out.Unix(n.Created),
                ["user"] = Out.U(sender, r),
                ["sender_app"] = new JsonObject { ["appkey62"] = n.AppKey62 }
            };
        }

        static JsonObject AppNotice(Notice n, IEnumerable<Notice> ofApp, Req r)
        {
            return new JsonObject
            {
                ["idstr"] = n.Id.ToString(CultureInfo.InvariantCulture),
                ["user"] = Out.U(Store.Users[n.SenderUid], r),
                ["notification"] = NoticeJson(n, r),
                ["unread_count"] = ofApp.Count(x => !x.Read),
                ["total_count"] = ofApp.Count()
            };
        }

        static IEnumerable<Notice> NoticesOf(User u)
        {
            return Store.Notices.Where(n => n.ToUid == u.Id).OrderByDescending(n => n.Id);
        }

        static JsonObject AppNoticeList(IEnumerable<JsonNode> items, Paged p, IEnumerable<Notice> all)
        {
            JsonObject o = Out.L("notifications", items, p);
            o["unread_count"] = all.Count(n => !n.Read);
            o["total_count"] = all.Count();
            return o;
        }

        /// <summary>One entry per sending app, with its newest notice.</summary>
        static Reply NoticeApps(Req r)
        {
            var mine = NoticesOf(r.Me).ToList();
            var apps = mine.GroupBy(n => n.AppKey62).Select(g => g.First()).ToList();
            var page = Paged.ByPage(apps, r, out Paged p);
            return Out.Json(AppNoticeList(page.Select(n => (JsonNode)AppNotice(n, mine.Where(x => x.AppKey62 == n.AppKey62), r)), p, mine));
        }

        /// <summary>The notices of one app; reading them marks them read and lowers the unread notice count.</summary>
        static Reply NoticesByApp(Req r)
        {
            var ofApp = NoticesOf(r.Me).Where(n => n.AppKey62 == r["appkey62"]).ToList();
            var page = Paged.ByPage(ofApp, r, out Paged p);
            var items = page.Select(n => (JsonNode)AppNotice(n, ofApp, r)).ToList();
            int newlyRead = page.Count(n => !n.Read);
            foreach (Notice n in page) n.Read = true;
            r.Me.Bump("notice", -newlyRead);
            return Out.Json(AppNoticeList(items, p, ofApp));
        }

        static Reply NoticeList(Req r)
        {
            var mine = NoticesOf(r.Me).ToList();
            var page = Paged.ByPage(mine, r, out Paged p);
            JsonObject o = Out.L("notification", page.Select(n => (JsonNode)NoticeJson(n, r)), p);
            o["unread_count"] = mine.Count(n => !n.Read);
            return Out.Json(o);
        }

        /// <summary>The host of short links: port-less, as the app's link pattern takes them; it reaches this server through the proxy.</summary>
        public const string ShortHost = "t.talnenex.invalid";

        static string ShortFor(string longUrl, Req r)
        {
            string code = Store.ShortUrls.FirstOrDefault(kv => kv.Value == longUrl).Key;
            if (code == null)
            {
                byte[] h = SHA1.HashData(Encoding.UTF8.GetBytes(longUrl));
                code = Convert.ToBase64String(h).Replace("+", "").Replace("/", "").Substring(0, 6);
                while (Store.ShortUrls.ContainsKey(code)) code += "x";
                Store.ShortUrls[code] = longUrl;
            }
            return "http://" + ShortHost + "/s/" + code;
        }

        /// <summary>0 web page, 1 video, 2 music, from the long address.</summary>
        static int Kind(string longUrl)
        {
            string path = longUrl.Split('?')[0].ToLowerInvariant();
            if (path.EndsWith(".mp4") || path.EndsWith(".3gp") || path.Contains("/video/")) return 1;
            if (path.EndsWith(".mp3") || path.EndsWith(".wma") || path.Contains("/music/")) return 2;
            return 0;
        }

        static string LongOf(string shortUrl)
        {
            int at = shortUrl.LastIndexOf("/s/", StringComparison.Ordinal);
            return at >= 0 && Store.ShortUrls.TryGetValue(shortUrl.Substring(at + 3).Trim(), out string l) ? l : null;
        }

        /// <summary>The kinds of the short links in a text (for the video and music timeline filters).</summary>
        static IEnumerable<int> LinkKinds(string text)
        {
            foreach (string word in (text ?? "").Split(' ', '\n', '\t'))
            {
                string l = word.Contains("/s/") ? LongOf(word) : null;
                if (l != null) yield return Kind(l);
            }
        }

        static Reply Shorten(Req r)
        {
            var list = new JsonArray();
            foreach (string l in (r["url_long"] ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                list.Add(new JsonObject { ["url_short"] = ShortFor(l, r), ["url_long"] = l, ["type"] = Kind(l).ToString(CultureInfo.InvariantCulture) });
            if (list.Count == 0) return Out.Error("10016", "url_long is missing");
            return Out.Json(new JsonObject { ["urls"] = list });
        }

        static Reply ShortInfo(Req r)
        {
            var list = new JsonArray();
            foreach (string s in (r["url_short"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                string l = LongOf(s);
                if (l == null)
                {
                    // not a short link of this server: nothing known about it
                    list.Add(new JsonObject { ["url_short"] = s, ["url_long"] = "", ["type"] = 0, ["result"] = false, ["title"] = "", ["description"] = "", ["annotations"] = new JsonArray() });
                    continue;
                }
                int kind = Kind(l);
                string title = Uri.UnescapeDataString(System.IO.Path.GetFileNameWithoutExtension(l.Split('?')[0]));
                var ann = new JsonArray();
                if (kind != 0) ann.Add(new JsonObject { ["pic"] = r.Base + "/e/smile.gif", ["mp4"] = kind == 1 ? l : "", ["type"] = kind, ["title"] = title });
                list.Add(new JsonObject { ["url_short"] = s, ["url_long"] = l, ["type"] = kind, ["result"] = true, ["title"] = title, ["description"] = "", ["annotations"] = ann });
            }
            return Out.Json(list);
        }

        static Reply WidgetInfo(Req r)
        {
            string s = r["url_short"] ?? "";
            string l = LongOf(s);
            if (l == null || Kind(l) != 2) return Out.Error("10017", "not a music link");
            string name = Uri.UnescapeDataString(System.IO.Path.GetFileNameWithoutExtension(l.Split('?')[0]));
            int dash = name.IndexOf(" - ", StringComparison.Ordinal);
            Uri u = new Uri(l);
            return Out.Json(new JsonObject
            {
                [s] = new JsonObject
                {
                    ["artist"] = dash > 0 ? name.Substring(0, dash) : "",
                    ["song"] = dash > 0 ? name.Substring(dash + 3) : name,
                    ["songurl"] = l,
                    ["provider"] = u.Host,
                    ["provider_url"] = u.Scheme + "://" + u.Authority,
                    ["provider_logo"] = r.Base + "/e/heart.gif"
                }
            });
        }

        /// <summary>coordinate "lon,lat" to an address made from the position itself.</summary>
        static Reply GeoToAddress(Req r)
        {
            string[] parts = (r["coordinate"] ?? "").Split(',');
            if (parts.Length != 2 || !double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double lon)
                || !double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double lat))
                return Out.Error("10008", "coordinate is wrong");
            string address = Math.Abs(lat).ToString("0.000", CultureInfo.InvariantCulture) + (lat >= 0 ? "N " : "S ")
                + Math.Abs(lon).ToString("0.000", CultureInfo.InvariantCulture) + (lon >= 0 ? "E" : "W");
            var geo = new JsonObject
            {
                ["longitude"] = parts[0].Trim(), ["latitude"] = parts[1].Trim(),
                ["city"] = ((int)Math.Floor(Math.Abs(lon))).ToString(CultureInfo.InvariantCulture),
                ["province"] = ((int)Math.Floor(Math.Abs(lat))).ToString(CultureInfo.InvariantCulture),
                ["city_name"] = "Grid " + (int)Math.Floor(lat) + "/" + (int)Math.Floor(lon),
                ["address"] = address
            };
            return Out.Json(new JsonObject { ["geos"] = new JsonArray(geo) });
        }
    }
}
