/*
 * Builds a read-only log text for display by joining a limited slice of the upload error log with
 * a limited slice of the normal log, fresh on every read.
 */
using System.IO.IsolatedStorage;
using JalvabexUI.ViewModel;
using Utils;
using JalvabexUI.Sevices;
using TalbeVo;

namespace CyneRel.ViewModel
{
    public class LogViewModel : ViewModelBase
    {
        public LogViewModel(INavigationService service)
            : base(service)
        {
            IsBeingActivated();
        }

        public string LogContent {
            get {
                string content = "";
                string preLog = DataMgr.Instance.ReadUploadLog(1024 * 5);
                // The ErrorLog heading is added only when the upload log returned text; the
                // NormalLog section is always present, so an empty error log yields just that
                // part.
                if (null != preLog && preLog.Length > 0)
                {
                    content += "ErrorLog:\r\n";
                    content += preLog;
                }
                content += "\r\nNormalLog:\r\n";
                content += Logger.ReadLog(1024 * 10);
                return content;
            }
        }

        public override void IsBeingActivated()
        {
        }

        public override void IsBeingDeactivated()
        {

        }

    }
}
