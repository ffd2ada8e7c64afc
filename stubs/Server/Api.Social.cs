// Stands in for the service's servers: follows and fans, relations, remarks, the blacklist,
// user search and @-suggestions, and groups with their members.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace StubServer
{
    public static partial class Api
    {
        static IEnumerable<Route> SocialRoutes()
        {
            yield return R("/friendships/create", Access.User, FollowUser);
            yield return R("/friendships/destroy", Access.User, UnfollowUser);
            yield return R("/friendships/followers_destroy", Access.User, RemoveFan);
            yield return R("/friendships/friends", Access.Square, r => UserPage(r, u => Enumerable.Reverse(u.Following).Select(id => Store.Users[id])));
            yield return R("/friendships/followers", Access.Square, r => UserPage(r, u => Store.Followers(u).OrderByDescending(f => f.FollowSeq.GetValueOrDefault(u.Id))));
            yield return R("/friendships/exists_batch", Access.User, Relations);
            yield return R("/friendships/remark_update", Access.User, UpdateRemark);
            yield return R("/friendships/remark_batch", Access.User, RemarkBatch);
            yield return R("/blocks/create", Access.User, Block);
            yield return R("/blocks/destroy", Access.User, Unblock);
            yield return R("/blocks/blocking", Access.User, Blocking);
            yield return R("/blocks/exists", Access.User, r => { User u = Target(r); return u == null ? NoUser() : Out.Result(r.Me.Blocked.ContainsKey(u.Id)); });
            yield return R("/search/users", Access.Square, SearchUsers);
            yield return R("/search/at_users", Access.User, AtUsers);
            yield return R("/users/hot", Access.Square, r => Out.Json(new JsonObject { ["users"] = Out.Array(Ranked(r).Take(r.Int("count", 20) > 0 ? r.Int("count", 20) : 20).Select(u => (JsonNode)Out.U(u, r))) }));
            yield return R("/groups/listed", Access.User, GroupsListed);
            yield return R("/groups/members_add", Access.User, AddMember);
            yield return R("/groups/members_destroy", Access.User, RemoveMember);
            yield return R("/groups/update", Access.User, RenameGroup);
            yield return R("/groups/create", Access.User, CreateGroup);
            yield return R("/groups/destory", Access.User, DestroyGroup);
            yield return R("/groups/allmembers", Access.User, r => GroupMembers(r, false));
            yield return R("/groups/members", Access.User, r => GroupMembers(r, true));
            yield return R("/groups/groupuserall", Access.User, GroupsAndFriends);
            yield return R("/groups", Access.User, r => Out.Json(Out.GroupList(MyGroups(r.Me))));
        }

        static Reply FollowUser(Req r)
        {
            Reply bad = CheckCaptcha(r);
            if (bad != null) return bad;
            User u = Target(r);
            if (u == null) return NoUser();
            if (u.Id == r.Me.Id) return Out.Error("20504", "you cannot follow yourself");
            if (u.Blocked.ContainsKey(r.Me.Id)) return Out.Error("20507", "the user does not take followers from you");
            if (r.Me.Following.Contains(u.Id)) return Out.Error("20506", "already following");
            r.Me.Blocked.Remove(u.Id);
            Store.Follow(r.Me, u);
            return Out.Json(Out.U(u, r));
        }

        static Reply UnfollowUser(Req r)
        {
            User u = Target(r);
            if (u == null) return NoUser();
            if (!r.Me.Following.Remove(u.Id)) return Out.Error("20522", "not following");
            return Out.Json(Out.U(u, r));
        }

        static Reply RemoveFan(Req r)
        {
            User u = Target(r);
            if (u == null) return NoUser();
            if (!u.Following.Remove(r.Me.Id)) return Out.Error("20523", "not a follower");
            return Out.Json(Out.U(u, r));
        }

        /// <summary>Friends or fans of uid/screen_name (the signed-in user when absent), by cursor and count.</summary>
        static Reply UserPage(Req r, Func<User, IEnumerable<User>> of)
        {
            User u = r.Has("uid") || r.Has("screen_name") ? Target(r) : r.Me;
            if (u == null) return r.Has("uid") || r.Has("screen_name") ? NoUser() : Out.Error("21301", "auth failed");
            var page = Paged.ByCursor(of(u), r, "count", out Paged p, 50);
            return Out.Json(Out.L("users", page.Select(x => (JsonNode)Out.U(x, r, true)), p));
        }

        /// <summary>0 stranger, 1 the target follows me, 2 I follow the target, 3 both, 4 the target is in my blacklist.</summary>
        static Reply Relations(Req r)
        {
            var a = new JsonArray();
            foreach (string id in (r["uids"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                User u = Store.FindUser(id, null);
                if (u == null) continue;
                int result = r.Me.Blocked.ContainsKey(u.Id) ? 4 : (Store.Follows(u, r.Me) ? 1 : 0) + (Store.Follows(r.Me, u) ? 2 : 0);
                a.Add(new JsonObject { ["id"] = id, ["result"] = result });
            }
            return Out.Json(a);
        }

        static Reply UpdateRemark(Req r)
        {
            User u = Target(r);
            if (u == null) return NoUser();
            string remark = (r["remark"] ?? "").Trim();
            if (remark.Length == 0) r.Me.Remarks.Remove(u.Id);
            else r.Me.Remarks[u.Id] = remark;
            return Out.Json(Out.U(u, r));
        }

        static Reply RemarkBatch(Req r)
        {
            var o = new JsonObject();
            foreach (string id in (r["uids"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                if (long.TryParse(id, out long n) && Store.Users.ContainsKey(n))
                    o[id] = r.Me.Remarks.TryGetValue(n, out string rm) ? rm : "";
            return o.Count == 0 ? NoUser() : Out.Json(o);
        }

        static Reply Block(Req r)
        {
            User u = Target(r);
            if (u == null) return NoUser();
            if (u.Id == r.Me.Id) return Out.Error("20504", "you cannot block yourself");
            if (!r.Me.Blocked.ContainsKey(u.Id)) r.Me.Blocked[u.Id] = DateTimeOffset.Now;
            r.Me.Following.Remove(u.Id);
            u.Following.Remove(r.Me.Id);
            return Out.Json(Out.U(u, r));
        }

        static Reply Unblock(Req r)
        {
            User u = Target(r);
            if (u == null) return NoUser();
            if (!r.Me.Blocked.Remove(u.Id)) return Out.Error("20524", "not in the blacklist");
            return Out.Json(Out.U(u, r));
        }

        static Reply Blocking(Req r)
        {
            var list = r.Me.Blocked.OrderByDescending(kv => kv.Value).ToList();
            var page = Paged.ByPage(list, r, out Paged p);
            return Out.Json(Out.L("users", page.Select(kv => (JsonNode)new JsonObject
            {
                ["idstr"] = kv.Key.ToString(CultureInfo.InvariantCulture),
                ["user"] = Out.U(Store.Users[kv.Key], r),
                ["created_at"] = Out.D(kv.Value)
            }), p));
        }

        static bool Like(string s, string q) { return (s ?? "").IndexOf(q, StringComparison.OrdinalIgnoreCase) >= 0; }

        static Reply SearchUsers(Req r)
        {
            string q = (r["q"] ?? "").Trim();
            bool byNick = r["snick"] != "0", byIntro = r["sintro"] == "1";
            var list = Store.Users.Values.Where(u => q.Length > 0 && (byNick && Like(u.Name, q) || byIntro && Like(u.Description, q)));
            if (r.Has("gender")) list = list.Where(u => u.Gender == r["gender"]);
            if (r.Has("province")) list = list.Where(u => u.Province == r["province"]);
            if (r.Has("city")) list = list.Where(u => u.City == r["city"]);
            var ordered = list.OrderByDescending(u => Store.Followers(u).Count()).ThenBy(u => u.Id);
            var page = Paged.ByPage(ordered, r, out Paged p);
            JsonObject o = Out.L("users", page.Select(u => (JsonNode)Out.U(u, r)), p);
            return Out.Json(o);
        }

        /// <summary>type 0: the users I follow; type 1: my fans; matched on name or remark.</summary>
        static Reply AtUsers(Req r)
        {
            string q = (r["q"] ?? "").Trim();
            IEnumerable<User> pool = r["type"] == "1" ? Store.Followers(r.Me) : r.Me.Following.Select(id => Store.Users[id]);
            int count = r.Int("count", 10);
            var a = new JsonArray();
            foreach (User u in pool.Where(u => Like(u.Name, q) || r.Me.Remarks.TryGetValue(u.Id, out string rm) && Like(rm, q)).Take(count > 0 ? count : 10))
                a.Add(new JsonObject
                {
                    ["uid"] = u.Id.ToString(CultureInfo.InvariantCulture),
                    ["nickname"] = u.Name,
                    ["remark"] = r.Me.Remarks.TryGetValue(u.Id, out string rm2) ? rm2 : "",
                    ["ProfileImage"] = Out.Avatar(u, r)
                });
            return Out.Json(a);
        }

        static IEnumerable<Group> MyGroups(User me)
        {
            return Store.Groups.Values.Where(g => g.OwnerId == me.Id).OrderBy(g => g.Id);
        }

        static Group MyGroup(Req r)
        {
            return Store.Groups.TryGetValue(r.Long("list_id"), out Group g) && g.OwnerId == r.Me.Id ? g : null;
        }

        static Reply NoGroup() { return Out.Error("20601", "group does not exist"); }

        static Reply GroupsListed(Req r)
        {
            User owner = Store.FindUser(r["owner_uid"], null) ?? r.Me;
            if (owner.Id != r.Me.Id) return Out.Error("20602", "not your groups");
            var ids = new HashSet<long>((r["uids"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(s => long.TryParse(s, out long n) ? n : 0));
            return Out.Json(new JsonArray(Out.GroupList(MyGroups(owner).Where(g => g.Members.Any(ids.Contains)))));
        }

        static Reply AddMember(Req r)
        {
            Group g = MyGroup(r);
            if (g == null) return NoGroup();
            User u = Target(r);
            if (u == null) return NoUser();
            if (!g.Members.Contains(u.Id)) g.Members.Add(u.Id);
            return Out.Result(true);
        }

        static Reply RemoveMember(Req r)
        {
            Group g = MyGroup(r);
            if (g == null) return NoGroup();
            User u = Target(r);
            if (u == null) return NoUser();
            if (!g.Members.Remove(u.Id)) return Out.Error("20603", "not a member of the group");
            return Out.Json(Out.G(g));
        }

        static Reply RenameGroup(Req r)
        {
            Group g = MyGroup(r);
            if (g == null) return NoGroup();
            string name = (r["name"] ?? "").Trim();
            if (name.Length == 0) return Out.Error("10016", "name is missing");
            if (MyGroups(r.Me).Any(x => x.Id != g.Id && x.Name == name)) return Out.Error("20604", "a group of that name exists");
            g.Name = name;
            return Out.Json(Out.G(g));
        }

        static Reply CreateGroup(Req r)
        {
            string name = (r["name"] ?? "").Trim();
            if (name.Length == 0) return Out.Error("10016", "name is missing");
            if (MyGroups(r.Me).Any(x => x.Name == name)) return Out.Error("20604", "a group of that name exists");
            var g = new Group { Id = Store.NextId(), OwnerId = r.Me.Id, Name = name };
            Store.Groups[g.Id] = g;
            return Out.Json(Out.G(g));
        }

        static Reply DestroyGroup(Req r)
        {
            Group g = MyGroup(r);
            if (g == null) return NoGroup();
            Store.Groups.Remove(g.Id);
            return Out.Json(Out.G(g));
        }

        static Reply GroupMembers(Req r, bool paged)
        {
            Group g = MyGroup(r);
            if (g == null) return NoGroup();
            var members = Enumerable.Reverse(g.Members).Select(id => Store.Users[id]).ToList();
            Paged p = new Paged { Total = members.Count };
            if (paged) members = Paged.ByCursor(members, r, "count", out p);
            return Out.Json(Out.L("users", members.Select(u => (JsonNode)Out.U(u, r)), p));
        }

        static Reply GroupsAndFriends(Req r)
        {
            var friends = Enumerable.Reverse(r.Me.Following).Select(id => Store.Users[id]).ToList();
            return Out.Json(new JsonObject
            {
                ["grouplist"] = Out.GroupList(MyGroups(r.Me)),
                ["userlist"] = Out.L("users", friends.Select(u => (JsonNode)Out.U(u, r)), new Paged { Total = friends.Count })
            });
        }
    }
}
