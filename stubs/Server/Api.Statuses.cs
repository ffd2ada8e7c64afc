// Stands in for the service's servers: statuses (post, picture, repost, delete), timelines,
// counts, comments and favourites.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace StubServer
{
    public static partial class Api
    {
        static IEnumerable<Route> StatusRoutes()
        {
            yield return R("/statuses/update", Access.User, r => PostStatus(r, false));
            yield return R("/statuses/upload", Access.User, r => PostStatus(r, true));
            yield return R("/statuses/repost", Access.User, Repost);
            yield return R("/statuses/destroy", Access.User, DeleteStatus);
            yield return R("/statuses/show", Access.Square, r => WithStatus(r, "id", s => Out.Json(Out.S(s, r))));
            yield return R("/statuses/count", Access.Square, Counts);
            yield return R("/statuses/friends_timeline", Access.User, r => StatusList(r, HomeOf(r.Me)));
            yield return R("/statuses/user_timeline", Access.Square, UserTimeline);
            yield return R("/statuses/mentions", Access.User, r => StatusList(r, Visible(r).Where(s => Store.Mentions(s.Text, r.Me))));
            yield return R("/statuses/repost_timeline", Access.Square, r => WithStatus(r, "id", s => RepostList(r, s)));
            yield return R("/statuses/repost_by_me", Access.User, r => StatusList(r, Visible(r).Where(s => s.UserId == r.Me.Id && s.ParentId != 0)));
            yield return R("/statuses/querymid", Access.Square, QueryMid);
            yield return R("/groups/timeline", Access.User, GroupTimeline);
            yield return R("/comments/create", Access.User, r => CreateComment(r, false));
            yield return R("/comments/reply", Access.User, r => CreateComment(r, true));
            yield return R("/comments/destroy", Access.User, DeleteComment);
            yield return R("/comments/show", Access.Square, r => WithStatus(r, "id", s => CommentList(r, LiveComments().Where(c => c.StatusId == s.Id))));
            yield return R("/comments/by_me", Access.User, r => CommentList(r, LiveComments().Where(c => c.UserId == r.Me.Id)));
            yield return R("/comments/to_me", Access.User, r => CommentList(r, LiveComments().Where(c => c.UserId != r.Me.Id && ToMe(c, r.Me))));
            yield return R("/comments/comments_timeline", Access.User, r => CommentList(r, LiveComments().Where(c => c.UserId == r.Me.Id || ToMe(c, r.Me))));
            yield return R("/comments/mentions", Access.User, CommentMentions);
            yield return R("/favorites/create", Access.User, AddFavorite);
            yield return R("/favorites/destroy", Access.User, CancelFavorite);
            yield return R("/favorites", Access.User, Favorites);
        }

        static Reply NoStatus() { return Out.Error("20101", "target status does not exist"); }

        static Reply WithStatus(Req r, string key, Func<Status, Reply> then)
        {
            Status s = Store.Live(r.Long(key));
            return s == null ? NoStatus() : then(s);
        }

        /// <summary>Live statuses the caller may see (a hidden one only by its author), newest first.</summary>
        static IEnumerable<Status> Visible(Req r)
        {
            return Store.Statuses.Values.Where(s => !s.Deleted && (!s.Hidden || r.Me != null && s.UserId == r.Me.Id)).OrderByDescending(s => s.Id);
        }

        static IEnumerable<Status> HomeOf(User me)
        {
            return Store.Statuses.Values.Where(s => !s.Deleted && (s.UserId == me.Id || !s.Hidden && me.Following.Contains(s.UserId))).OrderByDescending(s => s.Id);
        }

        /// <summary>feature/filter: 0 all, 1 original, 2 picture, 3 video, 4 music.</summary>
        static IEnumerable<Status> Feature(IEnumerable<Status> list, int feature)
        {
            switch (feature)
            {
                case 1: return list.Where(s => s.ParentId == 0);
                case 2: return list.Where(s => s.PicId != null || Store.Live(s.RootId)?.PicId != null);
                case 3: return list.Where(s => LinkKinds(s.Text).Contains(1));
                case 4: return list.Where(s => LinkKinds(s.Text).Contains(2));
                default: return list;
            }
        }

        static Reply StatusList(Req r, IEnumerable<Status> list)
        {
            list = Feature(list, r.Int("feature", r.Int("filter", 0)));
            var page = Paged.ById(list, s => s.Id, r, out Paged p);
            return Out.Json(Out.L("statuses", page.Select(s => (JsonNode)Out.S(s, r)), p));
        }

        static Reply UserTimeline(Req r)
        {
            User u = r.Has("uid") || r.Has("screen_name") ? Target(r) : r.Me;
            if (u == null) return r.Has("uid") || r.Has("screen_name") ? NoUser() : Out.Error("21301", "auth failed");
            return StatusList(r, Visible(r).Where(s => s.UserId == u.Id));
        }

        static Reply RepostList(Req r, Status s)
        {
            var list = Visible(r).Where(x => x.ParentId == s.Id || x.RootId == s.Id);
            var page = Paged.ById(list, x => x.Id, r, out Paged p);
            return Out.Json(Out.L("reposts", page.Select(x => (JsonNode)Out.S(x, r)), p));
        }

        static Reply GroupTimeline(Req r)
        {
            if (!Store.Groups.TryGetValue(r.Long("list_id"), out Group g) || g.OwnerId != r.Me.Id) return Out.Error("20601", "group does not exist");
            return StatusList(r, Visible(r).Where(s => g.Members.Contains(s.UserId)));
        }

        static Reply PostStatus(Req r, bool withPicture)
        {
            Reply bad = CheckCaptcha(r);
            if (bad != null) return bad;
            string text = r["status"] ?? "";
            UploadedFile pic = null;
            if (withPicture && (!r.Files.TryGetValue("pic", out pic) || pic.Data.Length == 0)) return Out.Error("10016", "pic is missing");
            if (!withPicture && text.Trim().Length == 0) return Out.Error("10016", "status is missing");
            Status s = Store.Post(r.Me, text, Out.Source(r["c"], r));
            s.Lat = r.Double("lat");
            s.Lon = r.Double("long");
            s.PoiId = r["poiid"];
            s.PoiTitle = r["poititle"];
            s.Hidden = r["visible"] == "1";
            s.InReplyTo = r.Long("in_reply_to_status_id");
            if (pic != null)
            {
                var f = new StoredFile { Fid = "pic" + s.Id, OwnerId = r.Me.Id, Name = pic.FileName, Type = pic.ContentType, Data = pic.Data };
                Store.Files[f.Fid] = f;
                s.PicId = f.Fid;
            }
            if (s.Lat.HasValue && s.Lon.HasValue)
            {
                r.Me.Lat = s.Lat;
                r.Me.Lon = s.Lon;
                r.Me.PositionTime = DateTimeOffset.Now;
            }
            return Out.Json(Out.S(s, r));
        }

        static Reply Repost(Req r)
        {
            Reply bad = CheckCaptcha(r);
            if (bad != null) return bad;
            Status parent = Store.Live(r.Long("id"));
            if (parent == null) return NoStatus();
            string text = r["status"] ?? "";
            Status s = Store.Post(r.Me, text, Out.Source(r["c"], r), parent);
            int isComment = r.Int("is_comment", 0);
            if (text.Length > 0)
            {
                if (isComment == 1 || isComment == 3) Store.AddComment(r.Me, parent, text, s.Source);
                Status root = Store.Live(s.RootId);
                if ((isComment == 2 || isComment == 3) && root != null && root.Id != parent.Id) Store.AddComment(r.Me, root, text, s.Source);
            }
            return Out.Json(Out.S(s, r));
        }

        static Reply DeleteStatus(Req r)
        {
            Status s = Store.Live(r.Long("id"));
            if (s == null) return NoStatus();
            if (s.UserId != r.Me.Id) return Out.Error("20112", "not your status");
            JsonObject o = Out.S(s, r);
            s.Deleted = true;
            foreach (User u in Store.Users.Values) u.Favorites.RemoveAll(f => f.StatusId == s.Id);
            return Out.Json(o);
        }

        static Reply Counts(Req r)
        {
            var a = new JsonArray();
            foreach (string id in (r["ids"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                Status s = long.TryParse(id, out long n) ? Store.Live(n) : null;
                if (s == null) continue;
                a.Add(new JsonObject
                {
                    ["id"] = id,
                    ["comments"] = Store.CommentCount(s.Id).ToString(CultureInfo.InvariantCulture),
                    ["reposts"] = Store.RepostCount(s.Id).ToString(CultureInfo.InvariantCulture)
                });
            }
            return Out.Json(a);
        }

        const string base62 = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";

        /// <summary>A status id written in base 62, seven digits at a time as the mid form does.</summary>
        static string Mid(long id)
        {
            string digits = id.ToString(CultureInfo.InvariantCulture), mid = "";
            for (int end = digits.Length; end > 0; end -= 7)
            {
                long part = long.Parse(digits.Substring(Math.Max(0, end - 7), end - Math.Max(0, end - 7)), CultureInfo.InvariantCulture);
                string s = "";
                do { s = base62[(int)(part % 62)] + s; part /= 62; } while (part > 0);
                if (end - 7 > 0) s = s.PadLeft(4, '0');
                mid = s + mid;
            }
            return mid;
        }

        static Reply QueryMid(Req r)
        {
            var mids = new List<string>();
            foreach (string id in (r["id"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                if (!long.TryParse(id, out long n) || !Store.Statuses.ContainsKey(n)) return NoStatus();
                mids.Add(Mid(n));
            }
            if (mids.Count == 0) return Out.Error("10016", "id is missing");
            return Out.Json(new JsonObject { ["mid"] = string.Join(",", mids) });
        }

        static IEnumerable<Comment> LiveComments()
        {
            return Store.Comments.Values.Where(c => !c.Deleted && Store.Live(c.StatusId) != null).OrderByDescending(c => c.Id);
        }

        static bool ToMe(Comment c, User me)
        {
            if (Store.Statuses.TryGetValue(c.StatusId, out Status s) && s.UserId == me.Id) return true;
            return c.ReplyTo != 0 && Store.Comments.TryGetValue(c.ReplyTo, out Comment rc) && rc.UserId == me.Id;
        }

        static Reply CommentList(Req r, IEnumerable<Comment> list)
        {
            var page = Paged.ById(list, c => c.Id, r, out Paged p);
            return Out.Json(Out.L("comments", page.Select(c => (JsonNode)Out.C(c, r)), p));
        }

        /// <summary>filter_by_author: 0 all, 1 followed, 2 strangers; filter_by_source: 0 all, 1 posts, 2 groups.</summary>
        static Reply CommentMentions(Req r)
        {
            User me = r.Me;
            var list = LiveComments().Where(c => c.UserId != me.Id && Store.Mentions(c.Text, me));
            int author = r.Int("filter_by_author", 0);
            if (author == 1) list = list.Where(c => me.Following.Contains(c.UserId));
            if (author == 2) list = list.Where(c => !me.Following.Contains(c.UserId));
            if (r.Int("filter_by_source", 0) == 2) list = list.Where(c => false);
            return CommentList(r, list);
        }

        static Reply CreateComment(Req r, bool reply)
        {
            Reply bad = CheckCaptcha(r);
            if (bad != null) return bad;
            Status s = Store.Live(r.Long("id"));
            if (s == null) return NoStatus();
            Comment replyTo = null;
            if (reply || r.Has("cid"))
            {
                if (!Store.Comments.TryGetValue(r.Long("cid"), out replyTo) || replyTo.Deleted) return Out.Error("20201", "target comment does not exist");
            }
            string text = r["comment"] ?? "";
            if (text.Trim().Length == 0) return Out.Error("10016", "comment is missing");
            string source = Out.Source(r["c"], r);
            Comment c = Store.AddComment(r.Me, s, text, source, replyTo);
            Status root = Store.Live(s.RootId);
            if (r["comment_ori"] == "1" && root != null) Store.AddComment(r.Me, root, text, source);
            if (r["rt"] == "1") Store.Post(r.Me, text, source, s);
            return Out.Json(Out.C(c, r));
        }

        static Reply DeleteComment(Req r)
        {
            if (!Store.Comments.TryGetValue(r.Long("cid"), out Comment c) || c.Deleted) return Out.Error("20201", "target comment does not exist");
            bool onMine = Store.Statuses.TryGetValue(c.StatusId, out Status s) && s.UserId == r.Me.Id;
            if (c.UserId != r.Me.Id && !onMine) return Out.Error("20203", "not your comment");
            JsonObject o = Out.C(c, r);
            c.Deleted = true;
            return Out.Json(o);
        }

        static JsonObject Fav(Favorite f, Status s, Req r)
        {
            return new JsonObject { ["status"] = Out.S(s, r), ["favorited_time"] = Out.D(f.Time), ["tags"] = new JsonArray() };
        }

        static Reply AddFavorite(Req r)
        {
            Status s = Store.Live(r.Long("id"));
            if (s == null) return NoStatus();
            if (r.Me.Favorites.Any(f => f.StatusId == s.Id)) return Out.Error("20704", "already favourited");
            var fav = new Favorite { StatusId = s.Id };
            r.Me.Favorites.Add(fav);
            return Out.Json(Fav(fav, s, r));
        }

        static Reply CancelFavorite(Req r)
        {
            Status s = Store.Live(r.Long("id"));
            if (s == null) return NoStatus();
            Favorite fav = r.Me.Favorites.FirstOrDefault(f => f.StatusId == s.Id);
            if (fav == null) return Out.Error("40028", "not favourited");
            r.Me.Favorites.Remove(fav);
            return Out.Json(Fav(fav, s, r));
        }

        static Reply Favorites(Req r)
        {
            var favs = Enumerable.Reverse(r.Me.Favorites).Where(f => Store.Live(f.StatusId) != null).ToList();
            var page = Paged.ByPage(favs, r, out Paged p);
            return Out.Json(Out.L("favorites", page.Select(f => (JsonNode)Fav(f, Store.Statuses[f.StatusId], r)), p));
        }
    }
}
