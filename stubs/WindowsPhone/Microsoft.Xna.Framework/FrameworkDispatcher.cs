// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Xna.Framework.FrameworkDispatcher. Update lets started microphones deliver their buffers.
namespace Microsoft.Xna.Framework
{
    public static partial class FrameworkDispatcher
    {
        public static void Update()
        {
            Audio.Microphone.Pump();
        }
    }
}
