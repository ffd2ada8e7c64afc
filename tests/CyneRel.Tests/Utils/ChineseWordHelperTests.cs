using Utils;
using Xunit;

namespace CyneRel.Tests
{
    public class ChineseWordHelperTests
    {
        [Fact]
        public void CountsAWideCharacterAsOneWordAndOthersAsHalfRoundedUp()
        {
            // "ab中文" is 2 wide characters plus 2 halves, so 3. "abc" is 1.5, rounded up to 2. Null
            // counts 0.
            Assert.Equal(3, "ab中文".GetWordCount());
            Assert.Equal(2, "abc".GetWordCount());
            Assert.Equal(0, ChineseWordHelper.GetWordCount(null));
        }

        [Fact]
        public void CutsTextOverTheBudgetAndMarksTheCut()
        {
            // With a budget of 2, "ab" plus "中" fill it, so the rest is cut and marked with "...".
            Assert.Equal("中文", ChineseWordHelper.GetString("中文", 2));
            Assert.Equal("中文...", ChineseWordHelper.GetString("中文字", 2));
            Assert.Equal("ab中...", ChineseWordHelper.GetString("ab中文", 2));
        }
    }
}
