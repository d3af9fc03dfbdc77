/*
 * ResImage maps a resource name to its icon. StatuePrice shows one price's icon and amount in the
 * current localisation font, and flashes the amount red when the price cannot be afforded.
 */
using System;
using System.Linq;
using DG.Tweening;
using LordAmbermaze.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LordAmbermaze
{
    [Serializable]
    public class ResImage
    {
        public string ResName;
        public Sprite Image;
    }

    public class StatuePrice : MonoBehaviour
    {
        [SerializeField]
        private Image _image;
        [SerializeField]
        private TextMeshProUGUI _text;
        [SerializeField]
        private ResImage[] _resImages;

        private Price _price;

        public void UpdatePrice(Price price)
        {
            _price = price;
            var resName = price.GetKey();
            var amount = price.GetAmount();
            // Every resource key that is shown needs a matching entry in _resImages, because the
            // sprite is read from the match directly.
            var resImage = _resImages.FirstOrDefault(ResImage => ResImage.ResName == resName);

            _image.sprite = resImage.Image;

            _text.text = amount.ToString();

            _text.font = MultiLocalization.Instance.getCurrentFont();
            // Remembered so that a restarted flash can snap the text back to its normal colour.
            initColor = _text.color;
        }

        internal void HighlightNotEnoughPrice()
        {
            // Nothing happens until UpdatePrice has set a price.
            if (_price is not null && !_price.EnoughAmount())
            {
                ShowIndicator();
            }
        }


        private Sequence mySequence;

        Color initColor;
        private void ShowIndicator()
        {
            if (mySequence is not null)
            {
                DOTween.Kill(mySequence);
                _text.DOColor(initColor, 0);
            }
        
            mySequence = DOTween.Sequence();

            // Four yoyo loops of 0.1 seconds end back at the original colour; SetUpdate(true) lets
            // the flash run regardless of time scale.
            mySequence.Append(_text.DOColor(Color.red, 0.1f)
                .SetEase(Ease.InOutSine)
                .SetLoops(4, LoopType.Yoyo)).SetUpdate(true) ;
        }
    }
}
