/*
 * Holds the text element that SummaryStat animates the gold total into.
 */
using LordAmbermaze.UI.Level;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LordAmbermaze.UI.FinishStat.Summary
{
    public class SummaryLineUi : MonoBehaviour
    {
        public TextMeshProUGUI GoldReward;
    }
}
