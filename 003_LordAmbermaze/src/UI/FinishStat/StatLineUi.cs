/*
 * Inspector references for one finish-screen stat row, which LevelStat fades, fills and reads a
 * medal from.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace LordAmbermaze.UI.FinishStat
{
    public class StatLineUi : MonoBehaviour
    {
        public Image Icon;
        public TextMeshProUGUI Name;
        public TextMeshProUGUI Stat;

        public Image Medal;
    }
}
