/*
 * Speaker settings read from dialog JSON; font size defaults to 72.
 */
using System;

namespace LordAmbermaze.Dialogs.Config
{
    [Serializable]
    public class Character
    {
        public string sprite;
        public string name;
        public float[] scale;
        public float[] position;
        public int font_size = 72;
    }
}
