using CyneRel.Service;
using GB2312;
using Xunit;

namespace CyneRel.Tests.App
{
    public class GB2312GroupingTests
    {
        /// <summary>The contact list's section of a name, as AddressBookService and MainUserViewModel join them.</summary>
        private static string Section(string name)
        {
            return GB2312Encoding.GetCharSpellCode(AddressBookService.GetGroupKey(name));
        }

        [Fact]
        public void Contact_names_group_by_the_initial_of_their_first_character()
        {
            Assert.Equal("z", Section("张三"));
            Assert.Equal("l", Section("李四"));
            Assert.Equal("a", Section("Alice"));
            Assert.Equal("#", Section("3d"));
            Assert.Equal("#", Section(""));
            Assert.Equal("#", Section("ジョン"));
            // the search spelling: toneless pinyin of every hanzi, other characters kept
            Assert.Equal("zhangsanBob", GB2312Encoding.GetPinyin("张三Bob"));
        }
    }
}
