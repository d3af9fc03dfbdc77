/*
 * Chooses the final comic variant and its music from seven romance counters kept in memory
 * storage. Each counter is compared with 3. The all-romanced case gives animator variant 0 and the
 * all clip, the none-romanced case gives variant 2 and the no_one clip, and any other case gives
 * variant 1 and the part clip. Start writes the variant before enabling the animator, then swaps
 * the music.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze
{
    public class FinalComicsVariantSwitcher : MonoBehaviour
    {
        public AudioClip all;
        public AudioClip part;
        public AudioClip no_one;

        void Start()
        {
            var animator = GetComponent<Animator>();
            var variant = GetVariant();
            animator.SetInteger("variant", variant);
            // The animator is enabled only after the parameter is written, so its first update
            // already sees the chosen variant.
            animator.enabled = true;

            ChooseMusic();
        }

        private void ChooseMusic()
        {
            // Checks run in the same order as in GetVariant, so the music always matches the
            // animation branch.
            if (IsAllRomanced())
            {
                PlayMusic(all);
                return;
            }

            if (IsNoOneRomanced())
            {
                PlayMusic(no_one);
                return;
            }

            PlayMusic(part);
        }

        private void PlayMusic(AudioClip scene_music)
        {
            // The ClearMusic event is raised before the new clip starts.
            EventManager.TriggerEvent("ClearMusic");

            float global_volume = Singleton<MusicVolume>.Instance.GetGlobalVolume(scene_music);
            // With no LevelMusicManager instance the null-conditional call skips playback without
            // an error.
            LevelMusicManager.Instance?.start_music(scene_music, global_volume, 0.5f, true);
        }

        private int GetVariant()
        {
            // The returned values 0, 1 and 2 must match the transitions on the animator's variant
            // parameter.
            if (IsAllRomanced())
                return 0;

            if (IsNoOneRomanced())
                return 2;

            return 1;
        }

        private bool IsAllRomanced()
        {
            // Uses the same seven keys as IsNoOneRomanced, so adding a character means updating
            // both lists.
            return Condition.Test(
                new Condition(StorageType.Memory, "merch_romancing_give", 3, comparators.Equal),
                new Condition(StorageType.Memory, "warion_romancing_give", 3, comparators.Equal),
                new Condition(StorageType.Memory, "sculptor_romancing_give", 3, comparators.Equal),
                new Condition(StorageType.Memory, "witch_romancing_give", 3, comparators.Equal),
                new Condition(StorageType.Memory, "miner_romancing_give", 3, comparators.Equal),
                new Condition(StorageType.Memory, "icy_romancing_give", 3, comparators.Equal),
                new Condition(StorageType.Memory, "fisher_romancing_give", 3, comparators.Equal)
            );
        }

        private bool IsNoOneRomanced()
        {
            return Condition.Test(
                new Condition(StorageType.Memory, "merch_romancing_give", 3, comparators.NotEqual),
                new Condition(StorageType.Memory, "warion_romancing_give", 3, comparators.NotEqual),
                new Condition(StorageType.Memory, "sculptor_romancing_give", 3, comparators.NotEqual),
                new Condition(StorageType.Memory, "witch_romancing_give", 3, comparators.NotEqual),
                new Condition(StorageType.Memory, "miner_romancing_give", 3, comparators.NotEqual),
                new Condition(StorageType.Memory, "icy_romancing_give", 3, comparators.NotEqual),
                new Condition(StorageType.Memory, "fisher_romancing_give", 3, comparators.NotEqual)
            );
        }
    }
}
