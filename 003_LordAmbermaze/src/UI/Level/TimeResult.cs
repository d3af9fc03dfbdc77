using LordAmbermaze.UI.FinishStat.Formatter;
using LordAmbermaze.UI.FinishStat.StatProviders;
using TMPro;
using UnityEngine;

namespace LordAmbermaze.UI.Level
{
    /// <summary>
    /// The level's play time on the finish screen, as "0h 00m 00s".
    /// </summary>
    public class TimeResult : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _text;

        private readonly IStatProvider _timeProvider = new LevelTimeProvider();
        private readonly IFormatter _formatter = new TimeFormatter();

        public void Show()
        {
            _text.text = _formatter.Format(_timeProvider.Stat);
            _text.font = MultiLocalization.Instance.getCurrentFont();
        }
    }
}
