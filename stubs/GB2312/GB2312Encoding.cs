// Stands in for the borrowed GB2312 helper the app calls (GB2312.GB2312Encoding): only the two statics the
// app uses, the spell code (initial) and the toneless pinyin of a name.
// Data: pinyin.txt lists the 6763 hanzi of GB2312, grouped by their first (most common) reading without
// tone marks (u-umlaut written as v). It was generated once from the dictionary of the npm package
// "pinyin" 4.0.0 (MIT licence).
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace GB2312
{
    public class GB2312Encoding
    {
        private static Dictionary<char, string> table;

        private static Dictionary<char, string> Table
        {
            get
            {
                if (table == null)
                {
                    var map = new Dictionary<char, string>();
                    using (Stream s = typeof(GB2312Encoding).Assembly.GetManifestResourceStream("pinyin.txt"))
                    using (var reader = new StreamReader(s, Encoding.UTF8))
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            int space = line.IndexOf(' ');
                            if (space <= 0)
                                continue;
                            string syllable = line.Substring(0, space);
                            for (int i = space + 1; i < line.Length; i++)
                                map[line[i]] = syllable;
                        }
                    }
                    table = map;
                }
                return table;
            }
        }

        /// <summary>
        /// The lower-case initial of the first character: a Latin letter itself, a hanzi the initial of its
        /// pinyin. Anything else (and an empty string) gives "#".
        /// </summary>
        public static string GetCharSpellCode(string s)
        {
            if (string.IsNullOrEmpty(s))
                return "#";
            char c = s[0];
            if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z'))
                return char.ToLowerInvariant(c).ToString();
            string syllable;
            if (Table.TryGetValue(c, out syllable))
                return syllable.Substring(0, 1);
            return "#";
        }

        /// <summary>
        /// The toneless pinyin of each hanzi, joined without separators; every other character is kept as it is.
        /// </summary>
        public static string GetPinyin(string s)
        {
            if (string.IsNullOrEmpty(s))
                return "";
            var sb = new StringBuilder();
            foreach (char c in s)
            {
                string syllable;
                if (Table.TryGetValue(c, out syllable))
                    sb.Append(syllable);
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
