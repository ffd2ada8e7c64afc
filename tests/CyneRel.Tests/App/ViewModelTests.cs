using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CyneRel.Common;
using CyneRel.Tests.Engine;
using CyneRel.UserControls;
using CyneRel.ViewModel;
using JalvabexUI.Messaging;
using JalvabexUI.Sevices;
using JalvabexUI.ViewModel;
using Microsoft.Phone.Controls;
using NetDefine;
using TalbeVo.Model.JObjectDefine;
using Utils;
using Xunit;

namespace CyneRel.Tests.App
{
    /// <summary>Stands in for the app's browser page (the pages are not in the build yet): the
    /// frame finds it by name in the application's assembly.</summary>
    public class WeiBoBrowserView : PhoneApplicationPage
    {
    }

    /// <summary>The application whose assembly (this one) holds the page above.</summary>
    public class ViewModelTestApp : Application
    {
    }

    /// <summary>The app's view models over the UI library: navigation with a factory, a dialog
    /// opened through the Messenger, a command's predicate, and a token-addressed message.</summary>
    [Collection("StubServer")]
    public class ViewModelTests
    {
        private readonly StubServerFixture _server;

        public ViewModelTests(StubServerFixture server)
        {
            _server = server;
            // Another test may already have made a plain Application. The frame looks for pages in
            // the current application's assembly, so it has to be this one.
            Deployment.Current.Dispatcher.Invoke(() =>
            {
                if (!(Application.Current is ViewModelTestApp))
                    new ViewModelTestApp();
            });
        }

        /// <summary>
        /// Counts GoBack calls only. CanGoBack is always true, so a back is never refused.
        /// </summary>
        private sealed class BackOnlyNavigation : INavigationService
        {
            public int Backs;
            public void Navigate(Uri uri) { }
            public void Navigate(Uri uri, Func<ViewModelBase> viewModelFactory) { }
            public void GoBack() { Backs++; }
            public bool CanGoBack { get { return true; } }
            public Uri CurrentSource { get { return null; } }
            public void ClearBackStack() { }
            public void BackToFirstPage() { }
        }

        [Fact]
        public void RegisteringOpensTheBrowserPageWithTheViewModelTheFactoryMade()
        {
            PhoneApplicationFrame frame = null;
            LoginViewModel login = null;
            Deployment.Current.Dispatcher.Invoke(() =>
            {
                frame = new PhoneApplicationFrame();
                login = new LoginViewModel(new ApplicationFrameNavigationService(frame));
                // The email command must navigate to the browser page in register mode.
                login.EmailCommand.Execute(null);
            });
            // Frame navigation completes on the dispatcher.
            Assert.True(Deployment.Current.Dispatcher.WaitForIdle(5000));

            var page = Assert.IsType<WeiBoBrowserView>(frame.Content);
            var browser = Assert.IsType<WeiBoBrowserViewModel>(page.DataContext);
            // The factory must hand the page the very login view model that navigated.
            Assert.Same(login, browser.LoginVM);
            Assert.True(browser.IsRegister);
            Assert.Equal("register", page.NavigationContext.QueryString["action"]);
        }

        [Fact]
        public void BrowserBackAndForwardFollowThePagesShownAndANewPageDropsThoseAhead()
        {
            var vm = new WeiBoBrowserViewModel(null);
            WebBrowser browser = null;
            Func<string, string> run = cmd =>
            {
                Deployment.Current.Dispatcher.Invoke(() =>
                {
                    if (browser == null)
                    {
                        browser = new WebBrowser();
                        // Every page shown, including by back or forward, is reported through
                        // NewUir. The view model must tell its own moves apart from new pages.
                        browser.Navigated += (s, e) => vm.NewUir(e.Uri.OriginalString);
                    }
                    if (cmd == "back") vm.BackCommad.Execute(browser);
                    else if (cmd == "forward") vm.ForwardCommad.Execute(browser);
                    else browser.Navigate(new Uri(cmd));
                });
                Assert.True(Deployment.Current.Dispatcher.WaitForIdle(5000));
                return browser.Source.OriginalString;
            };

            run("http://a.example/");
            run("http://b.example/");
            run("http://c.example/");
            Assert.Equal("http://b.example/", run("back"));
            Assert.Equal("http://a.example/", run("back"));
            // Back on the first page stays there.
            Assert.Equal("http://a.example/", run("back"));
            Assert.Equal("http://b.example/", run("forward"));
            // A new page after going back drops c, which was ahead.
            run("http://d.example/");
            // Nothing is ahead of d, so forward stays put.
            Assert.Equal("http://d.example/", run("forward"));
            Assert.Equal("http://b.example/", run("back"));
        }

        [Fact]
        public void GroupPickerWheelIsOrderedByIdAndWrapsAround()
        {
            var groups = new[] { "3", "1", "2" }.Select(id => new JGroup { Id = id }).ToList();
            // Object initializers assign in written order, so Comparer is already set when Items
            // is assigned.
            var wheel = new ListLoopingDataSource<JGroup> { Comparer = new GroupComparer(), Items = groups };

            Assert.Equal(new[] { "1", "2", "3" }, wheel.Items.Select(g => g.Id));
            // groups[0] has id 3, the last one, so next wraps to 1.
            Assert.Equal("1", ((JGroup)wheel.GetNext(groups[0])).Id);
            // groups[1] has id 1, the first one, so previous wraps to 3.
            Assert.Equal("3", ((JGroup)wheel.GetPrevious(groups[1])).Id);
            // A new JGroup with id 2 is still found, so the lookup does not depend on the
            // instance.
            Assert.Equal("3", ((JGroup)wheel.GetNext(new JGroup { Id = "2" })).Id);
        }

        [Fact]
        public void ASwipeIsTrackedAlongItsAxisAndACrossDragCancelsIt()
        {
            Deployment.Current.Dispatcher.Invoke(() =>
            {
                var panel = new Grid();
                new ManipulationHook().Hook(panel);
                Func<double, double, bool, ManipulationTracker> drag = (x, y, inertial) =>
                {
                    // Tracking starts at x = 100, horizontally, and all positions below are
                    // relative to that.
                    var tracker = new ManipulationTracker(Orientation.Horizontal, 0);
                    tracker.StartTracking(new Point(100, 0));
                    var e = new ManipulationDeltaEventArgs { IsInertial = inertial };
                    e.CumulativeManipulation.Translation = new Point(x, y);
                    panel.RaiseManipulationDelta(e);
                    return tracker;
                };

                // The drag runs mostly along the axis, so the position becomes 100 - 60 = 40, and
                // the inertial delta completes it.
                var swipe = drag(-60, 10, true);
                Assert.False(swipe.Canceled);
                Assert.True(swipe.Completed);
                Assert.Equal(40, swipe.Position.X);
                // Vertical movement of 30 outweighs horizontal movement of 5, so the drag is
                // cancelled and the position stays at 100.
                var across = drag(5, 30, false);
                Assert.True(across.Canceled);
                Assert.Equal(100, across.Position.X);
            });
        }

        [Fact]
        public void TheReviewPromptOpensOncePastTheMaximumUntilItIsTurnedOff()
        {
            string opened = null;
            Messenger.Default.Register<string>(MessageConstants.RemarkVM, p => opened = p);
            try
            {
                // With a maximum of 1 and a count of 0, the first two calls stay silent and the
                // third opens the prompt.
                PersistData.AddOrUpdateValue(Constants.MaxLoginCount, 1);
                PersistData.AddOrUpdateValue(Constants.CurrentLoginCount, 0);
                var main = new MainUserViewModel(null);

                main.DisplayRemarkView();
                main.DisplayRemarkView();
                Assert.Null(opened);
                main.DisplayRemarkView();
                Assert.Equal(MessageConstants.RemarkVM, opened);
                Assert.True(main.RemarkVM.IsOpen);

                main.RemarkVM.RemarkNeverCommand.Execute(null);
                Assert.False(main.RemarkVM.IsOpen);
                // Cleared so that only a new message could set it again.
                opened = null;
                main.DisplayRemarkView();
                Assert.Null(opened);
            }
            finally
            {
                // The registration and both settings are removed so that other tests start without
                // them.
                Messenger.Default.Unregister<string>(MessageConstants.RemarkVM);
                PersistData.RemoveKey(Constants.MaxLoginCount);
                PersistData.RemoveKey(Constants.CurrentLoginCount);
            }
        }

        [Fact]
        public void MailingTheLogIsPossibleOnlyWhileLoggingIsOn()
        {
            bool wasOn = PersistData.GetValueOrDefault(Logger.isWriteLog, true); // no setting: the log is on
            var setting = new SettingViewModel(null);
            int changes = 0;
            setting.EmailLogCommand.CanExecuteChanged += (s, e) => changes++;
            try
            {
                setting.IsLogEnabled = false;
                Assert.False(setting.EmailLogCommand.CanExecute(null));
                setting.IsLogEnabled = true;
                Assert.True(setting.EmailLogCommand.CanExecute(null));
                // One change notification per assignment, and there are two assignments.
                Assert.Equal(2, changes);
            }
            finally
            {
                // Restores whatever logging setting was there before the test.
                setting.IsLogEnabled = wasOn;
            }
        }

        [Fact]
        public void APickedPlaceGoesToThePostAndFocusesItByToken()
        {
            _server.SignIn();
            string title = "Cafe " + Guid.NewGuid().ToString("N").Substring(0, 6);
            // A post with coordinates and a unique place title gives the place list at that
            // location an entry this test can find.
            var post = StubServerFixture.Call(ServiceType.UPLOAD_MESSAGE, new UploadMessage { _status = "at " + title, _lat = "39.9", _long = "116.4", _poiID = "P" + title.GetHashCode(), _poiTitle = title });
            Assert.True(post.Success);

            var nav = new BackOnlyNavigation();
            var pois = new POISelectViewModel(nav);
            var loaded = new ManualResetEventSlim();
            // Places load asynchronously, and this event signals that the load is done.
            pois.CallbackCompleted += (s, e) => loaded.Set();
            pois.ShowPOIs("39.9", "116.4");
            Assert.True(loaded.Wait(20000), "no places came back");
            POIInfo poi = pois.POIs.Single(p => p.Title == title);

            var recipient = new object();
            bool focused = false, otherToken = false;
            // Both tokens go to the same recipient, and only the focus token may be delivered.
            Messenger.Default.Register<bool>(recipient, "SendWeibo_SetFocus", f => focused = f);
            Messenger.Default.Register<bool>(recipient, "Expanded", f => otherToken = true);
            try
            {
                // The assertions run after unregistering, so both messages must arrive during
                // Execute.
                Deployment.Current.Dispatcher.Invoke(() => pois.SelectPOIInfoCommand.Execute(poi));
            }
            finally
            {
                Messenger.Default.Unregister(recipient);
            }

            Assert.True(focused);
            Assert.False(otherToken);
            Assert.Equal(title, ViewModelLocator.Instance.SendWeiBoViewModel.Address);
            // Picking a place must go back exactly once.
            Assert.Equal(1, nav.Backs);
        }
    }
}
