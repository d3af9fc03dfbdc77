/*
 * Holds a piece of dialog text with its numeric id, both set only by the constructor.
 */
using UnityEngine;
using LordAmbermaze.Dialogs;

namespace LordAmbermaze.Dialogs.Config
{
    public class DialogSmallPart
    {
        public DialogSmallPart(string text, int id, int link = -1) 
        {
            this.text = text;
            this.id = id;
        }

        public string text;
        public int id;
    }
}
