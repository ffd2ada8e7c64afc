// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Media.Colors.
namespace System.Windows.Media
{
    public sealed partial class Colors
    {
        static Color C(uint argb) { return Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb); }
        public static Color Black { get { return C(0xFF000000); } }
        public static Color Blue { get { return C(0xFF0000FF); } }
        public static Color Brown { get { return C(0xFFA52A2A); } }
        public static Color Cyan { get { return C(0xFF00FFFF); } }
        public static Color DarkGray { get { return C(0xFFA9A9A9); } }
        public static Color Gray { get { return C(0xFF808080); } }
        public static Color Green { get { return C(0xFF008000); } }
        public static Color LightGray { get { return C(0xFFD3D3D3); } }
        public static Color Magenta { get { return C(0xFFFF00FF); } }
        public static Color Orange { get { return C(0xFFFFA500); } }
        public static Color Purple { get { return C(0xFF800080); } }
        public static Color Red { get { return C(0xFFFF0000); } }
        public static Color Transparent { get { return C(0x00FFFFFF); } }
        public static Color White { get { return C(0xFFFFFFFF); } }
        public static Color Yellow { get { return C(0xFFFFFF00); } }
    }
}
