/*
 * Loads the list of square tiles from the network and hands back either the local tiles or the
 * linked ones, depending on the group id. GetSquareTiles stores the caller's callback and group id
 * in static fields. While isDownloaded is false it starts a network request, and the response
 * handler calls FilterSquare with the stored id. Otherwise it filters at once. All state is static
 * and shared by every caller, and Clear resets it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Collections.Generic;
using Utils;
using System.Linq;
using TalbeVo.Model.JObjectDefine;
using TalbeVo;
using CyneRel.Common;
using NetDefine;
using System.Runtime.Serialization.Json;
using System.Windows.Threading;
using System.IO.IsolatedStorage;
using CyneRel.Model;

namespace CyneRel.Service
{
    public class SquareService
    {
        /// <summary>
        /// Items from the last non-empty response. Null before the first response and after Clear.
        /// </summary>
        private static AppItem[] _squareItems = null;
        private static string _groupId = "";
        private static bool isDownloaded = false;
        private static bool isRequesting = false;
        /// <summary>
        /// Only one callback is held. A second GetSquareTiles call before the response arrives
        /// replaces the earlier callback and group id, so only the latest caller is answered.
        /// </summary>
        private static Action<List<AppItem>> _callBackAction;

        public static void Clear()
        {
            isDownloaded = false;
            isRequesting = false;
            _squareItems = null;
        }
        public static void GetSquareTiles(Action<List<AppItem>> action, string groupId)
        {
            _callBackAction = action;
            _groupId = groupId;
            if (!isDownloaded)
            {
                RequestNetSquares();
                return;
            }

            FilterSquare(groupId);
        }
        private static void FilterSquare(string id)
        {
            List<AppItem> ret = new List<AppItem>();
            for (int i = 0; i < _squareItems.Length; i++)
            {
                string link = _squareItems[i].Link;
                if (id == "-1")
                {
                    if (link.Contains("://") == false)
                        ret.Add(_squareItems[i]);
                }
                else
                {
                    if (link.Contains("://") == true)
                    {
                        ret.Add(_squareItems[i]);
                    }
                }
            }
            _callBackAction.Invoke(ret);
        }

        private static void RequestNetSquares()
        {
            // A call made while a request is in flight sends nothing new. It only updates the
            // stored callback and id that the pending response will use.
            if (!isRequesting)
            {
                isRequesting = true;
                NetEngine net = new NetEngine();
                net.insideCallBack += new NetEngine.NetCallback(NetCallback);
                net.NetRequest(NetDefine.ServiceType.HTTP_REQUEST_GET_SQUARETILES,
                    null, NetDefine.DataType.JSON, null);
            }
        }
        private static void NetCallback(ServiceType type, bool isSucess, object response, ResState state)
        {
            // The flag is cleared before the outcome is handled, so a later call can request again
            // after either success or failure.
            isRequesting = false;
            if (isSucess)
            {
                switch (type)
                {
                    case NetDefine.ServiceType.HTTP_REQUEST_GET_SQUARETILES:
                        AppIcons squareApp = response as AppIcons;
                        // A null or empty item list keeps the old cache and invokes no callback at
                        // all.
                        if (squareApp != null && squareApp.Items != null && squareApp.Items.Length > 0)
                        {
                            _squareItems = squareApp.Items;
                            FilterSquare(_groupId);
                        }
                        break;
                    default:
                        break;
                }
            }
            else
            {
                ErrorHandler.DisplayError(response, type);
                // On failure the callback gets null, so callers must accept a null list.
                _callBackAction.Invoke(null);
            }
        }
    }
}
