using Languages;
using Xunit;

namespace CyneRel.Tests
{
    public class TalnenexLanguagesTests
    {
        [Fact]
        public void StringsTheCallersFormatTakeTheirArguments()
        {
            Assert.Equal("About", TalnenexLanguages.About);
            // Each format string must have a placeholder for every argument its callers pass. A
            // missing one would drop the argument, and an extra index would throw FormatException.
            Assert.Contains("12", string.Format(TalnenexLanguages.TalnenexRefreshCount, 12));
            Assert.Contains("Ann", string.Format(TalnenexLanguages.CommentSimultaneously, "Ann"));
            string sending = string.Format(TalnenexLanguages.QueueSending, 3, 8);
            Assert.True(sending.Contains("3") && sending.Contains("8"));
            string repost = string.Format(TalnenexLanguages.RepostTalnenexRecommend, "Ann:hi", "http://u/1");
            Assert.True(repost.Contains("Ann:hi") && repost.Contains("http://u/1"));
        }
    }
}
