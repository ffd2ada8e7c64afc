using System.Linq;
using System.Windows;
using CyneRel.Common;
using JalvabexUI.PromptControl;
using Languages;
using Microsoft.Phone.Tasks;
using NetDefine;
using Xunit;

namespace CyneRel.Tests.App
{
    public class CommonErrorHandlerTests
    {
        private static string[] Toasts()
        {
            // Toasts are raised through the dispatcher, so waiting for idle lets every queued
            // display land before the list is read.
            Deployment.Current.Dispatcher.WaitForIdle(5000);
            // The list is locked while copied because it is filled from the dispatcher thread.
            lock (ToastPrompt.Shown) return ToastPrompt.Shown.ToArray();
        }

        [Fact]
        public void DisplayError_maps_codes_and_server_messages_to_the_shown_text()
        {
            // the client's own text for a known code, the server's text (without its code) otherwise
            ErrorHandler.DisplayError(new ErrorRes { ErrCode = "007", ErrInfo = "连接超时" }, ServiceType.NULL_TYPE);
            // The server's text carries its own code as a "20003:" prefix, and only the part after
            // it may appear in the toast.
            ErrorHandler.DisplayError(new ErrorRes { ErrCode = "20003", ErrInfo = "20003:user does not exist" });
            ErrorHandler.DisplayError("not an error reply");
            // A bare 009 must not show the client's text for that code.
            ErrorHandler.DisplayError(new ErrorRes { ErrCode = "009" });
            string[] toasts = Toasts();
            Assert.Contains(TalnenexLanguages.Errcode007, toasts);
            Assert.Contains("user does not exist", toasts);
            Assert.Contains(TalnenexLanguages.UnKnowError, toasts);
            Assert.DoesNotContain(TalnenexLanguages.Errcode009, toasts);

            // an error with an address asks first and opens it on OK
            ErrorHandler.DisplayError(new ErrorRes { ErrCode = "20019", ErrInfo = "20019:verify your account", ErrUrl = "http://m.example/verify" });
            // The confirmation comes up on the dispatcher, so wait before looking for it.
            Deployment.Current.Dispatcher.WaitForIdle(5000);
            lock (MessageBox.Shown) Assert.Contains(MessageBox.Shown, s => s.Contains("verify your account"));
            Assert.Contains(TaskHost.Shown.OfType<WebBrowserTask>(), t => t.Uri.ToString() == "http://m.example/verify");
        }
    }
}
