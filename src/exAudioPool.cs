/*
 * Holds a fixed ring of AudioSources, each made from the prefab and bound to one clip, so that
 * overlapping one-shot sounds need no new objects. Init must run first, because it fills the array
 * that the other methods walk. PlayOneShot starts at most one sound per frame and takes the next
 * source in turn, wrapping to the first after the last.
 */
using UnityEngine;

[System.Serializable]
public class exAudioPool
{
    public int size;
    public AudioClip clip;
    public GameObject prefab;
    /// <summary>
    /// Next source to hand out. It wraps to 0 when it reaches size.
    /// </summary>
    int idx;
    AudioSource[] audioSources;

    /// <summary>
    /// Frame of the last accepted PlayOneShot. -1 matches no frame, so the first call always plays.
    /// </summary>
    int frameCount = -1;

    public void Init(GameObject _root = null)
    {
        audioSources = new AudioSource[size];

        // With no prefab the array keeps null entries. Request then returns null, which
        // PlayOneShot skips.
        if (prefab != null)
        {
            for (int i = 0; i < size; ++i)
            {
                GameObject obj = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
                if (_root != null) obj.transform.parent = _root.transform;
                // Each instance is named after the clip so it can be identified in the hierarchy.
                obj.name = clip.name;
                AudioSource aud = obj.GetComponent<AudioSource>();
                aud.clip = clip;
                // The sources must stay silent until PlayOneShot asks for sound.
                aud.playOnAwake = false;
                aud.Stop();
                audioSources[i] = aud;
            }
        }
    }

    public void Reset()
    {
        idx = 0;
        for (int i = 0; i < size; ++i)
        {
            audioSources[i].Stop();
        }
        frameCount = -1;
    }

    public void Mute(bool _isMute)
    {
        for (int i = 0; i < audioSources.Length; ++i)
        {
            audioSources[i].mute = _isMute;
        }
    }

    public void SetVolume(float _vol)
    {
        for(int i=0; i<audioSources.Length; ++i)
        {
            audioSources[i].volume = _vol;
        }
    }

    public void PlayOneShot(AudioClip _clip = null, float _volumeScale = 1.0f)
    {
        // A second call in the same frame is dropped even if it names another clip. Two hits in
        // frame 120 give one sound.
        if (frameCount != Time.frameCount)
        {
            frameCount = Time.frameCount;
            AudioSource aud = Request();
            if (aud != null) aud.PlayOneShot(_clip == null ? clip : _clip, _volumeScale);
        }
    }

    AudioSource Request()
    {
        // An empty pool yields null.
        if (size == 0) return null;
        // Cycles through the sources: with size 3, calls return indices 0, 1, 2, 0.
        if (idx >= size) idx = 0;
        return audioSources[idx++];
    }
}
