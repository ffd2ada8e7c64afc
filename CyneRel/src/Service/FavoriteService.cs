/*
 * Sends requests to favorite or unfavorite a post, then on the UI thread updates the profile's
 * favorites, shows a toast and calls the caller's callbacks. Both public methods wrap the post's
 * Id in a BlogID and hand CommonRequest three lambdas for success, failure and completion. Success
 * goes through AddCancelFavorite with a flag telling which action ran. On failure, one specific
 * error code per action still sets the post's Favorited flag before the error is shown.
 */
using System;
using System.Collections.Generic;
using TalbeVo;
using TalbeVo.Model.JObjectDefine;
using CyneRel.ViewModel;
using JalvabexUI.PromptControl;
using System.Windows;
using GarraRio;
using CyneRel.Common;
using Languages;
using System.Linq;

namespace CyneRel.Service
{
    public class FavoriteService
    {
        /// <summary>
        /// 收藏微博
        /// </summary>
        /// <param name="statu">微博数据</param>
        /// <param name="succeed">成功回调</param>
        /// <param name="failed">失败回调</param>
        /// <param name="completed">完成回调</param>
        public static void AddFavorite(JStatus statu, Action<object> succeed, Action<NetDefine.ErrorRes, NetDefine.ServiceType> failed, Action completed)
        {
            NetDefine.BlogID _id = new NetDefine.BlogID();
            _id._blogID = statu.Id;
            CommonRequest.Favorite(_id, (object obj) =>
            {
                // The list change, toast and succeed callback are queued on the dispatcher, so
                // they run on the UI thread in that order.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    AddCancelFavorite(obj as JFavorite, true);
                    ToastPrompt.Show(TalnenexLanguages.CollectDone);
                    succeed(obj);
                });
            }, (NetDefine.ErrorRes errInfo, NetDefine.ServiceType type) =>
            {
                // A failure with a null errInfo skips both the error display and the failed
                // callback.
                if (errInfo != null)
                {
                    // For error code "20704" the post is still marked as favorited, and the error
                    // is then shown and reported like any other.
                    if (errInfo.ErrCode.Equals("20704"))
                    {
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            statu.Favorited = true;
                        });
                    }
                    ErrorHandler.DisplayError(errInfo, type);
                    if (failed != null) failed(errInfo, type);
                }
            }, () =>
            {
                // This runs whatever the outcome, and only if the caller passed a completion
                // callback.
                if (completed != null) completed();
            });
        }
        /// <summary>
        /// 取消收藏微博
        /// </summary>
        /// <param name="statu">微博数据</param>
        /// <param name="succeed">成功回调</param>
        /// <param name="failed">失败回调</param>
        /// <param name="completed">完成回调</param>
        public static void CancelFavorite(JStatus statu, Action<object> succeed, Action<NetDefine.ErrorRes, NetDefine.ServiceType> failed, Action completed)
        {
            NetDefine.BlogID _id = new NetDefine.BlogID();
            _id._blogID = statu.Id;
            CommonRequest.CancelFavorite(_id, (object obj) =>
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    AddCancelFavorite(obj as JFavorite, false);
                    ToastPrompt.Show(TalnenexLanguages.CancelCollectSuccess);
                    succeed(obj);
                });
            }, (NetDefine.ErrorRes errInfo, NetDefine.ServiceType type) =>
            {
                if (errInfo != null)
                {
                    // For error code "40028" the post is still marked as not favorited, and the
                    // error is then reported as usual.
                    if (errInfo.ErrCode.Equals("40028"))
                    {
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            statu.Favorited = false;
                        });
                    }
                    ErrorHandler.DisplayError(errInfo, type);
                    if (failed != null) failed(errInfo, type);
                }
            }, () =>
            {
                if (completed != null) completed();
            });
        }

        /// <summary>
        /// 删除一条收藏时，更新收藏列表以及缓存
        /// </summary>
        private static void AddCancelFavorite(JFavorite fav, bool isFav)
        {
            // The post inside the returned favorite supplies the Id used to find the matching
            // entry in the profile list.
            JStatus sta = fav.Statues;
            // Only unfavoriting changes anything here. Adding a favorite leaves the list and cache
            // as they are, and an empty list skips the search.
            if (!isFav && ViewModelLocator.Instance.MyProfileVM.Favorites.Count > 0)
            {
                // Only the first entry with the same Id is removed.
                var tempFav = ViewModelLocator.Instance.MyProfileVM.Favorites.FirstOrDefault(p => p.Id.Equals(sta.Id));
                if (tempFav != null)
                {
                    ViewModelLocator.Instance.MyProfileVM.Favorites.Remove(tempFav);
                    // The same Id is deleted from the JSON cache under REFAVORITE_ACTION, so
                    // cached data agrees with the updated list.
                    DataMgr.Instance.DeleteSpecificDataIDFormJsonCache(NetDefine.ServiceType.REFAVORITE_ACTION, tempFav.Id, "");
                }
            }
        }
    }
}
