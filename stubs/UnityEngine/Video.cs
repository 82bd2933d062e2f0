// Stand-in for UnityEngine.Video: VideoPlayer plays for its clip's length in game time, then raises loopPointReached. Nothing is shown.
using System.Collections.Generic;

namespace UnityEngine.Video
{
    /// <summary>A video asset: only its length (seconds), which a scene or prefab sets.</summary>
    public sealed class VideoClip : Object
    {
        public VideoClip()
        {
            name = "";
        }

        public double length { get; set; }
    }

    /// <summary>
    /// Plays its clip: playOnAwake starts it on the first frame it is active and enabled; when the clip's length has passed,
    /// it stops and raises loopPointReached.
    /// </summary>
    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        static readonly List<VideoPlayer> players = new List<VideoPlayer>();
        bool playing;
        bool started;
        float startTime;

        static VideoPlayer()
        {
            Engine.Ticked += Tick;
            Engine.Resetting += players.Clear;
        }

        public VideoPlayer()
        {
            players.Add(this);
        }

        public event EventHandler loopPointReached;

        public VideoClip clip { get; set; }
        public Camera targetCamera { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying => playing;

        public void Play()
        {
            started = true;
            playing = true;
            startTime = Time.time;
        }

        public void Stop() => playing = false;

        static void Tick()
        {
            players.RemoveAll(p => p == null);
            foreach (VideoPlayer p in players.ToArray())
            {
                if (!p.isActiveAndEnabled)
                {
                    continue;
                }
                if (!p.started && p.playOnAwake)
                {
                    p.Play();
                }
                if (p.playing && p.clip != null && Time.time - p.startTime >= p.clip.length)
                {
                    p.playing = false;
                    p.loopPointReached?.Invoke(p);
                }
            }
        }
    }
}
