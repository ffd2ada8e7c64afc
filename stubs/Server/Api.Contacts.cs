// Stands in for the service's servers: the phone's address book, uploaded as a vCard file and
// matched with the accounts whose bound mobile numbers it holds.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;

namespace StubServer
{
    public static partial class Api
    {
        static IEnumerable<Route> ContactRoutes()
        {
            yield return R("/contacts/upload_vcard", Access.User, UploadVcard);
            yield return R("/contacts/get_contact_talnenex", Access.User, ContactsOnService);
        }

        /// <summary>Keeps the name and numbers of each card of the file (vcard_file) as the user's address book.</summary>
        static Reply UploadVcard(Req r)
        {
            if (!r.Files.TryGetValue("vcard_file", out UploadedFile file)) return Out.Error("10016", "vcard_file is missing");
            var book = new List<KeyValuePair<string, string>>();
            string name = "";
            var numbers = new List<string>();
            // folded lines (starting with a space or tab) continue the line before
            string text = Encoding.UTF8.GetString(file.Data).Replace("\r\n", "\n").Replace("\n ", "").Replace("\n\t", "");
            foreach (string line in text.Split('\n'))
            {
                int colon = line.IndexOf(':');
                if (colon < 0) continue;
                string key = line.Substring(0, colon).Split(';')[0].Trim().ToUpperInvariant(), value = line.Substring(colon + 1).Trim();
                if (key == "BEGIN") { name = ""; numbers.Clear(); }
                else if (key == "FN") name = value;
                else if (key == "TEL" && value.Length > 0) numbers.Add(value);
                else if (key == "END") book.AddRange(numbers.Select(n => new KeyValuePair<string, string>(name, n)));
            }
            r.Me.AddressBook = book;
            return Out.Result(true);
        }

        static string Digits(string number)
        {
            return new string((number ?? "").Where(char.IsDigit).ToArray());
        }

        /// <summary>The uploaded contacts: flag 0 an account the user follows, 1 one not followed (full: the
        /// account as a JSON string), -1 a number of no account (full empty).</summary>
        static Reply ContactsOnService(Req r)
        {
            var data = new JsonArray();
            foreach (var c in r.Me.AddressBook)
            {
                string digits = Digits(c.Value);
                User u = digits.Length == 0 ? null : Store.Users.Values.FirstOrDefault(x => Digits(x.Mobile) == digits);
                data.Add(new JsonObject
                {
                    ["name"] = c.Key,
                    ["phone"] = c.Value,
                    ["flag"] = u == null ? -1 : Store.Follows(r.Me, u) ? 0 : 1,
                    ["full"] = u == null ? "" : Out.U(u, r).ToJsonString()
                });
            }
            return Out.Json(new JsonObject { ["page"] = 1, ["remain"] = 0, ["data"] = data });
        }
    }
}
