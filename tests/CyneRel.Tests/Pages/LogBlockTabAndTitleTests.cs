using System;
using System.IO;
using System.Linq;
using CyneRel.Tests.Engine;
using Languages;
using PhoneHost;
using Xunit;

namespace CyneRel.Tests.Pages
{
    /// <summary>The log page's error part, the confirmation before blocking, the own profile's tabs and the square pages' titles.</summary>
    [Collection("StubServer")]
    public class LogBlockTabAndTitleTests
    {
        private readonly StubServerFixture _server;

        public LogBlockTabAndTitleTests(StubServerFixture server)
        {
            _server = server;
        }

        [Fact] // after a picture the phone can't read, the error part holds the error entries only
        public void LogPageErrorPartHoldsOnlyErrors()
        {
            // A .jpg name over plain text, so the phone can't read it as a picture.
            string bad = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".jpg");
            File.WriteAllText(bad, "not a picture");
            using (var phone = new SignedInPhone(_server))
            {
                phone.Do("appbar 2", "appbar 1", "tap btnChoosePhoto", "photo " + bad);
                // The log page is only opened once the app has recorded the error.
                phone.Until(() => phone.Errors.Length > 0, "the app's error");
                phone.Do("back", "menu 0", "tap pivotSetting[3]", "tap btnViewLog");
                string log = phone.ShowUntil("page /View/LogView.xaml", "NormalLog:");
                // This is the text between "ErrorLog:" and "NormalLog:". If ErrorLog came after
                // NormalLog, the length would be negative and Substring would throw.
                string errors = log.Substring(log.IndexOf("ErrorLog:"), log.IndexOf("NormalLog:") - log.IndexOf("ErrorLog:"));
                Assert.Contains("[FATAL]", errors);
                Assert.DoesNotContain("[INFO]", errors);
            }
        }

        [Fact] // the confirmation before blocking asks to block
        public void BlockConfirmationAsksToBlock()
        {
            using (var phone = new SignedInPhone(_server))
            {
                try
                {
                    HostPhoneTests.OpenOfficialProfile(phone);
                    phone.Menu(TalnenexLanguages.DropBlackList);
                    phone.ShowUntil("message: Add CyneRel to the blacklist?: You will no longer see posts from");
                }
                finally
                {
                    // The official account is unblocked whatever happened above, so no block is
                    // left for later tests; its uid is looked up by screen name.
                    phone.PostForm("blocks/destroy", "uid", (string)Newtonsoft.Json.Linq.JObject.Parse(phone.Get("users/show?screen_name=CyneRel"))["idstr"]);
                }
            }
        }

        [Fact] // no button that selects a tab the page doesn't have
        public void OwnProfileHasNoDraftTabButton()
        {
            using (var phone = new SignedInPhone(_server))
            {
                phone.Do("menu 1");
                Assert.DoesNotContain("draftCountButton", phone.ShowUntil("page /View/MyProfileView.xaml", "usernameTextBlock: "));
            }
        }

        [Fact] // hot and random posts, star users and hot genera each show their own title
        public void SquarePagesShowTheirTitles()
        {
            using (var phone = new SignedInPhone(_server))
            {
                // The tile's index is looked up by link on the UI thread. A missing link gives
                // FindIndex -1 and a tap on "lbxSquareTile[-1]".
                Func<string, string> tile = link => "tap lbxSquareTile[" + Host.OnUI(() => ViewModelLocator.Instance.MainUserPageVM.SquareTiles.ToList().FindIndex(t => t.Link == link)) + "]";
                phone.Do("tap mainPivot[3]");
                // The tile lookup needs the four tiles loaded first.
                phone.Until(() => ViewModelLocator.Instance.MainUserPageVM.SquareTiles.Count >= 4, "the square tiles");
                phone.Do(tile("hotweibo://"));
                phone.ShowUntil("page /View/Square/HotWeiboView.xaml", "tbkPageTitle: " + TalnenexLanguages.HotTalnenex);
                // Hot and random posts share HotWeiboView, so only the title tells them apart;
                // back returns to the square each time.
                phone.Do("back", tile("freesee://"));
                phone.ShowUntil("page /View/Square/HotWeiboView.xaml", "tbkPageTitle: " + TalnenexLanguages.RandomContent);
                phone.Do("back", tile("starusers://"));
                phone.ShowUntil("page /View/Square/StarUserView.xaml", "tbkPageTitle: " + TalnenexLanguages.StarUsers);
                phone.Do("back", tile("topgenera://"));
                phone.ShowUntil("page /View/Square/StarUserView.xaml", "tbkPageTitle: " + TalnenexLanguages.HotGenera);
            }
        }
    }
}
