/*
 * Shows one character's gift progress from values in player storage. Hearts show the number of
 * items presented, the character image or a question mark shows whether the character is revealed,
 * an exclamation mark appears when found items outnumber presented ones, and highlights appear
 * once the found count reaches three. Everything is recomputed on each enable, and SetSelection
 * toggles the border.
 */
using LordAmbermaze.Core;
using LordAmbermaze.Depot;
using TMPro;
using UnityEngine;

namespace LordAmbermaze.UI.Armors
{
    public class RomancingElement : MonoBehaviour
    {
        public GameObject charImage;
        public GameObject questionImage;
        public GameObject[] highlights;
        public string conditionVar;
        public string conditionPresentedVar;
        public Condition romancingCondition;
        public TextMeshProUGUI text;
        public GameObject[] hearts;
        public GameObject border;

        public Sprite sprite;
        public Sprite charSprite;
        public string PersonName;

        public GameObject exclamination;

        private void OnEnable()
        {
            // This condition tests the found-items variable: it is true when the stored value is
            // at least 3, and it decides every highlight below.
            var conditionData = new Condition(WELSANIA.Core.StorageType.Player, conditionVar, 3f, WELSANIA.Core.comparators.GreaterOrEqual);


            var itemsCount = FoundItems();
            var packages = PresentedItems();
            SetHearts(packages);

            var visible = IsVisible();
            SetVisible(visible);
            
            // For example, 4 found and 2 presented on a revealed character shows the mark. Equal
            // counts or a hidden character hide it.
            exclamination.SetActive(itemsCount > packages && visible);
            var condition = conditionData.Test();
            foreach (var highlight in highlights)
            {
                highlight.SetActive(condition);
            }
        }

        public int FoundItems()
        {
            return (int)Storage.Instance.get(conditionVar);
        }
        
        public int PresentedItems()
        {
            return (int)Storage.Instance.get(conditionPresentedVar);
        }

        public bool IsVisible()
        {
            // The character counts as revealed when the configured condition passes or at least
            // one item has been presented.
            return romancingCondition.Test() || PresentedItems() > 0;
        }
        
        public void SetSelection(bool selected)
        {
            border.SetActive(selected);
        }
        
        private void SetHearts(int amount)
        {
            // Hearts fill from the start. An amount of 2 out of five hearts enables indices 0 and
            // 1, and an amount above the array length enables all of them.
            for (int i = 0; i < hearts.Length; i++)
            {
                hearts[i].SetActive(i < amount);
            }
        }


        private void SetVisible(bool active)
        {
            charImage.SetActive(active);
            questionImage.SetActive(!active);
        }
    }
}
