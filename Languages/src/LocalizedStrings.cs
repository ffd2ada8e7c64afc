/*
 * Exposes one static TalnenexLanguages instance shared by every LocalizedStrings object.
 */
using Languages;

namespace Languages
{
    public class LocalizedStrings
    {
        public LocalizedStrings() { }

        private static TalnenexLanguages defaultlanguage = new TalnenexLanguages();

        /// <summary>
        /// Returns the shared instance each time, never a new one.
        /// </summary>
        public TalnenexLanguages Lang
        {
            get
            {
                return defaultlanguage;
            }
        }
    }
}
