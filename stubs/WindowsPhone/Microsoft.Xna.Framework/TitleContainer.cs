// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Xna.Framework.TitleContainer: opens the application's content files.
using System;
using System.IO;
using System.Windows;

namespace Microsoft.Xna.Framework
{
    public static partial class TitleContainer
    {
        public static Stream OpenStream(string name)
        {
            if (name == null) throw new ArgumentNullException("name");
            var info = Application.GetResourceStream(new Uri(name, UriKind.Relative));
            if (info == null || info.Stream == null) throw new FileNotFoundException("No content file " + name, name);
            return info.Stream;
        }
    }
}
