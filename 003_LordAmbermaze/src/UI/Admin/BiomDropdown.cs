/*
 * Lists inspector-defined start points in a dropdown. Choosing one writes its biom, level, room
 * and load flags into the static AdminSettings. Start applies the initially selected option, so
 * the settings are filled before the user touches the dropdown. The three text handlers then let
 * separate input fields override single numbers.
 */
using System;
using System.Linq;
using UnityEngine;
using TMPro;

namespace LordAmbermaze.UI.Admin
{
    [Serializable]
    public class DropdownOption
    {
        public string Name;
        public int Biom;
        public int Level;
        /// <summary>
        /// Room defaults to 1, and LoadCustomLevel defaults to true for newly added entries.
        /// </summary>
        public int Room = 1;
        public bool LoadCustomLevel = true;
        public bool LoadCustomRoom2 = false;
    }

    public class BiomDropdown : MonoBehaviour
    {
        TMP_Dropdown _dropdown;
        public DropdownOption[] dropdownOptions;

        public GameObject customRoomInputs;

        void Start()
        {
            _dropdown = GetComponent<TMP_Dropdown>();

            foreach(var option in dropdownOptions)
            {
                _dropdown.options.Add(new TMP_Dropdown.OptionData()
                {
                    text = option.Name
                });
            }
            _dropdown.RefreshShownValue();
            OnChange();
        }

        public void OnChange()
        {
            int selectedIndex = _dropdown.value;
            TMP_Dropdown.OptionData dropdownOption = _dropdown.options[selectedIndex];

            // The entry is found by display name, so two entries with the same Name always resolve
            // to the first one.
            DropdownOption option = dropdownOptions.FirstOrDefault(option => option.Name == dropdownOption.text);

            AdminSettings.BiomNum = option.Biom;
            AdminSettings.LevelNum = option.Level;
            AdminSettings.RoomScene = option.Room;
            AdminSettings.LoadCustomLevel = option.LoadCustomLevel;
            // SkipStartComics mirrors LoadCustomLevel, so any option that loads a custom level
            // also skips the opening comics.
            AdminSettings.SkipStartComics = option.LoadCustomLevel;

            // Only options with LoadCustomRoom2 show the manual biom, level and room inputs that
            // feed the handlers below.
            customRoomInputs.SetActive(option.LoadCustomRoom2);
        }

        /// <summary>
        /// int.Parse throws on empty or non-numeric text, so these fields must hold whole numbers
        /// when they report a change.
        /// </summary>
        public void OnBiomChange(string value)
        {
            AdminSettings.BiomNum = int.Parse(value);
        }

        public void OnLevelChange(string value)
        {
            AdminSettings.LevelNum = int.Parse(value);
        }

        public void OnRoomChange(string value)
        {
            AdminSettings.RoomScene = int.Parse(value);
        }
    }
}
