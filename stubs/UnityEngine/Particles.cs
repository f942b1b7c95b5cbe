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

        public float startLifetime { get; set; } = 5f;

        public bool enableEmission { get; set; } = true;

        public void Play() { _playing = true; }

        public void Stop()
        {
            _playing = false;
            _stopTime = Time.time;
        }

        public void Clear()
        {
            _emitted = 0;
        }

        public void Emit(int count)
        {
            _emitted += count;
            _stopTime = Time.time;
        }

        // Alive while playing, or while emitted particles may still be within their lifetime.
        public bool IsAlive() => _playing || (_emitted > 0 && Time.time - _stopTime < startLifetime);
    }

    public class ParticleEmitter : Component
    {
        public bool emit { get; set; } = true;
    }
}
