using System;
using Newtonsoft.Json;

namespace TalbeVo.Model.JObjectDefine
{
    /// <summary>
    /// JDirectMessage
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class JDirectMessage : JItemBase
    {
        /// <summary>
        /// 短信发布时间
        /// </summary>
        [JsonProperty("created_at")]
        public string CreateAt { get; set; }

        /// <summary>
        /// 消息内容
        /// </summary>
        [JsonProperty("text")]
        public string Text { get; set; }

        /// <summary>
        /// 发送者UserId
        /// </summary>
        [JsonProperty("sender_id")]
        public string SenderId { get; set; }

        /// <summary>
        /// 接收者UserId
        /// </summary>
        [JsonProperty("recipient_id")]
        public string RecipientId { get; set; }

        /// <summary>
        /// 发送者昵称
        /// </summary>
        [JsonProperty("senderScreenName")]
        public string SenderScreenName { get; set; }

        /// <summary>
        /// 接收者昵称
        /// </summary>
        [JsonProperty("recipient_screen_name")]
        public string RecipientScreenName { get; set; }

        /// <summary>
        /// 发送者
        /// </summary>
        [JsonProperty("sender")]
        public JUser Sender { get; set; }

        /// <summary>
        /// 接收者
        /// </summary>
        [JsonProperty("recipient")]
        public JUser Recipient { get; set; }

        [JsonProperty("mid")]
        public string Mid { get; set; }

        /// <summary>
        /// 附件集合
        /// </summary>
        [JsonProperty("attachinfo")]
        public JAttachment[] Attachments { get; set; }

        private bool _isNew = false;
        /// <summary>
        /// 表示有新短信到来
        /// </summary>
        public bool IsNew { get { return _isNew; } set { _isNew = value; this.RaisePropertyChanged("IsNew"); } }

        public override JUser GetUser()
        {
            return this.Recipient;
        }
    }

    /// <summary>
    /// GetAttanchmentInfo
    /// </summary>
    public class GetAttanchmentInfo
    {
        /// <summary>
        /// 文件FID
        /// </summary>
        [JsonProperty("fid")]
        public string Fid;

        /// <summary>
        /// 用户ID
        /// </summary>
        [JsonProperty("uid")]
        public string Uid;

        /// <summary>
        /// 文件校验符
        /// </summary>
        [JsonProperty("sha1")]
        public string Sha1;

        /// <summary>
        /// 图片名称
        /// </summary>
        [JsonProperty("name")]
        public string Name;

        /// <summary>
        /// 文件创建时间
        /// </summary>
        [JsonProperty("ctime")]
        public string Ctime;

        /// <summary>
        /// 最后修改时间
        /// </summary>
        [JsonProperty("ltime")]
        public string Ltime;

        /// <summary>
        /// 目录ID
        /// </summary>
        [JsonProperty("dir_id")]
        public string DirId;

        /// <summary>
        /// 文件大小（字节）
        /// </summary>
        [JsonProperty("size")]
        public string Size;

        /// <summary>
        /// 图片类型
        /// </summary>
        [JsonProperty("type")]
        public string Type;

        /// <summary>
        /// 图片宽
        /// </summary>
        [JsonProperty("w")]
        public string W;

        /// <summary>
        /// 图片高
        /// </summary>
        [JsonProperty("h")]
        public string H;

        /// <summary>
        /// 图片的url
        /// </summary>
        [JsonProperty ("url")]
        public string Url;

        /// <summary>
        /// 缩略图的URL
        /// </summary>
        [JsonProperty("thumbnail")]
        public string ThumbNail;

        /// <summary>
        /// 图片真实地址
        /// </summary>
        [JsonProperty("s3_url")]
        public string S3Url;
    }

    /// <summary>
    /// UploadInitRes
    /// </summary>
    public class UploadInitRes
    {
        /// <summary>
        /// 错误码
        /// </summary>
        [JsonProperty("err_code")]
        public int ErrCode { get; set; }

        /// <summary>
        /// 错误原因
        /// </summary>
        [JsonProperty("err_msg")]
        public string ErrMsg { get; set; }

        [JsonProperty("data")]
        public InitResData Data { get; set; }
    }

    /// <summary>
    /// InitResData
    /// </summary>
    public class InitResData
    {
        /// <summary>
        /// 上传id
        /// </summary>
        [JsonProperty("upload_key")]
        public string UploadKey { get; set; }

        /// <summary>
        /// fid
        /// </summary>
        [JsonProperty("fid")]
        public string FidId { get; set; }

        [JsonProperty("recv_fid")]
        public string RecvFid { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("dir_id")]
        public string DirId { get; set; }

        [JsonProperty("ctime")]
        public string Ctime { get; set; }

        [JsonProperty("size")]
        public string Size { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }
    }
}
