// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Shell.IApplicationBarMenuItem.
using System;

namespace Microsoft.Phone.Shell
{
    public interface IApplicationBarMenuItem
    {
        bool IsEnabled { get; set; }
        string Text { get; set; }
        event EventHandler Click;
    }
}
