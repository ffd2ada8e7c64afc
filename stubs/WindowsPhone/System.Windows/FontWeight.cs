// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.FontWeight.
namespace System.Windows
{
    public struct FontWeight
    {
        internal FontWeight(int weight) { Weight = weight; }
        internal int Weight { get; private set; }
        public override bool Equals(object o) { return o is FontWeight && ((FontWeight)o).Weight == Weight; }
        public override int GetHashCode() { return Weight; }
        public static bool operator ==(FontWeight a, FontWeight b) { return a.Weight == b.Weight; }
        public static bool operator !=(FontWeight a, FontWeight b) { return a.Weight != b.Weight; }
    }
}
