/*
 * Starts the music for a level: TryStartMusic takes the first configured entry whose biome and
 * level ids both match, or defaultMusic when none does, and passes that clip to the level music
 * manager with the volume MusicVolume gives for it.
 */
using WELSANIA.Core;
using System.Linq;
using UnityEngine;

namespace LordAmbermaze.Music
{
    public class LevelMusicStarter : Singleton<LevelMusicStarter>
    {
        [SerializeField] private LevelMusicData[] data;
        public AudioClip defaultMusic;

        public void TryStartMusic(int biomId, int levelId)
        {
            // Where is lazy, so Any and First each scan the data again; with duplicate entries,
            // the earliest one in the array wins.
            var musicDatas = data.Where(musicData => musicData.BiomId == biomId && musicData.LevelId == levelId);

            if (!musicDatas.Any())
            {
                var volume = MusicVolume.Instance.GetGlobalVolume(defaultMusic);
                LevelMusicManager.Instance.start_music(defaultMusic, volume);
            }
            else
            {
                var musicData = musicDatas.First();
                
                var volume = MusicVolume.Instance.GetGlobalVolume(musicData.SceneMusic);
                LevelMusicManager.Instance.start_music(musicData.SceneMusic, volume);
            }
        }
    }
}
