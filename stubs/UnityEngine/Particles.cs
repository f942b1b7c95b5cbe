// Stand-in for the game engine's particle systems (UnityEngine): ParticleSystem and the older ParticleEmitter
// hold their settings and count the particles emitted; nothing is simulated or drawn.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        bool _playing = true;
        int _emitted;
        float _stopTime = float.NegativeInfinity;

        public Color startColor { get; set; } = new Color(1f, 1f, 1f, 1f);

        public float startSize { get; set; } = 1f;

        public float startSpeed { get; set; } = 5f;

        public float startLifetime { get; set; } = 5f;

        public float emissionRate { get; set; } = 10f;

        public bool enableEmission { get; set; } = true;

        public bool loop { get; set; } = true;

        public float duration { get; set; } = 5f;

        public bool playOnAwake { get; set; } = true;

        public int particleCount => _emitted;

        public bool isPlaying => _playing;

        public bool isStopped => !_playing && !IsAlive();

        public void Play() { _playing = true; }

        public void Play(bool withChildren) => Play();

        public void Stop()
        {
            _playing = false;
            _stopTime = Time.time;
        }

        public void Stop(bool withChildren) => Stop();

        public void Pause() => _playing = false;

        public void Clear()
        {
            _emitted = 0;
        }

        public void Clear(bool withChildren) => Clear();

        public void Emit(int count)
        {
            _emitted += count;
            _stopTime = Time.time;
        }

        // Alive while playing, or while emitted particles may still be within their lifetime.
        public bool IsAlive() => _playing || (_emitted > 0 && Time.time - _stopTime < startLifetime);

        public bool IsAlive(bool withChildren) => IsAlive();
    }

    public class ParticleEmitter : Component
    {
        public bool emit { get; set; } = true;

        public bool enabled { get; set; } = true;

        public float minEmission { get; set; }

        public float maxEmission { get; set; }

        public void ClearParticles() { }

        public void Emit() { }
    }
}
