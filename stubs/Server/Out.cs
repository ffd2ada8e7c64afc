// Stands in for the service's servers: the replies, in exactly the JSON and XML shapes the
// client's parsers read (users, statuses, comments, messages, groups, lists, errors).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace StubServer
{
    public class Reply
    {
        public int Status = 200;
        public string ContentType = "application/json; charset=utf-8";
        public byte[] Body = new byte[0];
        public string Location;
    }

    public static class Out
    {
        // The default encoder writes '<', '>', '&', quotes and non-ASCII as \uXXXX, so a success body
        // never holds the text "errno" in quotes nor an html tag.
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.Default };
        static readonly CultureInfo inv = CultureInfo.InvariantCulture;

        public static Reply Json(JsonNode node)
        {
            return new Reply { Body = Encoding.UTF8.GetBytes(node.ToJsonString(options)) };
        }

        public static Reply Xml(string xml)
        {
            return new Reply { ContentType = "text/xml; charset=utf-8", Body = Encoding.UTF8.GetBytes(xml) };
        }

        public static Reply Bytes(byte[] data, string type)
        {
            return new Reply { ContentType = type, Body = data };
        }

        public static string X(string s) { return SecurityElement.Escape(s ?? ""); }

        /// <summary>The error reply: HTTP 200 with errno, errmsg "NNNNN:text" and errurl.</summary>
        public static Reply Error(string code, string message, JsonObject annotations = null)
        {
            var o = new JsonObject { ["errno"] = code, ["errmsg"] = code + ":" + message, ["errurl"] = "" };
            if (annotations != null) o["annotations"] = annotations;
            return Json(o);
        }

        public static Reply Result(bool ok) { return Json(new JsonObject { ["result"] = ok }); }

        /// <summary>"Thu May 31 17:46:55 +0800 2012".</summary>
        public static string D(DateTimeOffset t)
        {
            TimeSpan o = t.Offset;
            string off = (o < TimeSpan.Zero ? "-" : "+") + Math.Abs(o.Hours).ToString("00") + Math.Abs(o.Minutes).ToString("00");
            return t.ToString("ddd MMM dd HH:mm:ss ", inv) + off + " " + t.ToString("yyyy", inv);
        }

        public static string Unix(DateTimeOffset t) { return t.ToUnixTimeSeconds().ToString(inv); }

        public static string Avatar(User u, Req r, int size = 50)
        {
            return r.Base + "/img/" + size + "/" + u.Id + "/" + u.AvatarVersion + ".jpg";
        }

        public static string Source(string client, Req r)
        {
            string name = new string((client ?? "").Where(ch => ch != '<' && ch != '>' && ch != '"' && ch != '&').ToArray());
            return "<a href=\"" + r.Base + "\">" + (name.Length > 0 ? name : "CyneRel") + "</a>";
        }

        public static JsonObject U(User u, Req r, bool withStatus = false)
        {
            User me = r.Me;
            string remark = me != null && me.Remarks.TryGetValue(u.Id, out string rm) ? rm : "";
            var o = new JsonObject
            {
                ["id"] = u.Id,
                ["idstr"] = u.Id.ToString(inv),
                ["screen_name"] = u.Name,
                ["name"] = u.Name,
                ["profile_image_url"] = Avatar(u, r),
                ["gender"] = u.Gender,
                ["description"] = u.Description,
                ["location"] = u.Location,
                ["province"] = u.Province,
                ["city"] = u.City,
                ["url"] = u.Url,
                ["domain"] = "",
                ["followers_count"] = Store.Followers(u).Count(),
                ["friends_count"] = u.Following.Count,
                ["statuses_count"] = Store.Statuses.Values.Count(s => !s.Deleted && s.UserId == u.Id),
                ["favourites_count"] = u.Favorites.Count,
                ["created_at"] = D(u.Created),
                ["following"] = Store.Follows(me, u),
                ["follow_me"] = Store.Follows(u, me),
                ["allow_all_act_msg"] = true,
                ["geo_enabled"] = true,
                ["verified"] = u.Verified,
                ["verified_type"] = u.Verified ? 0 : -1,
                ["verified_reason"] = "",
                ["remark"] = remark
            };
            if (withStatus)
            {
                Status last = Store.Statuses.Values.Where(s => !s.Deleted && s.UserId == u.Id).OrderByDescending(s => s.Id).FirstOrDefault();
                if (last != null) o["status"] = S(last, r, false, false);
            }
            return o;
        }

        public static JsonObject S(Status s, Req r, bool withRetweet = true, bool withUser = true)
        {
            User me = r.Me;
            var o = new JsonObject
            {
                ["id"] = s.Id,
                ["idstr"] = s.Id.ToString(inv),
                ["mid"] = s.Id.ToString(inv),
                ["created_at"] = D(s.Created),
                ["text"] = s.Deleted ? "" : s.Text,
                ["source"] = s.Source,
                ["favorited"] = me != null && me.Favorites.Any(f => f.StatusId == s.Id),
                ["truncated"] = false,
                ["reposts_count"] = Store.RepostCount(s.Id),
                ["comments_count"] = Store.CommentCount(s.Id),
                ["mlevel"] = 0
            };
            if (s.Deleted) o["deleted"] = 1;
            if (s.InReplyTo != 0) o["in_reply_to_status_id"] = s.InReplyTo.ToString(inv);
            if (s.PicId != null)
            {
                o["thumbnail_pic"] = r.Base + "/p/thumbnail/" + s.PicId + ".jpg";
                o["bmiddle_pic"] = r.Base + "/p/bmiddle/" + s.PicId + ".jpg";
                o["original_pic"] = r.Base + "/p/large/" + s.PicId + ".jpg";
            }
            if (s.Lat.HasValue && s.Lon.HasValue)
                o["geo"] = new JsonObject { ["type"] = "Point", ["coordinates"] = new JsonArray(s.Lat.Value.ToString(inv), s.Lon.Value.ToString(inv)) };
            if (withUser && Store.Users.TryGetValue(s.UserId, out User u)) o["user"] = U(u, r);
            if (withRetweet && s.RootId != 0 && Store.Statuses.TryGetValue(s.RootId, out Status root))
                o["retweeted_status"] = S(root, r, false);
            return o;
        }

        public static JsonObject C(Comment c, Req r, bool withReply = true)
        {
            var o = new JsonObject
            {
                ["id"] = c.Id,
                ["idstr"] = c.Id.ToString(inv),
                ["mid"] = c.Id.ToString(inv),
                ["created_at"] = D(c.Created),
                ["text"] = c.Text,
                ["source"] = c.Source
            };
            if (Store.Users.TryGetValue(c.UserId, out User u)) o["user"] = U(u, r);
            if (Store.Statuses.TryGetValue(c.StatusId, out Status s)) o["status"] = S(s, r);
            if (withReply && c.ReplyTo != 0 && Store.Comments.TryGetValue(c.ReplyTo, out Comment rc)) o["reply_comment"] = C(rc, r, false);
            return o;
        }

        static JsonArray Attachments(DirectMessage m, Req r)
        {
            var a = new JsonArray();
            foreach (string fid in m.Fids)
                if (Store.Files.TryGetValue(fid, out StoredFile f))
                    a.Add(new JsonObject
                    {
                        ["fid"] = f.Fid, ["name"] = f.Name, ["type"] = f.Type,
                        ["thumbnail"] = r.Base + "/f/" + f.Fid + "/t", ["s3_url"] = r.Base + "/f/" + f.Fid + "/raw"
                    });
            return a;
        }

        /// <summary>A direct message with both key sets (JDirectMessage and the conversation's MessageItem).</summary>
        public static JsonObject Dm(DirectMessage m, Req r)
        {
            User from = Store.Users[m.SenderId], to = Store.Users[m.RecipientId];
            string id = m.Id.ToString(inv);
            var o = new JsonObject
            {
                ["id"] = id, ["idstr"] = id, ["mid"] = id,
                ["created_at"] = D(m.Created),
                ["text"] = m.Text,
                ["sender_id"] = from.Id.ToString(inv),
                ["recipient_id"] = to.Id.ToString(inv),
                ["sender_screen_name"] = from.Name,
                ["senderScreenName"] = from.Name,
                ["recipient_screen_name"] = to.Name,
                ["sender"] = U(from, r),
                ["recipient"] = U(to, r)
            };
            if (m.Fids.Count > 0) o["attachinfo"] = Attachments(m, r);
            return o;
        }

        /// <summary>The last message with a contact (JMsg).</summary>
        public static JsonObject Jm(DirectMessage m, Req r)
        {
            User from = Store.Users[m.SenderId], to = Store.Users[m.RecipientId];
            var list = new JsonArray();
            foreach (JsonNode a in Attachments(m, r)) list.Add(a.DeepClone());
            return new JsonObject
            {
                ["id"] = m.Id.ToString(inv),
                ["created_at"] = D(m.Created),
                ["text"] = m.Text,
                ["sender_screen_name"] = from.Name,
                ["recipient_screen_name"] = to.Name,
                ["sender"] = U(from, r),
                ["recipient"] = U(to, r),
                ["type"] = m.Fids.Count > 0 ? "attachment" : "",
                ["attachments"] = new JsonObject { ["attachment"] = list }
            };
        }

        public static JsonObject G(Group g)
        {
            return new JsonObject
            {
                ["id"] = g.Id,
                ["idstr"] = g.Id.ToString(inv),
                ["name"] = g.Name,
                ["mode"] = "private",
                ["member_count"] = g.Members.Count.ToString(inv),
                ["created_at"] = D(g.Created)
            };
        }

        public static JsonObject GroupList(IEnumerable<Group> groups)
        {
            var a = new JsonArray();
            foreach (Group g in groups) a.Add(G(g));
            return new JsonObject { ["lists"] = a, ["total_number"] = a.Count };
        }

        public static JsonArray Array(IEnumerable<JsonNode> items)
        {
            var a = new JsonArray();
            foreach (JsonNode n in items) a.Add(n);
            return a;
        }

        /// <summary>A paged list: {key:[...], previous_cursor, next_cursor ("0" = last page), total_number}.</summary>
        public static JsonObject L(string key, IEnumerable<JsonNode> items, Paged p)
        {
            return new JsonObject
            {
                [key] = Array(items),
                ["previous_cursor"] = p.Previous,
                ["next_cursor"] = p.Next,
                ["total_number"] = p.Total
            };
        }
    }

    /// <summary>Paging of a newest-first list by since_id, max_id, page and count, or by cursor and count.</summary>
    public class Paged
    {
        public int Total;
        public string Next = "0", Previous = "0";

        public static List<T> ById<T>(IEnumerable<T> newestFirst, Func<T, long> id, Req r, out Paged p, int defCount = 20)
        {
            long since = r.Long("since_id"), max = r.Long("max_id");
            int count = r.Int("count", defCount);
            if (count <= 0) count = defCount;
            int page = Math.Max(1, r.Int("page", 1));
            var all = newestFirst.Where(x => (since <= 0 || id(x) > since) && (max <= 0 || id(x) <= max)).ToList();
            var items = all.Skip((page - 1) * count).Take(count).ToList();
            p = new Paged { Total = all.Count };
            if (items.Count > 0)
            {
                p.Previous = id(items[0]).ToString(CultureInfo.InvariantCulture);
                if ((page - 1) * count + items.Count < all.Count) p.Next = (id(items[items.Count - 1]) - 1).ToString(CultureInfo.InvariantCulture);
            }
            return items;
        }

        public static List<T> ByCursor<T>(IEnumerable<T> items, Req r, string sizeKey, out Paged p, int defCount = 20)
        {
            int count = r.Int(sizeKey, defCount);
            if (count <= 0) count = defCount;
            int start = Math.Max(0, r.Int("cursor", 0));
            var all = items.ToList();
            var page = all.Skip(start).Take(count).ToList();
            p = new Paged { Total = all.Count, Previous = start > 0 ? Math.Max(0, start - count).ToString(CultureInfo.InvariantCulture) : "0" };
            if (start + page.Count < all.Count) p.Next = (start + page.Count).ToString(CultureInfo.InvariantCulture);
            return page;
        }

        public static List<T> ByPage<T>(IEnumerable<T> items, Req r, out Paged p, int defCount = 20)
        {
            int count = r.Int("count", defCount);
            if (count <= 0) count = defCount;
            int page = Math.Max(1, r.Int("page", 1));
            var all = items.ToList();
            var list = all.Skip((page - 1) * count).Take(count).ToList();
            p = new Paged { Total = all.Count, Previous = page > 1 ? (page - 1).ToString(CultureInfo.InvariantCulture) : "0" };
            if ((page - 1) * count + list.Count < all.Count) p.Next = (page + 1).ToString(CultureInfo.InvariantCulture);
            return list;
        }
    }
}
