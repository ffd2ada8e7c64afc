/*
 * Wraps the app's server calls in static helpers. CheckLastVersion offers a store upgrade once per
 * newer version. InstallNotify reports an install or a version install and clears its first-use
 * flags only when the server confirms. Most other helpers pass through two private Request
 * overloads, which build a fresh NetEngine, send the argument and route its one callback to
 * succeed or failed and then to completed. Follow instead hands a RequestData to
 * VerifyRequestService. All persistent state lives in PersistData keys; the class itself holds
 * none.
 */
using Languages;
using Microsoft.Phone.Tasks;
using CyneRel.Common;
using CyneRel.Utility;
using System;
using System.Windows;
using Utils;
using TalbeVo;
using TalbeVo.Model.JObjectDefine;
using NetDefine;

using System.Collections.Generic;
using CyneRel.Model;
using WeiId2 = System.Int64;
using CyneRel.ViewModel;
using WeiId3 = System.String;


namespace CyneRel.Service
{
    public static class CommonRequest
    {
        /// <summary>
        /// Store identifier opened by CheckLastVersion when the user accepts the upgrade prompt.
        /// </summary>
        public const string weiboProductID = "{57bfcb96-d1d0-4659-b42c-af6868807fd5}";

        #region 检测新版本下载
        /// <summary>
        /// Reads the newest known version from the "CurrentVersion" key and keeps a separate
        /// "&lt;version&gt;_updateAlert" flag for each version, so a later version can prompt again
        /// after an earlier one was shown.
        /// </summary>
        public static void CheckLastVersion()
        {
            string strWillUpgradeVersion = PersistData.GetValueOrDefault<string>("CurrentVersion", "");
            string strUpdateAlertKey = string.Format("{0}_updateAlert", strWillUpgradeVersion);
            string strCurrentAppVersion = CommonUtils.AppVersion;
            bool isAlerted = PersistData.GetValueOrDefault<bool>(strUpdateAlertKey, false);
            // An empty stored version means no newer version is known. Versions are compared as
            // strings, so "2.1" against "2.0" gives a positive result and the prompt is shown.
            if (!string.IsNullOrEmpty(strWillUpgradeVersion) && strWillUpgradeVersion.CompareTo(strCurrentAppVersion) > 0 && !isAlerted)
            {
                // MessageBox and MarketplaceDetailTask need the UI thread, so the prompt is queued
                // on the dispatcher and the method can be called from any thread.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    MessageBoxResult result = MessageBox.Show(TalnenexLanguages.NewVersionTip, TalnenexLanguages.Tip, MessageBoxButton.OKCancel);
                    if (result == MessageBoxResult.OK)
                    {
                        MarketplaceDetailTask task = new MarketplaceDetailTask();
                        task.ContentType = MarketplaceContentType.Applications;
                        task.ContentIdentifier = weiboProductID;
                        task.Show();
                    }
                });
                // The flag is saved as soon as the prompt is queued, before the user answers, so
                // OK and Cancel both stop the prompt for this version.
                PersistData.AddOrUpdateValueNeedMenuSave(strUpdateAlertKey, true);
            }
        }
        #endregion

        #region 安装上报
        /// <summary>
        /// A failed report leaves its flag true, so the same report is sent again on the next call.
        /// </summary>
        public static void InstallNotify()
        {
            bool isFirstUse = PersistData.GetValueOrDefault("IsFirstUse", true);
            if (isFirstUse)
            {
                StatisticInstallArg arg = new StatisticInstallArg { installType = StatisticInstallArg.InstallType.AppInstall };
                NetEngine ne = new NetEngine();
                ne.insideCallBack = new NetEngine.NetCallback((type, isSucceed, response, requestArg) =>
                {
                    if (isSucceed)
                    {
                        // A successful first-install report also clears the per-version flag, so
                        // the same launch sequence does not send a version-install report
                        // afterwards.
                        PersistData.AddOrUpdateValue("IsFirstUse", false);
                        PersistData.AddOrUpdateValue(Constants.IsCurrentVersionFirstUse, false);
                    }
                });
                ne.NetRequest(NetDefine.ServiceType.StatisticInstall, arg, DataType.XML);
            }
            else
            {
                // Reached only after the first-install report has succeeded at some point; the
                // per-version flag defaults to true when absent.
                bool isCurrentVersionFirstUse = PersistData.GetValueOrDefault(Constants.IsCurrentVersionFirstUse, true);
                if (isCurrentVersionFirstUse)
                {
                    StatisticInstallArg arg_new = new StatisticInstallArg { installType = StatisticInstallArg.InstallType.VersionInstall };
                    NetEngine ne_new = new NetEngine();
                    ne_new.insideCallBack = new NetEngine.NetCallback((type, isSucceed, response, requestArg) =>
                    {
                        if (isSucceed)
                        {
                            PersistData.AddOrUpdateValue(Constants.IsCurrentVersionFirstUse, false);
                        }
                    });
                    ne_new.NetRequest(NetDefine.ServiceType.StatisticInstall, arg_new, DataType.XML);
                }
            }
        }
        #endregion

        #region 关注他人
        /// <summary>
        /// Uses the same callback rules as Request&lt;T&gt;, but sends through VerifyRequestService
        /// instead of creating a NetEngine directly.
        /// </summary>
        public static void Follow(FriendShip arg, Action<JUser> succeed, Action<ErrorRes, ServiceType> failed, Action completed)
        {
            RequestData requestData = new RequestData
            {
                RequestDataType = DataType.XML,
                RequestType = ServiceType.FriendshipFollow,
                RequestArg = arg,
                CallBack = (returnType, isSuccess, response, state) =>
                {
                    if (isSuccess && succeed != null)
                    {
                        // A response that is not a JUser reaches succeed as null.
                        succeed(response as JUser);
                    }
                    else if (failed != null)
                    {
                        failed(response as ErrorRes, returnType);
                    }
                    if (completed != null)
                    {
                        completed();
                    }
                }
            };
            VerifyRequestService.Request(requestData);
        }
        #endregion

        #region 取消关注
        public static void UnFollow(FriendShip arg, Action<JUser> succeed, Action<ErrorRes, ServiceType> failed, Action completed)
        {
            Request<JUser>(ServiceType.FriendshipUnfollow, arg, succeed, failed, completed);
        }
        #endregion


        #region 保存分组
        public static void GetGroup(GroupAct arg, Action<JUser> succeed, Action<ErrorRes, ServiceType> failed, Action completed)
        {
            Request<JUser>(ServiceType.Friendship_Group, arg, succeed, failed, completed);
        }
        #endregion


        #region 设置备注
        public static void UpdateRemark(UpdateRemarkArg arg, Action<JUser> succeed, Action<ErrorRes, ServiceType> failed, Action completed)
        {
            Request<JUser>(ServiceType.UpdateRemark, arg, succeed, failed, completed);
        }
        #endregion

        #region 检测手机绑定
        public static void IsMobileBinded(Action<object> succeed, Action<ErrorRes, ServiceType> failed, Action completed)
        {
            // Takes no argument. The answer is XML, which the engine reads as PhoneStatus.
            Request(ServiceType.IsMobileBinded, null, succeed, failed, completed, DataType.XML);
        }
        #endregion


        #region 查微博mid
        public static void QueryMid(QueryMid arg, Action<object> succeed, Action<ErrorRes, ServiceType> failed, Action completed)
        {
            Request(ServiceType.Query_Mid, arg, succeed, failed, completed);
        }
        #endregion

        #region 上传MAC/IMEI
        /// <summary>
        /// All callbacks are null, so the result is ignored and nothing runs when the call
        /// finishes.
        /// </summary>
        public static void UploadInfo(UploadInfoArg arg)
        {
            Request(ServiceType.MobileInfoUpload, arg, null, null, null);
        }
        #endregion


        #region 收藏
        public static void Favorite(BlogID arg, Action<object> succeed, Action<ErrorRes, ServiceType> failed, Action completed)
        {
            Request(ServiceType.Favorite, arg, succeed, failed, completed);
        }
        #endregion

        #region 取消收藏
        public static void CancelFavorite(BlogID arg, Action<object> succeed, Action<ErrorRes, ServiceType> failed, Action completed)
        {
            Request(ServiceType.CancelFavorite, arg, succeed, failed, completed);
        }
        #endregion

        #region 推送注册
        /// <summary>
        /// failed and completed are optional for the push helpers. IsPushWorking alone requires
        /// failed.
        /// </summary>
        public static void PushRegister(PushRegisterArg arg, Action<object> succeed, Action<ErrorRes, ServiceType> failed = null, Action completed = null)
        {
            Request(ServiceType.PushCreate, arg, succeed, failed, completed);
        }
        #endregion

        #region 推送注销
        public static void PushSwitchUser(PushSwitchUserArg arg, Action<object> succeed, Action<ErrorRes, ServiceType> failed = null, Action completed = null)
        {
            Request(ServiceType.PushSwitchUser, arg, succeed, failed, completed);
        }
        #endregion

        #region 推送设置
        public static void PushModifySetting(PushSettingArg arg, Action<object> succeed, Action<ErrorRes, ServiceType> failed = null, Action completed = null)
        {
            Request(ServiceType.PushModifySetting, arg, succeed, failed, completed);
        }
        #endregion

        #region 注册检测
        public static void IsPushWorking(PushCheckingArg arg, Action<object> succeed, Action<ErrorRes, ServiceType> failed, Action completed = null)
        {
            Request(ServiceType.PushCheck, arg, succeed, failed, completed);
        }
        #endregion


        /// <summary>
        /// Each call creates its own NetEngine, so a callback only ever sees its own request's
        /// response. The JItemBase constraint makes response as T legal; a response of another type
        /// reaches succeed as null.
        /// </summary>
        private static void Request<T>(NetDefine.ServiceType requestType, NetDefine.CmdBase arg, Action<T> succeed, Action<ErrorRes, ServiceType> failed, Action completed, DataType dataType = DataType.XML) where T : JItemBase
        {
            TalbeVo.NetEngine ne = new TalbeVo.NetEngine();
            ne.insideCallBack = (type, isSucceed, response, requestArg) =>
            {
                if (isSucceed && succeed != null)
                {
                    succeed(response as T);
                }
                else if (failed != null)
                {
                    // failed receives null when the response is not an ErrorRes, for example when
                    // the call succeeded but succeed was null.
                    failed(response as ErrorRes, type);
                }
                // completed runs after either branch, so callers can put cleanup that must always
                // happen here.
                if (completed != null)
                {
                    completed();
                }
            };
            ne.NetRequest(requestType, arg, dataType);
        }


        /// <summary>
        /// Same flow as Request&lt;T&gt;, but the response reaches succeed uncast. The callers here
        /// use it for results they read as plain objects.
        /// </summary>
        private static void Request(NetDefine.ServiceType requestType, NetDefine.CmdBase arg, Action<object> succeed, Action<ErrorRes, ServiceType> failed, Action completed, DataType dataType = DataType.XML)
        {
            TalbeVo.NetEngine ne = new TalbeVo.NetEngine();
            ne.insideCallBack = (type, isSucceed, response, requestArg) =>
            {
                if (isSucceed && succeed != null)
                {
                    succeed(response);
                }
                else if (failed != null)
                {
                    failed(response as ErrorRes, type);
                }
                if (completed != null)
                {
                    completed();
                }
            };
            // dataType defaults to XML; IsMobileBinded is the only caller here that passes it
            // explicitly.
            ne.NetRequest(requestType, arg, dataType);
        }
    }
}
