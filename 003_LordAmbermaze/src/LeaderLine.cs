/*
 * Fills one leaderboard row. The rank gets a "#" prefix, and milliseconds are converted to seconds
 * for SecondsToTime, so 83500 becomes 83.5.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LordAmbermaze
{
    public class LeaderLine : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI rank;
        [SerializeField]
        private TextMeshProUGUI name;
        [SerializeField]
        private TextMeshProUGUI time;
        [SerializeField]
        private Color userColor;

        public void SetLine(int rank, string name, int miliseconds, bool isUser)
        {
            this.rank.text = "#" + rank.ToString();
            this.name.text = name;
            this.time.text = Utils.SecondsToTime(miliseconds / 1000f);
            // Only the user's row is recoloured; other rows keep whatever colour their texts
            // already have.
            if (isUser)
            {
                this.rank.color = userColor;
                this.name.color = userColor;
                this.time.color = userColor;
            }
        }
    }
}
