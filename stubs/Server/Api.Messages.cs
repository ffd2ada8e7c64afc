// Stands in for the service's servers: direct messages, the contact list, and the file host
// that takes message attachments (whole or in chunks) and hands out their download URLs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace StubServer
{
    public static partial class Api
    {
        static IEnumerable<Route> MessageRoutes()
        {
            yield return R("/direct_messages/create", Access.User, SendMessage);
            yield return R("/direct_messages/new", Access.User, SendMessage);
            yield return R("/direct_messages/conversation", Access.User, Conversation);
            yield return R("/direct_messages/with", Access.User, Conversation);
            yield return R("/direct_messages/user_list", Access.User, ContactList);
            yield return R("/direct_messages/destroy_batch", Access.User, DeleteMessages);
            yield return R("/direct_messages/destroy", Access.User, DeleteMessage);
            yield return R("/direct_messages/sent", Access.User, r => MessageArray(r, Mine(r.Me).Where(m => m.SenderId == r.Me.Id)));
            yield return R("/direct_messages", Access.User, r => MessageArray(r, Mine(r.Me).Where(m => m.RecipientId == r.Me.Id)));
            yield return R("/file/file_new/upload_init", Access.OAuth, UploadInit, Program.WeipanHost);
            yield return R("/file/file_new/upload_chunk", Access.OAuth, UploadChunk, Program.WeipanHost);
            yield return R("/file/file_new/upload_merge", Access.OAuth, UploadMerge, Program.WeipanHost);
            yield return R("/file/file_new/upload_whole", Access.OAuth, UploadWhole, Program.WeipanHost);
            yield return R("/file/attachment/info", Access.OAuth, AttachmentInfo, Program.WeipanHost);
        }

        /// <summary>Messages the user sent or received and has not deleted, newest first.</summary>
        static IEnumerable<DirectMessage> Mine(User me)
        {
            return Store.Messages.Values.Where(m => (m.SenderId == me.Id || m.RecipientId == me.Id) && !m.DeletedFor.Contains(me.Id)).OrderByDescending(m => m.Id);
        }

        static long Peer(DirectMessage m, User me) { return m.SenderId == me.Id ? m.RecipientId : m.SenderId; }

        static Reply SendMessage(Req r)
        {
            Reply bad = CheckCaptcha(r);
            if (bad != null) return bad;
            User to = Store.FindUser(r["uid"] ?? r["user_id"], r["screen_name"]);
            if (to == null) return NoUser();
            if (to.Blocked.ContainsKey(r.Me.Id)) return Out.Error("20508", "the user does not take your messages");
            string text = r["text"] ?? "";
            var m = new DirectMessage { Id = Store.NextId(), SenderId = r.Me.Id, RecipientId = to.Id, Text = text };
            foreach (string fid in (r["fids"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                if (!Store.Files.TryGetValue(fid, out StoredFile f) || f.OwnerId != r.Me.Id && f.ReceiverId != r.Me.Id) return Out.Error("20801", "attachment does not exist");
                m.Fids.Add(fid);
            }
            if (text.Trim().Length == 0 && m.Fids.Count == 0) return Out.Error("10016", "text is missing");
            Store.Messages[m.Id] = m;
            to.Bump("dm");
            return Out.Json(Out.Dm(m, r));
        }

        static Reply Conversation(Req r)
        {
            User peer = Store.FindUser(r["uid"] ?? r["id"], r["screen_name"]);
            if (peer == null) return NoUser();
            var list = Mine(r.Me).Where(m => Peer(m, r.Me) == peer.Id);
            var page = Paged.ById(list, m => m.Id, r, out Paged p);
            return Out.Json(Out.L("direct_messages", page.Select(m => (JsonNode)Out.Dm(m, r)), p));
        }

        static Reply MessageArray(Req r, IEnumerable<DirectMessage> list)
        {
            var page = Paged.ById(list, m => m.Id, r, out Paged p);
            return Out.Json(Out.Array(page.Select(m => (JsonNode)Out.Dm(m, r))));
        }

        /// <summary>One entry per contact with the last message, most recent contact first; cursor is an offset, page the page size.</summary>
        static Reply ContactList(Req r)
        {
            var last = Mine(r.Me).GroupBy(m => Peer(m, r.Me)).Select(g => g.First()).OrderByDescending(m => m.Id);
            var page = Paged.ByCursor(last, r, "page", out Paged p);
            var items = page.Select(m => (JsonNode)new JsonObject { ["user"] = Out.U(Store.Users[Peer(m, r.Me)], r), ["direct_message"] = Out.Jm(m, r) });
            return Out.Json(new JsonObject
            {
                ["user_list"] = Out.Array(items),
                ["next_cursor"] = int.Parse(p.Next, CultureInfo.InvariantCulture),
                ["previous_cursor"] = int.Parse(p.Previous, CultureInfo.InvariantCulture),
                ["total_number"] = p.Total
            });
        }

        static Reply DeleteMessages(Req r)
        {
            List<DirectMessage> gone;
            if (r.Has("uid"))
            {
                User peer = Store.FindUser(r["uid"], null);
                if (peer == null) return NoUser();
                gone = Mine(r.Me).Where(m => Peer(m, r.Me) == peer.Id).ToList();
            }
            else
            {
                var ids = new HashSet<string>((r["ids"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
                gone = Mine(r.Me).Where(m => ids.Contains(m.Id.ToString(CultureInfo.InvariantCulture))).ToList();
            }
            foreach (DirectMessage m in gone) m.DeletedFor.Add(r.Me.Id);
            return Out.Result(true);
        }

        static Reply DeleteMessage(Req r)
        {
            DirectMessage m = Mine(r.Me).FirstOrDefault(x => x.Id == r.Long("id"));
            if (m == null) return Out.Error("20802", "message does not exist");
            m.DeletedFor.Add(r.Me.Id);
            return Out.Json(Out.Dm(m, r));
        }

        static Reply UploadRes(int code, string message, JsonObject data = null)
        {
            var o = new JsonObject { ["err_code"] = code, ["err_msg"] = message };
            if (data != null) o["data"] = data;
            return Out.Json(o);
        }

        static string Md5(byte[] data) { return Convert.ToHexString(MD5.HashData(data)).ToLowerInvariant(); }

        /// <summary>An md5 given as 32 hex digits must match; other forms are not checked.</summary>
        static bool Md5Mismatch(string given, byte[] data)
        {
            return given != null && given.Length == 32 && given.All(Uri.IsHexDigit) && !string.Equals(given, Md5(data), StringComparison.OrdinalIgnoreCase);
        }

        static string Mime(string fileName, string given)
        {
            string ext = System.IO.Path.GetExtension(fileName ?? "").ToLowerInvariant();
            switch (ext)
            {
                case ".jpg": case ".jpeg": return "image/jpeg";
                case ".png": return "image/png";
                case ".gif": return "image/gif";
                case ".mp3": return "audio/mpeg";
                case ".txt": return "text/plain";
            }
            return string.IsNullOrEmpty(given) || given == "application/octet-stream" ? "application/octet-stream" : given;
        }

        /// <summary>Keeps the file twice over: the sender's fid and the receiver's recv_fid.</summary>
        static JsonObject StoreAttachment(User owner, long receiver, string name, byte[] data, string type)
        {
            string fid = Store.NextId().ToString(CultureInfo.InvariantCulture), recv = Store.NextId().ToString(CultureInfo.InvariantCulture);
            type = Mime(name, type);
            var mine = new StoredFile { Fid = fid, OwnerId = owner.Id, ReceiverId = receiver, Name = name, Type = type, Data = data, PairFid = recv };
            var theirs = new StoredFile { Fid = recv, OwnerId = owner.Id, ReceiverId = receiver, Name = name, Type = type, Data = data, PairFid = fid, Created = mine.Created };
            Store.Files[fid] = mine;
            Store.Files[recv] = theirs;
            return new JsonObject
            {
                ["upload_key"] = "",
                ["fid"] = fid,
                ["recv_fid"] = recv,
                ["name"] = name,
                ["dir_id"] = "0",
                ["ctime"] = Out.Unix(mine.Created),
                ["size"] = data.Length.ToString(CultureInfo.InvariantCulture),
                ["type"] = type
            };
        }

        static Reply UploadInit(Req r)
        {
            if (!r.Has("file_name")) return UploadRes(1, "file_name is missing");
            var u = new UploadSession { Key = NewKey(), OwnerId = r.Me.Id, FileName = r["file_name"], Size = r.Long("size"), ReceiverId = r.Long("receiver_uid") };
            Store.Uploads[u.Key] = u;
            return UploadRes(0, "", new JsonObject { ["upload_key"] = u.Key });
        }

        static Reply UploadChunk(Req r)
        {
            if (!Store.Uploads.TryGetValue(r["upload_key"] ?? "", out UploadSession u) || u.OwnerId != r.Me.Id) return UploadRes(2, "upload_key is wrong");
            if (!r.Files.TryGetValue("data", out UploadedFile part)) return UploadRes(1, "data is missing");
            int number = r.Int("part_number", 0);
            if (number < 1) return UploadRes(1, "part_number is wrong");
            if (Md5Mismatch(r["md5"], part.Data)) return UploadRes(3, "md5 of the part does not match");
            u.Parts[number] = part.Data;
            if (r["merge"] != "yes") return UploadRes(0, "", new JsonObject());
            return Merge(r, u);
        }

        static Reply UploadMerge(Req r)
        {
            if (!Store.Uploads.TryGetValue(r["upload_key"] ?? "", out UploadSession u) || u.OwnerId != r.Me.Id) return UploadRes(2, "upload_key is wrong");
            return Merge(r, u);
        }

        /// <summary>Joins parts 1..N (N from the part list, else the parts held); a missing part answers 711.</summary>
        static Reply Merge(Req r, UploadSession u)
        {
            string[] md5s = (r["parts"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            int count = md5s.Length > 0 ? md5s.Length : (u.Parts.Count == 0 ? 0 : u.Parts.Keys.Max());
            var all = new List<byte>();
            for (int n = 1; n <= count; n++)
            {
                if (!u.Parts.TryGetValue(n, out byte[] data)) return UploadRes(711, "part " + n + " is missing, merge later");
                if (md5s.Length > 0 && Md5Mismatch(md5s[n - 1], data)) return UploadRes(3, "md5 of part " + n + " does not match");
                all.AddRange(data);
            }
            byte[] file = all.ToArray();
            if (count == 0 || Md5Mismatch(r["file_md5"], file) || u.Size > 0 && file.Length != u.Size) return UploadRes(711, "file is incomplete, merge later");
            Store.Uploads.Remove(u.Key);
            JsonObject data2 = StoreAttachment(r.Me, u.ReceiverId, u.FileName, file, null);
            data2["upload_key"] = u.Key;
            return UploadRes(0, "", data2);
        }

        static Reply UploadWhole(Req r)
        {
            if (!r.Files.TryGetValue("data", out UploadedFile f)) return UploadRes(1, "data is missing");
            if (Md5Mismatch(r["md5"], f.Data)) return UploadRes(3, "md5 does not match");
            return UploadRes(0, "", StoreAttachment(r.Me, r.Long("receiver_uid"), r["file_name"] ?? f.FileName, f.Data, f.ContentType));
        }

        static Reply AttachmentInfo(Req r)
        {
            if (!Store.Files.TryGetValue(r["fid"] ?? "", out StoredFile f) || f.PairFid == null || f.OwnerId != r.Me.Id && f.ReceiverId != r.Me.Id)
                return Out.Error("20801", "attachment does not exist");
            Media.Size(f.Data, out int w, out int h);
            return Out.Json(new JsonObject
            {
                ["fid"] = f.Fid,
                ["uid"] = f.OwnerId.ToString(CultureInfo.InvariantCulture),
                ["sha1"] = Convert.ToHexString(SHA1.HashData(f.Data)).ToLowerInvariant(),
                ["name"] = f.Name,
                ["ctime"] = Out.Unix(f.Created),
                ["ltime"] = Out.Unix(f.Created),
                ["dir_id"] = "0",
                ["size"] = f.Data.Length.ToString(CultureInfo.InvariantCulture),
                ["type"] = f.Type,
                ["w"] = w.ToString(CultureInfo.InvariantCulture),
                ["h"] = h.ToString(CultureInfo.InvariantCulture),
                ["url"] = r.Base + "/f/" + f.Fid,
                ["thumbnail"] = r.Base + "/f/" + f.Fid + "/t",
                ["s3_url"] = r.Base + "/f/" + f.Fid + "/raw"
            });
        }
    }
}
