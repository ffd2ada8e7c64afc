/*
 * Finds the clickable spans in status text: mentions, URLs, hashtags and emoticons, located by
 * ParseTextHelper matches on the entity-decoded text. Each match becomes an entity with a start
 * index and length. The combined list is sorted by position, and a span is dropped when it starts
 * inside the span just before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TalbeVo.Model.JObjectDefine;

namespace CyneRel.Helper
{
    public class RichTextHelper
    {
        public static List<StatusEntity> AnalysisLink(string text)
        {
            // All start indices refer to this decoded text, not to the original string.
            text = RemoveHTML(text);
            var list = new List<StatusEntity>();
            var mentionList = ParseTextHelper.GetMentionMatches(text);
            Regex rm_cn_regex = new Regex("[\u4e00-\u9fa5]", RegexOptions.IgnoreCase);
            for (int i = 0; i < mentionList.Count; i++)
            {
                var match = mentionList[i];

                //@ 昵称 后边的"."的情况不处理。
                if (match.Index + match.Length < text.Length && text[match.Index + match.Length] == '.')
                {
                    continue;
                }
                // Only matches shorter than 4 characters, '@' included, are screened. At most 3
                // characters follow the first, so rt_nocn_count stays under 4, and such a mention
                // is kept only with at least 2 CJK characters. For example, "@ab" is dropped,
                // while '@' followed by two CJK characters is kept.
                if (match.Length < 4)
                {
                    int rt_cn_count = 0;
                    int rt_nocn_count = 0;
                    for (int j = 1; j < match.Value.Length; j++)
                    {
                        var str = match.Value[j].ToString();
                        if (rm_cn_regex.IsMatch(str))
                            rt_cn_count += 1;
                        else
                            rt_nocn_count += 1;
                    }

                    //@ 昵称 中为数字或者中文小于3个时，选择不需要进行处理
                    if (rt_cn_count < 2 && rt_nocn_count < 4)
                    {
                        continue;
                    }
                }
                var mention = new MentionEntity();
                // Drops the leading character, leaving just the name.
                mention.ScreenName = match.Value.Substring(1, match.Length - 1);
                mention.StartIndex = match.Index;
                mention.Length = match.Length;
                list.Add(mention);
            }

            var urlList = ParseTextHelper.GetUrlMatches(text);
            for (int i = 0; i < urlList.Count; i++)
            {
                var match = urlList[i];
                var url = new UrlEntity();
                // A substring over the full length yields the whole match.
                url.Url = match.Value.Substring(0, match.Length);
                url.StartIndex = match.Index;
                url.Length = match.Length;
                list.Add(url);
            }

            var topicList = ParseTextHelper.GetHashtagMatches(text);
            for (int i = 0; i < topicList.Count; i++)
            {
                var topic = topicList[i];
                var tag = new TopicEntity();
                // Drops the first and last characters of the match.
                tag.Topic = topic.Value.Substring(1, topic.Length - 2);
                tag.StartIndex = topic.Index;
                tag.Length = topic.Length;
                list.Add(tag);
            }

            var emoticonList = ParseTextHelper.GetEmotionMatches(text);
            for (int i = 0; i < emoticonList.Count; i++)
            {
                var emo = emoticonList[i];
                var tag = new FaceEntity();
                tag.Text = emo.Value;
                tag.StartIndex = emo.Index;
                tag.Length = emo.Length;
                list.Add(tag);
            }

            // OrderBy is stable, so for equal start indices mentions come before URLs, then
            // hashtags, then emoticons. The backward walk removes any entry that starts before the
            // previous one ends, and walking from the end keeps the lower indices valid after a
            // removal.
            var ret = list.OrderBy(p => p.StartIndex).ToList();
            for (int i = ret.Count - 1; i >= 0; i--)
            {
                var one = ret[i];
                if (i > 0)
                {
                    var prev = ret[i - 1];
                    if (prev.StartIndex + prev.Length > one.StartIndex)
                    {
                        ret.Remove(one);
                    }
                }
            }
            return ret;
        }

        public static string RemoveHTML(string origin)
        {
            // Decodes only these two entities, in this order, so "&amp;quot;" ends up as '"'.
            return origin.Replace("&amp;", "&").Replace("&quot;", "\"");
        }
    }
}
