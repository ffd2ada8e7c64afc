/*
 * Registers the app's push notification channel with a server and keeps per-user push settings in
 * sync. DoConnect finds or opens the named channel, and once its URI is known RegisterPush sends
 * it and stores the returned Gdid under the persisted key "CurrentPushGdid". SwitchUser,
 * ModifySetting and CheckPushService all read that Gdid and reconnect, report failure or do
 * nothing when it is empty. Settings travel as an integer of bit flags: StateToSwitchString builds
 * it from a PushState, and SwitchUser decodes the server's value back into persisted booleans.
 */
using System;
using System.Collections.Generic;
using Microsoft.Phone.Notification;
using CyneRel.Service;
using TalbeVo.Model.JObjectDefine;
using TalbeVo;
using CyneRel.Model;
using Utils;

namespace WeiboPush
{
    /// <summary>
    /// User-facing push preferences; ModifySetting parses the start and end strings as times.
    /// </summary>
    public class PushState
    {
        public Boolean IsComment{get;set;}
        public Boolean IsAtMe{get;set;}
        public Boolean IsMessage{get;set;}
        public Boolean IsFans{get;set;}
        public Boolean IsNotice { get; set; }
        public String StartTime{get;set;}
        public String EndTime { get; set; }
    }

    public class PushService
    {
        private const String channelName = "WP7WeiboChannel";

        /// <summary>
        /// Keys under which SwitchUser persists the server's settings.
        /// </summary>
        public const String PMS_SET = "PersnalMessage";
        public const String COMMENT_SET = "Comment";
        public const String ATME_SET = "AtMe";
        public const String FLLOWER_SET = "Followers";
        public const String NOTICE_SET = "Notice";
        public const String ST_SET = "StartTime";
        public const String ET_SET = "EndTime";
        /// <summary>
        /// Bit flags summed into the Switch integer; a comment preference sets both 0x1 and 0x20.
        /// </summary>
        public const int ST_CM_COUNT = 0x1;
        public const int ST_AT_COUNT = 0x4;
        public const int ST_DM_COUNT = 0x8;
        public const int ST_FL_COUNT = 0x10;
        public const int ST_ATCOMMENT_COUNT = 0x20;
        public const int ST_SPECIAL_FOLLOW_COUNT = 0x40;
        public const int ST_NOTICE_COUNT = 0x80;

        private static PushService m_instance = null;
        /// <summary>
        /// Single shared instance, created on first access.
        /// </summary>
        public static PushService Instance
        {
            get
            {
                if (null == m_instance)
                    m_instance = new PushService();
                return m_instance;
            }
        }

        /// <summary>
        /// Set by DoConnect; ModifySetting does nothing until it exists and has a URI.
        /// </summary>
        private HttpNotificationChannel httpChannel;

        public delegate void ChangeCallBack(PushState state,Boolean isSucess);

        /// <summary>
        /// An existing channel already has a URI, so it is registered and bound at once. A new
        /// channel only gets its URI after Open, through httpChannel_ChannelUriUpdated, which then
        /// does the same registration and binding. Any exception here is swallowed.
        /// </summary>
        public void DoConnect()
        {
            try
            {
                httpChannel = HttpNotificationChannel.Find(channelName);
                if (null != httpChannel)
                {
                    SetChannelEvents();
                    RegisterPush(httpChannel.ChannelUri.ToString());
                    SubscribeToNotifications();    
                }
                else
                {
                    httpChannel = new HttpNotificationChannel(channelName);
                    SetChannelEvents();
                    httpChannel.Open();
                }
            }
            catch (Exception)
            {
    
            }
        }

        private void RegisterPush(String channelUri)
        {
            NetDefine.PushRegisterArg arg = new NetDefine.PushRegisterArg();
            arg.CanPush = true;
            arg.Url = channelUri;
            CyneRel.Service.CommonRequest.PushRegister(arg,  (obj) => 
            {
                String gdid = (obj as PushDefine).Gdid;
                // The first Gdid is saved before SwitchUser runs, because SwitchUser reads it back
                // from PersistData. Otherwise the new Gdid just replaces the stored one.
                if(!PersistData.IsExist("CurrentPushGdid") && null != UserAccount.CurrentUser)
                {
                    PersistData.AddOrUpdateValueNeedMenuSave("CurrentPushGdid",gdid);
                    SwitchUser(UserAccount.CurrentUser.Uid, null);
                }
                else
                    PersistData.AddOrUpdateValueNeedMenuSave("CurrentPushGdid", gdid);
            });
        }

        /// <summary>
        /// Binds loginUid and unbinds logoutUid on the server for the stored Gdid. With no Gdid it
        /// reconnects instead, which can lead back here through RegisterPush.
        /// </summary>
        public void SwitchUser(String loginUid,String logoutUid)
        {
            String currentGdid = PersistData.GetValueOrDefault<String>("CurrentPushGdid", "");
            if (!String.IsNullOrEmpty(currentGdid))
            {
                NetDefine.PushSwitchUserArg arg = new NetDefine.PushSwitchUserArg()
                {
                    Gdid = currentGdid,
                    LoginUid = loginUid,
                    LogoutUid = logoutUid
                };

                // Error code "100" from the server triggers a reconnect; other errors are ignored.
                CyneRel.Service.CommonRequest.PushSwitchUser(arg, (object response) => 
                {
                    Char isOpenChar = '1';
                    PushSwitchResponse pushSwitchResponse = response as PushSwitchResponse;
                    // The switch value is written in binary, left-padded to nine digits and read
                    // from the end. So index-1 is bit 0x1, index-3 is 0x4, index-4 is 0x8 and
                    // index-5 is 0x10. For example, 21 gives "10101", padded to "000010101":
                    // comment on, at-me on, messages off, followers on.
                    String number = Convert.ToString(pushSwitchResponse.Rule.Switch,2);
                    int zero2addCount = 9 - number.Length;
                    for (int i = zero2addCount; i > 0; i--)
                    {
                        number = "0" + number;
                    }
                    int index = number.Length;
                    PersistData.AddOrUpdateValueNeedMenuSave(COMMENT_SET, (number[index - 1] == isOpenChar));
                    PersistData.AddOrUpdateValueNeedMenuSave(ATME_SET, (number[index - 3] == isOpenChar));
                    PersistData.AddOrUpdateValueNeedMenuSave(PMS_SET, (number[index - 4] == isOpenChar));
                    PersistData.AddOrUpdateValueNeedMenuSave(FLLOWER_SET, (number[index - 5] == isOpenChar));
                    PersistData.AddOrUpdateValueNeedMenuSave(ST_SET, pushSwitchResponse.Rule.StartTime);
                    PersistData.AddOrUpdateValueNeedMenuSave(ET_SET, pushSwitchResponse.Rule.EndTime);
                }, (error,type) => { if (!String.IsNullOrEmpty(error.ErrCode) && error.ErrCode.Equals("100"))DoConnect(); });
            }
            else
                DoConnect();
        }

        /// <summary>
        /// Sends the given preferences for the stored Gdid. It returns without a request when the
        /// user id, the channel, its URI or the Gdid is missing.
        /// </summary>
        public void ModifySetting(PushState state,ChangeCallBack callBack= null)
        {
            String userid = DataMgr.Instance.CurrentUserID;
            if (String.IsNullOrEmpty(userid)
                || null == httpChannel 
                || null == httpChannel.ChannelUri)
                return;

            String time1 = "";
            String time2 = "";

            try
            {
                // Only the time of day is kept, so "21:30" becomes "21:30:00". If the start time
                // fails to parse, the end time is never parsed, and both fall back.
                if (!String.IsNullOrEmpty(state.StartTime))
                    time1 = DateTime.Parse(state.StartTime).TimeOfDay.ToString();
                if (!String.IsNullOrEmpty(state.EndTime))
                    time2 = DateTime.Parse(state.EndTime).TimeOfDay.ToString();
            }
            catch (Exception e)
            {
                Logger.Warn("Time Formart Err,message:" + e.Message + "startTime:" + state.StartTime + "endTime:" + state.EndTime);
            }

            // Empty or unparsed times default to 09:00:00 and 22:00:00.
            if (String.IsNullOrEmpty(time1))
                time1 = "09:00:00";
            if (String.IsNullOrEmpty(time2))
                time2 = "22:00:00";

            String gdid = PersistData.GetValueOrDefault<String>("CurrentPushGdid", "");

            if (!String.IsNullOrEmpty(gdid))
            {
                // IsOpen is true when any of the four category flags is set.
                NetDefine.PushSettingArg arg = new NetDefine.PushSettingArg()
                {
                    Switch = StateToSwitchString(state),
                    Gdid = gdid,
                    IsOpen = state.IsComment || state.IsAtMe || state.IsMessage || state.IsFans,
                    EndTime = time2,
                    StartTime = time1
                };

                // callBack is only invoked from the success handler, with the server's result
                // flag.
                CyneRel.Service.CommonRequest.PushModifySetting(arg, (object result) => 
                    {
                        if (callBack != null)
                            callBack(state,(result as JResult).ResultValue);
                    });
            }
        }

        /// <summary>
        /// Example: comment and fans selected give 0x1 + 0x20 + 0x10 = 0x31 (49). IsNotice is not
        /// read here.
        /// </summary>
        private static int StateToSwitchString(PushState state)
        {
            int sum = 0;
 
            if (state.IsComment)
                sum += ST_CM_COUNT + ST_ATCOMMENT_COUNT;
            if (state.IsAtMe)
                sum += ST_AT_COUNT;
            if (state.IsFans)
                sum += ST_FL_COUNT;
            if (state.IsMessage)
                sum += ST_DM_COUNT;
            return sum;
        }

        /// <summary>
        /// failed runs when there is no Gdid, the request errors, or the server's result is false;
        /// otherwise worked runs.
        /// </summary>
        public void CheckPushService(Action worked,Action failed)
        {
            String gdid = PersistData.GetValueOrDefault<String>("CurrentPushGdid", "");
            if (!String.IsNullOrEmpty(gdid))
            {
                NetDefine.PushCheckingArg arg = new NetDefine.PushCheckingArg()
                {
                    Gdid = gdid
                };

                CommonRequest.IsPushWorking(arg, (obj) =>
                    {
                        JResult result = obj as JResult;
                        if (result.ResultValue)
                            worked();
                        else
                            failed();
                    },(error,types) => { failed();});
            }
            else
                failed();
        }

        /// <summary>
        /// Binds toast and tile only when not already bound; binding errors are logged, not thrown.
        /// </summary>
        private void SubscribeToNotifications()
        {
            try
            {
                if (!httpChannel.IsShellToastBound)
                    httpChannel.BindToShellToast();
                if (!httpChannel.IsShellTileBound)
                    httpChannel.BindToShellTile();
            }
            catch (System.Exception e)
            {
                Logger.Warn(e.Message);
            }
        }

        private void SetChannelEvents()
        {
            httpChannel.ChannelUriUpdated += new EventHandler<NotificationChannelUriEventArgs>(httpChannel_ChannelUriUpdated);
            httpChannel.HttpNotificationReceived += new EventHandler<HttpNotificationEventArgs>(httpChannel_HttpNotificationReceived);
            httpChannel.ErrorOccurred += new EventHandler<NotificationChannelErrorEventArgs>(httpChannel_ExceptionOccurred);
            httpChannel.ShellToastNotificationReceived += new EventHandler<NotificationEventArgs>(httpChannel_ShellToastNotificationReceived);
        }


        /// <summary>
        /// Raised after Open or when the URI changes. The new URI is registered again, which
        /// updates the stored Gdid, and toast and tile binding is ensured.
        /// </summary>
        private void httpChannel_ChannelUriUpdated(object sender, NotificationChannelUriEventArgs e)
        {
            RegisterPush(e.ChannelUri.ToString());
            SubscribeToNotifications(); 
            Logger.Info(e.ChannelUri.ToString());
        }

        private void httpChannel_ExceptionOccurred(object sender, NotificationChannelErrorEventArgs e)
        {
            Logger.Fatal("Push Exception Ocurred!message:" + e.Message);
        }

        private void httpChannel_HttpNotificationReceived(object sender, HttpNotificationEventArgs e)
        {
             
        }

        private void httpChannel_ShellToastNotificationReceived(object sender, Microsoft.Phone.Notification.NotificationEventArgs e)
        {
       
        }
    }
}
