using System;
using System.Linq;
using Microsoft.Phone.Shell;
using NetDefine;
using TalbeVo;
using TalbeVo.Model.JObjectDefine;
using Utils;

namespace CyneRel.Service
{
    /// <summary>
    /// 未读数：清零服务器上的某一类未读数，并接收自动获取的未读数
    /// </summary>
    public static class ResetUnreadMessage
    {
        /// <summary>
        /// The total last shown on the current account's pinned tile; -1 before the first poll.
        /// </summary>
        private static int lastTotal = -1;

        /// <summary>
        /// Forgets the last total when the account changes.
        /// </summary>
        public static void Init()
        {
            lastTotal = -1;
        }

        /// <summary>
        /// Clears one unread counter in the account at once and on the server. The enum names are
        /// the server's counter names.
        /// </summary>
        public static void ResetUnreadMessageCount(ResetType type, JUserInfor account)
        {
            if (account != null && account.Unread != null)
            {
                switch (type)
                {
                    case ResetType.cmt:
                        account.Unread.Comments = 0;
                        break;
                    case ResetType.mention_status:
                        account.Unread.Mentions = 0;
                        break;
                    case ResetType.dm:
                        account.Unread.Dm = 0;
                        break;
                    case ResetType.follower:
                        account.Unread.Followers = 0;
                        break;
                    case ResetType.mention_cmt:
                        account.Unread.MentionComment = 0;
                        break;
                    case ResetType.notice:
                        account.Unread.Notice = 0;
                        break;
                }
                account.RaiseUnreadChanged();
            }
            NetEngine net = new NetEngine();
            net.insideCallBack = (serviceType, success, response, state) =>
            {
                if (!success)
                    Logger.Warn("ResetUnreadMessageCount failed, type:" + type);
            };
            net.NetRequest(ServiceType.RESET_COUNT, new ResetCount() { _type = type.ToString() }, DataType.JSON);
        }

        /// <summary>
        /// DataMgr's unread poll (DataMgr.MsgsNotify). The account already holds the new counts;
        /// the account's pinned tile shows their total when it changed.
        /// </summary>
        public static void UnreadCallback(JUnreadCount unread)
        {
            if (unread == null)
                return;
            int total = unread.Comments + unread.Dm + unread.Mentions + unread.Followers + unread.Notice;
            if (total == lastTotal)
                return;
            lastTotal = total;
            try
            {
                string lid = "LID=" + DataMgr.Instance.CurrentUsername;
                ShellTile tile = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri != null && x.NavigationUri.ToString().Contains(lid));
                if (tile != null)
                {
                    tile.Update(new StandardTileData() { Count = total });
                }
            }
            catch (Exception e)
            {
                Logger.Warn("UnreadCallback:" + e.Message);
            }
        }
    }
}
