using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Windows;
using CyneRel.DataBase;
using CyneRel.Service;
using CyneRel.Tests.Engine;
using NetDefine;
using TalbeVo;
using TalbeVo.Model.JObjectDefine;
using Xunit;

namespace CyneRel.Tests.App
{
    /// <summary>The background send queue (RequestQueue) against the stub server, and its drafts.</summary>
    [Collection("StubServer")]
    public class RequestQueueTests
    {
        private readonly StubServerFixture _server;
        /// <summary>
        /// Each send callback adds its success flag, and tests take them one per send, in order.
        /// </summary>
        private readonly BlockingCollection<bool> _sent = new BlockingCollection<bool>();

        public RequestQueueTests(StubServerFixture server)
        {
            _server = server;
            _server.SignIn();
            // callBack is static, so each test instance replaces it. The shared "StubServer"
            // collection keeps these tests from running in parallel.
            RequestQueue.callBack = (type, success, sendedCount, totalCount, response) => _sent.Add(success);
        }

        private bool NextSend()
        {
            // Twenty seconds without a callback fails the test rather than blocking it.
            Assert.True(_sent.TryTake(out bool success, 20000), "the queue did not send");
            Assert.True(Deployment.Current.Dispatcher.WaitForIdle(5000));
            return success;
        }

        private static string Unique(string prefix)
        {
            // Eight hex characters are enough to pick this item out from items left by earlier
            // tests.
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        [Fact]
        public void QueuedPostIsSentAndAFailedRepostStaysForResend()
        {
            string text = Unique("q");
            RequestQueue.InserNetRequest(ServiceType.UploadMessageLocation, new UploadMessage { _status = text }, "Me", -1, false);

            Assert.True(NextSend());
            // A sent item must leave the in-memory queue.
            Assert.DoesNotContain(RequestQueue.XRequestItems, i => i.Content == text);
            var timeline = StubServerFixture.Call<JStatuesList>(ServiceType.API_S_GLOBAL, new NormalMessages { _count = "20" });
            Assert.Contains(((JStatuesList)timeline.Response).Entities, s => s.Text == text);

            string repost = Unique("r");
            // This repost is expected to fail, so the item must stay in the queue marked Faild.
            RequestQueue.InserNetRequest(ServiceType.Repost, new RepostMessage { _blogID = "999999999", _messageText = repost }, "Repost", -1, false);

            Assert.False(NextSend());
            QueueItem failed = RequestQueue.XRequestItems.Single(i => i.Content == repost);
            Assert.Equal(SendState.Faild, failed.State);
            Assert.Equal("999999999", Assert.IsType<RepostMessage>(RequestQueue.GetCmdBase(failed))._blogID);
            // The failed state must also be written to the database, not only kept in the list.
            using (var db = new WeiboDataContext("Data Source=isostore:/" + WeiboDataContext.DBName))
                Assert.Equal(SendState.Faild, db.QueueReqTable.Single(i => i.Id == failed.Id).State);

            // Setting the item back to Waitting makes the queue send it again. It fails again, so
            // NextSend returns false.
            RequestQueue.ChangeState(failed.Id, SendState.Waitting);
            Assert.False(NextSend());
            // Deletion reaches the list through the dispatcher, hence the wait before checking.
            RequestQueue.ChangeState(failed.Id, SendState.Deleted);
            Assert.True(Deployment.Current.Dispatcher.WaitForIdle(5000));
            Assert.DoesNotContain(failed, RequestQueue.XRequestItems);
        }

        [Fact]
        public void QueuedPostSavedAsDraftLeavesTheQueueAndIsRestored()
        {
            string text = Unique("d");
            // Passing true here keeps the item queued without sending it, which is why _sent is
            // still empty at the end.
            RequestQueue.InserNetRequest(ServiceType.UploadMessageLocation, new UploadMessage { _status = text }, "Me", -1, true);
            Assert.True(Deployment.Current.Dispatcher.WaitForIdle(5000));
            QueueItem item = RequestQueue.XRequestItems.Single(i => i.Content == text);

            CmdBase draft = RequestQueue.GetCmdBase(item);
            // A fresh queue id lets this draft be found among drafts saved earlier.
            draft._queueId = Guid.NewGuid().ToString();
            DataMgr.Instance.SaveInDraft(draft, false);
            RequestQueue.ChangeState(item.Id, SendState.Draft);
            Assert.True(Deployment.Current.Dispatcher.WaitForIdle(5000));

            Assert.DoesNotContain(item, RequestQueue.XRequestItems);
            DraftItem restored = DataMgr.Instance.GetDraftList(fileState.Draft).Single(d => d.data._queueId == draft._queueId);
            Assert.Equal(text, Assert.IsType<UploadMessage>(restored.data)._status);
            Assert.Empty(_sent);
        }
    }
}
