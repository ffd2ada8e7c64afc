/*
 * Shows progress of the background send queue in the system tray of the current page. Initialize
 * sets up the single, lazily created instance once. It takes the starting total from RequestQueue,
 * registers CountCallback as the queue's callback and follows frame navigation. CountCallback
 * advances SendedCount on success or reports an error on failure. Every counter change runs
 * NotifyValueChanged, which picks the tray text. AnimateSystemTray shows the final success or
 * failure message and clears it after two seconds unless newer text has replaced it.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using CyneRel.Service;
using Utils;
using TalbeVo;

namespace CyneRel
{
    public class GlobalSending
    {
        /// <summary>
        /// One indicator object is reattached to each page, so its text and state carry across
        /// navigation.
        /// </summary>
        private ProgressIndicator _mangoIndicator;
        private PhoneApplicationPage currentPage;
        private DispatcherTimer _timer;
        private Color backgroundColor;
        private Color foregroundColor;
        /// <summary>
        /// While true, counter setters skip NotifyValueChanged; it is set only inside ResetCount.
        /// </summary>
        private bool isResetCount;
        /// <summary>
        /// Refreshes the cached tray colours from application resources; Initialize reads them only
        /// on its first call.
        /// </summary>
        public void ReloadTheme()
        {
            backgroundColor = (Color) Application.Current.Resources["S_SendingPrompt_Background"];
            foregroundColor = (Color) Application.Current.Resources["S_SendingPrompt_Foreground"];
        }
        /// <summary>
        /// When set, the next single-item sending text is prefixed with the new-post tip, and the
        /// flag is then cleared.
        /// </summary>
        public bool IsNewWeibo { get; set; }

        #region .ctor
        private GlobalSending()
        {

        }

        /// <summary>
        /// Returns at once if the indicator already exists. The indicator is created before
        /// TotalCount is assigned, so that setter's NotifyValueChanged does not skip and the tray
        /// reflects the queue's existing total.
        /// </summary>
        public void Initialize(PhoneApplicationFrame frame)
        {
            if (_mangoIndicator != null)
                return;
            backgroundColor = (Color) Application.Current.Resources["S_SendingPrompt_Background"];
            foregroundColor = (Color) Application.Current.Resources["S_SendingPrompt_Foreground"];

            _mangoIndicator = new ProgressIndicator();
            TotalCount = RequestQueue.SendingTotal;
            Logger.Info("Action:get last count info---ToatalCount:" + TotalCount);
            RequestQueue.callBack = new RequestQueue.QueueCallback(CountCallback);
            frame.Navigated += OnRootFrameNavigated;
        }

        /// <summary>
        /// SystemTray settings belong to a page, so after each navigation the shared indicator and
        /// colours are applied to the new page, but only while the indicator has text to show.
        /// </summary>
        private void OnRootFrameNavigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            var p = e.Content as PhoneApplicationPage;
            currentPage = p;
            if (_mangoIndicator == null)
            {
                Logger.Info("******_mangoIndicator is null");
                _mangoIndicator = new ProgressIndicator();
            }
            var isNotify = !string.IsNullOrEmpty(_mangoIndicator.Text);
            if (p != null)
            {
                if (isNotify)
                {
                    p.SetValue(SystemTray.IsVisibleProperty, true);
                    p.SetValue(SystemTray.ProgressIndicatorProperty, _mangoIndicator);
                    p.SetValue(SystemTray.BackgroundColorProperty, backgroundColor);
                    p.SetValue(SystemTray.ForegroundColorProperty, foregroundColor);
                    p.SetValue(SystemTray.OpacityProperty, 0.9);

                }
            }
        }
        #endregion

        #region properties

        private static GlobalSending _instance;
        public static GlobalSending Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new GlobalSending();

                return _instance;
            }
        }

        private int _totalCount;

        public int TotalCount
        {
            get { return _totalCount; }
            set
            {
                _totalCount = value;
                NotifyValueChanged();
            }
        }


        private int _sendedCount;
        public int SendedCount
        {
            get { return _sendedCount; }
            set
            {
                _sendedCount = value;
                NotifyValueChanged();
            }
        }

        /// <summary>
        /// Write-only. Stores the text on the indicator. With a current page, non-empty text shows
        /// the tray in the sending colours at 0.9 opacity; empty text makes the tray transparent
        /// and stops the indeterminate animation.
        /// </summary>
        public string Text
        {
            set
            {
                _mangoIndicator.Text = value;
                if (currentPage != null)
                {
                    var isNotify = !string.IsNullOrEmpty(value);
                    if (isNotify)
                    {
                        currentPage.SetValue(SystemTray.ProgressIndicatorProperty, _mangoIndicator);
                        currentPage.SetValue(SystemTray.BackgroundColorProperty, backgroundColor);
                        currentPage.SetValue(SystemTray.ForegroundColorProperty, foregroundColor);
                        currentPage.SetValue(SystemTray.OpacityProperty, 0.9);
                    }
                    else
                    {
                        //预先加好透明的状态栏 属性。以后用到显示状态栏时直接用，不用再重新加载
                        currentPage.SetValue(SystemTray.ForegroundColorProperty,
                                             Application.Current.Resources["S_TrayForeground"]);
                        currentPage.SetValue(SystemTray.OpacityProperty, 0.0);

                        if (_mangoIndicator != null)
                        {
                            _mangoIndicator.IsIndeterminate = false;
                        }
                    }
                }
            }
        }
        #endregion

        #region private method
        /// <summary>
        /// 更新发送队列计数器回调函数.
        /// </summary>
        /// <param name="success">错误标志</param>
        /// <param name="sendedCount">已发送数量</param>
        /// <param name="totalCount">全部队列数量</param>
        private void CountCallback(NetDefine.ServiceType type, bool success, int sendedCount, int totalCount, object response)
        {
            if (success)
            {
                Logger.Info("Action:call back(success),在已发出数加1前： 已发送数/总数：" + SendedCount + "/" + TotalCount);
                SendedCount += 1;
                if (SendedCount > TotalCount)
                {
                    Logger.Info("发送队列出现异常，已发送数/总数：" + SendedCount + "/" + TotalCount);
                    SendedCount = 0;
                }
                Logger.Info("Action:ater call back(success)---SendedCount:" + SendedCount + ", Totalcount:" + TotalCount);
            }
            else
            {
                _mangoIndicator.IsVisible = true;
                string errMsg = "";
                var res = response as NetDefine.ErrorRes;
                if (res != null)
                {
                    errMsg = res.ErrInfo;
                    if (string.IsNullOrEmpty(errMsg))
                        errMsg = Languages.TalnenexLanguages.ResourceManager.GetString(string.Format("Errcode{0}", res.ErrCode));
                }
                AnimateSystemTray(string.Format("{0}  {1}", Languages.TalnenexLanguages.QueueSendFailed, errMsg), false);
            }
        }

        /// <summary>
        /// SendingCount或者 TotalCount发生变化 需要通知系统托盘区
        /// </summary>
        private void NotifyValueChanged()
        {
            if (_mangoIndicator != null)
            {
                // Suppressed while ResetCount zeroes the counters, so the success or failure text
                // already shown is not overwritten.
                if (!isResetCount)
                {
                    // Order of cases: one unfinished item, several unfinished items, all sent,
                    // otherwise clear. With TotalCount 3 the tray shows 0/3, 1/3 and 2/3, and
                    // reaching 3/3 starts the success animation.
                    if (SendedCount != TotalCount && TotalCount == 1)  //发送1条
                    {
                        _mangoIndicator.IsVisible = true;
                        _mangoIndicator.IsIndeterminate = true;
                        if (IsNewWeibo)
                        {
                            Text = Languages.TalnenexLanguages.QueueNewTalnenexTip + Languages.TalnenexLanguages.QueueSendingNow;
                            // Cleared through the dispatcher, so the reset happens after the
                            // current handler finishes rather than at once.
                            Deployment.Current.Dispatcher.BeginInvoke(() => IsNewWeibo = false);
                        }
                        else
                        {
                            Text = Languages.TalnenexLanguages.QueueSendingNow;
                        }

                    }
                    else if (TotalCount > 1 && SendedCount != TotalCount)  //批量操作
                    {
                        _mangoIndicator.IsVisible = true;
                        _mangoIndicator.IsIndeterminate = true;
                        Text = string.Format(Languages.TalnenexLanguages.QueueSending, SendedCount,
                                             TotalCount);
                    }
                    else if (SendedCount == TotalCount && TotalCount != 0)//发送完毕
                    {
                        _mangoIndicator.IsVisible = true;
                        _mangoIndicator.IsIndeterminate = false;
                        AnimateSystemTray(Languages.TalnenexLanguages.QueueSendSuccess, true);
                    }
                    else if (TotalCount > 0 && SendedCount > 0)
                    {
                        _mangoIndicator.IsIndeterminate = false;
                        Text = "";
                    }
                    else
                    {
                        _mangoIndicator.IsIndeterminate = false;
                        Text = "";
                    }
                }
            }
        }

        /// <summary>
        /// Zeroes both counters with notification suppressed, so the current tray text stays until
        /// the timer clears it.
        /// </summary>
        private void ResetCount()
        {
            isResetCount = true;
            TotalCount = 0;
            SendedCount = 0;
            isResetCount = false;
        }

        /// <summary>
        /// Shows the text at once and schedules a clear two seconds later; an existing timer object
        /// is reused rather than replaced.
        /// </summary>
        private void AnimateSystemTray(string text, bool isSuccess)
        {
            Text = text;
            if (_timer == null)
            {
                _timer = new DispatcherTimer();
            }
            if (isSuccess)
            {
                ResetCount();
                Logger.Info("Action:Send Success, Reset TotalCount And SendedCount--TotalCount:" + TotalCount + ",SendedCount:" + SendedCount);
                _timer.Interval = TimeSpan.FromSeconds(2);
                _timer.Tick += (sender, e) =>
                {
                    // Clears only if the success text is still showing, so a message set in the
                    // meantime survives.
                    if (_mangoIndicator != null && _mangoIndicator.Text == Languages.TalnenexLanguages.QueueSendSuccess)
                    {
                        Text = "";
                    }
                    if (_timer != null)
                    {
                        _timer.Stop();
                        _timer = null;
                    }
                };
                _timer.Start();
            }
            else
            {
                // Infers what is left after a failure: with 2 total and 1 sent, the failed item
                // was the last one, so both counters are reset.
                if (TotalCount - SendedCount == 1)
                {
                    ResetCount();
                    Logger.Info("Action:Send Fail but there is none, Reset TotalCount And SendedCount--TotalCount:" + TotalCount + ",SendedCount:" + SendedCount);
                }
                else
                {
                    // 由于服务器失败不回传已发送数量信息，失败时只能自己进行推测。 
                    // 例如： 全部总数和已发送数量为 2 - 0，则发送第一个失败后，为 2 - 1，队列中只剩下一个，置位总数和已发送数为0 （RequestQueue.cs-->ResetSendStatus）
                    // 若全部总数和已发送数量为 5 - 3， 则发送第4个失败后，为 5 - 3 ， 队列中剩余 5 - 3 - 1 = 1个，应减去发送失败的1个置位 TotalCount - 1
                    Logger.Info("Action:Send Fail, But there is some. TotalCount minus 1---TotalCount:" + TotalCount + ",SendedCount:" + SendedCount);
                    // Writes the field directly so NotifyValueChanged does not replace the failure
                    // text.
                    _totalCount -= 1;
                }
                _timer.Interval = TimeSpan.FromSeconds(2);
                _timer.Tick += (sender, e) =>
                {
                    // Compares against this call's own text, so a later message is not wiped.
                    if (_mangoIndicator != null && _mangoIndicator.Text == text)
                    {
                        Text = "";
                    }
                    if (_timer != null)
                    {
                        _timer.Stop();
                        _timer = null;
                    }
                };
                _timer.Start();
            }
        }

        #endregion
    }
}
