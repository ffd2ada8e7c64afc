/*
 * Finds hashtags, mentions, URLs and bracketed emotion codes in text, each with its own
 * independent static regex and getter.
 */
using System.Text.RegularExpressions;
using CyneRel.UIAdapter;
using TalbeVo.Model.JObjectDefine;
using CyneRel.ViewModel;
using CyneRel.Model;

namespace CyneRel
{
    /// <summary>
    /// Shared static regexes, built once and reused. Each call returns every match in the text, and
    /// null text throws from Regex.Matches.
    /// </summary>
    public class ParseTextHelper
    {
        //[话题]
        private static readonly Regex _parseHashtags = new Regex(@"\#([^\#|.]+)\#", RegexOptions.IgnoreCase);
        public static MatchCollection GetHashtagMatches(string text)
        {
            // Matches text between two '#'; inside the class '|' and '.' are literal, so '#ab#'
            // matches but '#a.b#' does not.
            return _parseHashtags.Matches(text);
        }

        //@
        private static readonly Regex _parseMentions = new Regex(@"[@](?!\w+\.[A-Za-z0-9\-_\u4e00-\u9fa5]+)(\w|-)+", RegexOptions.IgnoreCase);
        public static MatchCollection GetMentionMatches(string text)
        {
            return _parseMentions.Matches(text);
        }

        //Url
        private static readonly Regex _parseUrls = new Regex(@"[http|https|ftp]+://([a-zA-Z_0-9]+\.)+[a-zA-Z_0-9]+(/[/-a-zA-Z_0-9./?%&=a-zA-Z_0-9]*)?", RegexOptions.IgnoreCase);
        public static MatchCollection GetUrlMatches(string text)
        {
            return _parseUrls.Matches(text);
        }

        //表情
        private static readonly Regex _parseEmotions = new Regex(@"\[[a-zA-Z_0-9\u4e00-\u9fa5]+\]", RegexOptions.IgnoreCase);
        public static MatchCollection GetEmotionMatches(string text)
        {
            // Requires one or more letters, digits, underscores or CJK characters, so '[smile]'
            // matches and '[]' does not.
            return _parseEmotions.Matches(text);
        }
    }
}
