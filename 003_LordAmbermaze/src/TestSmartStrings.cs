/*
 * Logs SmartFormat test output at start: a plural pattern with 1 and with 2, then the skill's
 * description formatted with its base parameters and with its first upgrade's parameters, each
 * passed through MultiLocalization.ReplaceEmotinalTags.
 */
using LordAmbermaze.Player.Skills;
using UnityEngine;

namespace LordAmbermaze{
    public class TestSmartStrings : MonoBehaviour{
        [SerializeField] private SkillConfig skillConfig;
        
        void Start(){
            // The plural formatter picks the first branch for 1, and for 2 the second branch, with
            // {} as the count.
            var format1 = SmartFormat.Smart.Format("There {0:plural:is 1 item|are {} items}. {1}", 1, "Mary");
            var format2 = SmartFormat.Smart.Format("There {0:plural:is 1 item|are {} items}. {1}", 2, "Harry");
            
            Debug.Log("single - " + format1);
            Debug.Log("doubled - " + format2);
            
            Debug.Log(MultiLocalization.ReplaceEmotinalTags(SmartFormat.Smart.Format(skillConfig.Description, WELSANIA.Core.Utils.ConvertParams(skillConfig.DescriptionParams))));
            Debug.Log(MultiLocalization.ReplaceEmotinalTags(SmartFormat.Smart.Format(skillConfig.Description, WELSANIA.Core.Utils.ConvertParams(skillConfig.Upgrades[0].DescriptionParams))));
        }
        
        void Update(){
            
        }
    } 
}
