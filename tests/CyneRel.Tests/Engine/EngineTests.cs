using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using NetDefine;
using TalbeVo;
using TalbeVo.Model.JObjectDefine;
using Utils;
using Xunit;

namespace CyneRel.Tests.Engine
{
    /// <summary>The engine's jobs against the stub server.</summary>
    [Collection("StubServer")]
    public class EngineTests
    {
        private readonly StubServerFixture _server;

        public EngineTests(StubServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public void SignInThenReadHomeTimeline()
        {
            JInnerUser user = _server.SignIn();

            Assert.False(string.IsNullOrEmpty(user.Gsid));
            Assert.Equal(user.Uid, DataMgr.Instance.CurrentUserID);
            // SignIn has already made the account current, so this request carries its session
            // values.
            var reply = StubServerFixture.Call<JStatuesList>(ServiceType.API_S_GLOBAL, new NormalMessages { _count = "20" });
            Assert.True(reply.Success);
            Assert.IsType<JStatuesList>(reply.Response);
        }

        [Fact]
        public void PostedStatusAppearsInHomeTimeline()
        {
            _server.SignIn();
            // The unique text keeps a status from an earlier run or test from satisfying the
            // timeline check.
            string text = "hello " + Guid.NewGuid().ToString("N");

            var posted = StubServerFixture.Call(ServiceType.UploadMessageLocation, new UploadMessage { _status = text }, DataType.LocalOnly);
            var timeline = StubServerFixture.Call<JStatuesList>(ServiceType.API_S_GLOBAL, new NormalMessages { _count = "20" });

            Assert.Equal(text, Assert.IsType<JStatus>(posted.Response).Text);
            Assert.Contains(((JStatuesList)timeline.Response).Entities, s => s.Text == text);
        }

        [Fact]
        public void ErrorReplyReachesCallbackAsErrorResWithItsCode()
        {
            // an account that does not exist: a wrong password would make the seeded account's next sign-in ask for a captcha
            var reply = StubServerFixture.Call(ServiceType.eInnerLogSrv, new InnerLogin { _userName = "nobody", _passWord = "wrong" });

            Assert.False(reply.Success);
            // The error code comes back as a string inside ErrorRes, and Success is false.
            Assert.Equal("20003", Assert.IsType<ErrorRes>(reply.Response).ErrCode);
        }

        [Fact]
        public void XmlModeRequestWithJsonReplyIsParsed()
        {
            _server.SignIn();

            // Asks for XML while the server answers JSON. The reply must still parse to JUser.
            var reply = StubServerFixture.Call(ServiceType.SERVICE_SHOW_USER, new FriendShip { _userId = DataMgr.Instance.CurrentUserID }, DataType.XML);

            Assert.Equal(DataMgr.Instance.CurrentUserID, Assert.IsType<JUser>(reply.Response).Id);
        }

        [Fact]
        public void FixedHostsAreReachedThroughTheProxy()
        {
            _server.SignIn();
            byte[] data = Encoding.UTF8.GetBytes("attachment body");

            // The emotion list takes no argument, and its reply stays the raw XML string.
            var emotions = StubServerFixture.Call(ServiceType.SERVICE_EMOTION, null, DataType.DataTypeXml);
            // The upload goes to a fixed host through the proxy, with the file's MD5 sent along
            // with the stream.
            var upload = StubServerFixture.Call(ServiceType.DirEnroll, new WeiPanUpload
            {
                _fileName = "a.txt",
                _receiver_uid = DataMgr.Instance.CurrentUserID,
                _fileMd5 = MD5.GetMd5String(data),
                _stream = new MemoryStream(data)
            }, DataType.isJson);
            var uploaded = Assert.IsType<UploadInitRes>(upload.Response);
            var info = StubServerFixture.Call(ServiceType.GET_WEIPAN_URL, new WeiPanGetUrl { fID = uploaded.Data.FidId }, DataType.Json);

            Assert.Contains("<emotions>", Assert.IsType<string>(emotions.Response));
            Assert.Equal(0, uploaded.ErrCode);
            // The attachment info reports the size as text, so it is compared with the byte count
            // as a string.
            Assert.Equal(data.Length.ToString(), Assert.IsType<GetAttanchmentInfo>(info.Response).Size);
        }
    }
}
