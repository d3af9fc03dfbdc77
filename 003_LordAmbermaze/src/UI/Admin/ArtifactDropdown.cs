/*
 * Fills a dropdown with every armor name from the ArmorConfigs singleton, then gives the player
 * the selected armor. The selection is matched back to its config by name.
 */
using System.Linq;
using WELSANIA.Core;
using LordAmbermaze.Depot;
using LordAmbermaze.Player.Armors;
using LordAmbermaze.Player.Armors.ArmorList;
using TMPro;
using UnityEngine;

namespace LordAmbermaze.UI.Admin
{
    public class ArtifactDropdown : MonoBehaviour
    {
        TMP_Dropdown _dropdown;

        void Start()
        {
            _dropdown = GetComponent<TMP_Dropdown>();

            foreach(var armor in Singleton<ArmorConfigs>.Instance._armorConfigs)
            {
                _dropdown.options.Add(new TMP_Dropdown.OptionData()
                {
                    text = armor.Name
                });
            }
            _dropdown.RefreshShownValue();
        }

        public void ClaimArmor ()
        {
            // The lookup goes by the option's text rather than its index, because Start appends
            // after any options already on the dropdown. If two configs share a name,
            // FirstOrDefault picks the first one.
            int selectedIndex = _dropdown.value;
            string selectedName = _dropdown.options[selectedIndex].text;

            var armorConfig = Singleton<ArmorConfigs>.Instance._armorConfigs.FirstOrDefault(
            armor => armor.Name == selectedName);

            LordAmbermaze.Player.State.GameMaster.PlayerSystem.ArmorManager.TakeArmor(armorConfig.Id);
        }
    }
}
