using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using NetDefine;
using TalbeVo;
using TalbeVo.Model.JObjectDefine;
using Utils;
using Xunit;

namespace CyneRel.Tests.Engine
{
    /// <summary>How the engine builds requests (the s/i values and the OAuth signature) and reads some replies.</summary>
    [Collection("StubServer")]
    public class EngineRequestTests
    {
        private readonly StubServerFixture _server;

        public EngineRequestTests(StubServerFixture server)
        {
            _server = server;
        }

        private static JInnerUser SaveUser(string lid)
        {
            var user = new JInnerUser { LID = lid, Uid = "7001", Gsid = "gsid-7001", OauthToken = "token-7001", OauthTokenSecrect = "secret-7001", AutoSave = true };
            DataMgr.Instance.SaveJsonLoginUser(user, false);
            return user;
        }

        private static Dictionary<string, string> Query(Uri uri)
        {
            return uri.Query.TrimStart('?').Split('&').Select(p => p.Split('='))
                .ToDictionary(p => Uri.UnescapeDataString(p[0]), p => Uri.UnescapeDataString(p[1]));
        }

        [Fact]
        public void SessionRequestCarriesSAndIValues()
        {
            var user = SaveUser("s-and-i");
            using (var listener = new OneRequestListener("{\"statuses\":[]}"))
            {
                PersistData.AddOrUpdateValue("server_uri", listener.Url + "/2/");
                try
                {
                    StubServerFixture.Call<JStatuesList>(ServiceType.HOME_TIMELINE, new NormalMessages());
                    var query = Query(listener.Target);

                    string device = NetEngine.DeviceMd5UniqueId;
                    string last6 = device.Substring(device.Length - 6);
                    string check = Utils.MD5.GetMd5String(last6 + last6.Substring(0, 4));
                    Assert.Equal(last6 + check.Substring(check.Length - 1), query["i"]);
                    string md5 = Utils.MD5.GetMd5String(user.Uid + "YOUR_MD5_KEY");
                    Assert.Equal(new string(new[] { md5[1], md5[5], md5[2], md5[10], md5[17], md5[9], md5[25], md5[27] }).ToLower(), query["s"]);
                    Assert.Equal(user.Gsid, query["gsid"]);
                }
                finally
                {
                    PersistData.AddOrUpdateValue("server_uri", _server.ServerUri);
                }
            }
        }

        private StubServerFixture.Reply CallListener(string body, string status, Func<StubServerFixture.Reply> call)
        {
            SaveUser("reply");
            using (var listener = new OneRequestListener(body, status))
            {
                PersistData.AddOrUpdateValue("server_uri", listener.Url + "/2/");
                try { return call(); }
                finally { PersistData.AddOrUpdateValue("server_uri", _server.ServerUri); }
            }
        }

        [Fact]
        public void ErrorStatusWithErrnoBodyIsAnError()
        {
            var reply = CallListener("{\"errno\":\"20003\",\"errmsg\":\"20003:no\",\"errurl\":\"\"}", "400 Bad Request",
                () => StubServerFixture.Call<JStatuesList>(ServiceType.HOME_TIMELINE, new NormalMessages()));

            Assert.False(reply.Success);
            Assert.Equal("20003", Assert.IsType<ErrorRes>(reply.Response).ErrCode);
        }

        [Fact]
        public void ContactWithoutAccountStringIsRead()
        {
            var reply = CallListener("{\"page\":1,\"remain\":0,\"data\":[{\"name\":\"Dora\",\"phone\":\"136\",\"flag\":-1,\"full\":null}]}", "200 OK",
                () => StubServerFixture.Call(ServiceType.GET_CONTACTS, new CmdBase(), DataType.JSON));

            Assert.True(reply.Success);
            Assert.Null(Assert.Single(Assert.IsType<ContactRes>(reply.Response).Contacts).User);
        }

        [Fact]
        public void AttachmentRequestIsSignedWithOAuthHmacSha1()
        {
            var user = SaveUser("oauth");
            using (var listener = new OneRequestListener("{\"fid\":\"F1\"}"))
            {
                StubServerFixture.UseProxy(listener.Url);
                try
                {
                    StubServerFixture.Call(ServiceType.GET_WEIPAN_URL, new WeiPanGetUrl { fID = "F1" }, DataType.Json);
                    Uri target = listener.Target;
                    string header = listener.Header("Authorization");

                    Assert.Equal("file.api.talnenex.com", target.Host);
                    Assert.StartsWith("OAuth ", header);
                    var oauth = header.Substring(6).Split(',').Select(p => p.Split(new[] { '=' }, 2))
                        .ToDictionary(p => p[0].Trim(), p => Uri.UnescapeDataString(p[1].Trim('"')));
                    Assert.Equal("YOUR_APP_KEY", oauth["oauth_consumer_key"]);
                    Assert.Equal(user.OauthToken, oauth["oauth_token"]);
                    var signed = Query(target).Concat(oauth.Where(p => p.Key != "oauth_signature"))
                        .Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)).OrderBy(p => p, StringComparer.Ordinal);
                    string baseString = "GET&" + Uri.EscapeDataString("http://file.api.talnenex.com" + target.AbsolutePath) + "&" + Uri.EscapeDataString(string.Join("&", signed));
                    using (var hmac = new HMACSHA1(Encoding.UTF8.GetBytes("YOUR_APP_SECRET&" + user.OauthTokenSecrect)))
                        Assert.Equal(Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(baseString))), oauth["oauth_signature"]);
                }
                finally
                {
                    StubServerFixture.UseProxy(_server.BaseUrl);
                }
            }
        }
    }
}
