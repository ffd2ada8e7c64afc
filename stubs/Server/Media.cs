// Stands in for the service's servers: the image and file addresses the replies hand out
// (avatars at /img/50/ and /img/180/, status pictures, attachments, emoticons, captcha
// pictures, static maps) and the short-link redirects.
using System;
using System.Linq;

namespace StubServer
{
    public static class Media
    {
        /// <summary>A 1x1 PNG, the picture of anything that has none of its own.</summary>
        public static readonly byte[] Blank = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");

        public static Reply Serve(Req r, string path)
        {
            string[] seg = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
            if (seg.Length == 0) return null;
            switch (seg[0])
            {
                case "img":
                    // /img/{size}/{uid}/{version}.jpg
                    if (seg.Length == 4 && long.TryParse(seg[2], out long uid))
                    {
                        if (!Store.Users.TryGetValue(uid, out User u)) return NotFound();
                        return u.Avatar != null ? Out.Bytes(u.Avatar, Type(u.Avatar)) : Out.Bytes(Blank, "image/png");
                    }
                    return null;
                case "p":
                    // /p/{thumbnail|bmiddle|large}/{picture id}.jpg
                    if (seg.Length == 3)
                    {
                        string id = seg[2].EndsWith(".jpg") ? seg[2].Substring(0, seg[2].Length - 4) : seg[2];
                        return Store.Files.TryGetValue(id, out StoredFile f) ? Out.Bytes(f.Data, Type(f.Data)) : NotFound();
                    }
                    return null;
                case "f":
                    // /f/{fid}, /f/{fid}/raw, /f/{fid}/t: the attachment bytes (a thumbnail is the picture itself)
                    if (seg.Length >= 2 && seg.Length <= 3)
                    {
                        if (!Store.Files.TryGetValue(seg[1], out StoredFile f) || f.PairFid == null) return NotFound();
                        if (seg.Length == 3 && seg[2] == "t" && !f.Type.StartsWith("image/")) return Out.Bytes(Blank, "image/png");
                        return Out.Bytes(f.Data, f.Type);
                    }
                    return null;
                case "e":
                    return seg.Length == 2 && Api.Emotions.Any(e => e.Item2 + ".gif" == seg[1] || e.Item2 == seg[1]) ? Out.Bytes(Blank, "image/png") : null;
                case "cap":
                    return seg.Length == 1 ? Out.Bytes(Blank, "image/png") : null;
                case "staticmap":
                    // the map picture of a status's position on its details page
                    return seg.Length == 1 ? Out.Bytes(Blank, "image/png") : null;
                case "s":
                    if (seg.Length == 2)
                    {
                        if (!Store.ShortUrls.TryGetValue(seg[1], out string target)) return NotFound();
                        return new Reply { Status = 302, Location = target, ContentType = "text/plain" };
                    }
                    return null;
            }
            return null;
        }

        static Reply NotFound()
        {
            return new Reply { Status = 404, ContentType = "text/plain" };
        }

        public static string Type(byte[] d)
        {
            if (d.Length > 3 && d[0] == 0x89 && d[1] == 'P') return "image/png";
            if (d.Length > 3 && d[0] == 'G' && d[1] == 'I' && d[2] == 'F') return "image/gif";
            if (d.Length > 3 && d[0] == 0xFF && d[1] == 0xD8) return "image/jpeg";
            return "application/octet-stream";
        }

        /// <summary>Width and height from a PNG, GIF or JPEG header; 0 when it is none of them.</summary>
        public static void Size(byte[] d, out int w, out int h)
        {
            w = h = 0;
            string t = Type(d);
            if (t == "image/png" && d.Length >= 24)
            {
                w = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
                h = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
            }
            else if (t == "image/gif" && d.Length >= 10)
            {
                w = d[6] | d[7] << 8;
                h = d[8] | d[9] << 8;
            }
            else if (t == "image/jpeg")
            {
                int i = 2;
                while (i + 9 < d.Length && d[i] == 0xFF)
                {
                    byte marker = d[i + 1];
                    int len = d[i + 2] << 8 | d[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        h = d[i + 5] << 8 | d[i + 6];
                        w = d[i + 7] << 8 | d[i + 8];
                        return;
                    }
                    i += 2 + len;
                }
            }
        }
    }
}
