// Part of the phone runtime stand-in (Silverlight for Windows Phone 7.1): parses a XAML markup extension
// such as {Binding Path=Name, Mode=TwoWay, Converter={StaticResource c}} into its name, positional
// arguments and named arguments (nested extensions are kept as text, "{...}").
using System;
using System.Collections.Generic;
using System.Text;

namespace WindowsPhone.Xaml
{
    internal sealed class MarkupNode
    {
        public string Name;     // e.g. "Binding", "x:Null", "StaticResource"
        public readonly List<string> Positional = new List<string>();
        public readonly List<KeyValuePair<string, string>> Named = new List<KeyValuePair<string, string>>();

        /// <summary>True for an attribute value that is a markup extension ("{}" escapes a literal).</summary>
        internal static bool IsMarkup(string s)
        {
            return s != null && s.StartsWith("{", StringComparison.Ordinal) && !s.StartsWith("{}", StringComparison.Ordinal);
        }

        internal static string Unescape(string s)
        {
            return s != null && s.StartsWith("{}", StringComparison.Ordinal) ? s.Substring(2) : s;
        }

        internal static MarkupNode Parse(string s)
        {
            s = s.Trim();
            if (!s.StartsWith("{") || !s.EndsWith("}")) throw new FormatException("Bad markup extension: " + s);
            string body = s.Substring(1, s.Length - 2).Trim();
            var node = new MarkupNode();
            int i = 0;
            while (i < body.Length && !char.IsWhiteSpace(body[i])) i++;
            node.Name = body.Substring(0, i);
            foreach (var arg in SplitArgs(body.Substring(i)))
            {
                int eq = TopLevelEquals(arg);
                if (eq > 0) node.Named.Add(new KeyValuePair<string, string>(arg.Substring(0, eq).Trim(), Unquote(arg.Substring(eq + 1).Trim())));
                else if (arg.Trim().Length > 0) node.Positional.Add(Unquote(arg.Trim()));
            }
            return node;
        }

        static int TopLevelEquals(string arg)
        {
            int depth = 0;
            for (int i = 0; i < arg.Length; i++)
            {
                char c = arg[i];
                if (c == '{') depth++;
                else if (c == '}') depth--;
                else if (c == '\'' || c == '"') return -1;
                else if (c == '=' && depth == 0) return i;
            }
            return -1;
        }

        static string Unquote(string v)
        {
            if (v.Length >= 2 && (v[0] == '\'' || v[0] == '"') && v[v.Length - 1] == v[0]) return v.Substring(1, v.Length - 2);
            return v;
        }

        static IEnumerable<string> SplitArgs(string s)
        {
            var cur = new StringBuilder();
            int depth = 0;
            char quote = '\0';
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (quote != '\0')
                {
                    if (c == '\\' && i + 1 < s.Length) { cur.Append(s[++i]); continue; }
                    if (c == quote) quote = '\0';
                    cur.Append(c);
                    continue;
                }
                if (c == '\\' && i + 1 < s.Length) { cur.Append(s[++i]); continue; }
                if ((c == '\'' || c == '"') && depth == 0) { quote = c; cur.Append(c); continue; }
                if (c == '{') depth++;
                if (c == '}') depth--;
                if (c == ',' && depth == 0)
                {
                    yield return cur.ToString();
                    cur.Clear();
                    continue;
                }
                cur.Append(c);
            }
            if (cur.ToString().Trim().Length > 0) yield return cur.ToString();
        }
    }
}
