using System.Collections.Generic;
using System.Linq;
using NetDefine;
using TalbeVo;
using TalbeVo.Model.JObjectDefine;
using Xunit;

namespace CyneRel.Tests.Engine
{
    /// <summary>DataMgr's saved accounts and list caches (the engine reads the current account from it).</summary>
    [Collection("StubServer")]
    public class DataMgrTests
    {
        /// <summary>
        /// Each account's gsid and tokens are built from its uid, so any one of them shows which
        /// account is current.
        /// </summary>
        private static JInnerUser Account(string name, string uid)
        {
            return new JInnerUser { LID = name, Uid = uid, Gsid = "gsid-" + uid, OauthToken = "token-" + uid, OauthTokenSecrect = "secret-" + uid, AutoSave = true };
        }

        [Fact]
        public void SwitchUserMakesAnotherSavedAccountCurrent()
        {
            var data = DataMgr.Instance;
            data.SaveJsonLoginUser(Account("first", "101"), false);
            data.SaveJsonLoginUser(Account("second", "102"), false);
            // Saving an account makes it current, so the later save wins.
            Assert.Equal("102", data.CurrentUserID);

            data.SwitchUser("first");
            data.GetCurrentTokenInfo(out string token, out string secret);

            Assert.Equal(new[] { "101", "gsid-101", "token-101", "secret-101" }, new[] { data.CurrentUserID, data.CurrentGSID, token, secret });
            data.DeleteJsonUser("first");
            // Deleting the current account leaves no current user, and CurrentUserID then reads as
            // an empty string, not null.
            Assert.Equal("", data.CurrentUserID);
            Assert.DoesNotContain(data.GetJsonAccounts().Users, u => u.InnerUser.LID == "first");
        }

        [Fact]
        public void ListCacheRoundTripsPerAccountAndDropsDeletedItems()
        {
            var data = DataMgr.Instance;
            data.SaveJsonLoginUser(Account("cache-a", "201"), false);
            var statuses = new List<JStatus> { new JStatus { Id = "3", Text = "c" }, new JStatus { Id = "2", Text = "b" } };
            // Written under the current account, "cache-a".
            WeiboTool.SaveJson(statuses, data.GetCacheFileName(ServiceType.API_S_GLOBAL, "", "0"));

            data.DeleteSpecificDataIDFormJsonCache(ServiceType.API_S_GLOBAL, "3", "");
            // The cache is read back as HOME_TIMELINE although it was written as API_S_GLOBAL, so
            // the test expects both types to share one cache file.
            var cached = data.GetJsonCacheData(ServiceType.HOME_TIMELINE, "", "", "0") as List<JStatus>;
            // After another account becomes current, the same cache key finds nothing, so the
            // caches are kept per account.
            data.SaveJsonLoginUser(Account("cache-b", "202"), false);

            Assert.Equal(new[] { "2" }, cached.Select(s => s.Id));
            Assert.Null(data.GetJsonCacheData(ServiceType.API_S_GLOBAL, "", "", "0"));
        }
    }
}
