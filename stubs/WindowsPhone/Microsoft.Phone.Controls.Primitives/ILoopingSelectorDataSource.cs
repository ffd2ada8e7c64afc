// Stands in for the phone toolkit (Windows Phone 7.1 toolkit): Microsoft.Phone.Controls.Primitives.ILoopingSelectorDataSource.
using System;
using System.Windows.Controls;

namespace Microsoft.Phone.Controls.Primitives
{
    public interface ILoopingSelectorDataSource
    {
        object GetNext(object relativeTo);
        object GetPrevious(object relativeTo);
        object SelectedItem { get; set; }
        event EventHandler<SelectionChangedEventArgs> SelectionChanged;
    }
}
