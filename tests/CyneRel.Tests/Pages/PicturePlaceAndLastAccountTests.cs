using System;
using System.Linq;
using CyneRel.Tests.Engine;
using CyneRel.ViewModel;
using PhoneHost;
using Xunit;

namespace CyneRel.Tests.Pages
{
    /// <summary>A picture
    /// posted from the phone with its place, and deleting the last account.</summary>
    [Collection("StubServer")]
    public class PicturePlaceAndLastAccountTests
    {
        private readonly StubServerFixture _server;

        public PicturePlaceAndLastAccountTests(StubServerFixture server)
        {
            _server = server;
        }

        private static T VM<T>(SignedInPhone phone) where T : class
        {
            return Host.OnUI(() => phone.Host.Page.DataContext as T);
        }

        [Fact] // a picture posted from the phone with its position: the details also show the place's map
        public void PictureAndPlacePostedFromThePhoneShowInItsDetails()
        {
            string text = "placed photo " + Guid.NewGuid().ToString("N").Substring(0, 6);
            using (var phone = new SignedInPhone(_server))
            {
                // The position is set before composing, so the attached location has a place to
                // use.
                phone.Do("position 39.9,116.4", "appbar 2", "type tbxStatus " + text, "appbar 1", "tap btnChoosePhoto", "photo " + StatusActionsAndPhotoTests.JpegFile("placed.jpg"));
                phone.ShowUntil("page /View/PhotoEffectsView.xaml");
                phone.Do("appbar 0");
                // The photo effects page's appbar 0 has to hand the picture to the post before the
                // location is added.
                phone.Until(() => !string.IsNullOrEmpty(ViewModelLocator.Instance.SendWeiBoViewModel.UploadImagePath), "the picture in the post");
                phone.Menu(Languages.TalnenexLanguages.AttachLocation);
                phone.Until(() => !string.IsNullOrEmpty(ViewModelLocator.Instance.SendWeiBoViewModel.Address), "the place in the post");
                phone.Do("appbar 0");
                phone.Until(() => phone.Get("statuses/user_timeline?uid=" + phone.User.Uid).Contains(text), "the post on the server");
                phone.Do("appbar 0");
                phone.Until(() => ViewModelLocator.Instance.MainUserPageVM.Timelines.Any(s => s.Text.StartsWith(text)), "the post on the home timeline");
                // The post is found by its text prefix, since the timeline text may be longer than
                // what was typed.
                int i = Host.OnUI(() => ViewModelLocator.Instance.MainUserPageVM.Timelines.ToList().FindIndex(s => s.Text.StartsWith(text)));
                phone.Do("show", "tap lbxStatus[" + i + "] " + Host.OnUI(() => ViewModelLocator.Instance.MainUserPageVM.Timelines[i].Text));
                // Both must hold: the page is the details page, and its picture has finished
                // downloading.
                phone.Until(() => VM<WeiboDetailsViewModel>(phone) != null && VM<WeiboDetailsViewModel>(phone).IsImageDownloaded, "the picture downloaded");
                string seen = "";
                // Ten screens 200 ms apart, about 2 s, are gathered so that a brief download
                // failure message is seen.
                for (int k = 0; k < 10; k++, System.Threading.Thread.Sleep(200)) seen += phone.Do("show");
                Assert.DoesNotContain(Languages.TalnenexLanguages.DownloadImageFailed, seen);
            }
        }

        [Fact] // deleting the last account unpins the profiles pinned with it
        public void DeletingTheLastAccountUnpinsItsProfileTiles()
        {
            using (var phone = new SignedInPhone(_server))
            {
                // The official uid is needed to match the tile's address.
                string official = (string)Newtonsoft.Json.Linq.JObject.Parse(phone.Get("users/show?screen_name=CyneRel"))["idstr"];
                HostPhoneTests.OpenOfficialProfile(phone);
                // The pin item only shows up in the menu some time after the profile opens.
                phone.Until(() => phone.Host.Execute("show").Contains(Languages.TalnenexLanguages.PinToStart), "the pin menu");
                phone.Menu(Languages.TalnenexLanguages.PinToStart);
                phone.ShowUntil("tile: /View/UserProfileView.xaml?uid=" + official);
                phone.Do("back", "tap pivotSetting[2]");
                phone.Do("tap lbxAccounts[0] (" + Languages.TalnenexLanguages.DeleteAccount + ")");
                // Removing the account must land on the square page, show the success toast and
                // delete the pinned profile's tile.
                phone.ShowUntil("page /View/WeiboSquareView.xaml", "toast: " + Languages.TalnenexLanguages.DeleteSuccess, "tile deleted: /View/UserProfileView.xaml?uid=" + official);
            }
        }
    }
}
