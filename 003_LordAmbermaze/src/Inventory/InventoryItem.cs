/*
 * One UI slot for an inventory item: each new amount updates the counter text and font, shows the
 * counter only above one, and animates the item in or out. The first positive amount drops the
 * object from 50 units above into place over 0.3 s; reaching zero slides it 100 units down while
 * fading its images over 0.5 s, then deactivates it. Init must run before UpdateAmount because it
 * caches the text and the resting Y.
 */
using System;
using WELSANIA.Core;
using DG.Tweening;
using LordAmbermaze.Depot;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LordAmbermaze.Inventory
{
    [Serializable]
    public class InventoryItem
    {
        public int Id;
        private int _amount;

        [SerializeField] private GameObject itemObj;
        [SerializeField] private RectTransform objTransform;
        [SerializeField] private Image[] images;

        private TextMeshProUGUI counterText;
        private GameObject textObj;


        /// <summary>
        /// Tracks whether the slot is shown, so the show and hide animations run only on a
        /// transition.
        /// </summary>
        private bool showed = false;

        private float initY;

        private float deltaPosY = 50f;

        public void Init()
        {
            counterText = itemObj.GetComponentInChildren<TextMeshProUGUI>();
            textObj = counterText.gameObject;
            initY = objTransform.anchoredPosition.y;
        }

        public void UpdateAmount (int value)
        {
            _amount = value;
            OnAmountChange();
        }

        private void OnAmountChange ()
        {
            counterText.text = _amount.ToString();
            counterText.font = MultiLocalization.Instance.getCurrentFont();

            textObj.SetActive(_amount > 1);

            if (!showed && _amount > 0)
            {
                ShowKey();
                return;
            }

            if (showed && _amount <= 0)
            {
                HideKey();
                return;
            }
            

            // Reached only when no transition happens, keeping the object's active state matched
            // to the amount.
            itemObj.SetActive(_amount > 0);

        }

        private void ShowKey()
        {
            // Alpha is reset to 1 first, since a previous hide faded the images to 0.
            InstaShowImages();

            objTransform.DOAnchorPosY(initY + deltaPosY, 0f);
            itemObj.SetActive(true);
            objTransform.DOAnchorPosY(initY, 0.3f).SetEase(Ease.InOutQuad);
            showed = true;
        }

        private void HideKey()
        {
            showed = false;

            float time = 0.5f;

            objTransform.DOAnchorPosY(initY - 100, time).SetEase(Ease.InQuad).OnComplete(OnHideKey);

            foreach (var image in images)
            {
                image.DOFade(0, time).SetEase(Ease.InQuad);
            }

        }

        private void InstaShowImages()
        {
            foreach (var image in images)
            {
                image.DOFade( 1, 0f );
            }
        }

        private void OnHideKey()
        {
            itemObj.SetActive(false);
        }


    }
}
