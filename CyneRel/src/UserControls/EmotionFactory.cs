/*
 * Maps a fixed, ordered list of emotion names to PNG resources under /Emotions and hands out
 * cached BitmapImage objects for them. The static constructor builds the name array and a
 * dictionary from each name to its file stem. A position in that array is the key shared by
 * getEmotionImage, GetPhrase and the image cache. GetPhrase turns an index into bracketed text
 * such as "[哈哈]", and GetEmotionImagePath turns such text back into the cached image, first
 * filling the cache for every index.
 */
using System;
using System.Linq;
using System.IO.IsolatedStorage;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using System.Collections.Generic;

namespace CyneRel.UserControls
{
    /// <summary>
    /// All state is static. The name array and the dictionary are set once in the static
    /// constructor, and afterwards only the image cache grows.
    /// </summary>
    internal class EmotionFactory
    {
        // Methods
        static EmotionFactory()
        {
            emotionImages = new Dictionary<int, BitmapImage>();

            // Order matters: a name's position here is the index used by callers and by the image
            // cache, so inserting or moving a name shifts every later index. The names are grouped
            // in rows of eight.
            string[] tem = new string[]
            {
            //第1行
            "男孩儿", "女孩儿", "风扇", "冰棍", "西瓜", "照相机", "自行车", "织", 
            //第2行
            "围观", "威武", "给力", "神马", "浮云", "奥特曼", "呵呵", "嘻嘻", 
            //第3行
            "哈哈", "爱你", "晕", "泪", "馋嘴", "抓狂", "哼", "可爱", 
            //第4行
            "怒", "汗", "困", "害羞", "睡觉", "钱", "偷笑", "酷", 
            //第5行
           "衰", "吃惊", "闭嘴", "鄙视", "挖鼻屎", "花心", "鼓掌", "失望", 
            //第6行
            "思考", "生病", "亲亲", "怒骂", "太开心", "懒得理你", "右哼哼", "左哼哼", 
            //第7行
            "嘘", "委屈", "吐", "可怜", "打哈气", "顶", "疑问", "握手",
            //第8行
            "耶", "good", "弱", "不要", "ok", "赞", "来", "蛋糕",
            //第9行
            "心", "伤心", "钟", "猪头", "话筒", "月亮", "太阳", "下雨", 
            //第10行
            "熊猫", "微风", "帅", "落叶", "汽车", "飞机", "爱心传递", "实习", 
            //第11行
             "咖啡", "拳头", "书呆子", "最差", "haha", "拜拜", "悲伤", "感冒", 
            //第12行
           "黑线", "围脖", "手套", "雪", "雪人", "温暖帽子", "红丝带", "干杯", 
            //第13行
            "萌", "礼物", "互粉", "蜡烛", "绿丝带", "囧", "电影", "手机", 
            //第14行
            "音乐", "足球", "兔子"
            };

            // Maps each name to the file stem of its PNG. Every name in the array needs an entry
            // here, or building its path throws KeyNotFoundException. For example, "哈哈" maps to
            // "laugh", which gives "/Emotions/laugh.png".
            Dictionary<string, string> tem1 = new Dictionary<string, string>();
            {
                //第1行
                tem1.Add("男孩儿", "kissboy");
                tem1.Add("女孩儿", "kissgirl");
                tem1.Add("风扇", "fan");
                tem1.Add("冰棍", "ice");
                tem1.Add("西瓜", "watermelon");
                tem1.Add("照相机", "camera");
                tem1.Add("自行车", "zxc");
                tem1.Add("织", "zz2");
                //第2行
                tem1.Add("围观", "wg");
                tem1.Add("威武", "vw");
                tem1.Add("给力", "geili");
                tem1.Add("神马", "horse2");
                tem1.Add("浮云", "fuyun");
                tem1.Add("奥特曼", "otm");
                tem1.Add("呵呵", "smile");
                tem1.Add("嘻嘻", "tooth");
                //第3行
                tem1.Add("哈哈", "laugh");
                tem1.Add("爱你", "love");
                tem1.Add("晕", "dizzy");
                tem1.Add("泪", "sad");
                tem1.Add("馋嘴", "cz");
                tem1.Add("抓狂", "crazy");
                tem1.Add("哼", "hate");
                tem1.Add("可爱", "tz");
                //第4行
                tem1.Add("怒", "angry");
                tem1.Add("汗", "sweat");
                tem1.Add("困", "sleepy");
                tem1.Add("害羞", "shame");
                tem1.Add("睡觉", "sleep");
                tem1.Add("钱", "money");
                tem1.Add("偷笑", "hei");
                tem1.Add("酷", "cool");
                //第5行
                tem1.Add("衰", "cry");
                tem1.Add("吃惊", "cj");
                tem1.Add("闭嘴", "bz");
                tem1.Add("鄙视", "bs2");
                tem1.Add("挖鼻屎", "kbs");
                tem1.Add("花心", "hs");
                tem1.Add("鼓掌", "gz");
                tem1.Add("失望", "sw");
                //第6行
                tem1.Add("思考", "sk");
                tem1.Add("生病", "sb");
                tem1.Add("亲亲", "qq");
                tem1.Add("怒骂", "nm");
                tem1.Add("太开心", "mb");
                tem1.Add("懒得理你", "ldln");
                tem1.Add("右哼哼", "yhh");
                tem1.Add("左哼哼", "zhh");
                //第7行
                tem1.Add("嘘", "x");
                tem1.Add("委屈", "wq");
                tem1.Add("吐", "t");
                tem1.Add("可怜", "kl");
                tem1.Add("打哈气", "k");
                tem1.Add("顶", "d");
                tem1.Add("疑问", "yw");
                tem1.Add("握手", "ws");
                //第8行
                tem1.Add("耶", "ye");
                tem1.Add("good", "good");
                tem1.Add("弱", "weak");
                tem1.Add("不要", "no");
                tem1.Add("ok", "ok");
                tem1.Add("赞", "z2");
                tem1.Add("来", "come");
                tem1.Add("蛋糕", "cake");
                //第9行
                tem1.Add("心", "heart");
                tem1.Add("伤心", "unheart");
                tem1.Add("钟", "clock");
                tem1.Add("猪头", "pig");
                tem1.Add("话筒", "m");
                tem1.Add("月亮", "moon");
                tem1.Add("太阳", "sun");
                tem1.Add("下雨", "rain");
                //第10行
                tem1.Add("熊猫", "panda");
                tem1.Add("微风", "wind");
                tem1.Add("帅", "s2");
                tem1.Add("落叶", "yellowMood");
                tem1.Add("汽车", "jc");
                tem1.Add("飞机", "travel");
                tem1.Add("爱心传递", "axcd");
                tem1.Add("实习", "sx");
                //第11行
                tem1.Add("咖啡", "cafe");
                tem1.Add("拳头", "o");
                tem1.Add("书呆子", "sdz");
                tem1.Add("最差", "bad");
                tem1.Add("haha", "ha");
                tem1.Add("拜拜", "88");
                tem1.Add("悲伤", "bs");
                tem1.Add("感冒", "gm");
                //第12行
                tem1.Add("黑线", "h");
                tem1.Add("围脖", "weijin");
                tem1.Add("手套", "shoutao");
                tem1.Add("雪", "snow");
                tem1.Add("雪人", "xx2");
                tem1.Add("温暖帽子", "wennuanmaozi");
                tem1.Add("红丝带", "pink");
                tem1.Add("干杯", "cheer");
                //第13行
                tem1.Add("萌", "kawayi");
                tem1.Add("礼物", "liwu");
                tem1.Add("互粉", "hufen");
                tem1.Add("蜡烛", "candle");
                tem1.Add("绿丝带", "green");
                tem1.Add("囧", "j");
                tem1.Add("电影", "movie");
                tem1.Add("手机", "sj2");
                //第14行
                tem1.Add("音乐", "music");
                tem1.Add("足球", "football");
                tem1.Add("兔子", "rabbit");
            }
            charMaps = tem1;
            Emotions = tem;
            // Count is the array length: 107, from thirteen full rows of eight and a last row of
            // three.
            Count = Emotions.Length;
        }

        public static int Count
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns the cached image for an index, creating it with default create options on the
        /// first request. The index must lie in 0..Count-1, or reading the array throws. For
        /// example, index 16 is "哈哈", so the image is built from "/Emotions/laugh.png" and stored
        /// under key 16.
        /// </summary>
        public static BitmapImage getEmotionImage(int index)
        {

            BitmapImage result = null;
            if (emotionImages.ContainsKey(index))
            {
                return emotionImages[index];
            }

            result = new BitmapImage(new Uri(string.Format(EmotionBasePath, charMaps[Emotions[index]]), UriKind.Relative));
            if (result != null)
            {
                emotionImages.Add(index, result);
            }
            return result;
        }

        /// <summary>
        /// Builds the bracketed text for an emotion: index 16 gives "[哈哈]". It returns an empty
        /// string only when the array is empty, and an index out of range throws.
        /// </summary>
        public static string GetPhrase(int index)
        {
            if (Emotions != null && Emotions.Length > 0)
            {
                return string.Format(emotionText, (Emotions)[index]);
            }
            return "";
        }

        /// <summary>
        /// Turns bracketed text back into a cached image. The first loop gives every index a cache
        /// entry, creating the missing ones with delayed, background creation and leaving entries
        /// made by getEmotionImage as they are. The lookup below compares URIs, so the cache must
        /// be filled before it runs.
        /// </summary>
        public static BitmapImage GetEmotionImagePath(string emotionName)
        {
            if (Emotions != null && Emotions.Length > 0)
            {
                for (int i = 0; i < Count; i++)
                {
                    BitmapImage result = null;
                    if (!emotionImages.ContainsKey(i))
                    {
                        result = new BitmapImage(new Uri(string.Format(EmotionBasePath, charMaps[Emotions[i]]), UriKind.Relative)) { CreateOptions = BitmapCreateOptions.DelayCreation | BitmapCreateOptions.BackgroundCreation };
                        if (result != null)
                        {
                            emotionImages.Add(i, result);
                        }
                    }
                }
            }

            // Text of two characters or fewer, such as "[]", has no name inside it and yields
            // null.
            if (Emotions != null && Emotions.Length > 0 && !string.IsNullOrEmpty(emotionName) && emotionName.Length > 2)
            {
                // Drops the first and last characters without checking what they are, so "[哈哈]"
                // becomes "哈哈".
                var pureEmotionName = emotionName.Substring(1, emotionName.Length - 2);

                // Exact, case-sensitive match. An unknown name leaves fPath null, and the method
                // returns null.
                var fPath = Emotions.FirstOrDefault(p => p.Equals(pureEmotionName));
                if (!string.IsNullOrEmpty(fPath))
                {
                    string relativePath = string.Format(EmotionBasePath, charMaps[fPath]);
                    // Compares the string form of each cached image's relative URI with the same
                    // formatted path that was used when the image was created.
                    return emotionImages.Values.FirstOrDefault(p => p.UriSource.ToString().Equals(relativePath));
                }
            }
            return null;
        }

        // Fields
        private const string EmotionBasePath = "/Emotions/{0}.png";
        private const string emotionText = "[{0}]";
        /// <summary>
        /// Indexed by position and set once by the static constructor.
        /// </summary>
        private static string[] Emotions;
        /// <summary>
        /// Image cache keyed by index into Emotions. Entries are added and never removed.
        /// </summary>
        private static Dictionary<int, BitmapImage> emotionImages;
        private static Dictionary<string, string> charMaps;
    }

}
