/*
 * Keeps an observable message list for one conversation in step with a server message service, a
 * local message store and stored attachment uploads. ListAction either serves older messages from
 * the local cache or builds a NormalMessages request in PackCmdBase, and JosnBackToList parses the
 * reply. It drops items the list already holds, merges stored attachment rows, sorts and saves the
 * result, then changes the list through the UI dispatcher. m_UserId, m_SinceId and m_ifHasMore are
 * shared state across these calls; ResetList switches the conversation, and replies tagged with
 * another user are discarded. NewMessage, DeleteMessage and DeleteUserCache send, remove or purge
 * messages, reporting through the optional delegate or toasts.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading;
using System.Windows;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CyneRel.Common;
using CyneRel.DataBase;
using CyneRel.Helper;
using CyneRel.Service;
using Utils;
using TalbeVo;
using JObjectDefine = TalbeVo.Model.JObjectDefine;

namespace CyneRel.UIAdapter
{
  using System.IO;
  using Languages;
  using Model;
  using JalvabexUI.PromptControl;

  /// <summary>
  /// One instance is bound to a single ObservableCollection given by the caller; index 0 holds the
  /// oldest shown message and the end the newest, since older pages are inserted at 0 and newer
  /// ones appended.
  /// </summary>
  public class MessageListAdapter
  {
    /// <summary>
    /// success is false only for a non-zero server error code, which is then passed as errCode;
    /// otherwise errCode is null and state carries the new count and whether more pages exist.
    /// </summary>
    public delegate void MessageAdapterDelegate(bool success, AdapterState state, string errCode);

    /// <summary>
    /// Travels with one request so the reply can be checked against the user it was made for and
    /// the page size it asked for.
    /// </summary>
    public class CmdState
    {
      public NetDefine.CmdBase cmdParam;

      /// <summary>
      /// JosnBackToList compares a LIST_UP reply's size with this to decide between appending and
      /// replacing the whole list.
      /// </summary>
      public int count = m_Count;

      public string RefleshUserId = "";
    }

    /// <summary>
    /// Page size of 20, used for cache reads, the request count and the full-page test.
    /// </summary>
    private const int m_Count = 20;

    /// <summary>
    /// Filled with the current account id and the conversation user id; in this class both key
    /// formats are only used to remove persisted values.
    /// </summary>
    private const string KEY_SINCEID = "MessageKeySinceId{0}_{1}";

    private const string KEY_MAXID = "MessageKeyMaxId{0}_{1}";

    private MessageListAdapter.MessageAdapterDelegate m_AdapterCallBack;

    private ObservableCollection<CyneRel.DataBase.MessageItem> m_SourceList;

    private string m_UserId = "";

    /// <summary>
    /// Server id used as since_id for LIST_UP; when empty, PackCmdBase derives one from the list or
    /// the local store.
    /// </summary>
    private string m_SinceId = "";

    /// <summary>
    /// Once false, a LIST_DOWN reports zero new items at once and sends no request until ResetList
    /// or a later reply sets it back to true.
    /// </summary>
    private bool m_ifHasMore = true;

    /// <summary>
    /// Senders still in flight; each sender removes itself in its own callback, so IsHasSending
    /// turns false when all have answered.
    /// </summary>
    private List<MessageSender> SenderList = new List<MessageSender>();

    public MessageListAdapter(ObservableCollection<CyneRel.DataBase.MessageItem> list, string userID, MessageListAdapter.MessageAdapterDelegate callBack = null)
    {
      m_SourceList = list;
      m_UserId = userID;
      m_AdapterCallBack = callBack;
    }

    /// <summary>
    /// LIST_DOWN first tries the local cache: with a non-empty list it loads up to 20 stored
    /// messages by the top item's time and inserts them at the top, reporting newCount 0. It goes
    /// to the server only when the list or the cache is empty; every other act always goes to the
    /// server.
    /// </summary>
    public void ListAction(ListAct act)
    {
      if (ListAct.LIST_DOWN == act)
      {
        if (!this.m_ifHasMore)
        {
          AdapterState noMoreState = new AdapterState
          {
            newCount = 0,
            ifHasMore = this.m_ifHasMore,
            act = act
          };
          if (this.m_AdapterCallBack != null)
          {
            this.m_AdapterCallBack(true, noMoreState, null);
          }
          return;
        }
        CyneRel.DataBase.MessageItem topMsg = this.GetTopMsg();
        if (topMsg != null)
        {
          List<CyneRel.DataBase.MessageItem> cachedItems = MessageMgr.GetSomeMessages(this.m_UserId, topMsg.Time, m_Count);
          if (cachedItems != null && cachedItems.Count > 0)
          {
            this.m_ifHasMore = true;
            // The delegate fires after the dispatcher has inserted the cached items, and reports
            // newCount 0 even though items were added.
            this.FillToSourceList(cachedItems, delegate (NetDefine.ServiceType type, bool success)
            {
              AdapterState cacheState = new AdapterState
              {
                newCount = 0,
                ifHasMore = this.m_ifHasMore,
                act = act
              };
              if (this.m_AdapterCallBack != null)
              {
                this.m_AdapterCallBack(true, cacheState, null);
              }
            });
            return;
          }
        }
      }
      NetDefine.CmdBase cmd = this.PackCmdBase(act);
      if (cmd == null)
      {
        Logger.Fatal("List cmd is null");
        return;
      }
      // A new engine per request; the closure keeps cmdState and act so the reply is handled for
      // the request that caused it.
      NetEngine netEngine = new NetEngine();
      CmdState cmdState = new CmdState
      {
        count = m_Count,
        cmdParam = cmd,
        RefleshUserId = this.m_UserId
      };
      netEngine.otherCallBack = delegate (NetDefine.ServiceType type, otherCallbackResponse response)
      {
        this.JosnBackToList(response, cmdState, act);
      };
      netEngine.NetRequest(NetDefine.ServiceType.messages, cmd, NetDefine.DataType.JSON, null);
    }

    /// <summary>
    /// Runs on the network callback. A reply for a user other than the current m_UserId (after
    /// ResetList) or a null reply is ignored without calling the delegate.
    /// </summary>
    public void JosnBackToList(otherCallbackResponse response, CmdState state, ListAct act)
    {
      if (state.RefleshUserId != this.m_UserId || response == null)
      {
        return;
      }
      AdapterState adaState = new AdapterState
      {
        act = act
      };
      if (response._errCode != "0")
      {
        // Code "009" is dropped silently; any other non-zero code reports failure with the
        // specific code.
        if (response._errCode == "009")
        {
          return;
        }
        if (this.m_AdapterCallBack != null)
        {
          this.m_AdapterCallBack(false, adaState, response._specificCode);
        }
        return;
      }
      try
      {
        int newNums = 0;
        string json = "";
        using (StreamReader streamReader = new StreamReader(response._stream))
        {
          json = streamReader.ReadToEnd();
        }
        JObject jObject = JsonConvert.DeserializeObject<JObject>(json);
        // The body must carry a "direct_messages" array; if the key is absent, ToString on the
        // null token throws and the catch below reports an empty page.
        List<CyneRel.DataBase.MessageItem> resItems = JsonConvert.DeserializeObject<List<CyneRel.DataBase.MessageItem>>(jObject["direct_messages"].ToString());
        if (resItems == null)
        {
          resItems = new List<CyneRel.DataBase.MessageItem>();
        }
        else
        {
          // Only LIST_UP moves m_SinceId. It takes the first item of the unsorted
          // response.
          if (resItems.Count > 0 && act == ListAct.LIST_UP)
          {
            this.m_SinceId = resItems[0].Msgid;
          }
          if (act == ListAct.LIST_UP)
          {
            if (resItems.Count > 0 && this.m_SourceList.Count > 0)
            {
              NetDefine.NormalMessages nm = state.cmdParam as NetDefine.NormalMessages;
              // Walks backwards so removing an item does not shift the indexes still to visit.
              // Drops the item equal to the request's since id and any message sent by the current
              // user that the list already shows.
              for (int i = resItems.Count - 1; i >= 0; i--)
              {
                CyneRel.DataBase.MessageItem item = resItems[i];
                if (nm != null && nm._sinceID.Equals(item.Msgid))
                {
                  resItems.Remove(item);
                }
                else
                {
                  if (item.SenderUid.Equals(CyneRel.Model.UserAccount.CurrentUser.Uid) && this.m_SourceList.Any((CyneRel.DataBase.MessageItem p) => p.Msgid == item.Msgid))
                  {
                    resItems.Remove(item);
                  }
                }
              }
            }
          }
          else if (resItems.Count > 0 && this.m_SourceList.Count > 0)
          {
            // For other acts, any item whose id is already in the list is removed.
            for (int x = resItems.Count - 1; x >= 0; x--)
            {
              ObservableCollection<CyneRel.DataBase.MessageItem> sourceList = this.m_SourceList;
              if (sourceList.Any((CyneRel.DataBase.MessageItem p) => p.Msgid == resItems[x].Msgid))
              {
                resItems.Remove(resItems[x]);
              }
            }
          }
        }
        // Counted before stored attachment rows are merged, so those rows never add to newCount or
        // to the has-more decision.
        newNums = resItems.Count;
        this.m_ifHasMore = true;
        // For LIST_UP, more is always assumed once the list has items. Otherwise
        // more exists only if this response added something.
        if (act == ListAct.LIST_UP)
        {
          if (this.m_SourceList.Count > 0)
          {
            this.m_ifHasMore = true;
          }
          else
          {
            this.m_ifHasMore = (newNums > 0);
          }
        }
        else
        {
          this.m_ifHasMore = (newNums > 0);
        }
        if (act == ListAct.LIST_DOWN)
        {
          // Window for stored attachments: from the time of the reply's last item, or from 1970
          // when there is none or no more pages, up to the list's top item time, or now for an
          // empty list. For example, a top item at 12:00 and a last reply item at 11:00 select
          // attachments in that hour.
          System.DateTime windowStart = new System.DateTime(1970, 1, 1);
          if (resItems.Count > 0 && this.m_ifHasMore)
          {
            windowStart = WeiboTool.ConvertStringToDateTime(resItems[resItems.Count - 1].Time);
          }
          System.DateTime windowEnd = System.DateTime.UtcNow;
          if (this.m_SourceList.Count > 0)
          {
            windowEnd = WeiboTool.ConvertStringToDateTime(this.m_SourceList[0].Time);
          }
          List<MsgDBItem> attachItems = CyneRel.Service.AttachmentsMgr.GetAttachItems(windowStart, windowEnd, this.m_UserId);
          if (attachItems != null)
          {
            for (int j = 0; j < attachItems.Count; j++)
            {
              MsgDBItem item = attachItems[j];
              // Attachments already in the list by MsgID are skipped; sizes are package counts
              // times MAX_PACKAGE, and any step other than success is shown as halted.
              if (!this.m_SourceList.Any((CyneRel.DataBase.MessageItem p) => p.Msgid == item.MsgID))
              {
                JObjectDefine.MsgSend msgToSend = new JObjectDefine.MsgSend
                {
                  fileName = item.FileName,
                  filePath = item.FilePath,
                  content = item.Content,
                  ToUserId = item.ToUserId,
                  curDate = item.Date,
                  SendedSize = item.SendedNum * MessageSender.MAX_PACKAGE,
                  TotalSize = item.TotalNum * MessageSender.MAX_PACKAGE,
                  UpState = ((item.SendStep == EUpStep.STATE_SUCCESS) ? NetDefine.UploadState.STATE_SUCCESS : NetDefine.UploadState.STATE_HALTED)
                };
                CyneRel.DataBase.MessageItem messageItem = new CyneRel.DataBase.MessageItem
                {
                  MsgToSend = msgToSend,
                  Time = WeiboTool.ConverDateTimeToString(item.Date),
                  Msgid = item.MsgID,
                  UpDBItemId = item.Id
                };
                resItems.Add(messageItem);
              }
            }
          }
        }
        // Sorting after the merge places attachment rows among the server messages.
        MessageMgr.MakeMsgsSort(resItems);
        // Saves the batch and reports it. An exception here is only logged, and the delegate is
        // not called.
        Action callback = delegate
        {
          try
          {
            MessageMgr.InsertMessageItems(resItems);
            PersistData.Save();
            adaState.newCount = newNums;
            adaState.ifHasMore = this.m_ifHasMore;
            if (this.m_AdapterCallBack != null)
            {
              this.m_AdapterCallBack(true, adaState, null);
            }
          }
          catch (Exception ex)
          {
            Logger.Warn("Exception in JsonToList-ac,message:" + ex.Message);
          }
        };
        if (act == ListAct.LIST_UP)
        {
          // A short LIST_UP page is appended to the end. A full page (20 or more) goes to the else
          // branch, which replaces the stored conversation and the list with this reply.
          if (resItems.Count < state.count)
          {
            resItems.ForEach(delegate (CyneRel.DataBase.MessageItem p)
            {
              p.Entities = RichTextHelper.AnalysisLink(p.Content);
            });
            for (int k = 0; k < resItems.Count; k++)
            {
              CyneRel.DataBase.MessageItem item = resItems[k];
              if (this.m_SourceList.Count > 0)
              {
                // lastTime is read from the list before the queued adds run, so every item is
                // compared with the same last item. For example, a last item at 10:00:05 and an
                // item at 10:00:00 give the item 10:00:06.
                System.DateTime itemTime = WeiboTool.ConvertStringToDateTime(item.Time);
                System.DateTime lastTime = WeiboTool.ConvertStringToDateTime(this.m_SourceList[this.m_SourceList.Count - 1].Time);
                if (itemTime < lastTime)
                {
                  itemTime = lastTime.AddSeconds(1.0);
                  item.Time = WeiboTool.ConverDateTimeToString(itemTime);
                }
              }
              if (item != null)
              {
                Deployment.Current.Dispatcher.BeginInvoke(delegate
                {
                  this.m_SourceList.Add(item);
                });
              }
            }
            // The list adds are only queued, so the delegate can run before they appear.
            callback();
          }
          else
          {
            // Removes this user's stored messages with the flag false, whereas DeleteUserCache
            // passes true.
            MessageMgr.RmoveMessageByToUser(this.m_UserId, false);
            Deployment.Current.Dispatcher.BeginInvoke(delegate
            {
              this.m_SourceList.Clear();
            });
            resItems.ForEach(delegate (CyneRel.DataBase.MessageItem p)
            {
              p.Entities = RichTextHelper.AnalysisLink(p.Content);
            });
            for (int l = 0; l < resItems.Count; l++)
            {
              CyneRel.DataBase.MessageItem item = resItems[l];
              Deployment.Current.Dispatcher.BeginInvoke(delegate
              {
                if (item != null)
                {
                  this.m_SourceList.Add(item);
                }
              });
            }
            // Taken from resItems, since the list is filled only once the queued adds run.
            this.m_SinceId = this.GetSinceID(resItems);
            callback();
          }
          return;
        }
        // Other acts insert at index 0. Going from the last item to the first keeps the reply's
        // order: [a, b, c] is queued as c, b, a and ends up as a, b, c above the old items.
        resItems.ForEach(delegate (CyneRel.DataBase.MessageItem p)
        {
          p.Entities = RichTextHelper.AnalysisLink(p.Content);
        });
        for (int m = resItems.Count - 1; m >= 0; m--)
        {
          CyneRel.DataBase.MessageItem item = resItems[m];
          if (item != null)
          {
            Deployment.Current.Dispatcher.BeginInvoke(delegate
            {
              this.m_SourceList.Insert(0, item);
            });
          }
        }
        callback();
      }
      catch (Exception e)
      {
        adaState.newCount = 0;
        adaState.ifHasMore = true;
        if (this.m_AdapterCallBack != null)
        {
          this.m_AdapterCallBack(true, adaState, null);
        }
        Logger.Warn("!!!exception:" + e.Message);
      }
    }

    /// <summary>
    /// Clears the list directly, not through the dispatcher. Changing m_UserId makes replies still
    /// pending for the old user get ignored.
    /// </summary>
    public void ResetList(string userId)
    {
      this.m_SourceList.Clear();
      MessageMgr.PullConversationOfUser(userId);
      this.m_SinceId = "";
      this.m_ifHasMore = true;
      this.m_UserId = userId;
    }

    /// <summary>
    /// Returns null only when the list is null. LIST_UP uses m_SinceId, else the newest non-sending
    /// item in the list, else the id from MessageMgr.GetLatestMessage. Other acts send the oldest
    /// non-sending item as max_id.
    /// </summary>
    private NetDefine.CmdBase PackCmdBase(ListAct act)
    {
      if (this.m_SourceList == null)
      {
        Logger.Warn("m_SourceList is null.");
        return null;
      }
      NetDefine.CmdBase result = null;
      string sinceID = "";
      string maxID = "";
      int count = m_Count;
      if (act == ListAct.LIST_UP)
      {
        sinceID = this.m_SinceId;
        if (string.IsNullOrEmpty(sinceID))
        {
          sinceID = this.GetSinceID(this.m_SourceList);
          if (string.IsNullOrEmpty(sinceID))
          {
            sinceID = MessageMgr.GetLatestMessage(this.m_UserId);
          }
        }
      }
      else
      {
        maxID = this.GetMaxID();
      }
      result = new NetDefine.NormalMessages
      {
        _sinceID = sinceID,
        _maxID = maxID,
        _count = count.ToString(),
        _id = this.m_UserId
      };
      return result;
    }

    private CyneRel.DataBase.MessageItem GetTopMsg()
    {
      if (this.m_SourceList != null && this.m_SourceList.Count > 0)
      {
        return this.m_SourceList[0];
      }
      return null;
    }

    /// <summary>
    /// Scans from the end for the first item with no MsgToSend, that is the newest server message,
    /// skipping local sends. It returns an empty string for a null or empty list or when every item
    /// is a local send.
    /// </summary>
    private string GetSinceID(IList<CyneRel.DataBase.MessageItem> list)
    {
      string result = "";
      if (list != null && list.Count > 0)
      {
        int index = list.Count - 1;
        while (string.IsNullOrEmpty(result) && index >= 0)
        {
          CyneRel.DataBase.MessageItem messageItem = list[index];
          if (messageItem != null && messageItem.MsgToSend == null)
          {
            result = messageItem.Msgid;
          }
          index--;
        }
      }
      return result;
    }

    /// <summary>
    /// Scans from index 0 for the oldest item with no MsgToSend; empty when none exists.
    /// </summary>
    private string GetMaxID()
    {
      string result = "";
      if (this.m_SourceList != null && this.m_SourceList.Count > 0)
      {
        for (int i = 0; string.IsNullOrEmpty(result) && i < this.m_SourceList.Count; i++)
        {
          CyneRel.DataBase.MessageItem messageItem = this.m_SourceList[i];
          if (messageItem.MsgToSend == null)
          {
            result = messageItem.Msgid;
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Loads up to 20 stored messages for the user and shows them through FillToSourceList.
    /// </summary>
    public void FillListCache(CacheComplete callBack = null)
    {
      List<CyneRel.DataBase.MessageItem> topMessages = MessageMgr.GetTopMessages(this.m_UserId, m_Count);
      this.FillToSourceList(topMessages, callBack);
    }

    /// <summary>
    /// An empty or null input calls back at once with false. Items whose UpDBItemId is not "-1" get
    /// a MsgSend rebuilt from their stored attachment row. A missing row is logged and shown as
    /// sent, not halted.
    /// </summary>
    public void FillToSourceList(List<CyneRel.DataBase.MessageItem> items, CacheComplete callBack = null)
    {
      if (items == null || items.Count == 0)
      {
        if (callBack != null)
        {
          callBack(NetDefine.ServiceType.messages, false);
        }
      }
      else
      {
        if (items != null && items.Count > 0)
        {
          for (int i = 0; i < items.Count; i++)
          {
            CyneRel.DataBase.MessageItem messageItem = items[i];
            if (messageItem.UpDBItemId != "-1")
            {
              JObjectDefine.MsgSend msg = new JObjectDefine.MsgSend();
              MsgDBItem speccificDbItem = AttachmentsMgr.GetSpeccificDbItem(messageItem.UpDBItemId);
              if (speccificDbItem != null)
              {
                messageItem.UpDBItemId = speccificDbItem.Id;
                msg.fileName = speccificDbItem.FileName;
                msg.filePath = speccificDbItem.FilePath;
                msg.content = speccificDbItem.Content;
                msg.ToUserId = speccificDbItem.ToUserId;
                msg.curDate = speccificDbItem.Date;
                msg.UpState = ((speccificDbItem.SendStep == EUpStep.STATE_SUCCESS) ? NetDefine.UploadState.STATE_SUCCESS : NetDefine.UploadState.STATE_HALTED);
                msg.SendedSize = speccificDbItem.SendedNum * MessageSender.MAX_PACKAGE;
                msg.TotalSize = speccificDbItem.TotalNum * MessageSender.MAX_PACKAGE;
              }
              else
              {
                Logger.Warn("logic error.datebase.");
                msg.UpState = NetDefine.UploadState.STATE_SUCCESS;
              }
              messageItem.MsgToSend = msg;
            }
          }
        }
        if (items != null && items.Count > 0)
        {
          items.ForEach(delegate (CyneRel.DataBase.MessageItem p)
          {
            p.Entities = RichTextHelper.AnalysisLink(p.Content);
          });
          // Inserting from the last item to the first keeps the input order at the top.
          // items.First() is queued last, so the callback fires only after every item is in the
          // list.
          for (int j = items.Count - 1; j >= 0; j--)
          {
            CyneRel.DataBase.MessageItem item = items[j];
            Deployment.Current.Dispatcher.BeginInvoke(delegate
            {
              this.m_SourceList.Insert(0, item);
              if (item == items.First<CyneRel.DataBase.MessageItem>() && callBack != null)
              {
                callBack(NetDefine.ServiceType.messages, true);
              }
            });
          }
        }
      }
    }

    public bool IsHasSending
    {
      get
      {
        return this.SenderList.Count > 0;
      }
    }

    /// <summary>
    /// Cancels each pending sender on a thread-pool thread.
    /// </summary>
    public void StopAllSend()
    {
      ThreadPool.QueueUserWorkItem(delegate (object e)
      {
        foreach (MessageSender current in this.SenderList)
        {
          current.Cancel();
        }
      });
    }

    /// <summary>
    /// Only messages with a MsgToSend are sent. An UpDBItemId of "-1" means the message is not
    /// stored yet: it gets a local-time string as its id, curDate set to UTC now, and a new
    /// database row before sending.
    /// </summary>
    public void NewMessage(CyneRel.DataBase.MessageItem message)
    {
      JObjectDefine.MsgSend msgToSend = message != null ? message.MsgToSend : null;
      if (msgToSend == null || message == null)
      {
        return;
      }
      System.DateTime upDBItemId = System.DateTime.UtcNow;
      if ("-1" == message.UpDBItemId)
      {
        message.UpDBItemId = System.DateTime.Now.ToString();
        msgToSend.curDate = upDBItemId;
        MessageMgr.InsertDbItem(message);
      }
      MessageSender sender = new MessageSender();
      sender.callBack = delegate (bool s, JObjectDefine.JDirectMessage msg, string code, string err, NetDefine.InnErrorRes res)
      {
        // On success, a recorded attachment file is moved to the download path, and the shown time
        // is set from the server's CreateAt on the UI thread. The stored row and attachment time
        // are updated too.
        this.SenderList.Remove(sender);
        if (s)
        {
          if (msg != null)
          {
            if (message.MsgToSend != null && msg.Attachments != null && message.IsHasRecord)
            {
              string newPath = AttachDLoader.MoveUploadingToDownloadPath(message.MsgToSend, msg.Attachments[0]);
              if ("-1" != message.UpDBItemId)
              {
                AttachmentsMgr.UpdateFilePath(message.UpDBItemId, newPath);
              }
            }
            Deployment.Current.Dispatcher.BeginInvoke(delegate
            {
              message.Time = msg.CreateAt;
            });
            MessageMgr.UpdataDbItem(message.Id, msg);
            if ("-1" != message.UpDBItemId)
            {
              AttachmentsMgr.UpdateTime(message.UpDBItemId, WeiboTool.ConvertStringToDateTime(msg.CreateAt));
            }
          }
        }
        else
        {
          object error;
          if (!string.IsNullOrEmpty(code))
          {
            NetDefine.ErrorRes errorRes = new NetDefine.ErrorRes
            {
              ErrCode = code,
              ErrInfo = err
            };
            // As in the list reply, "009" is ignored; any other code, or the inner error when
            // there is none, is displayed.
            if (errorRes.ErrCode == "009")
            {
              return;
            }
            error = errorRes;
          }
          else
          {
            error = res;
          }
          ErrorHandler.DisplayError(error, NetDefine.ServiceType.notification);
        }
      };
      // Added before Send so IsHasSending is already true while the request runs.
      this.SenderList.Add(sender);
      sender.Send(msgToSend, message.UpDBItemId);
    }

    /// <summary>
    /// A message with a server id is removed from the list and local store only after the
    /// DirectMessagesGet request returns a JDirectMessage; other replies show a failure toast or an
    /// error. A message without a server id, such as an unsent local one, is removed locally at
    /// once.
    /// </summary>
    public void DeleteMessage(CyneRel.DataBase.MessageItem message)
    {
      if (message == null)
      {
        return;
      }
      Action rmLogic = delegate
      {
        CyneRel.DataBase.MessageItem speccificDbItem = MessageMgr.GetSpeccificDbItem(message.Id);
        MessageMgr.RemoveItem(speccificDbItem);
        if ("-1" != message.UpDBItemId)
        {
          AttachmentsMgr.RemoveItem(message.UpDBItemId);
        }
        // If the deleted message was the since id, a new one is derived from the list.
        if (message.Msgid == this.m_SinceId)
        {
          this.m_SinceId = this.GetSinceID(this.m_SourceList);
        }
      };
      if (!string.IsNullOrEmpty(message.Msgid))
      {
        NetEngine netEngine = new NetEngine();
        NetDefine.DealID param = new NetDefine.DealID
        {
          _uid = this.m_UserId,
          _msgId = message.Msgid
        };
        netEngine.insideCallBack = delegate (NetDefine.ServiceType type, bool success, object payload, ResState state)
        {
          if (success)
          {
            JObjectDefine.JDirectMessage jDirectMessage = payload as JObjectDefine.JDirectMessage;
            if (jDirectMessage != null)
            {
              Deployment.Current.Dispatcher.BeginInvoke(delegate
              {
                this.m_SourceList.Remove(message);
                ToastPrompt.Show(TalnenexLanguages.DeleteSuccess);
              });
              rmLogic();
              return;
            }
            Deployment.Current.Dispatcher.BeginInvoke(delegate
            {
              ToastPrompt.Show(TalnenexLanguages.DeleteFailed);
            });
            return;
          }
          else
          {
            NetDefine.ErrorRes err = payload as NetDefine.ErrorRes;
            ErrorHandler.DisplayError(err, NetDefine.ServiceType.notification);
          }
        };
        netEngine.NetRequest(NetDefine.ServiceType.DirectMessagesGet, param, NetDefine.DataType.JSON, null);
        return;
      }
      else
      {
        rmLogic();
      }
      Deployment.Current.Dispatcher.BeginInvoke(delegate
      {
        this.m_SourceList.Remove(message);
        ToastPrompt.Show(TalnenexLanguages.DeleteSuccess);
      });
    }

    /// <summary>
    /// Removes the persisted since and max keys for the current account and this user, the stored
    /// messages with the flag true, and each attachment row along with its file in isolated
    /// storage.
    /// </summary>
    public static void DeleteUserCache(string userId)
    {
      string sinceIdKey = string.Format(KEY_SINCEID, DataMgr.Instance.CurrentUserID, userId);
      string maxIdKey = string.Format(KEY_MAXID, DataMgr.Instance.CurrentUserID, userId);
      PersistData.RemoveKey(sinceIdKey);
      PersistData.RemoveKey(maxIdKey);
      MessageMgr.RmoveMessageByToUser(userId, true);
      List<MsgDBItem> userAllAttachItems = AttachmentsMgr.GetUserAllAttachItems(userId);
      if (userAllAttachItems != null && userAllAttachItems.Count > 0)
      {
        using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
        {
					for (int i = userAllAttachItems.Count - 1; i >= 0; i--)
          {
            string filePath = userAllAttachItems[i].FilePath;
            if (store.FileExists(filePath))
            {
              store.DeleteFile(filePath);
            }
            if (userAllAttachItems[i] != null)
            {
              AttachmentsMgr.RemoveItem(userAllAttachItems[i]);
            }
          }
        }
      }
    }
  }
}
