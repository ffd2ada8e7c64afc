// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Threading.DispatcherOperation.
namespace System.Windows.Threading
{
    public partial class DispatcherOperation
    {
        readonly Delegate method;
        readonly object[] args;

        internal DispatcherOperation(Delegate method, object[] args)
        {
            this.method = method;
            this.args = args;
        }

        internal void Run()
        {
            var a = method as Action;
            if (a != null) a();
            else method.DynamicInvoke(args);
        }
    }
}
