using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Plays the background music on two sources of its own and cross-fades between them. Fades count
/// unscaled time, so they also run while the game is paused.
/// </summary>
public class LevelMusicManager : MonoBehaviour
{
    public static LevelMusicManager Instance;

    public AudioMixerGroup musicGroup;

    private AudioSource currentSource;
    private AudioSource otherSource;
    private Coroutine fadeRoutine;

    private void Awake()
    {
        // Only the first instance survives scene loads; later copies are destroyed.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            currentSource = CreateSource();
            otherSource = CreateSource();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private AudioSource CreateSource()
    {
        AudioSource source = gameObject.AddComponent<AudioSource>();
        source.loop = true;
        source.outputAudioMixerGroup = musicGroup;
        return source;
    }

    /// <summary>
    /// The same clip already playing only fades to the new volume, without restarting. A null clip
    /// fades the music out and stops it. Any other clip starts silent on the idle source and
    /// cross-fades with the old one over change_time seconds; zero or less switches at once.
    /// </summary>
    public void start_music(AudioClip clip, float volume, float change_time = 0.5f, bool loop = true)
    {
        if (fadeRoutine != null)
        {
            StopCoroutine(fadeRoutine);
            fadeRoutine = null;
        }

        bool stopCurrent = clip == null;
        if (clip != null && !(currentSource.clip == clip && currentSource.isPlaying))
        {
            var previous = currentSource;
            currentSource = otherSource;
            otherSource = previous;

            // A clip still fading out from an interrupted cross-fade is picked up where it is
            // instead of being restarted.
            if (currentSource.clip != clip || !currentSource.isPlaying)
            {
                currentSource.clip = clip;
                currentSource.volume = 0f;
                currentSource.Play();
            }
        }

        if (clip != null)
            currentSource.loop = loop;

        float targetVolume = stopCurrent ? 0f : volume;
        if (change_time <= 0f)
        {
            FinishFade(targetVolume, stopCurrent);
            return;
        }

        fadeRoutine = StartCoroutine(Fade(targetVolume, change_time, stopCurrent));
    }

    private IEnumerator Fade(float targetVolume, float duration, bool stopCurrent)
    {
        float currentStart = currentSource.volume;
        float otherStart = otherSource.volume;
        float time = 0f;

        while (time < duration)
        {
            time += Time.unscaledDeltaTime;
            currentSource.volume = Mathf.Lerp(currentStart, targetVolume, time / duration);
            otherSource.volume = Mathf.Lerp(otherStart, 0f, time / duration);
            yield return null;
        }

        fadeRoutine = null;
        FinishFade(targetVolume, stopCurrent);
    }

    private void FinishFade(float targetVolume, bool stopCurrent)
    {
        currentSource.volume = targetVolume;
        otherSource.volume = 0f;
        otherSource.Stop();
        if (stopCurrent)
            currentSource.Stop();
    }
}
