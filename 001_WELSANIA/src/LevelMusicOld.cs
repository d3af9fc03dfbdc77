/*
 * On Start, unless the ShowOtherScene block is active, reads this clip's volume from MusicVolume
 * and asks LevelMusicManager to fade to the looping clip. stop_music passes a null clip instead.
 */
using UnityEngine;

public class LevelMusicOld : WELSANIA.Core.Singleton<LevelMusic>
{
    public AudioClip scene_music;
    public float volume = 0.2f;
    private void Start()
    {
		if (WELSANIA.Core.CommonBlocker.IsBlocked(WELSANIA.Core.CommonBlocks.ShowOtherScene))
			return;

        // Overrides the inspector volume.
        volume = WELSANIA.Core.Singleton<MusicVolume>.Instance.GetGlobalVolume(scene_music);
        start_common_music();
    }
    public void start_common_music(float change_time = 0.5f)
    {
        LevelMusicManager.Instance?.start_music(scene_music, volume, change_time, true);
    }
    public void stop_music(float change_time = 0.5f)
    {
        LevelMusicManager.Instance?.start_music(null, volume, change_time, true);
    }
}
