/*
 * Keeps a static cache of the current user's groups, fetched from the network once and then copied
 * into whatever list a caller supplies. GetAllGroup stores the caller's list and callback, then
 * either starts a request or copies the cache straight away. RequestGroupList starts at most one
 * request at a time. netCallback appends the returned groups to the cache, marks it downloaded,
 * and queues CallBack on the UI dispatcher. ResetGroup empties the cache so the next GetAllGroup
 * fetches again.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NetDefine;
using TalbeVo;
using TalbeVo.Model.JObjectDefine;
using CyneRel.Common;
using CyneRel.Model;


namespace CyneRel.Service
{
    public class GroupService
    {
        private static Action<bool> groupDownloaded;
        private static IList<JGroup> groupList;

        private static List<JGroup> allGroup = new List<JGroup>();

        private static bool _isBusy;
        private static bool isDownloaded;
        private static bool isGetFeedGroup = true;

        public static void GetAllGroup(IList<JGroup> fillGroup, Action<bool> groupFilled,bool isGetFeed)
        {
            if (fillGroup == null)
            {
                return;
            }
            // Target and callback are static, so each call replaces the last; if a request is
            // already in flight, only the most recent list gets the groups.
            groupDownloaded = groupFilled;
            groupList = fillGroup;
            if (!isDownloaded)
            {
                RequestGroupList(isGetFeed);
            }
            else
            {
                // Cache already filled: copies it into fillGroup synchronously and reports
                // success.
                CallBack(true);
            }
            isGetFeedGroup = isGetFeed;
        }

        public static void ResetGroup()
        {
            if (allGroup!=null)
            {
                allGroup.Clear();
            }
            isDownloaded = false;
        }

        public static void AddGroup(JGroup group)
        {
            if (allGroup!=null)
            {
                allGroup.Add(group);
            }
        }

        /// <summary>
        /// Appends every cached group to the stored list without clearing it first, then reports
        /// the outcome; with no stored list nothing happens.
        /// </summary>
        private static void CallBack(bool isSucceed)
        {
            if (groupList != null)
            {
                foreach (var jGroup in allGroup)
                {
                    groupList.Add(jGroup);
                }
                
                groupDownloaded(isSucceed);
            }
        }

        public static void RequestGroupList(bool isNeedsFeed)
        {
            // Returns without invoking any callback, so a caller blocked here only hears back when
            // the in-flight response arrives.
            if (_isBusy || isDownloaded || CyneRel.Model.UserAccount.CurrentUser == null)
            {
                return;
            }

            _isBusy = true;
            NetDefine.GroupListArg arg = new GroupListArg
            {
                IsGetFeed = isNeedsFeed,
                UID = CyneRel.Model.UserAccount.CurrentUser.Uid
            };


            NetEngine engine = new NetEngine();
            // The response arrives in the static netCallback, which shares the cache and flags
            // with this class.
            engine.insideCallBack = netCallback;
            engine.NetRequest(NetDefine.ServiceType.GroupList, arg);
        }


        
        private static void netCallback(ServiceType type, bool isSucess, object response, ResState state)
        {
            if (isSucess)
            {
                switch (type)
                {
                    case NetDefine.ServiceType.GroupList:
                        JGroupList groupList = response as JGroupList;
                        if (groupList != null && groupList.Groups != null)
                        {
                            for (int i = 0; i < groupList.Groups.Length; i++)
                            {
                                JGroup group = groupList.Groups[i];
                                allGroup.Add(group);
                            }
                        }
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                            CallBack(true));
                        // Marked downloaded even when the response held no groups, so later
                        // GetAllGroup calls use the cache until ResetGroup.
                        isDownloaded = true;
                        break;

                }
            }
            else
            {
                // isDownloaded stays false on failure, so the next call retries; CallBack(false)
                // still copies whatever allGroup holds, such as groups added through AddGroup.
                ErrorHandler.DisplayError(response, type);
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                    CallBack(false));
            }
            // Cleared for success, failure and unmatched service types alike, allowing another
            // request.
            _isBusy = false;
        }

    }
}
