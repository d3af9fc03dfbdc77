/*
 * Persistent sound service that plays one-shot sounds and fading loops, looked up by SoundType
 * from inspector definitions, on a pool of AudioSources. Static entry points forward to the single
 * instance. One-shots are throttled per type, then get a clip, a free source, a volume and a
 * pitch. Loops are kept one source per type and faded by at most one coroutine per type. The pool
 * is filled in Awake and grows on demand.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

[System.Serializable]
public class SoundEl 
{
    public SoundType SoundType;
    public AudioClip Clip;
    public AudioClip[] Clips;
    
    public float Volume = 0.3f;
}

public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Awake; static calls do nothing while it is null.
    /// </summary>
    public static SoundManager Instance;

    [Header("General Settings")]
    public GameObject audioSourcePrefab;
    /// <summary>
    /// Initial pool size only; the pool grows and is never trimmed.
    /// </summary>
    public int poolSize = 10;
    public int maxSimultaneousSameSound = 1;
    public int maxSimultaneousTotalSounds = 6;

    [Header("Sound Definitions")]
    public SoundEl[] sounds;

    [Header("Audio Mixer Groups")]
    public AudioMixerGroup soundsGroup;
    public AudioMixerGroup musicGroup;
    public AudioMixerGroup soundsUiGroup;
    
    /// <summary>
    /// The first definition for a type wins; later duplicates are skipped in Init.
    /// </summary>
    private Dictionary<SoundType, SoundEl> soundsDict = new Dictionary<SoundType, SoundEl>();
    private Dictionary<SoundType, int> activeSoundCounts = new Dictionary<SoundType, int>();
    private List<AudioSource> audioSourcePool = new List<AudioSource>();
    /// <summary>
    /// A loop stays registered until its stop fade completes.
    /// </summary>
    private Dictionary<SoundType, AudioSource> loopingSounds = new Dictionary<SoundType, AudioSource>();

    private HashSet<SoundType> activeSounds = new HashSet<SoundType>();
    private int activeTotalSounds = 0;

    private float lowPitchRange = 0.95f;
    private float highPitchRange = 1.05f;

    /// <summary>
    /// Seconds of unscaled time that must pass between two plays of the same type.
    /// </summary>
    private const float MinDelay = 0.1f;
    
    private readonly Dictionary<SoundType, float> _lastPlayTime = new();
    private Dictionary<SoundType, Coroutine> fadingCoroutines = new Dictionary<SoundType, Coroutine>();

    /// <summary>
    /// A second manager destroys itself, so the first one survives scene loads and keeps its pool.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            Init();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void Init()
    {
        for (int i = 0; i < poolSize; i++)
        {
            // The prefab must carry an AudioSource, and each source is parented to this object.
            AudioSource source = Instantiate(audioSourcePrefab, transform).GetComponent<AudioSource>();
            audioSourcePool.Add(source);
        }

        foreach (var sound in sounds)
        {
            if (!soundsDict.ContainsKey(sound.SoundType))
                soundsDict[sound.SoundType] = sound;
        }
    }

    private AudioSource GetAvailableSource()
    {
        // Returns the first idle source. A looping source stays playing, so it is not handed out
        // again.
        foreach (var source in audioSourcePool)
        {
            if (!source.isPlaying)
                return source;
        }

        var newAudioSource = Instantiate(audioSourcePrefab, transform).GetComponent<AudioSource>();
        audioSourcePool.Add(newAudioSource);
        return newAudioSource;
    }

    /// <summary>
    /// A low or high of zero or less falls back to 0.95 or 1.05, so low 0.8 with high 0 draws from
    /// 0.8 to 1.05.
    /// </summary>
    private void SetPitch(AudioSource audioSource, bool pitch, float low = 0f, float high = 0f)
    {
        if (pitch)
        {
            float _low = low > 0 ? low : lowPitchRange;
            float _high = high > 0 ? high : highPitchRange;
            audioSource.pitch = UnityEngine.Random.Range(_low, _high);
        }
        else
        {
            audioSource.pitch = 1f;
        }
    }

    private void Play(SoundType type, float volume = 0f, bool pitch = false, float low = 0f, float high = 0f, SoundGroup group = SoundGroup.sound)
    {
        if (!soundsDict.TryGetValue(type, out var sound)) return;
        if (!CanPlaySound(type)) return;

        AudioClip chosenClip = sound.Clip;
        if (sound.Clips != null && sound.Clips.Length > 0)
        {
               // The integer overload of Random.Range excludes its max, so every index is valid.
               chosenClip = sound.Clips[UnityEngine.Random.Range(0, sound.Clips.Length)];
        }
        if (chosenClip == null) return;

        AudioSource source = GetAvailableSource();
        source.outputAudioMixerGroup = group == SoundGroup.sound ? soundsGroup : soundsUiGroup;
        // A volume of zero means the definition's own volume.
        source.volume = volume > 0 ? volume : sound.Volume;
        SetPitch(source, pitch, low, high);

        IncrementSoundCount(type);
        source.PlayOneShot(chosenClip);
        // Slot time is in real seconds and shortened by pitch: a 2 s clip at pitch 1.05 frees
        // after about 1.9 s.
        StartCoroutine(ReleaseSoundSlotAfter(type, chosenClip.length / source.pitch));
    }

    private bool CanPlaySound(SoundType type)
    {
        return true;
    }

    private int GetActiveCount(SoundType type)
    {
        return activeSoundCounts.TryGetValue(type, out int count) ? count : 0;
    }

    private void IncrementSoundCount(SoundType type)
    {
        activeSounds.Add(type);
        activeTotalSounds++;
    }

    private void DecrementSoundCount(SoundType type)
    {
        if (activeSounds.Remove(type))
        {
            activeTotalSounds = Mathf.Max(0, activeTotalSounds - 1);
        }
    }

    private IEnumerator ReleaseSoundSlotAfter(SoundType type, float duration)
    {
        yield return new WaitForSecondsRealtime(duration);
        DecrementSoundCount(type);
    }

    /// <summary>
    /// With startLoop, the pitch arguments are ignored and an unset volume becomes 1.
    /// </summary>
    public static void PlaySound(SoundType type, float volume = 0,  bool pitch = true, float lowPitch = 0f, float highPitch = 0f, SoundGroup group = SoundGroup.sound, bool startLoop = false)
    {
        if (Instance == null) return;
        if (startLoop)
        {
            PlayLoopSound(type, volume > 0 ? volume : 1f, group: group);
            return;
        }
        Instance.TryPlaySound(type, volume, pitch, lowPitch, highPitch, group);
    }
    
    public void TryPlaySound(SoundType type, float volume = 0,  bool pitch = true, float lowPitch = 0f, float highPitch = 0f, SoundGroup group = SoundGroup.sound)
    {
        float now = Time.unscaledTime;
        // With calls at 1.00 and 1.05 the second is dropped, while one at 1.20 plays. The time is
        // stored even if Play then finds no definition.
        if (_lastPlayTime.TryGetValue(type, out var last) && now - last < MinDelay)
            return;

        _lastPlayTime[type] = now;
        Play(type, volume, pitch, lowPitch, highPitch, group);
    }

    public static void StopAllSounds()
    {
        if (Instance == null) return;

        foreach (var source in Instance.audioSourcePool)
        {
            source.Stop();
        }

        Instance.activeSoundCounts.Clear();
        Instance.activeTotalSounds = 0;
        
        foreach (var kvp in Instance.loopingSounds)
            kvp.Value.Stop();
        Instance.loopingSounds.Clear();
    }

    /// <summary>
    /// Defaults to the music mixer group and full volume.
    /// </summary>
    public static void PlayLoopSound(SoundType type, float volume = 1f, float fadeDuration = 0.8f, SoundGroup group = SoundGroup.music)
    {
        if (Instance == null) return;
        Instance._PlayLoopSound(type, volume, fadeDuration, group);
    }

    private void _PlayLoopSound(SoundType type, float volume, float fadeDuration, SoundGroup group)
    {
        if (!soundsDict.TryGetValue(type, out var sound)) return;

        // Уже играет — просто войти в фейд
        if (loopingSounds.TryGetValue(type, out var existing))
        {
            // Re-targets without restarting the clip. It also replaces a running stop fade, whose
            // completion step then never runs, so the loop stays registered.
            StartFade(type, existing, volume > 0 ? volume : sound.Volume, fadeDuration);
            return;
        }

        AudioClip clip = sound.Clip;
        if (clip == null) return;

        AudioSource source = GetAvailableSource();
        source.clip = clip;
        source.loop = true;
        // Starting silent lets the fade bring the loop in.
        source.volume = 0f;
        // Loops route to the music or sounds group, never the UI group.
        source.outputAudioMixerGroup = group == SoundGroup.music ? musicGroup : soundsGroup;
        source.Play();

        loopingSounds[type] = source;
        StartFade(type, source, volume > 0 ? volume : sound.Volume, fadeDuration);
    }

    public static void StopLoopSound(SoundType type, float fadeDuration = 0.8f)
    {
        if (Instance == null) return;
        Instance._StopLoopSound(type, fadeDuration);
    }

    private void _StopLoopSound(SoundType type, float fadeDuration)
    {
        if (!loopingSounds.TryGetValue(type, out var source)) return;

        // Removal waits until the fade ends, so a PlayLoopSound during fade-out still finds the
        // source and fades it back up.
        StartFade(type, source, 0f, fadeDuration, onComplete: () =>
        {
            source.Stop();
            loopingSounds.Remove(type);
        });
    }
    
    private void StartFade(SoundType type, AudioSource source, float targetVolume, float duration, System.Action onComplete = null)
    {
        // Остановить предыдущий фейд, если есть
        if (fadingCoroutines.TryGetValue(type, out var existing))
            StopCoroutine(existing);

        Coroutine routine = StartCoroutine(FadeRoutine(type, source, targetVolume, duration, onComplete));
        fadingCoroutines[type] = routine;
    }
    
    /// <summary>
    /// Uses unscaled time, so fades run while the game is paused. From 0 to 0.6 over 0.8 s the
    /// volume is 0.3 at 0.4 s; a zero duration sets the target at once.
    /// </summary>
    private IEnumerator FadeRoutine(SoundType type, AudioSource source, float targetVolume, float duration, System.Action onComplete)
    {
        float startVolume = source.volume;
        float time = 0f;

        while (time < duration)
        {
            time += Time.unscaledDeltaTime;
            source.volume = Mathf.Lerp(startVolume, targetVolume, time / duration);
            yield return null;
        }

        source.volume = targetVolume;
        // The entry is removed before the callback, so a fade started there is not dropped.
        fadingCoroutines.Remove(type);
        onComplete?.Invoke();
    }
}
