/*
 * Serializable entry pairing a biome and level id with a music clip and a volume that defaults to
 * 0.2.
 */
using System;
using UnityEngine;

namespace LordAmbermaze.Music
{
    [Serializable]
    public class LevelMusicData
    {
        public int BiomId;
        public int LevelId;
        public AudioClip SceneMusic;
        public float Volume = 0.2f;
    }
}
