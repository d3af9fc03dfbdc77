/*
 * Asset holding one armor's fixed data: identity, base durability, slot type, sprite, effect
 * config and localized description keys. ArmorConfigs indexes these assets by Id, and
 * ArmorManager.TakeArmor(int) uses Durability as a new piece's starting value.
 */
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Player.Armors.ArmorList
{
    [CreateAssetMenu(fileName = "ArmorConfig", menuName = "ScriptableObjects/ArmorConfig", order = 1)]
    public class ArmorConfig : ScriptableObject, IHaveDescription
    {
        public int Id;
        public string Name;
        public int Durability;
        public ArmorType ArmorType;
        public Sprite Sprite;
        public ActiveEffects.LordAmbermaze.Player.Armors.ArmorList.EffectConfig EffectConfig;

        public string Description;
        public string[] DescriptionParams;
        public Condition[] condition;

        public int Weight = 1;

        public int AmountPerLevel = 3;

        /// <summary>
        /// The name is localized and wrapped in a color tag, followed by a newline and the
        /// description localized with DescriptionParams.
        /// </summary>
        public string GetFullDescription()
        {
            return "<color=#FFD281>" + KeyMultiLocalization.tr(Name, "Main") + "</color>\n" + KeyMultiLocalization.tr(Description, DescriptionParams, "Main");
        }
    }
}
