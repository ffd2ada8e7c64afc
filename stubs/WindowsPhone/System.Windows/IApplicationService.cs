// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.IApplicationService.
namespace System.Windows
{
    public interface IApplicationService
    {
        void StartService(ApplicationServiceContext context);
        void StopService();
    }
}
