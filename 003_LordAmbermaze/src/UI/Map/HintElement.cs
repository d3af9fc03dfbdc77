/*
 * Tags a map hint object with the mark and lock type it stands for.
 */
using UnityEngine;
using LordAmbermaze.Level;

namespace LordAmbermaze.UI.Map
{
    public class HintElement : MonoBehaviour
    {
        public MarkType markType;
        public LockType lockType = LockType.none;
    }
}
