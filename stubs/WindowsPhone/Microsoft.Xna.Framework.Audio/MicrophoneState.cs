// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Xna.Framework.Audio.MicrophoneState.
namespace Microsoft.Xna.Framework.Audio
{
    public enum MicrophoneState
    {
        Started = 0,
        Stopped = 1,
    }
}
