// Stands in for the service's servers: the square (public random and hot lists, star users,
// nearby statuses and people), topics (hot trends, followed topics) and status search.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace StubServer
{
    public static partial class Api
    {
        static IEnumerable<Route> SquareRoutes()
        {
            yield return R("/statuses/public_timeline", Access.Square, PublicTimeline);
            yield return R("/hot/repost_daily", Access.Square, r => Hot(r, TimeSpan.FromDays(1), true));
            yield return R("/hot/comments_daily", Access.Square, r => Hot(r, TimeSpan.FromDays(1), false));
            yield return R("/statuses/hot/repost_weekly", Access.Square, r => Hot(r, TimeSpan.FromDays(7), true));
            yield return R("/statuses/hot/comments_weekly", Access.Square, r => Hot(r, TimeSpan.FromDays(7), false));
            yield return R("/ranks/hot_list", Access.Square, HotList);
            yield return R("/ranks/hot_category", Access.Square, HotCategory);
            yield return R("/place/nearby_timeline", Access.Square, NearbyTimeline);
            yield return R("/place/nearby_users", Access.Square, NearbyUsers);
            yield return R("/place/share_position", Access.User, SharePosition);
            yield return R("/place/nearby_pois", Access.User, NearbyPois);
            yield return R("/trends/hourly", Access.Square, r => HotTrends(TimeSpan.FromHours(1), "yyyy-MM-dd HH:00"));
            yield return R("/trends/daily", Access.Square, r => HotTrends(TimeSpan.FromDays(1), "yyyy-MM-dd"));
            yield return R("/trends/weekly", Access.Square, r => HotTrends(TimeSpan.FromDays(7), "yyyy-MM-dd"));
            yield return R("/trends/follow", Access.User, FollowTopic);
            yield return R("/trends/destroy", Access.User, UnfollowTopic);
            yield return R("/trends/is_follow", Access.User, IsTopicFollowed);
            yield return R("/trends", Access.User, MyTopics);
            yield return R("/search/statuses", Access.Square, SearchStatuses);
        }

        static IEnumerable<Status> Public()
        {
            return Store.Statuses.Values.Where(s => !s.Deleted && !s.Hidden).OrderByDescending(s => s.Id);
        }

        static int Count(Req r, int def = 20)
        {
            int c = r.Int("count", def);
            return c > 0 ? c : def;
        }

        /// <summary>A random pick of public statuses, shown newest first.</summary>
        static Reply PublicTimeline(Req r)
        {
            var all = Public().ToList();
            var rnd = new Random();
            var pick = all.OrderBy(s => rnd.Next()).Take(Count(r)).OrderByDescending(s => s.Id).ToList();
            return Out.Json(Out.L("statuses", pick.Select(s => (JsonNode)Out.S(s, r)), new Paged { Total = pick.Count }));
        }

        /// <summary>Public statuses of the period, most reposted (or commented) first; a bare array.</summary>
        static Reply Hot(Req r, TimeSpan period, bool byReposts)
        {
            DateTimeOffset since = DateTimeOffset.Now - period;
            var list = Public().Where(s => s.Created >= since)
                .OrderByDescending(s => byReposts ? Store.RepostCount(s.Id) : Store.CommentCount(s.Id)).ThenByDescending(s => s.Id);
            var page = Paged.ByPage(list, r, out Paged p);
            return Out.Json(Out.Array(page.Select(s => (JsonNode)Out.S(s, r))));
        }

        static IEnumerable<User> Ranked(Req r)
        {
            return Store.Users.Values.Where(u => u.Activated).OrderByDescending(u => Store.Followers(u).Count()).ThenBy(u => u.Id);
        }

        static Reply HotList(Req r)
        {
            int size = r.Int("pagesize", 20);
            if (size <= 0) size = 20;
            int page = Math.Max(1, r.Int("page", 1));
            var list = new JsonArray();
            foreach (User u in Ranked(r).Skip((page - 1) * size).Take(size))
                list.Add(new JsonObject
                {
                    ["uid"] = u.Id.ToString(CultureInfo.InvariantCulture),
                    ["screen_name"] = u.Name,
                    ["profile_image_url"] = Out.Avatar(u, r),
                    ["fans"] = Store.Followers(u).Count().ToString(CultureInfo.InvariantCulture),
                    ["desc"] = u.Description
                });
            return Out.Json(new JsonObject { ["list"] = list });
        }

        static Reply HotCategory(Req r)
        {
            return Out.Json(new JsonObject
            {
                ["0"] = new JsonObject
                {
                    ["name"] = "stars",
                    ["child"] = new JsonArray(new JsonObject { ["name"] = "stars", ["depart"] = "0001", ["class"] = "0001" }, new JsonObject { ["name"] = "top", ["depart"] = "888", ["class"] = "8888" })
                }
            });
        }

        /// <summary>Great-circle distance in metres.</summary>
        static double Distance(double lat1, double lon1, double lat2, double lon2)
        {
            double rad = Math.PI / 180, dLat = (lat2 - lat1) * rad, dLon = (lon2 - lon1) * rad;
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1 * rad) * Math.Cos(lat2 * rad) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return 6371000 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        static bool Position(Req r, out double lat, out double lon)
        {
            double? la = r.Double("lat"), lo = r.Double("long");
            lat = la ?? 0;
            lon = lo ?? 0;
            return la.HasValue && lo.HasValue;
        }

        static bool InTime(DateTimeOffset t, Req r)
        {
            long start = r.Long("starttime"), end = r.Long("endtime");
            long at = t.ToUnixTimeSeconds();
            return (start <= 0 || at >= start) && (end <= 0 || at <= end);
        }

        static Reply NearbyTimeline(Req r)
        {
            if (!Position(r, out double lat, out double lon)) return Out.Error("10016", "lat/long is missing");
            double range = r.Int("range", 2000);
            var near = Public().Where(s => s.Lat.HasValue && s.Lon.HasValue && InTime(s.Created, r))
                .Select(s => new { s, d = Distance(lat, lon, s.Lat.Value, s.Lon.Value) }).Where(x => x.d <= range).ToList();
            var page = Paged.ByPage(near, r, out Paged p);
            return Out.Json(Out.L("statuses", page.Select(x =>
            {
                JsonObject o = Out.S(x.s, r);
                o["distance"] = ((int)Math.Round(x.d)).ToString(CultureInfo.InvariantCulture);
                return (JsonNode)o;
            }), p));
        }

        /// <summary>Users who shared a position within range, nearest first; the caller's own position is recorded.</summary>
        static Reply NearbyUsers(Req r)
        {
            if (!Position(r, out double lat, out double lon)) return Out.Error("10016", "lat/long is missing");
            if (r.Me != null)
            {
                r.Me.Lat = lat;
                r.Me.Lon = lon;
                r.Me.PositionTime = DateTimeOffset.Now;
            }
            double range = r.Int("range", 2000);
            var near = Store.Users.Values.Where(u => u != r.Me && u.SharePosition && u.Lat.HasValue && u.Lon.HasValue && InTime(u.PositionTime, r))
                .Select(u => new { u, d = Distance(lat, lon, u.Lat.Value, u.Lon.Value) }).Where(x => x.d <= range).OrderBy(x => x.d).ToList();
            var page = Paged.ByPage(near, r, out Paged p);
            return Out.Json(Out.L("users", page.Select(x =>
            {
                JsonObject o = Out.U(x.u, r, r["trim_status"] == "0");
                o["distance"] = ((int)Math.Round(x.d)).ToString(CultureInfo.InvariantCulture);
                o["last_at"] = Out.D(x.u.PositionTime);
                return (JsonNode)o;
            }), p));
        }

        static Reply SharePosition(Req r)
        {
            r.Me.SharePosition = r["share"] != "0";
            return Out.Result(true);
        }

        /// <summary>The places within range (5 km unless asked) of the position, nearest first: the known ones and those posts carry.</summary>
        static Reply NearbyPois(Req r)
        {
            if (!Position(r, out double lat, out double lon)) return Out.Error("10016", "lat/long is missing");
            string q = r["q"] ?? "";
            double range = r.Int("range", 5000);
            var fromPosts = Public().Where(s => s.PoiId != null && s.Lat.HasValue && s.Lon.HasValue && !Store.Pois.ContainsKey(s.PoiId))
                .GroupBy(s => s.PoiId).Select(g => g.Last())
                .Select(s => new Poi { Id = s.PoiId, Title = s.PoiTitle ?? "", Address = "", Category = "", Lat = s.Lat.Value, Lon = s.Lon.Value });
            var pois = Store.Pois.Values.Concat(fromPosts).Where(x => Like(x.Title, q))
                .Select(x => new { x, d = Distance(lat, lon, x.Lat, x.Lon) }).Where(x => x.d <= range).OrderBy(x => x.d).ToList();
            var page = Paged.ByPage(pois, r, out Paged p);
            var list = new JsonArray();
            foreach (var x in page)
                list.Add(new JsonObject
                {
                    ["poiid"] = x.x.Id, ["title"] = x.x.Title, ["address"] = x.x.Address, ["category"] = x.x.Category, ["categorys"] = x.x.Category,
                    ["lat"] = x.x.Lat.ToString(CultureInfo.InvariantCulture), ["lon"] = x.x.Lon.ToString(CultureInfo.InvariantCulture),
                    ["distance"] = ((int)Math.Round(x.d)).ToString(CultureInfo.InvariantCulture), ["url"] = ""
                });
            return Out.Json(new JsonObject { ["total_number"] = p.Total, ["pois"] = list });
        }

        /// <summary>The most used #topics# of the period; "trends" holds one key, the period's start.</summary>
        static Reply HotTrends(TimeSpan period, string keyFormat)
        {
            DateTimeOffset now = DateTimeOffset.Now, since = now - period;
            var counts = Public().Where(s => s.Created >= since).SelectMany(s => Store.TopicsIn(s.Text).Distinct())
                .GroupBy(t => t, StringComparer.OrdinalIgnoreCase).OrderByDescending(g => g.Count()).ThenBy(g => g.Key).Take(10);
            var list = new JsonArray();
            foreach (var g in counts) list.Add(new JsonObject { ["name"] = g.Key, ["query"] = g.Key });
            return Out.Json(new JsonObject
            {
                ["trends"] = new JsonObject { [now.ToString(keyFormat, CultureInfo.InvariantCulture)] = list },
                ["as_of"] = now.ToUnixTimeSeconds()
            });
        }

        static int TopicUses(Topic t)
        {
            return Public().Count(s => Store.TopicsIn(s.Text).Any(x => string.Equals(x, t.Name, StringComparison.OrdinalIgnoreCase)));
        }

        static Reply FollowTopic(Req r)
        {
            string name = (r["trend_name"] ?? "").Trim().Trim('#');
            if (name.Length == 0) return Out.Error("10016", "trend_name is missing");
            Topic t = Store.TopicByName(name, true);
            if (!r.Me.Topics.Contains(t.Id)) r.Me.Topics.Add(t.Id);
            return Out.Json(new JsonObject { ["topicid"] = t.Id.ToString(CultureInfo.InvariantCulture) });
        }

        static Reply UnfollowTopic(Req r)
        {
            if (!r.Me.Topics.Remove(r.Long("trend_id"))) return Out.Error("20701", "topic is not followed");
            // JSON for every caller: the engine reads a reply that is not XML as JSON in its XML mode too.
            return Out.Result(true);
        }

        static Reply IsTopicFollowed(Req r)
        {
            Topic t = Store.TopicByName((r["trend_name"] ?? "").Trim().Trim('#'), false);
            return Out.Json(new JsonObject
            {
                ["trend_id"] = t != null ? t.Id.ToString(CultureInfo.InvariantCulture) : "0",
                ["is_follow"] = t != null && r.Me.Topics.Contains(t.Id)
            });
        }

        static Reply MyTopics(Req r)
        {
            User u = r.Has("uid") ? Target(r) : r.Me;
            if (u == null) return NoUser();
            var topics = Enumerable.Reverse(u.Topics).Select(id => Store.Topics[id]).ToList();
            var page = Paged.ByPage(topics, r, out Paged p);
            return Out.Json(Out.Array(page.Select(t => (JsonNode)new JsonObject
            {
                ["trend_id"] = t.Id.ToString(CultureInfo.InvariantCulture),
                ["hotword"] = t.Name,
                ["num"] = TopicUses(t).ToString(CultureInfo.InvariantCulture)
            })));
        }

        /// <summary>Statuses whose text holds q (istag=1: the #q# topic), with the topic's id and whether the caller follows it.</summary>
        static Reply SearchStatuses(Req r)
        {
            string q = (r["q"] ?? "").Trim().Trim('#');
            if (q.Length == 0) return Out.Error("10016", "q is missing");
            bool tag = r.Int("istag", 0) > 0;
            var list = Visible(r).Where(s => tag ? Store.TopicsIn(s.Text).Any(t => string.Equals(t, q, StringComparison.OrdinalIgnoreCase)) : Like(s.Text, q));
            if (r["filter_ori"] == "1") list = list.Where(s => s.ParentId == 0);
            if (r["filter_pic"] == "1") list = list.Where(s => s.PicId != null);
            if (r.Has("fuid")) list = list.Where(s => s.UserId == r.Long("fuid"));
            list = list.Where(s => InTime(s.Created, r));
            var page = Paged.ByPage(list, r, out Paged p);
            Topic topic = Store.TopicByName(q, false);
            return Out.Json(new JsonObject
            {
                ["trend_id"] = topic != null ? topic.Id.ToString(CultureInfo.InvariantCulture) : "0",
                ["is_follow"] = topic != null && r.Me != null && r.Me.Topics.Contains(topic.Id),
                ["statuses"] = Out.Array(page.Select(s => (JsonNode)Out.S(s, r))),
                ["total_number"] = p.Total
            });
        }
    }
}
