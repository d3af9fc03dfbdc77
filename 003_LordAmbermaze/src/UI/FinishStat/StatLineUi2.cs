/*
 * Inspector references for the pass/fail row that LevelStatNoDamage hides first, then reveals as
 * success or failure.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace LordAmbermaze.UI.FinishStat
{
    public class StatLineUi2 : MonoBehaviour
    {
        public TextMeshProUGUI textActive;
        public TextMeshProUGUI textInActive;
        public Image crossBar;
        public Image diamond1;
        public Image diamond2;
    }
}
