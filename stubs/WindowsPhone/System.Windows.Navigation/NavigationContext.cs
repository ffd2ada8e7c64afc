// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Navigation.NavigationContext.
using System.Collections.Generic;

namespace System.Windows.Navigation
{
    public sealed partial class NavigationContext
    {
        internal NavigationContext(IDictionary<string, string> queryString) { QueryString = queryString; }
        public IDictionary<string, string> QueryString { get; private set; }
    }
}
