// Stands in for the service's servers: everything the replacement server keeps, in memory.
// One lock (Store.Gate) guards all of it; handlers take it for the whole request.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace StubServer
{
    public class User
    {
        public long Id;
        public string Name;
        /// <summary>The account name it signs in with; a new nickname (activation, profile edit) changes Name only.</summary>
        public string Login;
        public string Password;
        /// <summary>Set by a wrong password: the next sign-in must answer a captcha.</summary>
        public bool NeedsCaptcha;
        public bool Activated = true;
        public string Description = "";
        public string Gender = "n";
        public string Province = "11";
        public string City = "1";
        public string Location = "";
        public string Url = "";
        public string Email = "";
        public string Birth = "";
        public string Mobile = "";
        /// <summary>The last address book the user uploaded: contact name and phone number.</summary>
        public List<KeyValuePair<string, string>> AddressBook = new List<KeyValuePair<string, string>>();
        public bool Verified;
        public DateTimeOffset Created = DateTimeOffset.Now;
        public byte[] Avatar;
        public int AvatarVersion;
        /// <summary>Users this one follows, oldest first.</summary>
        public List<long> Following = new List<long>();
        /// <summary>When each follow was made (an id from NextId), to list fans newest first.</summary>
        public Dictionary<long, long> FollowSeq = new Dictionary<long, long>();
        /// <summary>Blocked uid and when.</summary>
        public Dictionary<long, DateTimeOffset> Blocked = new Dictionary<long, DateTimeOffset>();
        public Dictionary<long, string> Remarks = new Dictionary<long, string>();
        public List<Favorite> Favorites = new List<Favorite>();
        /// <summary>Followed topic ids, oldest first.</summary>
        public List<long> Topics = new List<long>();
        public Dictionary<string, int> Unread = new Dictionary<string, int>();
        public double? Lat, Lon;
        public bool SharePosition = true;
        public DateTimeOffset PositionTime;

        public void Bump(string key, int by = 1)
        {
            Unread.TryGetValue(key, out int v);
            Unread[key] = Math.Max(0, v + by);
        }
        public int Count(string key) { Unread.TryGetValue(key, out int v); return v; }
    }

    public class Status
    {
        public long Id;
        public long UserId;
        public string Text = "";
        public string Source = "";
        public DateTimeOffset Created = DateTimeOffset.Now;
        /// <summary>The original status of a repost (the root of the chain).</summary>
        public long RootId;
        /// <summary>The status this one reposted directly (may be a repost itself).</summary>
        public long ParentId;
        public string PicId;
        public double? Lat, Lon;
        public string PoiId, PoiTitle;
        public bool Hidden;
        public long InReplyTo;
        public bool Deleted;
    }

    public class Comment
    {
        public long Id;
        public long UserId;
        public long StatusId;
        public long ReplyTo;
        public string Text = "";
        public string Source = "";
        public DateTimeOffset Created = DateTimeOffset.Now;
        public bool Deleted;
    }

    public class Favorite
    {
        public long StatusId;
        public DateTimeOffset Time = DateTimeOffset.Now;
    }

    public class Group
    {
        public long Id;
        public long OwnerId;
        public string Name;
        public DateTimeOffset Created = DateTimeOffset.Now;
        public List<long> Members = new List<long>();
    }

    public class DirectMessage
    {
        public long Id;
        public long SenderId, RecipientId;
        public string Text = "";
        public DateTimeOffset Created = DateTimeOffset.Now;
        public List<string> Fids = new List<string>();
        public HashSet<long> DeletedFor = new HashSet<long>();
    }

    public class StoredFile
    {
        public string Fid;
        public long OwnerId;
        public string Name;
        public string Type;
        public byte[] Data;
        public DateTimeOffset Created = DateTimeOffset.Now;
        /// <summary>The other copy (sender's fid and receiver's recv_fid name the same bytes).</summary>
        public string PairFid;
        public long ReceiverId;
    }

    public class UploadSession
    {
        public string Key;
        public long OwnerId;
        public string FileName;
        public long Size;
        public long ReceiverId;
        public Dictionary<int, byte[]> Parts = new Dictionary<int, byte[]>();
    }

    public class Topic
    {
        public long Id;
        public string Name;
    }

    /// <summary>A place a post can be attached to.</summary>
    public class Poi
    {
        public string Id, Title, Address, Category;
        public double Lat, Lon;
    }

    public class Notice
    {
        public long Id;
        public long ToUid;
        public long SenderUid;
        public string AppKey62;
        public string Title, Content;
        public DateTimeOffset Created = DateTimeOffset.Now;
        public bool Read;
    }

    public class Captcha
    {
        public string Cpt, Question, Answer, Entry;
    }

    public static class Store
    {
        public static readonly object Gate = new object();
        public const long OfficialUid = 2004287405;
        public const string SquareGsid = "YOUR_SQUARE_GSID";
        public const string OfficialAppKey62 = "2bVfQ1";

        static long nextId = 3500000000;
        /// <summary>Ids are numeric and grow over time, shared by statuses, comments, messages, groups.</summary>
        public static long NextId() { return ++nextId; }
        static long nextUid = 1000;

        public static Dictionary<long, User> Users = new Dictionary<long, User>();
        public static Dictionary<long, Status> Statuses = new Dictionary<long, Status>();
        public static Dictionary<long, Comment> Comments = new Dictionary<long, Comment>();
        public static Dictionary<long, Group> Groups = new Dictionary<long, Group>();
        public static Dictionary<long, DirectMessage> Messages = new Dictionary<long, DirectMessage>();
        public static Dictionary<string, StoredFile> Files = new Dictionary<string, StoredFile>();
        public static Dictionary<string, UploadSession> Uploads = new Dictionary<string, UploadSession>();
        public static Dictionary<long, Topic> Topics = new Dictionary<long, Topic>();
        public static List<Notice> Notices = new List<Notice>();
        public static Dictionary<string, string> ShortUrls = new Dictionary<string, string>();
        public static Dictionary<string, Captcha> Captchas = new Dictionary<string, Captcha>();
        public static Dictionary<string, Poi> Pois = new Dictionary<string, Poi>();
        /// <summary>gsid -> uid, oauth token -> uid, the client's "i" value -> uid of its last session.</summary>
        public static Dictionary<string, long> Sessions = new Dictionary<string, long>();
        public static Dictionary<string, long> Tokens = new Dictionary<string, long>();
        public static Dictionary<string, long> LastByI = new Dictionary<string, long>();
        /// <summary>Push registrations: gdid -> (device key, uid, rule).</summary>
        public static Dictionary<string, PushDevice> Push = new Dictionary<string, PushDevice>();
        public static List<string> Logs = new List<string>();

        public class PushDevice
        {
            public string Gdid, DeviceKey;
            public long Uid;
            public bool Open = true;
            public int Switch = 45;
            public string Start = "08:00:00", End = "23:00:00", Zone = "8";
        }

        public static User AddUser(string name, string password, bool activated, long id = 0)
        {
            var u = new User { Id = id != 0 ? id : ++nextUid, Name = name, Login = name, Password = password, Activated = activated };
            Users[u.Id] = u;
            return u;
        }

        public static User FindUser(string uid, string screenName)
        {
            if (!string.IsNullOrEmpty(uid) && long.TryParse(uid, out long id) && Users.TryGetValue(id, out User u)) return u;
            if (!string.IsNullOrEmpty(screenName)) return Users.Values.FirstOrDefault(x => x.Name == screenName);
            return null;
        }

        public static User ByName(string name)
        {
            return Users.Values.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public static Status Live(long id)
        {
            return Statuses.TryGetValue(id, out Status s) && !s.Deleted ? s : null;
        }

        static readonly Regex mention = new Regex(@"@([^\s@:：,，;；!！?？#/]+)");
        static readonly Regex topic = new Regex(@"#([^#]+)#");

        public static IEnumerable<User> Mentioned(string text)
        {
            foreach (Match m in mention.Matches(text ?? ""))
            {
                User u = ByName(m.Groups[1].Value);
                if (u != null) yield return u;
            }
        }

        public static bool Mentions(string text, User u)
        {
            return Mentioned(text).Any(x => x.Id == u.Id);
        }

        public static IEnumerable<string> TopicsIn(string text)
        {
            foreach (Match m in topic.Matches(text ?? "")) yield return m.Groups[1].Value.Trim();
        }

        public static Topic TopicByName(string name, bool create)
        {
            Topic t = Topics.Values.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
            if (t == null && create && !string.IsNullOrEmpty(name))
            {
                t = new Topic { Id = NextId(), Name = name };
                Topics[t.Id] = t;
            }
            return t;
        }

        public static int RepostCount(long id)
        {
            return Statuses.Values.Count(x => !x.Deleted && (x.ParentId == id || x.RootId == id));
        }

        public static int CommentCount(long id)
        {
            return Comments.Values.Count(x => !x.Deleted && x.StatusId == id);
        }

        public static bool Follows(User a, User b)
        {
            return a != null && b != null && a.Following.Contains(b.Id);
        }

        public static IEnumerable<User> Followers(User u)
        {
            return Users.Values.Where(x => x.Following.Contains(u.Id));
        }

        /// <summary>Posts a status and raises the counters it touches (home, mentions).</summary>
        public static Status Post(User author, string text, string source, Status parent = null)
        {
            var s = new Status { Id = NextId(), UserId = author.Id, Text = text ?? "", Source = source ?? "" };
            if (parent != null)
            {
                s.ParentId = parent.Id;
                s.RootId = parent.RootId != 0 ? parent.RootId : parent.Id;
            }
            Statuses[s.Id] = s;
            foreach (User f in Followers(author)) f.Bump("status");
            foreach (User m in Mentioned(s.Text).Distinct())
                if (m.Id != author.Id) m.Bump("mention_status");
            foreach (string t in TopicsIn(s.Text)) TopicByName(t, true);
            return s;
        }

        public static Comment AddComment(User author, Status s, string text, string source, Comment replyTo = null)
        {
            var c = new Comment { Id = NextId(), UserId = author.Id, StatusId = s.Id, Text = text ?? "", Source = source ?? "", ReplyTo = replyTo != null ? replyTo.Id : 0 };
            Comments[c.Id] = c;
            var told = new HashSet<long> { author.Id };
            if (told.Add(s.UserId) && Users.TryGetValue(s.UserId, out User owner)) owner.Bump("cmt");
            if (replyTo != null && told.Add(replyTo.UserId) && Users.TryGetValue(replyTo.UserId, out User replied)) replied.Bump("cmt");
            foreach (User m in Mentioned(c.Text).Distinct())
                if (m.Id != author.Id) m.Bump("mention_cmt");
            return c;
        }

        public static void Follow(User a, User b)
        {
            if (a.Following.Contains(b.Id)) return;
            a.Following.Add(b.Id);
            a.FollowSeq[b.Id] = NextId();
            b.Bump("follower");
        }

        public static Notice Notify(long to, long sender, string appKey62, string title, string content)
        {
            var n = new Notice { Id = NextId(), ToUid = to, SenderUid = sender, AppKey62 = appKey62, Title = title, Content = content };
            Notices.Add(n);
            if (Users.TryGetValue(to, out User u)) u.Bump("notice");
            return n;
        }

        /// <summary>The fixed account that the app follows and shows, with one post of its own; and the places.</summary>
        public static void Seed()
        {
            User official = AddUser("CyneRel", Guid.NewGuid().ToString("N"), true, OfficialUid);
            official.Verified = true;
            official.Description = "CyneRel";
            Post(official, "#CyneRel# welcome", "");
            SeedPlace("Tiananmen Square", "Dongcheng, Beijing", "Sights", 39.9055, 116.3976);
            SeedPlace("Forbidden City", "4 Jingshan Front Street, Dongcheng, Beijing", "Sights", 39.9163, 116.3972);
            SeedPlace("Wangfujing Bookstore", "218 Wangfujing Street, Dongcheng, Beijing", "Shops", 39.9139, 116.4103);
            SeedPlace("Zhongguancun Cafe", "27 Zhongguancun Street, Haidian, Beijing", "Food", 39.9834, 116.3160);
            SeedPlace("The Bund", "Zhongshan Road East 1, Huangpu, Shanghai", "Sights", 31.2400, 121.4900);
            SeedPlace("Nanjing Road Station", "Nanjing Road East, Huangpu, Shanghai", "Transport", 31.2363, 121.4803);
            SeedPlace("Canton Tower", "222 Yuejiang Road West, Haizhu, Guangzhou", "Sights", 23.1066, 113.3245);
            SeedPlace("West Lake", "Xihu, Hangzhou", "Sights", 30.2590, 120.1300);
        }

        static void SeedPlace(string title, string address, string category, double lat, double lon)
        {
            var p = new Poi { Id = "P" + (Pois.Count + 1).ToString("D4"), Title = title, Address = address, Category = category, Lat = lat, Lon = lon };
            Pois[p.Id] = p;
        }
    }
}
