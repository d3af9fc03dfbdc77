/*
 * Shows one end-of-level medal. Init must supply the calculator before Show or InstantShow. Show
 * works out the medal and its sprite at once, then after the delay plays a sound and triggers the
 * "show" animation. InstantShow cancels that pending timer and shows immediately. The serializable
 * pairs map stat and medal types to sprites for inspector setup.
 */
using System;
using System.Collections;
using System.Linq;
using WELSANIA.Core;
using LordAmbermaze.UI.FinishStat.MedalCalculator;
using LordAmbermaze.UI.Level;
using UnityEngine;
using UnityEngine.UI;

namespace LordAmbermaze.UI.FinishStat.MedalStats
{
    [Serializable]
    public class MedalPartImage
    {
        public StatType StatType;
        public Sprite Sprite;
    }

    [Serializable]
    public class MedalImage
    {
        public MedalType MedalType;
        public Sprite Sprite;
    }

    public class MedalStat : MonoBehaviour, IMedalStat
    {
        [SerializeField] private Image _medal;
        [SerializeField] private MedalImage[] _medals;

        private RectTransform _medalRectTransform;
        private IMedalCalculator _medalCalculator;
        private Animator _anim;
        private IEnumerator _processEn;

        public void Awake()
        {
            _anim = GetComponent<Animator>();
            _medalRectTransform = _medal.GetComponent<RectTransform>();
        }

        private void OnShow()
        {
            var medalType = _medalCalculator.CalcMedal();
            
            if(medalType == MedalType.None)
            {
                // With no medal earned, the image is hidden and keeps its old sprite and size.
                _medal.gameObject.SetActive(false);
                return;
            }

            // First throws when no entry matches, so _medals needs an entry for each of Gold,
            // Silver and Bronze.
            var medalImage = _medals.First(medalImage => medalImage.MedalType == medalType);
            _medal.sprite = medalImage?.Sprite;
            CalcRectSize(_medal.sprite, out var sizeX, out var sizeY);
            _medalRectTransform.sizeDelta = new Vector2(sizeX, sizeY);
        }

        /// <summary>
        /// Only the calculator is stored; CalcMedal reads it on every show.
        /// </summary>
        public void Init(StatType statType, IMedalCalculator medalCalculator)
        {
            _medalCalculator = medalCalculator;
        }

        private void CalcRectSize(Sprite skillSprite, out int sizeX, out int sizeY)
        {
            var sizeDelta = skillSprite.rect.size;
            // The cast applies before the doubling, so a 32.6 by 48 sprite becomes 64 by 96.
            sizeX = (int) sizeDelta.x * 2;
            sizeY = (int) sizeDelta.y * 2;
        }

        public void Show(float delay)
        {
            OnShow();
            // The returned handle is kept so InstantShow can stop the delayed sound and trigger.
            _processEn = Singleton<WELSANIA.Core.Utils>.Instance.setTimeOutStopable(() =>
            {
                // The sound only plays when OnShow left the medal visible, that is, when a medal
                // was earned.
                if(_medal.gameObject.activeSelf)
                {
                    SoundManager.PlaySound(SoundType.buildFinish2);
                }
                _anim.SetTrigger("show");
            }, delay);
        }

        public void InstantShow()
        {
            if(_processEn != null)
            {
                StopCoroutine(_processEn);
                _processEn = null;
            }
            // The medal is recomputed here, so an InstantShow after Show reflects the stat as it
            // is now.
            OnShow();
            _anim.SetTrigger("show");
        }
    }
}
