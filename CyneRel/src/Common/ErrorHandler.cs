using System;
using System.Windows;
using JalvabexUI.PromptControl;
using Languages;
using Microsoft.Phone.Tasks;
using NetDefine;
using Utils;

namespace CyneRel.Common
{
    public static class ErrorHandler
    {
        /// <summary>
        /// Tells the user why a request failed. The text is the client's own for the code
        /// (resource "Errcode" + code), else the server's message without its "code:" prefix,
        /// else the unknown-error text. It shows as a toast; an error with an address asks
        /// whether to open it in the browser. A request the client stopped itself ("009") is not
        /// shown. Callable from any thread.
        /// </summary>
        public static void DisplayError(object response, ServiceType type = ServiceType.NULL_TYPE)
        {
            ErrorRes error = response as ErrorRes;
            if (error != null && error.ErrCode == "009")
                return;
            string message = GetMessage(error);
            Logger.Info(string.Format("DisplayError type:{0} code:{1} message:{2}", type, error != null ? error.ErrCode : "", message));
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                if (error != null && !string.IsNullOrEmpty(error.ErrUrl))
                {
                    if (MessageBox.Show(message, TalnenexLanguages.Tip, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                    {
                        new WebBrowserTask { Uri = new Uri(error.ErrUrl, UriKind.Absolute) }.Show();
                    }
                }
                else
                {
                    ToastPrompt.Show(message);
                }
            });
        }

        private static string GetMessage(ErrorRes error)
        {
            if (error == null)
                return TalnenexLanguages.UnKnowError;
            string message = null;
            if (!string.IsNullOrEmpty(error.ErrCode))
                message = TalnenexLanguages.ResourceManager.GetString("Errcode" + error.ErrCode, TalnenexLanguages.Culture);
            if (string.IsNullOrEmpty(message) && !string.IsNullOrEmpty(error.ErrInfo))
            {
                string code = error.InnErrcode;
                message = code.Length > 0 ? error.ErrInfo.Substring(code.Length + 1).Trim() : error.ErrInfo;
            }
            return string.IsNullOrEmpty(message) ? TalnenexLanguages.UnKnowError : message;
        }
    }
}
