using System;
using System.Linq;
using CyneRel.Tests.Engine;
using CyneRel.ViewModel;
using PhoneHost;
using Utils;
using Xunit;

namespace CyneRel.Tests.Pages
{
    /// <summary>Another user's profile, the square pages, settings and tools.</summary>
    [Collection("StubServer")]
    public class SquareSettingPagesTests
    {
        private const string Official = "2004287405";
        private readonly StubServerFixture _server;

        public SquareSettingPagesTests(StubServerFixture server)
        {
            _server = server;
        }

        private static T VM<T>(SignedInPhone phone) where T : class
        {
            return Host.OnUI(() => phone.Host.Page.DataContext as T);
        }

        /// <summary>Settings, About, the official account's button: its profile page.</summary>
        private static void OpenOfficialProfile(SignedInPhone phone)
        {
            phone.Do("menu 0", "tap pivotSetting[3]", "tap btnOfficialProfile");
            phone.ShowUntil("page /View/UserProfileView.xaml", "usernameTextBlock: CyneRel");
        }

        /// <summary>What a tap on the home page's square tile with the link does (the tiles tab is not ours).</summary>
        private static void OpenTile(SignedInPhone phone, string link)
        {
            Host.OnUI(() => { ViewModelLocator.Instance.MainUserPageVM.WeiboSqureTileCommand.Execute(new TalbeVo.Model.JObjectDefine.AppItem { Link = link }); return 0; });
            phone.Host.Settle();
        }

        [Fact]
        public void OtherProfileShowsTheUserAndFollowsAndUnfollows()
        {
            using (var phone = new SignedInPhone(_server))
            {
                OpenOfficialProfile(phone);
                bool following = phone.Get("friendships/friends?uid=" + phone.User.Uid).Contains(Official);
                phone.Do("tap btnFollowUnFollow");
                // the user taps again once the page shows the new relation
                phone.Until(() => phone.Get("friendships/friends?uid=" + phone.User.Uid).Contains(Official) != following
                    && VM<UserProfileViewModel>(phone).SelectUser.IsFollowing != following, "the relation changed on the server and the page");
                phone.Do("tap btnFollowUnFollow");
                phone.Until(() => phone.Get("friendships/friends?uid=" + phone.User.Uid).Contains(Official) == following, "the relation changed back");
            }
        }

        [Fact]
        public void BlockAndUnblockFromTheProfile()
        {
            using (var phone = new SignedInPhone(_server))
            {
                try
                {
                    OpenOfficialProfile(phone);
                    phone.Menu("Drop black list");
                    phone.Until(() => phone.Get("blocks/blocking").Contains(Official), "blocked on the server");
                    phone.Do("tap btnFollowUnFollow");
                    phone.Until(() => !phone.Get("blocks/blocking").Contains(Official), "unblocked on the server");
                }
                finally
                {
                    phone.PostForm("blocks/destroy", "uid", Official);
                }
            }
        }

        [Fact]
        public void RemarkIsSavedOnTheServer()
        {
            using (var phone = new SignedInPhone(_server))
            {
                string remark = "r" + Guid.NewGuid().ToString("N").Substring(0, 6);
                OpenOfficialProfile(phone);
                phone.Do("tap btnRemark");
                phone.ShowUntil("dialog EditRemarkNameView");
                phone.Do("type wtbSearchTxt " + remark, "tap btnSave");
                phone.Until(() => phone.Get("friendships/remark_batch?uids=" + Official).Contains(remark), "the remark on the server");
            }
        }

        [Fact]
        public void HotTopicOpensItsStatusesAndFollowsIt()
        {
            using (var phone = new SignedInPhone(_server))
            {
                OpenTile(phone, "hottopic://");
                phone.ShowUntil("page /View/Square/HotTopicView.xaml", "#CyneRel#");
                phone.Do("tap lbxHotTopic[0]");
                phone.ShowUntil("page /View/TopicResultView.xaml");
                phone.Until(() => VM<TopicResultViewModel>(phone).WeiboResults.Count > 0, "the topic's statuses");
                Assert.DoesNotContain(Languages.TalnenexLanguages.NoRecord, phone.ShowUntil("weiboResultsText: " + Languages.TalnenexLanguages.Talnenex));
                phone.Do("appbar 1");
                phone.Until(() => phone.Get("trends?uid=" + phone.User.Uid).Contains("CyneRel"), "the followed topic on the server");
                phone.PostForm("trends/destroy", "trend_id", Host.OnUI(() => VM<TopicResultViewModel>(phone).CurTopicId));
            }
        }

        [Fact]
        public void HotStatusesList()
        {
            using (var phone = new SignedInPhone(_server))
            {
                OpenTile(phone, "hotweibo://");
                phone.ShowUntil("page /View/Square/HotWeiboView.xaml");
                phone.Until(() => VM<HotWeiboViewModel>(phone).Timeline.Count > 0, "hot statuses");
            }
        }

        [Fact]
        public void StarUsersList()
        {
            using (var phone = new SignedInPhone(_server))
            {
                OpenTile(phone, "starusers://");
                phone.ShowUntil("page /View/Square/StarUserView.xaml");
                phone.Until(() => VM<StarUserViewModel>(phone).StarUsers.Count > 0, "star users");
            }
        }

        [Fact]
        public void NearbyStatusesAndPeopleAndHidingMyPosition()
        {
            using (var phone = new SignedInPhone(_server))
            {
                phone.Do("position 39.9,116.4");
                phone.PostForm("statuses/update", "status", "near here", "lat", "39.9", "long", "116.4");
                OpenTile(phone, "nearbyweibo://");
                phone.ShowUntil("page /View/Square/NearByWeiboView.xaml");
                phone.Until(() => VM<NearByWeiboViewModel>(phone).NearByWeibo.Count > 0, "nearby statuses");
                phone.Do("back");
                OpenTile(phone, "nearbyuser://");
                phone.ShowUntil("page /View/Square/NearByPersonView.xaml");
                phone.Do("appbar 1");
                phone.Until(() => phone.Host.Frame.CurrentSource.OriginalString.Contains("MainUserView"), "back home after hiding the position");
            }
        }

        [Fact] // two nearby posts of one author ask for the same avatar at once: both rows get it
        public void NearbyPostsOfOneAuthorBothShowTheAvatar()
        {
            using (var phone = new SignedInPhone(_server))
            {
                phone.Do("menu 0", "tap pivotSetting[1]", "tap btnClearCache");
                phone.ShowUntil("toast: " + Languages.TalnenexLanguages.ClearSucess);
                phone.Do("back", "position 39.9,116.4");
                for (int i = 0; i < 2; i++) phone.PostForm("statuses/update", "status", "near " + i, "lat", "39.9", "long", "116.4");
                phone.Do("tap mainPivot[3]", "tap lbxSquareTile[5]");
                phone.ShowUntil("lbxNearByWeibo[1] ");
                phone.Until(() => VM<NearByWeiboViewModel>(phone).NearByWeibo.Take(2).All(s => s.User.IsImageLoaded), "both avatars");
            }
        }

        [Fact]
        public void SettingsPickerStoresTheFontSize()
        {
            using (var phone = new SignedInPhone(_server))
            {
                phone.Do("menu 0");
                phone.ShowUntil("page /View/SettingView.xaml");
                phone.Do("tap lp_font[0]");
                double size = Host.OnUI(() => ViewModelLocator.Instance.SettingVM.FontSizeList.First().Value);
                Assert.Equal(size, PersistData.GetValueOrDefault("GlobalFontSize", -1.0));
            }
        }

        [Fact]
        public void DetailSettingTogglesExitConfirm()
        {
            using (var phone = new SignedInPhone(_server))
            {
                bool before = PersistData.GetValueOrDefault("IsExitConfirmEnabled", true);
                phone.Do("menu 0", "tap pivotSetting[1]", "tap btnExitConfirmSetting");
                phone.ShowUntil("page /View/DetailSettingView.xaml", "chkExitConfirm");
                phone.Do("tap chkExitConfirm", "back");
                Assert.Equal(!before, PersistData.GetValueOrDefault("IsExitConfirmEnabled", true));
            }
        }

        [Fact]
        public void ClearCacheTellsItIsDone()
        {
            using (var phone = new SignedInPhone(_server))
            {
                // the avatars of the home timeline are in the image cache
                phone.Post("cached " + Guid.NewGuid().ToString("N").Substring(0, 6));
                phone.Do("appbar 0");
                phone.Until(() => ViewModelLocator.Instance.MainUserPageVM.Timelines.Count > 0, "the home timeline");
                string avatar = Host.OnUI(() => ViewModelLocator.Instance.MainUserPageVM.Timelines[0].User.ProfileImageUrl);
                phone.Until(() => GarraRio.ImageDLoader.IfImageExist(avatar, ImageDefine.DImageType.Head), "the avatar in the image cache");
                phone.Do("menu 0", "tap pivotSetting[1]", "tap btnClearCache");
                phone.ShowUntil("toast: " + Languages.TalnenexLanguages.ClearSucess);
                Assert.False(GarraRio.ImageDLoader.IfImageExist(avatar, ImageDefine.DImageType.Head));
            }
        }

        [Fact]
        public void TenTapsOpenDiagnosticsWhichAddsAServer()
        {
            using (var phone = new SignedInPhone(_server))
            {
                phone.Do("menu 0", "tap pivotSetting[3]");
                for (int i = 0; i < 10; i++) phone.Do("tap imgLogo");
                phone.ShowUntil("page /View/DiagnosticsView.xaml");
                phone.Do("type tbIp " + _server.ServerUri, "tap btnAdd");
                Assert.Contains(_server.ServerUri, new TalbeVo.NetEngine().GetServerList());
                Assert.Contains("tbCurrent: " + _server.ServerUri, phone.Do("show"));
                phone.Do("type tbIp " + _server.ServerUri.Replace("127.0.0.1", "localhost"), "tap btnAdd"); // current at once
                phone.Do("tap lbServer[" + new TalbeVo.NetEngine().GetServerList().IndexOf(_server.ServerUri) + "] " + _server.ServerUri); // picked again: its row's text takes the tap
                Assert.Contains("tbCurrent: " + _server.ServerUri, phone.Do("show"));
            }
        }

        [Fact]
        public void EmailTheLog()
        {
            using (var phone = new SignedInPhone(_server))
            {
                phone.Do("menu 0", "tap pivotSetting[3]", "tap btnEmailLog");
                phone.ShowUntil("task: EmailComposeTask");
            }
        }
    }
}