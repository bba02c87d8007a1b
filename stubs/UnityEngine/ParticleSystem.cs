// Stands in for the Unity engine: ParticleSystem (no particles; play state only).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        bool playing;
        bool paused;

        public bool loop = true;
        public bool playOnAwake = true;

        public bool isPlaying { get { return playing && !paused; } }

        public void Play() { playing = true; paused = false; }
        public void Stop() { playing = false; paused = false; }
        public void Pause() { if (playing) paused = true; }
        public void Clear() { }
    }
}
