/*
 * Gets a single location fix on a thread-pool timer and hands latitude and longitude strings to
 * caller-supplied callbacks on the UI dispatcher. Start stores a success and a failure callback,
 * then schedules AutoMsgProc to run once. AutoMsgProc waits for the watcher, then branches three
 * ways. A recent fix goes straight to success. A fix over three minutes old is used only if the
 * user confirms it in a message box, and otherwise fails. No fix reports failure and shows a
 * toast.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Device.Location;
using System.Threading;
using Utils;
using CyneRel;
using System.Device;
using JalvabexUI.PromptControl;

namespace CyneRel.Service
{
    public class LocationService
    {
        Timer _gsTimer;

        private Action<string,string> succeedLocationGot;
        private Action failedLocationGot;

        private string lat;
        private string longit;

        public void Start(Action<string,string> succeedLocation,Action failedLocation)
        {
            this.succeedLocationGot = succeedLocation;
            this.failedLocationGot = failedLocation;
            if (_gsTimer != null)
                _gsTimer.Dispose();
            // Due time 0 with period Timeout.Infinite runs AutoMsgProc once, immediately, on a
            // thread-pool thread; any earlier timer is disposed first so only one is held.
            _gsTimer = new Timer(new TimerCallback(AutoMsgProc), null, 0, Timeout.Infinite);
        }

        public void Stop()
        {
            if (_gsTimer != null)
                _gsTimer.Dispose();
        }
        void AutoMsgProc(object state)
        {
            GeoCoordinateWatcher watcher = new GeoCoordinateWatcher(GeoPositionAccuracy.High); // using high accuracy
            #region gps库
            Logger.Info("***Start to Get Gps.");
            // Blocks this thread for up to 90,000 ms (90 s) waiting for a fix; the return value is
            // ignored and IsUnknown decides the outcome.
            watcher.TryStart(false, TimeSpan.FromMilliseconds(90000));
            GeoCoordinate coord = watcher.Position.Location;

            if (!coord.IsUnknown)
            {
                // Stale when the fix timestamp plus three minutes is before now: a fix taken at
                // 10:00 and read at 10:04 gives 10:03 < 10:04, so the user is asked.
                if (watcher.Position.Timestamp.DateTime.AddMinutes(3) < DateTime.Now)
                {
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        // Runs on the dispatcher; OK reports the old coordinates as success,
                        // Cancel calls the failure callback.
                        MessageBoxResult isUseLocation = MessageBox.Show(Languages.TalnenexLanguages.NoPositionTip, Languages.TalnenexLanguages.Tip, MessageBoxButton.OKCancel);
                        if (isUseLocation == MessageBoxResult.OK)
                        {
                            lat = coord.Latitude.ToString();
                            longit = coord.Longitude.ToString();

                            Logger.Info("***Get Last Gps Data,Latitude:" + lat + ",Longitude:" + longit);

                            if (!string.IsNullOrEmpty(lat) && !string.IsNullOrEmpty(longit))
                            {
                                succeedLocationGot(lat, longit);
                            }
                        }
                        else
                        {
                            Logger.Info("***Reject to User Last Gps data.");
                            failedLocationGot();
                        }
                    });
                }
                else
                {
                    // double.ToString() uses the current culture, so the decimal separator in
                    // these strings depends on the device settings.
                    lat = coord.Latitude.ToString();
                    longit = coord.Longitude.ToString();

                    Logger.Info("***Get Current Gps Data,Latitude:" + lat + ",Longitude:" + longit);

                    if (!string.IsNullOrEmpty(lat) && !string.IsNullOrEmpty(longit))
                    {
                        Deployment.Current.Dispatcher.BeginInvoke(() => { succeedLocationGot(lat, longit); });
                    }
                }
            }
            else//没有获取到位置信息，或许用户禁用了位置定位
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    failedLocationGot();
                    Logger.Info("No Gps data.");
                    ToastPrompt.Show(Languages.TalnenexLanguages.GetGpsFailed);
                });
            }
            // The watcher is released here while the dispatcher work may still be queued; that
            // work uses the captured coord, not the watcher.
            watcher.Stop();
            watcher.Dispose();
            #endregion
        }
    }
}
