/*
 * Holds the data for one effect as an asset created from the editor's
 * ScriptableObjects/EffectConfig menu entry.
 */
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Player.ActiveEffects.LordAmbermaze.Player.Armors.ArmorList
{
    [CreateAssetMenu(fileName = "EffectConfig", menuName = "ScriptableObjects/EffectConfig", order = 1)]
    public class EffectConfig : ScriptableObject
    {
        public int Id;
        public ActiveEffectType EffectType;
        public float Amount;
        public bool OncePerRoom;
    }
}
