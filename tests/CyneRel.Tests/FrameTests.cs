using Languages;
using Xunit;

namespace CyneRel.Tests
{
    public class FrameTests
    {
        [Fact]
        public void LanguagesResourceIsShipped()
        {
            Assert.False(string.IsNullOrEmpty(TalnenexLanguages.About));
        }
    }
}
