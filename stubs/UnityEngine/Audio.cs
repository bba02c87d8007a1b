// Stands in for the Unity engine: AudioClip and AudioSource (no sound; playback position moves with game time).
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public const int sampleRate = 44100;

        /// <summary>Seconds; a blank clip lasts 1 s.</summary>
        public float length = 1f;

        public int samples { get { return (int)(length * sampleRate); } }
    }

    public class AudioSource : Behaviour
    {
        AudioClip clipValue;
        bool playing;
        double position;        // seconds into the clip
        double delay;           // seconds before a Play(delay) starts

        public float volume = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;

        public AudioClip clip
        {
            get { return clipValue; }
            set { if (!ReferenceEquals(clipValue, value)) { clipValue = value; playing = false; position = delay = 0; } }
        }

        public bool isPlaying { get { return playing; } }

        public float time
        {
            get { return (float)position; }
            set { position = value < 0f ? 0 : value; }
        }

        public int timeSamples
        {
            get { return (int)(position * AudioClip.sampleRate); }
            set { position = value / (double)AudioClip.sampleRate; }
        }

        public void Play() { Play(0UL); }

        /// <summary>Starts after delay samples (44.1 kHz).</summary>
        public void Play(ulong delay)
        {
            if (clipValue == null) return;
            if (playing) position = 0;
            playing = true;
            this.delay = delay / (double)AudioClip.sampleRate;
        }

        public void Stop() { playing = false; position = delay = 0; }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        /// <summary>A one-shot leaves no state (isPlaying is about the clip only).</summary>
        public void PlayOneShot(AudioClip clip, float volumeScale) { }

        internal void Advance(double dt)
        {
            if (!playing || clipValue == null) return;
            if (delay > 0) { delay -= dt; if (delay >= 0) return; dt = -delay; delay = 0; }
            position += dt;
            double len = clipValue.length;
            if (position < len) return;
            if (loop && len > 0) position %= len;
            else { playing = false; position = 0; }
        }
    }
}
