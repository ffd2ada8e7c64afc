/*
 * Fetches repost and comment counts for a batch of statuses and writes them back onto the matching
 * JStatus objects. Each constructor collects the statuses to search and the ids to request. The
 * ids come either from the statuses, from the statuses wrapped in favorites, or from the caller.
 * The static helpers build an instance and fire the request at once. One batch request carries all
 * ids, and its response goes through NetCallback to ProcessFowardCommentsCountResult. That method
 * matches each count to a status by Id and sets the counts on the UI dispatcher.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using NetDefine;
using TalbeVo;
using TalbeVo.Model.JObjectDefine;
using Utils;
using CyneRel.Model;
using System.Windows;

namespace CyneRel.Service
{
    /// <summary>
    /// 加载微博Timeline 是转发数和评论书
    /// </summary>
    public class StatusFowardCommentsService
    {
        public int requestID { get; set; }
        /// <summary>
        /// These statuses are searched when counts arrive, while ids decides what is requested.
        /// With the explicit-ids constructor the two sets can differ.
        /// </summary>
        private IEnumerable<JStatus> timelines;
        private string[] ids;

        /// <summary>
        /// Count entries whose Id matches no status are skipped. A null argument throws
        /// ArgumentNullException.
        /// </summary>
        public StatusFowardCommentsService(IEnumerable<JStatus> timelines, string[] ids)
        {
            if (timelines == null || ids == null)
            {
                throw new ArgumentNullException();
            }

            this.timelines = timelines;

            this.ids = ids;
        }

        public static void LoadFowardAndCommentCount(JStatus[] timelines)
        {
            StatusFowardCommentsService service = new StatusFowardCommentsService(timelines);
            service.LoadFowardAndCommentCount();
        }

        public static void LoadFowardAndCommentCount(System.Collections.Generic.IList<JStatus> timelines)
        {
            StatusFowardCommentsService service = new StatusFowardCommentsService(timelines);
            service.LoadFowardAndCommentCount();
        }

        public static void LoadFowardAndCommentCount(System.Collections.Generic.IList<JStatus> timelines, string[] ids)
        {
            StatusFowardCommentsService service = new StatusFowardCommentsService(timelines, ids);
            service.LoadFowardAndCommentCount();
        }

        /// <summary>
        /// Ids follow list order, one per status. A null list fails at Count with a
        /// NullReferenceException.
        /// </summary>
        public StatusFowardCommentsService(IList<JStatus> timelines)
        {
            int length = timelines.Count;
            this.ids = new string[length];

            for (int i = 0; i < length; i++)
            {
                this.ids[i] = timelines[i].Id;
            }
            this.timelines = timelines;
        }

        /// <summary>
        /// Each favorite is unwrapped to its Statues, which becomes both the searched status and
        /// the source of the id.
        /// </summary>
        public StatusFowardCommentsService(JFavorite[] timelines)
        {
            int length = timelines.Length;
            this.ids = new string[length];
            JStatus[] tempTimelines = new JStatus[timelines.Length];

            for (int i = 0; i < length; i++)
            {
                tempTimelines[i] = timelines[i].Statues;
                this.ids[i] = timelines[i].Statues.Id;
            }
            this.timelines = tempTimelines;
        }

        public static void LoadFowardAndCommentCount(JFavorite[] timelines)
        {
            StatusFowardCommentsService service = new StatusFowardCommentsService(timelines);
            service.LoadFowardAndCommentCount();
        }

        public StatusFowardCommentsService(JStatus[] timelines)
        {
            int length = timelines.Length;
            this.ids = new string[length];

            for (int i = 0; i < length; i++)
            {
                this.ids[i] = timelines[i].Id;
            }
            this.timelines = timelines;
        }

        /// <summary>
        /// 调用微博转发评论数接口
        /// </summary>
        public void LoadFowardAndCommentCount()
        {
            NetEngine net = new NetEngine();
            CmdBase cmdBase;
            cmdBase = new BatchCmd()
            {
                idsArray = this.ids,
                isAuth = UserAccount.CurrentUser != null
            };
            net.insideCallBack += new NetEngine.NetCallback(NetCallback);
            net.NetRequest(ServiceType.Http_SNS_Timeline_Array_Count, cmdBase, DataType.JSON, null);
        }

        private void NetCallback(NetDefine.ServiceType type, bool isSucess, object response, ResState state)
        {
            Logger.Info("LoadFowardAndCommentCount Call back");
            if (isSucess)
            {
                switch (type)
                {
                    case NetDefine.ServiceType.Http_SNS_Timeline_Array_Count:
                        this.ProcessFowardCommentsCountResult(response as List<JCount>);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // Failure is only logged, and statuses keep their previous counts.
                Logger.Warn((response as ErrorRes).ErrInfo);
            }
        }

        private void ProcessFowardCommentsCountResult(List<JCount> count)
        {
            Logger.Info("processFowardCommentsCountResult--Begin");
            if (count != null)
            {
                Logger.Info(count.Count.ToString());
                for (int i = 0; i < count.Count; i++)
                {
                    JCount itemCount = count[i];
                    // Entries that are null or have an empty Id are skipped.
                    if (itemCount != null && !string.IsNullOrEmpty(itemCount.Id))
                    {
                        JStatus weibo = null;
                        try
                        {
                            // Each entry does a linear search of the statuses, so cost grows with
                            // entries times statuses. If ids repeat, the first match wins. An
                            // exception is logged and leaves weibo null, which skips the entry.
                            weibo = this.timelines.FirstOrDefault(p => !string.IsNullOrEmpty(p.Id) && p.Id.Equals(itemCount.Id));
                        }
                        catch (Exception e)
                        {
                            Logger.Fatal(e.Message);
                            Logger.Fatal(e.StackTrace);
                        }

                        if (weibo != null)
                        {
                            int fowardCount = 0;
                            int commentCount = 0;
                            string fowardCountStr = itemCount.Rt;
                            string commentCountStr = itemCount.Comments;

                            // A missing count becomes 0. For example, Rt "12" with Comments ""
                            // sets 12 reposts and 0 comments.
                            if (!string.IsNullOrEmpty(fowardCountStr))
                            {
                                fowardCount = Convert.ToInt32(fowardCountStr);
                            }
                            if (!string.IsNullOrEmpty(commentCountStr))
                            {
                                commentCount = Convert.ToInt32(commentCountStr);
                            }

                            // The assignment runs later on the UI thread. Each iteration declares
                            // its own weibo and counts, so every queued lambda writes its own
                            // values.
                            Deployment.Current.Dispatcher.BeginInvoke(() =>
                            {
                                weibo.FowardCount = fowardCount;
                                weibo.CommentCount = commentCount;
                            });
                        }
                    }
                }
            }
            Logger.Info("processFowardCommentsCountResult--End");
        }
    }
}
