using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's sounds and music through its audio sources, following the user's settings.
/// Made on first use where the scene has none.
/// </summary>
public class SoundManager : MonoBehaviour
{
    private static SoundManager _instance;

    private AudioSource _music;
    private AudioSource _sfx;
    private readonly Dictionary<string, AudioSource> _stoppable = new Dictionary<string, AudioSource>();

    public static SoundManager instance
    {
        get
        {
            if (_instance == null)
                new GameObject("SoundManager").AddComponent<SoundManager>();
            return _instance;
        }
    }

    void Awake()
    {
        if (_instance != null)
        {
            Destroy(gameObject);
            return;
        }
        _instance = this;
        DontDestroyOnLoad(gameObject);
        _music = gameObject.AddComponent<AudioSource>();
        _music.loop = true;
        _sfx = gameObject.AddComponent<AudioSource>();
        UpdateMusicVolume();
    }

    /// <summary>
    /// Plays a sound effect from Resources, only while sound effects are on.
    /// </summary>
    public void PlaySound(string path)
    {
        if (!UserSettings.Instance.CurrentSettings.SfxActive)
            return;
        _sfx.clip = Resources.Load<AudioClip>(path);
        _sfx.Play();
    }

    /// <summary>
    /// Plays a sound effect that stops the one played before under the same stop key.
    /// </summary>
    public void PlaySoundStop(string path, string stopKey)
    {
        if (!UserSettings.Instance.CurrentSettings.SfxActive)
            return;
        AudioSource source;
        if (!_stoppable.TryGetValue(stopKey, out source))
            _stoppable[stopKey] = source = gameObject.AddComponent<AudioSource>();
        source.Stop();
        source.clip = Resources.Load<AudioClip>(path);
        source.Play();
    }

    /// <summary>
    /// Moves the music volume to targetVolume over the given seconds, one step a frame.
    /// </summary>
    public void FadeMusicVolumeControl(float targetVolume, float seconds)
    {
        StopAllCoroutines();
        StartCoroutine(FadeMusic(targetVolume, seconds));
    }

    System.Collections.IEnumerator FadeMusic(float targetVolume, float seconds)
    {
        float start = _music.volume;
        for (float t = 0f; t < seconds; t += Time.deltaTime)
        {
            _music.volume = Mathf.Lerp(start, targetVolume, t / seconds);
            yield return null;
        }
        _music.volume = targetVolume;
    }

    public void UpdateMusicVolume()
    {
        _music.volume = UserSettings.Instance.CurrentSettings.MusicActive ? 1f : 0f;
    }
}
