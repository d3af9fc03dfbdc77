/*
 * Drives one row of the results screen: a label, a counting number, a counting score and a medal.
 * Init must run first, because it sets the label and localized font and caches the two
 * DigitsIncrementEffect components and the medal Animator that the other methods use. SetDigits
 * and SetScore start the two counters. SetReward sets the medal sprites, sizes the medal part and
 * plays the medal animation after a delay.
 */
using LordAmbermaze.UI.Level;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WELSANIA.Core;

namespace LordAmbermaze.UI.Level
{
    public class LevelFinishStatLine : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _text;
        [SerializeField] private GameObject _digits;
        [SerializeField] private GameObject _score;
        [SerializeField] private Image _medal;
        [SerializeField] private Image _medalPart;

        private Animator _anim;

        private DigitsIncrementEffect _digitsEffect;
        private DigitsIncrementEffect _scoreEffect;

        public void Init(string text)
        {
            _text.text = text;
            _text.font = MultiLocalization.Instance.getCurrentFont();
            _digitsEffect = this._digits.GetComponent<DigitsIncrementEffect>();
            _scoreEffect = this._score.GetComponent<DigitsIncrementEffect>();
            _anim = _medal.GetComponent<Animator>();
        }

        public void SetDigits(int digits, float time, float delay)
        {
            _digitsEffect.StartIncrement(digits, time, delay);
        }

        public void SetScore(int score, float time, float delay)
        {
            _scoreEffect.StartIncrement(score, time, delay);
        }

        public void SetReward(Sprite medal, Sprite medalPart, float time)
        {
            _medal.sprite = medal;
            _medalPart.sprite = medalPart;

            RectTransform rectT = _medalPart.GetComponent<RectTransform>();

            // The medal part is sized to twice its sprite's pixel rect, so a 16 × 12 sprite gives
            // a 32 × 24 rect whatever size it had before.
            CalcRectSize(medalPart,out int sizeX,out int sizeY);
            rectT.sizeDelta = new Vector2(sizeX, sizeY);

            // The sprites are set at once, but the "show" trigger fires only after `time` seconds
            // through Utils.SetTimeOut.
            Utils.SetTimeOut(() => _anim.SetTrigger("show"), time);
        }


        private void CalcRectSize(Sprite skillSprite, out int sizeX, out int sizeY)
        {
            Vector2 size = skillSprite.rect.size;

            // The cast drops the fraction before doubling: a width of 15.6 becomes 15, then 30.
            sizeX = ((int)size.x) * 2;
            sizeY = ((int)size.y) * 2;
        }
    }
}
