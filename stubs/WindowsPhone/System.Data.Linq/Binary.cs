// Stands in for the phone runtime (Windows Phone 7.1 LINQ to SQL): an immutable byte array (row version).
namespace System.Data.Linq
{
    public sealed partial class Binary : IEquatable<Binary>
    {
        private readonly byte[] bytes;

        public Binary(byte[] value)
        {
            bytes = value == null ? new byte[0] : (byte[])value.Clone();
        }

        public int Length { get { return bytes.Length; } }

        public byte[] ToArray() { return (byte[])bytes.Clone(); }

        public bool Equals(Binary other)
        {
            return other != null && ((ReadOnlySpan<byte>)bytes).SequenceEqual(other.bytes);
        }

        public override bool Equals(object obj) { return Equals(obj as Binary); }

        public override int GetHashCode()
        {
            int h = 0;
            foreach (byte b in bytes) h = h * 31 + b;
            return h;
        }

        public static implicit operator Binary(byte[] value) { return new Binary(value); }
    }
}
