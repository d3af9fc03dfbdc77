using System;
using UnityEngine;

namespace WELSANIA.Core.Depot
{
    [Serializable]
    public class SaveMetaS
    {
        public DateTime date;
        public byte[] imageBytes;
        [NonSerialized]
        public Sprite sprite;
        [NonSerialized]
        public Texture2D texture;

        public SaveMetaS() {
            if (imageBytes != null && imageBytes.Length > 0) {
                Init();
            }
        }

        public SaveMetaS(DateTime date, byte[] imageBytes) {
            this.date = date;
            this.imageBytes = imageBytes;
            Init();
        }

        public void Init() {
            if (this.imageBytes == null || this.imageBytes.Length == 0)
                return;
            texture = new Texture2D(700, 396);
            texture.LoadImage(imageBytes);
            texture.Apply();
            Rect rec = new Rect(0, 0, texture.width, texture.height);
            Vector2 pivot = new Vector2(0.5f, 0.5f);
            sprite = Sprite.Create(texture, rec, pivot);
        }
    }
}
