// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Xna.Framework.Media.MediaLibrary.
// Added by the app-vm branch: the picture a share request names. Here a token is the picture's
// path in the library, "<album>/<name>".
namespace Microsoft.Xna.Framework.Media
{
    public sealed partial class MediaLibrary
    {
        public Picture GetPictureFromToken(string token)
        {
            int slash = token.IndexOf('/');
            return new Picture(new PictureAlbum(token.Substring(0, slash), null), token.Substring(slash + 1));
        }
    }
}
