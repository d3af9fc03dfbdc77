/*
 * Registers its music type with the controller while enabled and unregisters it when disabled,
 * doing neither while the scene-music-disabling block is active.
 */
using WELSANIA.Core;
using UnityEngine;

public class LevelMusicNew : MonoBehaviour
{
    public LevelMusicType musicType;

    public void OnEnable()
    {
        if (CommonBlocker.IsBlocked(CommonBlocks.SceneMusicDisablingBlock))
        {
            return;
        }
        
        LevelMusicController.Instance?.Register(musicType);
    }

    void OnDisable()
    {
        if (CommonBlocker.IsBlocked(CommonBlocks.SceneMusicDisablingBlock))
        {
            return;
        }
        
        LevelMusicController.Instance?.Unregister(musicType);
    }
}
