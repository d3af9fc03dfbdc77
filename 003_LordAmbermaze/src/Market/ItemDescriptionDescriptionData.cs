/*
 * Builds the localized tooltip text for a market item: ItemDescription translates its name and
 * description keys from the "Main" table, fills placeholders from DescriptionParams through
 * SmartFormat, and puts the name in a color tag. DescriptionProvider holds any ScriptableObject
 * and returns that text only when the asset implements IHaveDescription, else an empty string.
 */
using System;
using LordAmbermaze.Core;
using LordAmbermaze.Player.State;
using UnityEngine;

namespace LordAmbermaze.Market
{
    [CreateAssetMenu(fileName = "ItemConfig", menuName = "ScriptableObjects/ItemConfig", order = 1)]
    public class ItemDescription : ScriptableObject, IHaveDescription
    {
        public string Name;
        public string Description;
        public string[] DescriptionParams;

        public string GetFullDescription()
        {
            var desc = KeyMultiLocalization.tr(Description, "Main");
            var finalDesc = desc;

            // Without params, the translated text is returned as is, so SmartFormat never sees it.
            if (DescriptionParams != null)
            {
                var data = WELSANIA.Core.Utils.ConvertParams(DescriptionParams);
                finalDesc = SmartFormat.Smart.Format(desc, data);
            }

            return $"<color=#FFD281>{KeyMultiLocalization.tr(Name, "Main")}</color>\n{finalDesc}";
        }
    }
    
    [Serializable]
    public class DescriptionProvider{
        public ScriptableObject DescriptionConfig;
        
        public string GetDescription()
        {
            if (DescriptionConfig is IHaveDescription haveDescriptionConfig)
            {
                return haveDescriptionConfig.GetFullDescription();
            }

            return "";
        }
    }
}
