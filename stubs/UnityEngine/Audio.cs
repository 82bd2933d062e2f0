// Stand-in for the engine's audio: AudioClip (a length) and AudioSource, which plays for its clip's length in game time. Nothing sounds.
namespace UnityEngine
{
    /// <summary>A sound asset: only its length.</summary>
    public sealed class AudioClip : Object
    {
        /// <summary>The placeholder that Resources.Load gives for a missing clip: no length.</summary>
        internal AudioClip()
        {
        }

        public float length { get; private set; }

        /// <summary>A clip of lengthSamples samples at frequency a second.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
    }

    /// <summary>Plays a clip: isPlaying until the clip's length (over pitch) has passed in game time, or for ever when looping.</summary>
    public sealed class AudioSource : Behaviour
    {
        float startTime;
        bool playing;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }

        public bool isPlaying => playing && clip != null && (loop || Time.time - startTime < clip.length / System.Math.Abs(pitch));

        public void Play()
        {
            playing = clip != null;
            startTime = Time.time;
        }

        public void Stop() => playing = false;
    }
}
