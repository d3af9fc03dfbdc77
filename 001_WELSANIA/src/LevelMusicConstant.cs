/*
 * On Start, unless the ShowOtherScene block is active, fires ClearMusic and plays scene_music
 * through LevelMusicManager at the volume MusicVolume gives for that clip.
 */
using WELSANIA.Core;
using UnityEngine;

public class LevelMusicConstant : MonoBehaviour
{
    public AudioClip scene_music;
    private float volume = 0.2f;
    void Start()
    {
        if (CommonBlocker.IsBlocked(CommonBlocks.ShowOtherScene))
        {
            return;
        }

        volume = Singleton<MusicVolume>.Instance.GetGlobalVolume(scene_music);
        start_common_music(0.5f);
    }

    public void start_common_music(float change_time = 0.5f)
    {
        EventManager.TriggerEvent("ClearMusic");
        LevelMusicManager.Instance?.start_music(scene_music, volume, change_time, true);
    }
}
