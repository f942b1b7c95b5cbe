// Stand-in for the game engine's audio (UnityEngine): clips, sources and the listener hold their state;
// no sound is made. A source plays for its clip's length (or until stopped when it loops).
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        bool _playing;
        float _startTime;

        public AudioClip clip { get; set; }

        public bool loop { get; set; }

        public float volume { get; set; } = 1f;

        public float pitch { get; set; } = 1f;

        public bool isPlaying => _playing && clip != null && (loop || (Time.time - _startTime) * System.Math.Abs(pitch) < clip.length);

        public void Play()
        {
            _playing = true;
            _startTime = Time.time;
        }

        public void Stop() => _playing = false;
    }

    public class AudioListener : Behaviour
    {
        public static bool pause { get; set; }
    }
}
