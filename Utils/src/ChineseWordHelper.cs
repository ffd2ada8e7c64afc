using System;
using System.Text;

namespace Utils
{
    /// <summary>
    /// Counts text in words as the service does: a character above 161 (Chinese and other wide
    /// characters) is one word, any other character half a word.
    /// </summary>
    public static class ChineseWordHelper
    {
        /// <summary>
        /// The word count rounded up; null or empty gives 0.
        /// </summary>
        public static int GetWordCount(this string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return 0;
            }
            int halves = 0;
            foreach (char c in text)
            {
                halves += Weight(c);
            }
            return (halves + 1) / 2;
        }

        /// <summary>
        /// Returns text unchanged when it fits in maxWords words; otherwise its longest start that
        /// fits, followed by "...".
        /// </summary>
        public static string GetString(string text, int maxWords)
        {
            if (GetWordCount(text) <= maxWords)
            {
                return text;
            }
            int halves = 0;
            int length = 0;
            while (halves + Weight(text[length]) <= maxWords * 2)
            {
                halves += Weight(text[length]);
                length++;
            }
            return text.Substring(0, length) + "...";
        }

        private static int Weight(char c)
        {
            return c > 161 ? 2 : 1;
        }
    }
}
