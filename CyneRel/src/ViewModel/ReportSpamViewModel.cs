/*
 * Builds a report of a post as spam: the user picks one of seven fixed categories and may add a
 * reason, and the report goes to the server through NetEngine. The chosen index, the reason and
 * the SpamData argument are saved on deactivation and restored on activation. SendReport fills
 * SpamData and starts one request at a time, guarded by IsBusy. NetCallback shows the outcome and
 * clears that flag.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Newtonsoft.Json;
using JalvabexUI.Command;
using JalvabexUI.Sevices;
using JalvabexUI.PromptControl;
using JalvabexUI.ViewModel;
using CyneRel.Common;
using CyneRel.Helper;
using CyneRel.Model;
using TalbeVo;
using TalbeVo.Model.JObjectDefine;
using TalbeVo.Model;

namespace CyneRel.ViewModel
{
    public class ReportSpamViewModel : ViewModelBase
    {
        private bool _isBusy;
        private int _selectedIndex;
        private string _reason;

        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }

            // The change notice is queued on the UI dispatcher, so this setter can be called from
            // NetCallback, which also dispatches its own toast to the UI thread.
            private set
            {
                _isBusy = value;
                Deployment.Current.Dispatcher.BeginInvoke(() => RaisePropertyChanged(() => IsBusy));
            }
        }

        /// <summary>
        /// 标题名
        /// </summary>
        public string Title
        {
            // Shows the current user's screen name, or the app title when CurrentUser is null.
            get { return UserAccount.CurrentUser != null ? UserAccount.CurrentUser.ScreenName : Languages.TalnenexLanguages.AppTitle; }
        }

        public int SelectedIndex
        {
            get { return _selectedIndex; }

            set { _selectedIndex = value; RaisePropertyChanged(() => SelectedIndex); }
        }

        public string Reason
        {
            get { return _reason; }

            set { _reason = value; RaisePropertyChanged(() => Reason); }
        }

        public NetDefine.SpamArg SpamData { get; set; }

        /// <summary>
        /// 垃圾列表
        /// </summary>
        public ObservableCollection<Spam> SpamList { get; set; }

        public ReportSpamViewModel(JalvabexUI.Sevices.INavigationService nav):base(nav)
        {
            IsBeingActivated();
        }

        public override void IsBeingActivated()
        {
            // The list is rebuilt on every activation. Each Id is the category number later sent
            // as Class_Id, and SelectedIndex points at a position in this list, so it must stay
            // within 0 to 6.
            SpamList=new ObservableCollection<Spam>();

            SpamList.Add(new Spam() { Id = "1", Name =  "垃圾广告" });
            SpamList.Add(new Spam() { Id = "2", Name =  "色情" });
            SpamList.Add(new Spam() { Id = "3", Name =  "其他" });
            SpamList.Add(new Spam() { Id = "4", Name =  "身份造假" });
            SpamList.Add(new Spam() { Id = "5", Name =  "不实信息" });
            SpamList.Add(new Spam() { Id = "6", Name =  "人身攻击" });
            SpamList.Add(new Spam() { Id = "7", Name =  "泄露个人隐私" });

            SelectedIndex = Tombstoning.Load<int>("ReportSpamSelectIndex", 0);
            Reason = Tombstoning.Load<string>("ReportSpamReason", "");
            // A new empty SpamArg is the fallback when nothing was saved.
            SpamData = Tombstoning.Load<NetDefine.SpamArg>("ReportSpamData", new NetDefine.SpamArg());
        }

        public override void IsBeingDeactivated()
        {
            Tombstoning.Save("ReportSpamSelectIndex", SelectedIndex);
            Tombstoning.Save("ReportSpamReason", Reason);
            Tombstoning.Save("ReportSpamData", SpamData);
        }

        public void SendReport()
        {
            // With no reason typed, the category name itself becomes the report content.
            if (string.IsNullOrEmpty(Reason))
            {
                SpamData.Content = SpamList[SelectedIndex].Name;
            }
            else
            {
                // Remaining room is 140 minus the rounded-up length from
                // StringHelper.GetStringLength. For example, a measured length of 140.5 rounds to
                // 141 and leaves -1, so the limit toast is shown and nothing is sent.
                int length = 140 - Convert.ToInt32(Math.Ceiling(StringHelper.GetStringLength(_reason)));
                if (length < 0)
                {
                    ToastPrompt.Show(Languages.TalnenexLanguages.RetweetReasonOutOfLimit);
                    return;    
                }
                SpamData.Content = Reason;
            }

            // The selected item's Id string becomes the numeric class: index 2 gives "3" and so 3.
            SpamData.Class_Id = Convert.ToInt32(SpamList[SelectedIndex].Id);

            // SpamData is filled even while a request is running, but a new request starts only
            // when none is in flight.
            if (!IsBusy)
            {
                IsBusy = true;
                NetEngine engine = new NetEngine();
                engine.insideCallBack += NetCallback;
                engine.NetRequest(NetDefine.ServiceType.Spam, SpamData, NetDefine.DataType.None, null);
            }
        }

        /// <summary>
        /// Success shows a toast and failure goes to ErrorHandler. Either way IsBusy is cleared, so
        /// SendReport can send again.
        /// </summary>
        private void NetCallback(NetDefine.ServiceType type, bool isSucess, object response, ResState state)
        {
            if (isSucess)
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                                                              {
                                                                  ToastPrompt.Show(Languages.TalnenexLanguages.
                                                                                       ReportSpamSucceed);
                                                              });
            }
            else
            {
                ErrorHandler.DisplayError(response, type);
            }

            IsBusy = false;
        }
    }
}
