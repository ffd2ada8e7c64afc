// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Input.InputScope.
using System.Collections;
using System.Collections.Generic;

namespace System.Windows.Input
{
    public sealed partial class InputScope : DependencyObject
    {
        public InputScope() { Names = new List<InputScopeName>(); }
        public IList Names { get; private set; }
    }
}
