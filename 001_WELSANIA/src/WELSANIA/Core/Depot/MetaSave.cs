/*
 * Holds what a save slot shows in a menu: name, biom, level, play time, date and a screenshot as
 * encoded bytes. Init turns the bytes into a texture and a sprite, which are left out of
 * serialization.
 */
using System;
using UnityEngine;

namespace WELSANIA.Core.Depot
{
    /// <summary>
    /// Metadata of a save slot, written beside the save as name + ".meta".
    /// </summary>
    [Serializable]
    public class MetaSave
    {
        public string name;
        public int biom;
        public int level;
        public float playedTime;
        public DateTime date;
        public byte[] imageBytes;
        [NonSerialized]
        public Sprite sprite;
        [NonSerialized]
        public Texture2D texture;

        /// <summary>
        /// BinaryFormatter restores fields without running constructors, so after deserialization
        /// sprite and texture stay null until Init is called.
        /// </summary>
        public MetaSave() {
            if (imageBytes != null && imageBytes.Length > 0) {
                Init();
            }
        }

        public MetaSave(DateTime date, byte[] imageBytes) {
            this.date = date;
            this.imageBytes = imageBytes;
            Init();
        }

        /// <summary>
        /// Sets no image bytes, so an instance built this way has no sprite.
        /// </summary>
        public MetaSave(DateTime date, int biom, int level, float playedTime, string name) {
            this.date = date;
            this.biom = biom;
            this.level = level;
            this.playedTime = playedTime;
            this.name = name;
        }

        public void Init() {
            if (this.imageBytes == null || this.imageBytes.Length == 0)
                return;
            // LoadImage replaces the 700 by 396 size with the decoded image's own size. The sprite
            // covers the whole texture with a centred pivot.
            texture = new Texture2D(700, 396);
            texture.LoadImage(imageBytes);
            texture.Apply();
            Rect rec = new Rect(0, 0, texture.width, texture.height);
            Vector2 pivot = new Vector2(0.5f, 0.5f);
            sprite = Sprite.Create(texture, rec, pivot);
        }
    }
}
