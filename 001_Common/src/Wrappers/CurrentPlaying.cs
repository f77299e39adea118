using Microsoft.DirectX.DirectSound;

namespace Common.Wrappers
{
    /// <summary>A one-shot sound that SoundManager is playing, by name.</summary>
    public class CurrentPlaying
    {
        public SecondaryBuffer buffer;
        public string name;
    }

    /// <summary>A looping sound that SoundManager keeps until it is killed, by name.</summary>
    public class UserDispose
    {
        public SecondaryBuffer buffer;
        public string name;
    }
}
