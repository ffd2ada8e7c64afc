using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CyneRel.Tests.Engine;
using CyneRel.UIAdapter;
using NetDefine;
using TalbeVo.Model.JObjectDefine;
using Xunit;

namespace CyneRel.Tests.App
{
    /// <summary>The list adapter (UIListAdapter) against the stub server: replies into items and a cache.</summary>
    [Collection("StubServer")]
    public class ListAdapterTests
    {
        private readonly StubServerFixture _server;

        public ListAdapterTests(StubServerFixture server)
        {
            _server = server;
            // The adapter reads the reading mode through the view model locator, which needs an application.
            if (Application.Current == null)
                Deployment.Current.Dispatcher.Invoke(() => new Application());
        }

        [Fact]
        public void TimelineReplyBecomesItemsAndACacheThatReloads()
        {
            _server.SignIn();
            string text = "adapter " + Guid.NewGuid().ToString("N");
            // A unique post makes the timeline's newest entry one this test can recognise among
            // earlier tests' posts.
            Assert.True(StubServerFixture.Call(ServiceType.UploadMessageLocation, new UploadMessage { _status = text }, DataType.LocalOnly).Success);

            var shown = new ObservableCollection<JStatus>();
            var replied = new TaskCompletionSource<AdapterState>();
            // TrySetResult keeps the first reply and ignores any later call instead of throwing.
            new UIListAdapter<JStatus, JStatuesList>(shown, (t, ok, state, err) => replied.TrySetResult(ok ? state : null))
                .ListAction(ServiceType.HOME_TIMELINE, ListAct.LIST_UP);
            Assert.True(replied.Task.Wait(20000));
            // Items are added on the dispatcher after the callback, so wait before reading the
            // collection.
            Assert.True(Deployment.Current.Dispatcher.WaitForIdle(5000));

            // The collection started empty, so the reported new count must equal everything shown.
            Assert.Equal(shown.Count, replied.Task.Result.newCount);
            Assert.Equal(text, shown[0].Text);
            Assert.True(shown[0].IsFirst);

            var reloaded = new ObservableCollection<JStatus>();
            var cached = new TaskCompletionSource<bool>();
            // A second adapter over an empty collection must rebuild the same list purely from the
            // cache the first one wrote.
            new UIListAdapter<JStatus, JStatuesList>(reloaded, null).FillListCache(ServiceType.HOME_TIMELINE, (t, ok) => cached.TrySetResult(ok));
            Assert.True(cached.Task.Wait(5000));
            Assert.True(Deployment.Current.Dispatcher.WaitForIdle(5000));

            // Same ids, in the same order.
            Assert.Equal(shown.Select(s => s.Id), reloaded.Select(s => s.Id));
            Assert.Equal(text, reloaded[0].Text);
        }

        [Fact]
        public void FailedRequestReportsTheErrorAndLeavesTheList()
        {
            _server.SignIn();
            var shown = new ObservableCollection<JStatus>();
            var replied = new TaskCompletionSource<object>();
            // With "999999" as the extra argument, this request is expected to come back as an
            // error.
            new UIListAdapter<JStatus, JStatuesList>(shown, (t, ok, state, err) => replied.TrySetResult(ok ? null : err), "999999")
                .ListAction(ServiceType.GroupTimeLine, ListAct.LIST_UP);

            Assert.True(replied.Task.Wait(20000));
            Assert.IsType<ErrorRes>(replied.Task.Result);
            Assert.True(Deployment.Current.Dispatcher.WaitForIdle(5000));
            // A failed request must add nothing to the list.
            Assert.Empty(shown);
        }
    }
}
