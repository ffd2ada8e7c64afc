// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Shell.IApplicationBarIconButton.
using System;

namespace Microsoft.Phone.Shell
{
    public interface IApplicationBarIconButton : IApplicationBarMenuItem
    {
        Uri IconUri { get; set; }
    }
}
