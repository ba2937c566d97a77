using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays sound effects and background music. Each effect gets an id and counts as playing until
/// its clip's length has passed; no sound is output here.
/// </summary>
public class AudioManager : MonoBehaviour
{
    public static AudioManager instance;

    public float bgmVolume = 1f;

    private int m_nextId = 1;
    private readonly Dictionary<int, float> m_playingUntil = new Dictionary<int, float>();
    private readonly Dictionary<AudioClip, float> m_lastPlayed = new Dictionary<AudioClip, float>();

    private void Awake()
    {
        instance = this;
    }

    public bool PlaySoundEffect(AudioClip clip, float volume = 1f)
    {
        int id;
        return PlaySoundEffect(clip, out id, volume);
    }

    public bool PlaySoundEffect(AudioClip clip, out int id, float volume = 1f)
    {
        id = 0;
        if (clip == null)
            return false;
        id = m_nextId++;
        m_playingUntil[id] = Time.time + clip.length;
        m_lastPlayed[clip] = Time.time;
        return true;
    }

    /// <summary>Plays the clip as configured: a looping effect plays until it is stopped.</summary>
    public bool PlaySoundEffect(AudioClip clip, AudioClipConfiguration config, out int id)
    {
        if (!PlaySoundEffect(clip, out id))
            return false;
        if (config.loop)
            m_playingUntil[id] = float.PositiveInfinity;
        return true;
    }

    /// <summary>Plays the clip unless it was started less than a second ago.</summary>
    public void PlaySFXOnceWithinOneSecond(AudioClip clip)
    {
        float last;
        if (clip != null && m_lastPlayed.TryGetValue(clip, out last) && Time.time - last < 1f)
            return;
        PlaySoundEffect(clip);
    }

    public bool IsSoundEffectPlaying(int id)
    {
        float until;
        return m_playingUntil.TryGetValue(id, out until) && Time.time < until;
    }

    public void StopSoundEffect(int id)
    {
        m_playingUntil.Remove(id);
    }

    public void SetBackgroundMusicVolume(float volume)
    {
        bgmVolume = Mathf.Clamp01(volume);
    }
}

/// <summary>How an effect is played; a sting is a short piece of music played as an effect.</summary>
public class AudioClipConfiguration
{
    public bool loop;
    public bool isSting;
}
