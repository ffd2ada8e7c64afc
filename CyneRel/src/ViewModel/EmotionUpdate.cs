/*
 * Refreshes the stored emotion XML at most once every seven days and then runs the callback given
 * at construction.
 */
using System;
using System.Collections.Generic;
using TalbeVo;
using NetDefine;
using Utils;
using System.Windows;

namespace CyneRel.ViewModel
{
    public class EmotionUpdate
    {
        private Action getEmotionCallback;

        public EmotionUpdate(Action getEmotionCallback)
        {
            this.getEmotionCallback = getEmotionCallback;
        }

        public void UpdateLatestEmotionXml()
        {
            // With no stored time, the default DateTime.MinValue is always more than seven days
            // old, so the first call downloads. The time is saved before the request, so a failed
            // download still waits another week.
            DateTime prevDownloadTime = Utils.PersistData.GetValueOrDefault("PrevDownloadEmotionTime", DateTime.MinValue);
            if (prevDownloadTime.AddDays(7) < DateTime.Now)
            {
                Logger.Info("check emotion");
                PersistData.AddOrUpdateValueNeedMenuSave("PrevDownloadEmotionTime", DateTime.Now);
                LoadEmotions();
            }
        }

        private void LoadEmotions()
        {
            NetEngine engine = new NetEngine();
            engine.insideCallBack += new NetEngine.NetCallback(NetCallback);
            engine.NetRequest(ServiceType.SERVICE_EMOTION, null, DataType.DataTypeXml, null);
        }

        void NetCallback(ServiceType type, bool isSucess, object response, ResState state)
        {
            if (isSucess && type == ServiceType.SERVICE_EMOTION)
            {
                // Only a successful SERVICE_EMOTION reply is saved and reported; the callback is
                // optional.
                string xml = response.ToString();
                DataMgr.Instance.SaveEmotionXml(xml);
                if (getEmotionCallback != null)
                {
                    getEmotionCallback();
                }
            }
        }

    }
}
