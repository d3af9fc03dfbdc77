using LordAmbermaze.UI.Level;
using TMPro;

namespace LordAmbermaze.UI.FinishStat
{
    /// <summary>
    /// The value part of a finish-screen line: its text, its reveal and the score it earns.
    /// </summary>
    public interface IFinishStat
    {
        int Score { get; }
        StatType StatType { get; }

        void Init(TextMeshProUGUI textStat);
        void Show(float showTime, float delay);
        void InstantShow();
    }
}
