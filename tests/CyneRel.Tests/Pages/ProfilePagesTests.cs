using System;
using System.Linq;
using CyneRel.Tests.Engine;
using CyneRel.ViewModel;
using PhoneHost;
using Xunit;

namespace CyneRel.Tests.Pages
{
    /// <summary>Own and other profiles, relations, groups, search and topics.</summary>
    [Collection("StubServer")]
    public class ProfilePagesTests
    {
        private readonly StubServerFixture _server;

        public ProfilePagesTests(StubServerFixture server)
        {
            _server = server;
        }

        /// <summary>
        /// Reads the page's DataContext on the UI thread; the cast gives null while the page shown
        /// is bound to some other view model.
        /// </summary>
        private static T VM<T>(SignedInPhone phone) where T : class
        {
            return Host.OnUI(() => phone.Host.Page.DataContext as T);
        }

        [Fact]
        public void OwnProfileShowsTheAccountAndItsPosts()
        {
            using (var phone = new SignedInPhone(_server))
            {
                // Six hex characters of a new Guid make the text unique, so a post left on the
                // shared stub server by another test is not taken for this one.
                string text = "mine " + Guid.NewGuid().ToString("N").Substring(0, 6);
                phone.Post(text);
                phone.Do("menu 1");
                phone.ShowUntil("page /View/MyProfileView.xaml", "usernameTextBlock: alice");
                // Kept so the refresh can be seen as a new SelectUser object; the account's text
                // would not change on a refresh.
                var shown = Host.OnUI(() => VM<MyProfileViewModel>(phone).SelectUser);
                phone.Do("appbar 0");
                // Compares by reference: any reload of the account passes, but an unchanged object
                // does not.
                phone.Until(() => ViewModelLocator.Instance.MyProfileVM.SelectUser != shown, "the refreshed account");
                Assert.Equal("", phone.Errors);
                phone.Do("tap weiboCountButton");
                // Count is checked first so an empty list does not throw inside the wait.
                phone.Until(() => VM<MyProfileViewModel>(phone).Timelines.Count > 0 && VM<MyProfileViewModel>(phone).Timelines[0].Text == text, "my post in the list");
                Assert.Contains("pivotProfile: pivot 1 of 5", phone.Do("show"));
            }
        }

        [Fact]
        public void EditProfileSavesTheDescriptionOnTheServer()
        {
            using (var phone = new SignedInPhone(_server))
            {
                string desc = "about me " + Guid.NewGuid().ToString("N").Substring(0, 6);
                phone.Do("menu 1", "appbar 1");
                phone.ShowUntil("page /View/EditProfileView.xaml");
                phone.Do("type wtbDesc " + desc, "appbar 0");
                // Asks the server directly, so the test proves the save reached it and not just
                // the page.
                phone.Until(() => phone.Get("users/show?uid=" + phone.User.Uid).Contains(desc), "the server holds the new description");
                phone.ShowUntil("page /View/MyProfileView.xaml", "descriptionTextBlock: " + desc);
                Assert.Equal("", phone.Errors);
            }
        }

        [Fact]
        public void InviteFriendsOpensTheSmsComposer()
        {
            using (var phone = new SignedInPhone(_server))
            {
                phone.Do("menu 1");
                phone.ShowUntil("page /View/MyProfileView.xaml");
                phone.Do("menu 1");
                phone.ShowUntil("task: SmsComposeTask");
            }
        }

        [Fact]
        public void SearchFindsStatusesAndUsers()
        {
            using (var phone = new SignedInPhone(_server))
            {
                phone.Do("appbar 3");
                phone.ShowUntil("page /View/SearchView.xaml");
                phone.Do("type wtbSearchTxt welcome", "tap searchButton");
                phone.Until(() => VM<SearchViewModel>(phone).WeiboResults.Count > 0, "statuses found");
                Assert.Contains("welcome", Host.OnUI(() => VM<SearchViewModel>(phone).WeiboResults[0].Text));
                phone.Do("tap pivot[1]", "type wtbSearchTxt CyneRel", "tap searchButton");
                phone.Until(() => VM<SearchViewModel>(phone).UserResults.Count > 0, "users found");
                phone.Do("type wtbSearchTxt nosuchwordzz", "tap searchButton");
                phone.ShowUntil("userResultsText: " + Languages.TalnenexLanguages.NoRecord);
                phone.Do("tap pivot[0]", "tap searchButton");
                phone.ShowUntil("talnenexResultsText: " + Languages.TalnenexLanguages.NoRecord);
                // following the topic "#" is refused by the server
                phone.Do("type wtbSearchTxt #", "appbar 1");
                phone.ShowUntil("toast: trend_name is missing");
            }
        }

        [Fact]
        public void FollowedTopicsListAndUnfollow()
        {
            using (var phone = new SignedInPhone(_server))
            {
                string topic = "t" + Guid.NewGuid().ToString("N").Substring(0, 6);
                phone.PostForm("trends/follow", "trend_name", topic);
                phone.Do("menu 1", "tap myTrendButton");
                phone.ShowUntil("page /View/MyTrendView.xaml", "#" + topic + "#");
                // The topic's own index is looked up because the account's list can hold other
                // topics ahead of it.
                int i = Host.OnUI(() => VM<MyTrendViewModel>(phone).MyTrends.IndexOf(VM<MyTrendViewModel>(phone).MyTrends.First(t => t.HotWord == topic)));
                phone.Do("tap lbxMyTopic[" + i + "] btnCancelFollow");
                // The unfollow is only checked on the server, polled until the topic is gone.
                phone.Until(() => !phone.Get("trends?uid=" + phone.User.Uid).Contains(topic), "the server no longer holds the topic");
            }
        }
    }
}
