/*
 * On request, replaces the inspector volume with MusicVolume's value for the clip, then hands the
 * clip to LevelMusicManager.
 */
using UnityEngine;

public class LevelMusicSwitcher : MonoBehaviour
{
    public AudioClip scene_music;
    public float volume = 0.2f;
    public bool Loop = true;
    public void start_common_music(float change_time = 0.5f)
    {
        volume = WELSANIA.Core.Singleton<MusicVolume>.Instance.GetGlobalVolume(scene_music);
        LevelMusicManager.Instance?.start_music(scene_music, volume, change_time, Loop);
    }
}
