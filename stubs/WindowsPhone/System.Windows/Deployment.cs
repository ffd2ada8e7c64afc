// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Deployment.
using System.Windows.Threading;

namespace System.Windows
{
    public partial class Deployment : DependencyObject
    {
        static readonly Deployment current = new Deployment();
        public static Deployment Current { get { return current; } }
    }
}
