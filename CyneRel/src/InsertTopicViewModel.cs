/*
 * Drives a topic picker that holds the typed topic text, hot topics fetched from the network,
 * recently used topics stored through DataMgr, and the topics matching the typed text.
 * Construction creates the three lists and then runs IsBeingActivated, which restores the typed
 * text from tombstone state and lists the stored recent topics newest-first. GetHotTopicsCommand
 * sends a request whose reply comes back through netCallback into AppendHotTopics, and
 * MatchCommand filters recent and hot topics by the typed text. Choosing a topic writes it into
 * SendWeiboVM, records it as recent and navigates back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalvabexUI.ViewModel;
using JalvabexUI.Sevices;
using JalvabexUI.Command;
using TalbeVo;
using TalbeVo.Model;
using TalbeVo.Model.JObjectDefine;
using NetDefine;
using CyneRel.Common;
using Utils;
using System.Windows;

namespace CyneRel
{
    public class InsertTopicViewModel : ViewModelBase
    {
        public InsertTopicViewModel(INavigationService service) : base(service)
        {
            this.HotTopics = new HotTrends();
            this.RecentTopics = new HotTrends();
            this.MatchedTopics = new HotTrends();

            
            // Must come after the three assignments above, because IsBeingActivated clears and
            // fills RecentTopics.Trends in place.
            IsBeingActivated();
        }

        /// <summary>
        /// Receives the chosen topic in SelectTopicCommand, which reads it without a null check, so
        /// it has to be assigned before that command runs.
        /// </summary>
        public ViewModel.SendWeiboViewModel SendWeiboVM { get; set; }

        private string _wtbTopic;
        public string WtbTopic
        {
            get { return _wtbTopic; }
            // A value containing a carriage return is never stored. A lone "\r" is dropped without
            // any notification, while any other such value still raises both notifications, so
            // bound controls read back the previous text. Null and all other values are stored and
            // also refresh InputTopic.
            set 
            {
                if (value != null && value.Contains("\r"))
                {
                    if (value == "\r")
                    {
                        return;
                    }
                }
                else
                {
                    _wtbTopic = value;
                }
                RaisePropertyChanged("WtbTopic");
                RaisePropertyChanged("InputTopic");
            }
        }

        private string _selectTopic;

        public string SelectTopic
        {
            get { return _selectTopic; }
            set
            {
                _selectTopic = value;
                RaisePropertyChanged("SelectTopic");
            }
        }

        /// <summary>
        /// Wraps the typed text in '#' marks: "abc" gives "#abc#", and a null WtbTopic gives "##".
        /// </summary>
        public string InputTopic
        {
            get{return "#"+this.WtbTopic+"#";}
        }

        private bool _isBusy;
        public bool IsBusy
        {
            get { return _isBusy; }
            set { _isBusy = value; RaisePropertyChanged("IsBusy"); }
        }

        /// <summary>
        /// Set to true by IsBeingActivated and AppendRencentTopic whenever recent topics exist.
        /// </summary>
        private bool _isRecentTextBlockVisible;

        public bool IsRecentTextBlockVisible
        {
            get { return _isRecentTextBlockVisible; }
            set { _isRecentTextBlockVisible = value; RaisePropertyChanged("IsRecentTextBlockVisible"); }
        }

        public HotTrends HotTopics { get; set; }

        private HotTrends _recentTopics;
        public HotTrends RecentTopics
        {
            get { return _recentTopics; }
            set { _recentTopics = value; RaisePropertyChanged("RecentTopics"); }
        }

        private HotTrends _matchedTopics;
        public HotTrends MatchedTopics
        {
            get { return _matchedTopics; }
            set { _matchedTopics = value; RaisePropertyChanged("MatchedTopics"); }
        }

        DelegateCommand<string> _selectTopicCommand;
        public DelegateCommand<string> SelectTopicCommand
        {
            get
            {
                if (_selectTopicCommand == null)
                {
                    // The chosen topic goes to the compose view model and is stored as recent; the
                    // page is left only when there is a back entry.
                    _selectTopicCommand = new DelegateCommand<string>((p) =>
                    {
                        SendWeiboVM.SelectTopic = p;
                        this.SelectTopic = p;
                        SaveReccentTopics(p);

                        if (NavigationService.CanGoBack)
                        {
                            NavigationService.GoBack();
                        }
                    });
                }
                return _selectTopicCommand;
            }
        }
        DelegateCommand _getHotTopicsCommand;
        public DelegateCommand GetHotTopicsCommand
        {
            get
            {
                if (_getHotTopicsCommand == null)
                {
                    _getHotTopicsCommand = new DelegateCommand(() =>
                    {
                        this.GetHotTopics();
                    });
                }
                return _getHotTopicsCommand;
            }
        }

        DelegateCommand _resetCommand;
        public DelegateCommand ResetCommand
        {
            get
            {
                if (_resetCommand == null)
                {
                    _resetCommand = new DelegateCommand(() =>
                    {
                        // Goes through the WtbTopic setter, which stores "" because it has no
                        // carriage return, so InputTopic is refreshed as well.
                        WtbTopic = "";
                        SelectTopic = "";
                    });
                }
                return _resetCommand;
            }
        }
        DelegateCommand _matchCommand;
        public DelegateCommand MatchCommand
        {
            get
            {
                if (_matchCommand == null)
                {
                    _matchCommand = new DelegateCommand(() =>
                    {
                        this.MatchKeyword(this.WtbTopic);
                    });
                }
                return _matchCommand;
            }
        }

        DelegateCommand<string> _saveReccentTopicsCommand;
        public DelegateCommand<string> SaveReccentTopicsCommand
        {
            get
            {
                if (_saveReccentTopicsCommand == null)
                {
                    _saveReccentTopicsCommand = new DelegateCommand<string>((p) =>
                    {
                        this.SaveReccentTopics(p);
                    });
                }
                return _saveReccentTopicsCommand;
            }
        }

        /// <summary>
        ///保存最近使用的话题 
        /// </summary>
        private void SaveReccentTopics(string topic)
        {
            Logger.Info("save recent topics begin...");
            string name = topic;
            // Strips one pair of surrounding '#' marks, so "#abc#" is stored with the name "abc".
            if (name.StartsWith("#") && name.EndsWith("#"))
            {
                name = topic.Substring(1, topic.Length - 2);
            }
            Trend trend = new Trend { name = name};
            if (this.RecentTopics == null)
            {
                this.RecentTopics = new HotTrends();
            }
            // The list is shown newest-first (see IsBeingActivated), so it is reversed before the
            // entry at index 0 is trimmed.
            this.RecentTopics.Trends.Reverse();
            // With five entries held, one is dropped before the new topic is appended, which keeps
            // the list at five. This cap check runs before the duplicate removal below.
            if (this.RecentTopics.Trends.Count == 5)   //保存最近使用的话题最多保存五个
            {
                this.RecentTopics.Trends.RemoveAt(0);
            }
            // Compares the unstripped argument with both Topic and name. Breaking right after
            // Remove stops the foreach from continuing over a list it has just changed.
            foreach (Trend t in this.RecentTopics.Trends)
            {
                if (topic == t.Topic || topic == t.name)
                {
                    this.RecentTopics.Trends.Remove(t);
                    break;
                }
            }
            // The latest choice is appended last in what DataMgr saves. IsBeingActivated walks
            // that list backwards, so this choice is shown first.
            this.RecentTopics.Trends.Add(trend);
            DataMgr.Instance.SaveRecentTopic(RecentTopics);
            Logger.Info("save recent topics end....");
        }

        //显示热门话题
        private void AppendHotTopics(HotTrends res)
        {
            // Runs from netCallback, so both the clear and the replacement are queued on the UI
            // dispatcher, with the clear queued first. An empty or null reply still clears the
            // current hot list.
            if (this.HotTopics != null && this.HotTopics.Trends.Count > 0)
            {
                Deployment.Current.Dispatcher.BeginInvoke(() => { this.HotTopics.Trends.Clear(); });
            }
            if (res != null && res.Trends != null && res.Trends.Count > 0)
            {
                if (HotTopics == null)
                {
                    HotTopics = new HotTrends();
                }
                // Copies the reply's trends into a new list and swaps the whole list in on the UI
                // thread.
                List<Trend> hlist = new List<Trend>();
                for (int i = 0; i < res.Trends.Count; i++)
                {
                    Trend topic = res.Trends[i];      
                    hlist.Add(topic);
                }
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    HotTopics.Trends = hlist;
                });
            }
        }
       
        /// <summary>
        /// 显示最近使用的话题
        /// </summary>
        /// <param name="recent"></param>
        public void AppendRencentTopic(HotTrends recent)
        {
            if (this.RecentTopics == null)
            {
                this.RecentTopics = new HotTrends();
            }

            // Rebuilds the list backwards from fresh Trend objects that copy only name, so stored
            // [A, B, C] is shown as [C, B, A].
            this.RecentTopics.Trends.Clear();
            for(int i=recent.Trends.Count-1; i>=0; i--)
            {
                this.RecentTopics.Trends.Add(new Trend { name = recent.Trends[i].name });
            }

           
            // Unlike IsBeingActivated, this also sets the flag back to false when the list ends up
            // empty.
            if (this.RecentTopics != null && this.RecentTopics.Trends != null && this.RecentTopics.Trends.Count > 0)
            {
                this.IsRecentTextBlockVisible = true;
            }
            else
            {
                this.IsRecentTextBlockVisible = false;
            }
        }

        public override void IsBeingActivated()
        {
           // Restores the text that IsBeingDeactivated saved under the same key, or null when
           // nothing was saved.
           this.WtbTopic = Tombstoning.Load<string>("InsertTopicText", null);

           // Stored recent topics are listed from the last index down, so the newest comes first.
           // When storage is empty, the current list is left as it is.
           HotTrends recent = DataMgr.Instance.GetRecentTopics();
           if (recent != null && recent.Trends.Count > 0)
           {
               RecentTopics.Trends.Clear();
               for (int i = recent.Trends.Count - 1; i >= 0; i--)
               {
                   RecentTopics.Trends.Add(recent.Trends[i]);
               }
           }
           if (RecentTopics == null)
           {
               RecentTopics = new HotTrends();
           }
           // Here the flag is only ever set to true, never back to false.
           if (RecentTopics.Trends != null && RecentTopics.Trends.Count > 0)
           {
               IsRecentTextBlockVisible = true;
           }
            base.IsBeingActivated();
        }

        public override void IsBeingDeactivated()
        {
           Tombstoning.Save("InsertTopicText", this.WtbTopic);
            base.IsBeingDeactivated();
        }

        //以下部分是各种请求
        private void GetHotTopics()
        {
            // IsBusy is cleared in netCallback. Each request uses its own NetEngine, with
            // netCallback attached before the request is sent.
            this.IsBusy = true;
            NetEngine engine = new NetEngine();
            engine.insideCallBack += new NetEngine.NetCallback(netCallback);
            CmdBase cmd = new CmdBase();
            engine.NetRequest(ServiceType.REQUEST_HOT_TRENDS, cmd, DataType.DataTypeJson, null);
        }

        private void MatchKeyword(string key)
        {
            // This clear is queued on the UI thread ahead of the assignment at the end, so the
            // bound list is emptied and then replaced.
            Deployment.Current.Dispatcher.BeginInvoke(() => {
                if (this.MatchedTopics == null)
                {
                    this.MatchedTopics = new HotTrends();
                }
                this.MatchedTopics.Trends.Clear(); 
            });
            // Matches are collected into a separate object rather than the bound list. An empty
            // key matches every topic because Contains("") is true. For example, recent [A] and
            // hot [A, B], both containing the key, give [A, B], with A taken from the recent list.
            HotTrends temp = new HotTrends();
            if (RecentTopics != null && RecentTopics.Trends.Count > 0)
            {
                foreach (var topic in RecentTopics.Trends)
                {
                    // Recent topics are matched first. A hot topic is added only when no
                    // collected entry has the same name.
                    if (topic.Topic.Contains(key))
                    {
                        temp.Trends.Add(topic);
                    }
                }
            }
            if (this.HotTopics != null && this.HotTopics.Trends.Count > 0)
            {
                foreach (Trend topic in this.HotTopics.Trends)
                {
                    if (topic.Topic.Contains(key))
                    {
                        Trend t = temp.Trends.FirstOrDefault(x => x.name == topic.name);
                        if (t == null)
                        {
                            temp.Trends.Add(topic);
                        }
                    }
                }
            }
            Deployment.Current.Dispatcher.BeginInvoke(() => { this.MatchedTopics = temp; });
        }

        /// <summary>
        /// 各种网络请求的回调方法
        /// </summary>
        private void netCallback(ServiceType type, bool isSucess, object response, ResState state)
        {
            // IsBusy is reset for every reply, successful or not. A successful reply of any other
            // service type is ignored.
            Deployment.Current.Dispatcher.BeginInvoke(() => { this.IsBusy = false; });
            if (isSucess)
            {
                //获取用户关注的热门话题
                if (type == ServiceType.REQUEST_HOT_TRENDS)
                {
                    AppendHotTopics(response as HotTrends);
                    return;
                }
            }
            else
            {
               // Failures of any service type are reported through ErrorHandler.
               ErrorHandler.DisplayError( response, type);
            }
          
        }
    }
}
