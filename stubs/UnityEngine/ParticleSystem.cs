// Stands in for the Unity engine: ParticleSystem (no particles; Play, Stop and Clear do nothing).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public bool loop = true;

        public void Play() { }
        public void Stop() { }
        public void Clear() { }
    }
}
